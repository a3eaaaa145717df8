/*
 * Persists saved colors to a text file in the documents folder as colon-terminated "r;g;b" entries
 * with 0–1 components, and rebuilds NamedColor instances from it. Alpha is not stored, so loaded
 * colors are opaque.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ColorDetector.Models
{
	public class SavedColorsDataBase
	{
		const string fileName = "llista3.col";
		public static List<NamedColor> LoadData()
		{
			var localData = new List<NamedColor>();

			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);
			if (File.Exists(path))
			{
				var text = File.ReadAllText(path).Split(':');
				for (int i = 0; i < text.Length; i++)
				{
					// The trailing colon leaves an empty last segment, which is skipped; red saves
					// as "1;0;0:".
					if (text[i] != "")
					{
						var val = text[i].Split(';');
						var col = new Color(double.Parse(val[0]), double.Parse(val[1]), double.Parse(val[2])).ToSKColor();
						localData.Add(new NamedColor(col));
					}
				}
			}
			return localData;
		}
		public static void SaveData(List<NamedColor> SavedColors)
		{
			string newData = "";
			foreach (NamedColor color in SavedColors)
			{
				// Numbers are written and parsed with the current culture, so saving and loading
				// need to run under the same one.
				newData += color.Color.R.ToString() + ";" + color.Color.G.ToString() + ";" + color.Color.B.ToString() + ":";
			}
			File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName), newData);
		}
	}
}

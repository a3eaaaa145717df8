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
			var LocalData = new List<NamedColor>();

			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);
			if (File.Exists(path))
			{
				var text = File.ReadAllText(path).Split(':');
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] != "")
					{
						var val = text[i].Split(';');
						var col = new Color(double.Parse(val[0]), double.Parse(val[1]), double.Parse(val[2])).ToSKColor();
						LocalData.Add(new NamedColor(col));
					}
				}
			}
			return LocalData;
		}
		public static void SaveData(List<NamedColor> SavedColors)
		{
			string newData = "";
			foreach (NamedColor sKColor in SavedColors)
			{
				newData += sKColor.Color.R.ToString() + ";" + sKColor.Color.G.ToString() + ";" + sKColor.Color.B.ToString() + ":";
			}
			File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName), newData);
		}
	}
}

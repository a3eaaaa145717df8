/*
 * Loads the embedded colors.csv once, through a lazily created shared instance, into parallel
 * color and name lists. Every row goes into AllColors, and rows whose RAL, HTML or flat column is
 * not FALSE also go into the matching subset. Each color list and its name list share indexes, so
 * entries are always added in pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SkiaSharp;

namespace ColorDetector.Models
{
	public class ColorsDataBase
	{
		private static Lazy<ColorsDataBase> instance = new Lazy<ColorsDataBase>(() => new ColorsDataBase());

		public static ColorsDataBase Instance
		{
			get
			{
				return instance.Value;
			}
		}

		public List<SKColor> AllColors = new List<SKColor>();
		public List<string> AllColorsName = new List<string>();

		public List<SKColor> RalColors = new List<SKColor>();
		public List<string> RalColorsName = new List<string>();
		public List<SKColor> HTMLColors = new List<SKColor>();
		public List<string> HTMLColorsName = new List<string>();
		public List<SKColor> FlatColors = new List<SKColor>();
		public List<string> FlatColorsName = new List<string>();


		public ColorsDataBase()
		{
			using (StreamReader sr = new StreamReader(typeof(ColorsDataBase).GetTypeInfo().Assembly.GetManifestResourceStream("ColorDetector.colors.csv")))
			{
				while (!sr.EndOfStream)
				{
					string[] line = sr.ReadLine().Split(',');

					// Column 1 holds a '#'-prefixed hex code, and only the text after '#' is
					// parsed. A failed parse still adds the default SKColor.
					SKColor.TryParse(line[1].Split('#')[1], out SKColor col);
					AllColors.Add(col);
					AllColorsName.Add(line[0]);
					if (line[2] != "FALSE")
					{
						RalColors.Add(col);
						// RAL subset names come from column 2 itself, while the HTML and flat
						// subsets reuse the column 0 name.
						RalColorsName.Add(line[2]);
					}
					if (line[3] != "FALSE")
					{
						HTMLColors.Add(col);
						HTMLColorsName.Add(line[0]);
					}
					if (line[4] != "FALSE")
					{
						FlatColors.Add(col);
						FlatColorsName.Add(line[0]);
					}
				}
			}
		}
	}
}

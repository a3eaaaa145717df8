/*
 * Bindable calculator that maps each channel of a color through k·log10(value/a) and stores the
 * three results in properties that raise change notifications. k and a are kept as editable
 * strings and parsed again on every calculation.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ColorDetector.ViewModels;
using SkiaSharp;

namespace ColorDetector.Models
{
	public class FormulaManager : BaseViewModel
	{
		private float redResult;
		private float greenResult;
		private float blueResult;
		private string k = "3";
		private string a = "185";

		public float RedResult
		{
			get { return redResult; }
			set
			{
				redResult = value;
				OnPropertyChanged("RedResult");
			}
		}

		public float GreenResult
		{
			get { return greenResult; }
			set
			{
				greenResult = value;
				OnPropertyChanged("GreenResult");
			}
		}

		public float BlueResult
		{
			get { return blueResult; }
			set
			{
				blueResult = value;
				OnPropertyChanged("BlueResult");
			}
		}

		public string K
		{
			get { return k; }
			set
			{
				// Any input containing a Latin letter is ignored and the old value is kept.
				if (Regex.Matches(value, "[a-zA-Z]").Count == 0)
				{
					k = value;
					OnPropertyChanged("K");
				}
			}
		}

		public string A
		{
			get { return a; }
			set
			{
				if (Regex.Matches(value, "[a-zA-Z]").Count == 0)
				{
					a = value;
					OnPropertyChanged("A");
				}
			}
		}

		private float StringToFloat(string s)
		{
			// Only digits and a decimal point are accepted, and a failed parse leaves 0.
			float.TryParse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var result);
			return result;
		}

		public void CalculateValues(SKColor sKColor)
		{
			RedResult = Formula(sKColor.Red);
			GreenResult = Formula(sKColor.Green);
			BlueResult = Formula(sKColor.Blue);
		}

		private float Formula(int val)
		{
			// With the defaults k=3 and a=185, a channel of 255 gives 3·log10(1.378) ≈ 0.42, and
			// 185 gives 0.
			return (float)(Math.Log10(val / StringToFloat(a)) * StringToFloat(k));
		}
	}
}

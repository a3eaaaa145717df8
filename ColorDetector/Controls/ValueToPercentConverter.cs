/*
 * Formats a numeric binding value as "value / percent%", taking the maximum from the converter
 * parameter; converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ColorDetector.Controls
{
	public class ValueToPercentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int iValue = 0;
			if (value is double)
			{
				double dValue = (double)value;
				iValue = (int)Math.Round(dValue);				
			} else
				int.TryParse(value.ToString(), out iValue);
			int iMaxValue;
			int.TryParse(parameter.ToString(), out iMaxValue);

			// Integer division truncates: value 50 with parameter 255 gives 5000 / 255 = 19, shown
			// as "50 / 19%".
			int percentValue = 100 * iValue / iMaxValue;
			return String.Format("{0} / {1}%", iValue, percentValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

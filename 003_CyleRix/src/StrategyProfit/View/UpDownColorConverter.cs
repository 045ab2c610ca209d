/*
 * Picks one of three brushes by the sign of the bound value, after parsing its text as a double.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.View
{
	public class UpDownColorConverter : IValueConverter
	{
		public Brush PositiveColor { get; set; }
		public Brush NegativeColor { get; set; }
		public Brush ZeroColor { get; set; }

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double resultDouble;
			// Anything that does not parse, including a null value, falls back to ZeroColor.
			if (double.TryParse(value == null ? null : value.ToString(), out resultDouble))
			{
				// TryParse here uses the current culture, not the culture argument. A parsed NaN
				// is neither above nor below zero, so it also gets ZeroColor.
				if (resultDouble > 0.0) { return PositiveColor; }
				if (resultDouble < 0.0) { return NegativeColor; }
				return ZeroColor;
			}
			return ZeroColor;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}

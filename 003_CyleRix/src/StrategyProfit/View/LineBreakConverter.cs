/*
 * Inserts a line break before the last CharacterCount characters of a bound value's text; UI
 * elements and null or empty text pass through unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CyleRix.StrategyProfit.View
{
	public class LineBreakConverter : IValueConverter
	{
		public int CharacterCount { get; set; }
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is UIElement) { return value; }
			var text = value?.ToString();
			if (string.IsNullOrEmpty(text)) { return value; }
			if (text.Count() <= CharacterCount) { return text; }
			else
			{
				// For CharacterCount 3 and "ABCDE", firstCount is 2, which gives "AB", a newline,
				// then "CDE".
				var firstCount = text.Count() - CharacterCount;
				var preText = text.Substring(0, firstCount);
				var postText = text.Substring(firstCount, CharacterCount);
				return preText + '\n' + postText;
			}
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

}

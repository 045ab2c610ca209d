/*
 * A one-way converter that splits a long string so that its last CharacterCount characters go onto
 * a new line. UI elements, null, empty and short values pass through unchanged.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace CyleRix.StrategyProfit.Xaml
{
    public class LineBreakConverter : IValueConverter
    {
        public int CharacterCount { get; set; }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is UIElement) return value;

            string str = value?.ToString();
            if (String.IsNullOrEmpty(str)) return value;
            // Count() counts UTF-16 chars, the same unit Substring uses.
            if (str.Count() <= CharacterCount)
            {
                return str;
            }
            // For example, "ABCDEFGH" with CharacterCount 3 cuts at 5 and gives "ABCDE\nFGH". With
            // CharacterCount 0, the whole string is followed by a trailing line break.
            int cutOffPoint = str.Count() - CharacterCount;
            string prefix = str.Substring(0, cutOffPoint);
            string postfix = str.Substring(cutOffPoint, CharacterCount);
            return prefix + "\n" + postfix;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

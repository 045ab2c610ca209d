/*
 * A one-way converter that picks one of three brushes from the sign of a value parsed as a double:
 * positive, negative or zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.Xaml
{
    class UpDownColorConverter : IValueConverter
    {
        public Brush PositiveColor { get; set; }

        public Brush NegativeColor { get; set; }

        public Brush ZeroColor { get; set; }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double outputNum;
            // Parsing uses the current culture, so a decimal separator from another culture may
            // fail to parse and fall through to ZeroColor.
            if (Double.TryParse(value?.ToString(), out outputNum))
            {
                if (outputNum > 0)
                {
                    return PositiveColor;
                }
                else if (outputNum < 0)
                {
                    return NegativeColor;
                }
                else
                {
                    return ZeroColor;
                }
            }
            else
            {
                // Null and unparsable values, such as "abc", get ZeroColor, the same as an exact
                // 0.
                return ZeroColor;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

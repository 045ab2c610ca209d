/*
 * Value converter for a matched price that also works as a XAML markup extension. ProvideValue
 * hands out one cached static instance, and Convert shows "--" in place of zero. It converts one
 * way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace CyleRix.MatchOrderInfo.Converter
{
    public class MatchPriceConversions : MarkupExtension, IValueConverter
    {
        private static MatchPriceConversions _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new MatchPriceConversions();
            }

            return _converter;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // 成交价格
            if (value.ToString().Equals("0"))
            {
                return "--";
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning null means an edited value is never written back to the source.
            return null;
        }

        #endregion IValueConverter Members
    }
}

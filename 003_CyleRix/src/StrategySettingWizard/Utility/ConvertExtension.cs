/*
 * WPF value converters built on existing base converters; one turns a Collapsed result into
 * Hidden.
 */
using System;
using System.Globalization;
using System.Windows;

namespace CyleRix.StrategySettingWizard.Utility
{
    public class VisibleHiddenConverter : VisibleCollpasedConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = (Visibility)(base.Convert(value, targetType, parameter, culture));
            // Hidden keeps the element's layout space, whereas Collapsed would remove it.
            return result == Visibility.Collapsed ? Visibility.Hidden : result;
        }
    }

    /// <summary>
    /// Specialises the base converter for string values.
    /// </summary>
    public class BoolToStringConverter : BoolToValueConverter<string>
    {
    }
}

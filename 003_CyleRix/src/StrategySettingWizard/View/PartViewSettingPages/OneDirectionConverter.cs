/*
 * Base for display-only converters: subclasses supply Convert, while ConvertBack is implemented
 * explicitly and returns null for any target-to-source conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    abstract class OneDirectionConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

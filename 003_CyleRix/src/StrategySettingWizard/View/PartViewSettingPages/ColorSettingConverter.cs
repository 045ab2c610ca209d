/*
 * Maps a boolean up/down flag to a shared brush: true gives the red brush and false the green one,
 * both built once from hex strings when TradeMonitoringColor is first used.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class ColorIsUpConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool, or the cast throws.
            return !(bool)value ? TradeMonitoringColor.Green : TradeMonitoringColor.Red;
        }

        /// <summary>
        /// One-way only: writing back from the target yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public static class TradeMonitoringColor
    {
        public static Brush Red { get; } = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFEA557F");
        public static Brush Green { get; } = (SolidColorBrush)new BrushConverter().ConvertFromString("#0ab39c");
    }
}

/*
 * Shows a TimeSpan as hours:minutes:seconds; the hh specifier omits whole days, so 1 day 2 hours
 * displays as 02:00:00.
 */
using System;
using System.Globalization;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class TimeSpanDisplayer : OneDirectionConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((TimeSpan)value).ToString("hh\\:mm\\:ss");
        }
    }
}

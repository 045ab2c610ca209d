/*
 * Formats a DateTime as year/month/day then 24-hour hours:minutes:seconds; the slashes follow the
 * current culture's date separator.
 */
using System;
using System.Globalization;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class ModifyTimeConverter : OneDirectionConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToString("yyyy/MM/dd HH:mm:ss");
        }
    }
}

/*
 * Shows a double with two decimals and group separators, using the thread culture rather than the
 * binding's culture; 1234.5 gives 1,234.50 under en-US.
 */
using System;
using System.Globalization;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;
using CyleRix.StrategySettingWizard.Utility;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class DoubleFormatConverter : OneDirectionConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value).ToString("N2");
        }
    }
}

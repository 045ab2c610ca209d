/*
 * Shows a DateTime as a date only, in year/month/day order, dropping the time part; the slashes
 * are the current culture's date separator because the format uses the custom '/' specifier.
 */
using System;
using System.Globalization;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.ViewModel;


namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class StartDateConverter : OneDirectionConverter
    {
        
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToString("yyyy/MM/dd");
        }
    }
}

/*
 * Turns a BackTestSource into display text for a one-way binding. The from-account case shows a
 * fixed resource string. The from-value case appends the value after a full-width semicolon. Any
 * other source type shows an empty string.
 */
using System;
using System.Globalization;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.ViewModel;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class BackTestSourceConverter : OneDirectionConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var o = value as BackTestSource;

            switch (o.SourceType)
            {
                case ModifySource.FromAccount:
                    return Properties.Resources.ModifySource_FromAccount;
                case ModifySource.FromValue:
                    return Properties.Resources.ModifySource_FromValue + "；" + o.Value.ToString();
                default:
                    return "";
            }

        }
    }
}

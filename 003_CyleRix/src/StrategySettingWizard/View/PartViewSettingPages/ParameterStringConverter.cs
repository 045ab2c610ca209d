/*
 * Two one-way converters turn a sequence of parameter items into text. Each item's name-with-value
 * string is collected and handed to TradeParameterTranslator, which builds either one long string
 * or tooltip content.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    class ParameterStringConverter : OneDirectionConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an IEnumerable<IParameterItem>, including null, yields null here
            // and is swapped for an empty sequence below, so the translator always receives a
            // sequence.
            var parameterTexts = (value as IEnumerable<IParameterItem> )?.Select(i => i.ParameterNameWithValue);
            return TradeParameterTranslator.GenerateParameterLongString(parameterTexts ?? Enumerable.Empty<string>());
        }
    }

    class ParameterToolTipConverter : OneDirectionConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterTexts = (value as IEnumerable<IParameterItem> )?.Select(i => i.ParameterNameWithValue);
            return TradeParameterTranslator.GenerateToolTips(parameterTexts ?? Enumerable.Empty<string>());
        }
    }
}

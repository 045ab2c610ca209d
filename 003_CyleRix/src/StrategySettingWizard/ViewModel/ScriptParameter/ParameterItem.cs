/*
 * Defines the base parameter item, which holds a name and an export delegate, and a ranged variant
 * that adds minimum, maximum, value and increment. Extension helpers run the export delegate and
 * convert the open, high, low and close special values between display text and enum values.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Text;
using GalaSoft.MvvmLight;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Utility;

namespace CyleRix.StrategySettingWizard.ViewModel.ScriptParameter
{
    public class ParameterItem : ObservableObject, IParameterItem
    {
        public string ParameterName { get; set; }
        public Action ExportAction { get; set; }
        public string ParameterNameWithValue { get; set; }
        public bool HasErrors { get; }
    }

    public class RangedParameterItem<T> : ParameterItem
    {
        public T Maximum { get; set; }
        public T Minimum { get; set; }
        public T Value { get; set; }
        public T Increment { get; set; }
    }

    public static class ParameterExtension
    {
        public static void ExportToStrategy(this IParameterItem obj)
        {
            // A null ExportAction makes this a no-op.
            obj.ExportAction?.Invoke();
        }

        static IDataConvert<SpecialValue, string> _toDisplayName = DataConvert.Create(new Dictionary<SpecialValue, string>()
        {
            {SpecialValue.Open, Properties.Resources.Special_Open },
            {SpecialValue.High, Properties.Resources.Special_High },
            {SpecialValue.Low, Properties.Resources.Special_Low },
            {SpecialValue.Close, Properties.Resources.Special_Close },
        });

        /// <summary>
        /// Only Open, High, Low and Close have display names in the table above, and only those
        /// four are recognized by SpecifyType.
        /// </summary>
        public enum SpecialValue
        {
            None,
            Open,
            High,
            Low,
            Close,
            Volumn
        }

        public static string ToDisplayName(this SpecialValue value)
        {
            return _toDisplayName.Convert(value);
        }
        public static string ToFullName(this SpecialValue value)
        {
            // Example: Open gives its localized display name followed by "(Open)", and SpecifyType
            // recognizes that exact string again.
            return value.ToDisplayName() + "(" + value.ToValueName() + ")";
        }
        public static string ToValueName(this SpecialValue value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Trims the input and tests Open, High, Low and Close in that order, returning the first
        /// match. The enum name or its first letter matches ignoring case; the display name or full
        /// name must match exactly. Example: " h " trims to "h", which matches High's first letter.
        /// Anything else, including "Volumn", gives None, and a null string throws at Trim.
        /// </summary>
        public static SpecialValue SpecifyType(string s)
        {
            SpecialValue[] comparingEnums = new SpecialValue[]
            {
                SpecialValue.Open,
                SpecialValue.High,
                SpecialValue.Low,
                SpecialValue.Close
            };
            s = s.Trim();
            foreach (var comparingEnum in comparingEnums)
            {
                var enumName = comparingEnum.ToValueName();
                Func<bool> enumEqual = () => s.Equals(enumName, StringComparison.InvariantCultureIgnoreCase);
                Func<bool> englishNameEqual = () => s.Equals(enumName.Substring(0, 1), StringComparison.InvariantCultureIgnoreCase);
                Func<bool> displayNameEqual = () => s.Equals(comparingEnum.ToDisplayName());
                Func<bool> fullNameEqual = () => s.Equals(comparingEnum.ToFullName());
                if (enumEqual()  || englishNameEqual() || displayNameEqual() || fullNameEqual())
                {
                    return comparingEnum;
                }
            }
            return SpecialValue.None;
        }
    }
}

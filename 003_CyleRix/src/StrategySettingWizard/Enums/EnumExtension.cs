/*
 * Reads the DescriptionAttribute on an enum member through reflection, so display text can come
 * from the attribute instead of the member name.
 */
using System;
using System.Reflection;

namespace CyleRix.StrategySettingWizard.Enums
{
    public static class EnumExtension
    {
        public static string GetDescription(this Enum enumValue) {
            var descriptions = (System.ComponentModel.DescriptionAttribute[])enumValue.GetType().
                GetField(enumValue.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            if (descriptions != null && descriptions.Length > 0) {
                return descriptions[0].Description;
            }
            // Members without the attribute fall back to their plain name.
            return enumValue.ToString();
        }
    }
}

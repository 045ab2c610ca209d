/*
 * Two frequency types with explicit values, Normal 0 and Adjusted 1, each with a localized
 * description.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FrequencyType
    {
        [LocalizedDescription(Normal, typeof(Resources))]
        Normal = 0,

        [LocalizedDescription(Adjusted, typeof(Resources))]
        Adjusted = 1
    }
}

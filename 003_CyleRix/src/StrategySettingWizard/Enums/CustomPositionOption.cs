/*
 * Two custom position options with explicit values, UpdateWhenDeal 0 and FixedValue 1, each with a
 * localized description.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CustomPositionOption
    {
        [LocalizedDescription(UpdateWhenDeal, typeof(Resources))]
        UpdateWhenDeal = 0,
        [LocalizedDescription(FixedValue, typeof(Resources))]
        FixedValue = 1
    }
}

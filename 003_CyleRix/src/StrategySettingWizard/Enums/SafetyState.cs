/*
 * Three safety states with localized descriptions. None is last, value 2, so default(SafetyState)
 * is LongOnly, not None.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SafetyState
    {
        [LocalizedDescription(LongOnly, typeof(Resources))]
        LongOnly,
        [LocalizedDescription(ShortOnly, typeof(Resources))]
        ShortOnly,
        [LocalizedDescription(None, typeof(Resources))]
        None
    }
}

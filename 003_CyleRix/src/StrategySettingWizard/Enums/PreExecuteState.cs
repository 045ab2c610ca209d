/*
 * Three pre-execute states with localized descriptions; None is first, so it is value 0 and the
 * default, then Date 1 and Count 2.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PreExecuteState
    {
        [LocalizedDescription(None, typeof(Resources))]
        None,
        [LocalizedDescription(Date, typeof(Resources))]
        Date,
        [LocalizedDescription(Count, typeof(Resources))]
        Count
    }
}

/*
 * Two start time modes with localized descriptions; StartDate is value 0 and the default,
 * StartDays 1.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum StartTimeState
    {
        [LocalizedDescription(StartDate, typeof(Resources))]
        StartDate,
        [LocalizedDescription(StartDays, typeof(Resources))]
        StartDays
    }
}

using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    /// <summary>
    /// Normal trading or day trading; descriptions come from resources keyed TransactionType_Member.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TransactionType
    {
        [LocalizedDescription(Normal, typeof(Resources))]
        Normal,
        [LocalizedDescription(DayTrade, typeof(Resources))]
        DayTrade
    }
}

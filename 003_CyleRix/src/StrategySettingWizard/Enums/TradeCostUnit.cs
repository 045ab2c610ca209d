using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    /// <summary>
    /// Unit of a trade cost entered in the wizard; descriptions come from resources keyed TradeCostUnit_Member.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TradeCostUnit
    {
        [LocalizedDescription(Percentage, typeof(Resources))]
        Percentage,
        [LocalizedDescription(Dollar, typeof(Resources))]
        Dollar
    }
}

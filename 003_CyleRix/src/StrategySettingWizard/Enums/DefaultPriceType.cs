/*
 * Two default price types with localized descriptions; Trigger is implicit value 0 and MarketPrice
 * 1.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DefaultPriceType
    {
        [LocalizedDescription(Trigger, typeof(Resources))]
        Trigger,
        [LocalizedDescription(MarketPrice, typeof(Resources))]
        MarketPrice
    }
}

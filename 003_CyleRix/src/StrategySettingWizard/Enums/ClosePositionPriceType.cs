/*
 * Lists close position price choices, each with a LocalizedDescription from Resources, with
 * EnumDescriptionTypeConverter declared on the type. None comes first, so an unset value is None;
 * the rest take implicit values 1 to 5 in order.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ClosePositionPriceType
    {
        [LocalizedDescription(None, typeof(Resources))]
        None,
        [LocalizedDescription(Lastest, typeof(Resources))]
        Lastest,
        [LocalizedDescription(UpLimit, typeof(Resources))]
        UpLimit,
        [LocalizedDescription(DownLimit, typeof(Resources))]
        DownLimit,
        [LocalizedDescription(Market, typeof(Resources))]
        Market,
        [LocalizedDescription(RangedMarket, typeof(Resources))]
        RangedMarket
    }

    
}

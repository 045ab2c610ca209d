/*
 * Two trade filter states with localized descriptions; All is value 0 and thus the default.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategyProfit.Interface
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TradeState
    {
        [LocalizedDescription(All, typeof(Resources))]
        All,
        [LocalizedDescription(Traded, typeof(Resources))]
        Traded
    }
}

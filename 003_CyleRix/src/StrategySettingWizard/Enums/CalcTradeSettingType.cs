/*
 * Lists the trade setting calculation modes with explicit values 0 to 3, so stored or cast numbers
 * stay stable; each carries a LocalizedDescription from Resources.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CalcTradeSettingType
    {
        [LocalizedDescription(SimTick, typeof(Resources))]
        SimTick = 0,

        [LocalizedDescription(AutoCacl, typeof(Resources))]
        AutoCacl = 1,

        [LocalizedDescription(SimAndAuto, typeof(Resources))]
        SimAndAuto = 2,

        [LocalizedDescription(AfterK, typeof(Resources))]
        AfterK = 3
    }
}

/*
 * Lists the profit execution states, each with a LocalizedDescription from Resources and
 * EnumDescriptionTypeConverter declared on the type. Executing is first, so
 * default(ProfitExecuteState) is Executing, not Stop.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategyProfit.Interface
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ProfitExecuteState
    {
        [LocalizedDescription(Executing, typeof(Resources))]
        Executing,
        [LocalizedDescription(Preparing, typeof(Resources))]
        Preparing,
        [LocalizedDescription(Error, typeof(Resources))]
        Error,
        [LocalizedDescription(Stop, typeof(Resources))]
        Stop,
        [LocalizedDescription(WaitStop, typeof(Resources))]
        WaitStop
    }
}

/*
 * Takes a StrategyInfo with a bool result and returns untyped temporary data.
 */
namespace CyleRix.Interface
{
    public interface IStrategyContent
    {
        bool SetStrategy(StrategyInfo info);

        object GetTemporaryData();
    }
}

/*
 * Single-method filter that maps one input to a bool.
 */
namespace CyleRix.StrategyProfit.Utility
{
    public interface IFilter<T>
    {
        bool Handle(T input);
    }

}

/*
 * Declares a parameterless void delegate for column edit notifications.
 */
namespace CyleRix.StrategyProfit.Events
{
    public delegate void EditColumnEventHandler();
}

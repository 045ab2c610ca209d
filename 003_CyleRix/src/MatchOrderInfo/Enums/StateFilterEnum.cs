/*
 * Two state filters: None (the default, 0) and Trading (1).
 */
namespace CyleRix.MatchOrderInfo.Enums
{
    public enum StateFilterEnum
    {
        None,
        Trading
    }
}

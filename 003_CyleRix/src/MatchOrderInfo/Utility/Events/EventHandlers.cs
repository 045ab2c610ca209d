/*
 * Declares two sender-plus-args delegates for sort change and state filter events.
 */
namespace CyleRix.MatchOrderInfo.Utility.Events
{
    public delegate void SortChangeEventHandler(object sender, SortChangeEventArgs e);

    public delegate void StateFilterEventHandler(object sender, StateFilterEventArgs e);
}

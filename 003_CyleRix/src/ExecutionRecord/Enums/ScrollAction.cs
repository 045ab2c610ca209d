/*
 * Lists four scroll states, valued 0 to 3 in declaration order.
 */
namespace CyleRix.ExecutionRecord.Enums
{
    public enum ScrollAction
    {
        LeaveEnd,
        UserScrollToEnd,
        KeepUpdate,
        KeepUpdateAtEnd
    }
}

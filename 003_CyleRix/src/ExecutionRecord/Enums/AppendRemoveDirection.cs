/*
 * Picks Top (value 0) or Bot (value 1); the values follow declaration order.
 */
namespace CyleRix.ExecutionRecord.Enums
{
    public enum AppendRemoveDirection
    {
        Top,
        Bot
    }
}

/*
 * Lists the match order record fields, None at 0 and then the columns in order; values are
 * implicit, so inserting a member shifts every later value.
 */
namespace CyleRix.MatchOrderInfo.Enums
{
    public enum MatchOrderRecordFieldEnum
    {
        None,
        MultiCheckBox,
        DeleteButton,
        OrderTime,
        MatchTime,
        Symbol,
        OrderType,
        BuySell,
        OriginalOrder,
        Matched,
        UnMatched,
        State,
        OrderPrice,
        MatchPrice,
        Account,
        Broker,
        OrderNo,
        OrderKey
    }
}

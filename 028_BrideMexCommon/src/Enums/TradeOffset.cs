namespace BrideMex.Common.Enums
{
    public enum TradeOffset
    {
        /// <summary>
        /// Zero is Auto, which an unset MatchOrderRecord.Offset holds.
        /// </summary>
        Auto = 0,
        Close = 1,
        DayTrade = 2,
        New = 3,
        NoOpenCloseNumber = 4,
        NoOpenCloseNumber_Clear = 5,
        Open = 6,
        OpenOrClose = 7
    }
}

namespace BrideMex.Common.Enums
{
    public enum TradeDealType
    {
        /// <summary>
        /// Set as MatchOrderRecord.DealType. Zero is Close, so an unset field reads as Close.
        /// </summary>
        Close = 0,
        DayTrade = 1,
        FuturesDomestic = 2,
        New = 3,
        NoSpecial = 4,
        OptionsDomestic = 5,
        Stock = 6
    }
}

namespace BrideMex.Common.Enums
{
    public enum TradeOrderType
    {
        /// <summary>
        /// Set as MatchOrderRecord.OrderType. Zero is AuctionLimitOrder, so an unset record reads
        /// as that type, not as Normal.
        /// </summary>
        AuctionLimitOrder = 0,
        AuctionOrder = 1,
        BlockTrade = 2,
        Borrow_Ladder_Price = 3,
        Borrow_Reference_Price = 4,
        BuyFirst = 5,
        Cash = 6,
        CashFSell = 7,
        CashOffset = 8,
        CashSSell = 9,
        Cross = 10,
        DayTrading = 11,
        EnhancedLimitOrder = 12,
        Isolated = 13,
        LimitOrder = 14,
        LimitPriceDay = 15,
        MarginTrading = 16,
        MarketDay = 17,
        Normal = 18,
        OwnAccountF = 19,
        OwnAccountS = 20,
        SSellOffset = 21,
        SellFirst = 22,
        ShortSell = 23,
        Stop = 24
    }
}

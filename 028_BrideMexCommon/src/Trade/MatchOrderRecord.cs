using System;
using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// An order of a strategy and how much of it has been filled, as the host's trade service
    /// reports it.
    /// </summary>
    public class MatchOrderRecord
    {
        public string Account { get; set; }

        public string StrategyID { get; set; }

        public string Symbol { get; set; }

        public string StockName { get; set; }

        public string OrderNo { get; set; }

        public string OrderKey { get; set; }

        public DateTime OrderTime { get; set; }

        /// <summary>
        /// DateTime.MinValue until set.
        /// </summary>
        public DateTime MatchTime { get; set; }

        public TradeDealType DealType { get; set; }

        public TradeOrderType OrderType { get; set; }

        public TradePriceType PriceType { get; set; }

        public TradeBuySellType BuySell { get; set; }

        public TradeCondition Condition { get; set; }

        public TradeOffset Offset { get; set; }

        /// <summary>
        /// Nothing here keeps Matched + UnMatched equal to OriginalOrder. For example, 10 ordered
        /// with 3 filled should show 7 unmatched, but these are three separate fields.
        /// </summary>
        public int OriginalOrder { get; set; }

        public int Matched { get; set; }

        public int UnMatched { get; set; }

        public TradeOrderState State { get; set; }

        public double OrderPrice { get; set; }

        public double MatchPrice { get; set; }

        public bool Cancelable { get; set; }
    }
}

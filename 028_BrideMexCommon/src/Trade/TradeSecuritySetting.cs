using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// Safety limits of a strategy's orders.
    /// </summary>
    public class TradeSecuritySetting
    {
        public bool EnableSecuritySetting { get; set; }

        public LongShortType LongShort { get; set; }

        public int MaxPositionPerSymbol { get; set; }

        public int MaxEntryPerSymbolDay { get; set; }

        public int MaxSymbols { get; set; }

        public int MaxStrategyPosition { get; set; }

        /// <summary>
        /// The only member with a non-zero default: a new setting starts at -2 here, while every
        /// other limit starts at 0 and the flag at false.
        /// </summary>
        public int MaxPositionChangePerMinute { get; set; } = -2;

        public int MaxDailyTradeAmountPerSymbol { get; set; }

        public int MaxDailyTradeAmount { get; set; }

        public int TradeMaximumPerDay { get; set; }
    }
}

using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// The trade account a strategy orders through, and its order settings.
    /// </summary>
    public class TradeAccountSetting
    {
        /// <summary>
        /// The ID strings start empty, not null.
        /// </summary>
        public string AccountID { get; set; } = string.Empty;

        public string TSID { get; set; } = string.Empty;

        public string UID { get; set; } = string.Empty;

        public string AccountName { get; set; } = string.Empty;

        public TradeAccountType AccountType { get; set; }

        public TradingType TradeType { get; set; }

        public TradeCondition Condition { get; set; }

        public decimal TradeFee { get; set; }

        /// <summary>
        /// False until set.
        /// </summary>
        public bool EnableRealDeal { get; set; }

        public bool StopOnNetworkError { get; set; }

        /// <summary>
        /// Starts non-null, with its own non-null price settings.
        /// </summary>
        public ClosingPositions ClosingPosition { get; set; } = new ClosingPositions();

        public bool TrySubstitutingLimitPriceForMarketPrice { get; set; }
    }
}

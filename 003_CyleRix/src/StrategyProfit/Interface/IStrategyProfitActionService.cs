/*
 * Plain data carriers for the strategy profit feature: arguments for initialising the symbol
 * profit view, strategy state changes and symbol profit changes, a strategy/symbol key pair,
 * per-state counts, and profit rows for the detail and overview views.
 */
namespace CyleRix.StrategyProfit.Interface
{
    public class SymbolProfitInitializeArgs
    {
        public TradeState TradeState { get; set; }
        public int ExecuteStateIndex { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, so a caller that never sets it passes no
        /// search text.
        /// </summary>
        public string SearchText { get; set; } = "";
    }

    public class StrategyStateChangeArgs
    {
        public string ID { get; set; }
        public bool IsRunning { get; set; }
    }

    public class SymbolProfitChangeArgs
    {
        public string StrategyID { get; set; }
        public string SymbolID { get; set; }
    }

    public class ProfitDetailID
    {
        public string StrategyID { get; set; }
        public string SymbolID { get; set; }
    }

    public class StateCountArgs
    {
        public int Total { get; set; }
        public int Error { get; set; }
        public int Preparing { get; set; }
        public int Stop { get; set; }
        public int Executing { get; set; }

    }

    public class DetailProfitData
    {
        public string StrategyName { get; set; }
        public string SymbolName { get; set; }
        public int ValidEntructedBid { get; set; }
        public int ValidEntructedAsk { get; set; }
        public int BidDeal { get; set; }
        public int AskDeal { get; set; }
        public int StrategyPosition { get; set; }
        public int TraderPosition { get; set; }
        public decimal IntradayProfit { get; set; }
        public decimal StrategyProfit { get; set; }
    }
    public class OverviewProfitData
    {
        public string StrategyName { get; set; }
        /// <summary>
        /// Profits here are double, while DetailProfitData uses decimal, so moving a value between
        /// the two needs an explicit cast.
        /// </summary>
        public double IntradayProfit { get; set; }
        public double StrategyProfit { get; set; }
    }
}

/*
 * Holds the per-symbol profit figures, positions, order and deal counts, status and traded flag
 * for one strategy symbol, exposed through ISymbolProfitData.
 */
namespace CyleRix.StrategyProfit.Interface
{
    public class SymbolProfitData : ISymbolProfitData
    {
        public string SymbolID { get; set; }
        public string SymbolName { get; set; }
        /// <summary>
        /// Strategy position is a double while the real position is an int.
        /// </summary>
        public double StrategyPosition { get; set; }
        public int RealPosition { get; set; }
        public decimal IntradayProfit { get; set; }
        public ProfitExecuteState Status { get; set; }
        public double ValidEntructedBid { get; set; }
        public double ValidEntructedAsk { get; set; }
        public double BidDeal { get; set; }
        public double AskDeal { get; set; }
        public bool HasTraded { get; set; }
    }
}

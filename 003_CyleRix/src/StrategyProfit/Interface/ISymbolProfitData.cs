/*
 * Holds one symbol's profit row with every member settable; the types differ (StrategyPosition
 * double, RealPosition int, IntradayProfit decimal), so mixing decimal with double needs an
 * explicit cast.
 */
namespace CyleRix.StrategyProfit.Interface
{
    public interface ISymbolProfitData
    {
        string SymbolID { get; set; }
        string SymbolName { get; set; }
        double StrategyPosition { get; set; }
        int RealPosition { get; set; }
        decimal IntradayProfit { get; set; }
        ProfitExecuteState Status { get; set; }
        double ValidEntructedBid { get; set; }
        double ValidEntructedAsk { get; set; }
        double BidDeal { get; set; }
        double AskDeal { get; set; }
        bool HasTraded { get; set; }
    }
}

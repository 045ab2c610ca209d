/*
 * Two plain pairs of long and short totals, one for amounts and one for counts.
 */
namespace BrideMex.Common.XSTradeProfit
{
    public class PositionAmounts
    {
        public long LongAmount { get; set; }
        public long ShortAmount { get; set; }
    }

    public class PositionCounts
    {
        public long LongCount { get; set; }
        public long ShortCount { get; set; }
    }
}

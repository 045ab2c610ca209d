/*
 * Holds one per-minute Tick[56] record: stock value, in/out sizes, expected total volume, base
 * difference, volatility, average price, order-book totals, lTotalMake totals, up/down stock
 * counts and order-group values. Only the Out/In values (double) of the XL, L, M, S and A groups
 * are carried, not their volumes or tick counts.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[56]
    public class RTTick_56 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }

        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 hhmmssppp)
        /// </summary>
        public int lMinDeltaTime { get; set; }

        public double dStockValue { get; set; }
        public int lInSize { get; set; }
        public int lOutSize { get; set; }
        public int lExpectTotalVolume { get; set; }
        public double dBaseDif { get; set; }
        public double dVolatility { get; set; }
        public int lAvgPrice { get; set; }

        public int lTotalBidContract { get; set; }
        public int lTotalBidSize { get; set; }
        public int lTotalAskContract { get; set; }
        public int lTotalAskSize { get; set; }

        public int lTotalMakeContract { get; set; }
        public int lTotalMakeSize { get; set; }

        /// <summary>
        /// The stock counters are short, so each holds at most 32767; the volume pair beside them
        /// is int.
        /// </summary>
        public short nUpStk { get; set; }
        public short nDownStk { get; set; }
        public short nUpLimitStk { get; set; }
        public short nDownLimitStk { get; set; }
        public int lUpVolume { get; set; }
        public int lDownVolume { get; set; }
        public short nInNo { get; set; }
        public short nOutNo { get; set; }

        public double dXLOrderOutValue { get; set; }
        public double dXLOrderInValue { get; set; }
        public double dLOrderOutValue { get; set; }
        public double dLOrderInValue { get; set; }
        public double dMOrderOutValue { get; set; }
        public double dMOrderInValue { get; set; }
        public double dSOrderOutValue { get; set; }
        public double dSOrderInValue { get; set; }

        /// <summary>
        /// The A group is stored apart from the four groups above, with only an Out/In value pair.
        /// </summary>
        public double dAOrderOutValue { get; set; }
        public double dAOrderInValue { get; set; }
    }
}

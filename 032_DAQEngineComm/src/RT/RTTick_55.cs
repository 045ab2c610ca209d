/*
 * Carries one per-minute Tick[55] record: the minute's date/time offset plus snapshot statistics
 * such as stock value, in/out sizes, option Greeks, volatilities, average price, up/down volume,
 * tick counts and per-group order flow. It is a plain data holder built on RTTickBase_Timebase
 * with no logic of its own; every added member is an auto-property that stays zero until assigned.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[55]
    public class RTTick_55 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }

        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 hhmmssppp)
        /// </summary>
        public int lMinDeltaTime { get; set; }

        /// <summary>
        /// Prices and Greeks here are double while averages, volumes and counts are int; nothing in
        /// the class converts between them.
        /// </summary>
        public double dStockValue { get; set; }
        public int lInSize { get; set; }
        public int lOutSize { get; set; }
        public int lExpectTotalVolume { get; set; }

        public double dDelta { get; set; }
        public double dGamma { get; set; }
        public double dTheta { get; set; }
        public double dVega { get; set; }
        public double dRHO { get; set; }
        public double dTheoryPrice { get; set; }
        public double dVolatility { get; set; }
        public double dVolatilityImply { get; set; }

        /// <summary>
        /// The WBid and WAsk implied-volatility values sit beside the single dVolatilityImply value
        /// above.
        /// </summary>
        public double dWBidImplyVolatility { get; set; }
        public double dWAskImplyVolatility { get; set; }

        public int lAvgPrice { get; set; }
        public int lUpVolume { get; set; }
        public int lDownVolume { get; set; }
        public int lVolumeRatio { get; set; }

        /// <summary>
        /// lTotalTicks, lTotalInTicks and lTotalOutTicks are separate counters; the class does not
        /// check that in plus out equals total.
        /// </summary>
        public int lTotalTicks { get; set; }
        public int lTotalInTicks { get; set; }
        public int lTotalOutTicks { get; set; }

        /// <summary>
        /// Order-flow block: each of the XL, L, M and S groups has an Out/In pair of values
        /// (double), then of volumes and of tick counts (int), 24 members in all.
        /// </summary>
        public double dXLOrderOutValue { get; set; }
        public double dXLOrderInValue { get; set; }
        public double dLOrderOutValue { get; set; }
        public double dLOrderInValue { get; set; }
        public double dMOrderOutValue { get; set; }
        public double dMOrderInValue { get; set; }
        public double dSOrderOutValue { get; set; }
        public double dSOrderInValue { get; set; }

        public int lXLOrderOutVolume { get; set; }
        public int lXLOrderInVolume { get; set; }
        public int lLOrderOutVolume { get; set; }
        public int lLOrderInVolume { get; set; }
        public int lMOrderOutVolume { get; set; }
        public int lMOrderInVolume { get; set; }
        public int lSOrderOutVolume { get; set; }
        public int lSOrderInVolume { get; set; }

        public int lXLOrderOutTicks { get; set; }
        public int lXLOrderInTicks { get; set; }
        public int lLOrderOutTicks { get; set; }
        public int lLOrderInTicks { get; set; }
        public int lMOrderOutTicks { get; set; }
        public int lMOrderInTicks { get; set; }
        public int lSOrderOutTicks { get; set; }
        public int lSOrderInTicks { get; set; }

        /// <summary>
        /// The A group repeats the same six-member Out/In layout on its own, apart from the four
        /// groups above.
        /// </summary>
        public double dAOrderOutValue { get; set; }
        public double dAOrderInValue { get; set; }
        public int    lAOrderOutVolume { get; set; }
        public int    lAOrderInVolume { get; set; }
        public int    lAOrderOutTicks { get; set; }
        public int    lAOrderInTicks { get; set; }
    }
}

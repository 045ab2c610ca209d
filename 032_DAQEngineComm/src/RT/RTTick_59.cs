/*
 * Holds one per-minute Tick[59] record with the same members as RTTick_58 minus dBaseDif, plus
 * seven Greek and pricing doubles and the WBid/WAsk implied volatilities. Like its siblings it has
 * no logic; every member defaults to zero.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[59]
    public class RTTick_59 : RTTickBase_Timebase
    {
        /// <summary>
        /// 選擇權一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }
        /// <summary>
        /// Time half of the minute offset, paired with lMinDeltaDate.
        /// </summary>
        public int lMinDeltaTime { get; set; }
        public int lInSize { get; set; }
        public int lOutSize { get; set; }

        /// <summary>
        /// These are double, while the matching fields of RTTick_28 are int values documented as
        /// x10000.
        /// </summary>
        public double dDelta { get; set; }
        public double dGamma { get; set; }
        public double dTheta { get; set; }
        public double dVega { get; set; }
        public double dRHO { get; set; }
        public double dTheoryPrice { get; set; }
        public double dVolatilityImply { get; set; }

        public double dWBidImplyVolatility { get; set; }
        public double dWAskImplyVolatility { get; set; }

        public int lAvgPrice { get; set; }
        public int lTotalBidContract { get; set; }
        public int lTotalBidSize { get; set; }
        public int lTotalAskContract { get; set; }
        public int lTotalAskSize { get; set; }

        public int lTotalBidMatchTx { get; set; }
        public int lTotalAskMatchTx { get; set; }

        public int lUpVolume { get; set; }
        public int lDownVolume { get; set; }

        public int lTotalTicks { get; set; }
        public int lTotalInTicks { get; set; }
        public int lTotalOutTicks { get; set; }
    }
}

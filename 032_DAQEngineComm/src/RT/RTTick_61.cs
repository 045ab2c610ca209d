/*
 * Holds a per-minute Tick[61] record of stock value, in/out sizes, volatility, average price,
 * volume ratio, tick counts and expected total volume.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[61]
    public class RTTick_61 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }
        public int lMinDeltaTime { get; set; }
        public double dStockValue { get; set; }
        public int lInSize { get; set; }
        public int lOutSize { get; set; }
        public double dVolatility { get; set; }
        public int lAvgPrice { get; set; }
        public int lVolumeRatio { get; set; }
        /// <summary>
        /// Total, in and out tick counters are stored independently; nothing ties them together.
        /// </summary>
        public int lTotalTicks { get; set; }
        public int lTotalInTicks { get; set; }
        public int lTotalOutTicks { get; set; }

        public int lExpectTotalVolume { get; set; }
    }
}

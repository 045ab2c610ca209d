/*
 * Holds a per-minute Tick[62] record with only stock value, average price and total tick count, a
 * subset of RTTick_61.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[62]
    public class RTTick_62 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }
        public int lMinDeltaTime { get; set; }

        public double dStockValue { get; set; }
        public int lAvgPrice { get; set; }
        public int lTotalTicks { get; set; }

    }
}

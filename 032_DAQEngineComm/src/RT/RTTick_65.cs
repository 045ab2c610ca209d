/*
 * Holds a per-minute Tick[65] record: RTTick_60 without dVolatility, keeping the date/time offset
 * and double call/put total volumes.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[65]
    public class RTTick_65 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }
        public int lMinDeltaTime { get; set; }

        public double dCallTotalVolume { get; set; }
        public double dPutTotalVolume { get; set; }

    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[67]
    public class RTTick_67 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }
        /// <summary>
        /// Holds the time part of the delta. The only other data is the average price.
        /// </summary>
        public int lMinDeltaTime { get; set; }
        public int lAvgPrice { get; set; }
    }
}

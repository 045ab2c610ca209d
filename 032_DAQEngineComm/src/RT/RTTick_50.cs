namespace DAQEngineComm.RT
{
    //server name: Tick[50]
    public class RTTick_50 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate;

        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 hhmmssppp)
        /// </summary>
        public int lMinDeltaTime;

        /// <summary>
        /// 這一分鐘包含TICK數的開始Index
        /// </summary>
        public int lMinStartIdx;

        /// <summary>
        /// 這一分鐘包含TICK數的結束Index
        /// </summary>
        public int lMinEndIdx;

        /// <summary>
        /// Open price at the 1st second of the minute 
        /// </summary>
        public int lMinOpen;

        /// <summary>
        /// High price in the minute
        /// </summary>
        public int lMinHigh;

        /// <summary>
        /// Low price in the minute
        /// </summary>
        public int lMinLow;

        /// <summary>
        /// Close price at the end of the minute
        /// </summary>
        public int lMinClose;

        /// <summary>
        /// Accumulated volume in the minute
        /// </summary>
        public int lMinVolume;

        /// <summary>
        /// Odd volume in the minute
        /// </summary>
        public int lMinOddVolume;

        /// <summary>
        /// Accumulated volume 
        /// </summary>
        public int lMinTotalVolume;

        /// <summary>
        /// Accumulated odd volume 
        /// </summary>
        public int lMinOddTotalVolume;

        /// <summary>
        /// Flag if the minute interval is missing.
        /// 0: normal, 1: pre-nomalize min bar, 2: normalized min bar, 3: indexmap min bar
        /// </summary>
        public char cMinIntervalFlag;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[74]
    public class RTTick_74 : RTTickBase_Timebase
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
        /// 開盤
        /// </summary>
        public double dMinOpen;

        /// <summary>
        /// 一分鐘最高價（奇數成交也會RESPONSE）
        /// </summary>
        public double dMinHigh;

        /// <summary>
        /// 一分鐘最低價（奇數成交也會RESPONSE）
        /// </summary>
        public double dMinLow;

        /// <summary>
        /// 收盤
        /// </summary>
        public double dMinClose;

        /// <summary>
        /// 一分鐘內總成交量
        /// </summary>
        public int lMinVolume;

        /// <summary>
        /// 最後一次總成交量
        /// </summary>
        public int lMinTotalVolume;

        /// <summary>
        /// Flag if the minute interval is missing.
        /// 0: normal, 1: pre-nomalize min bar, 2: normalized min bar, 3: indexmap min bar
        /// </summary>
        public char cMinIntervalFlag;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[70]
    public class RTTick_70 : RTTickBase_Timebase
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
        /// 61/65不支援 pts上次的一般盤詢價(使用lMinClose)
        /// </summary>
        public int lMinOpen;

        /// <summary>
        /// 一分鐘最高價（奇數成交也會RESPONSE） 
        /// </summary>
        public int lMinHigh;

        /// <summary>
        /// 一分鐘最低價（奇數成交也會RESPONSE） 
        /// </summary>
        public int lMinLow;

        /// <summary>
        /// 61/65不支援 VIX 盤後詢價
        /// </summary>
        public int lMinClose;

        /// <summary>
        /// 一分鐘內總成交量
        /// </summary>
        public int lMinVolume;

        /// <summary>
        /// 一分鐘零股總成交量
        /// </summary>
        public int lMinOddVolume;

        /// <summary>
        /// 最後一次總成交量
        /// </summary>
        public int lMinTotalVolume;

        /// <summary>
        /// 最後一次零股總成交量
        /// </summary>
        public int lMinOddTotalVolume;

        /// <summary>
        /// 價差
        /// </summary>
        public int lMinBaseDiff;

        /// <summary>
        /// Start and end indexes into the index map. They sit next to lMinStartIdx and lMinEndIdx
        /// and are used for index-map minute bars.
        /// </summary>
        public int lMinMapStartIdx;
        public int lMinMapEndIdx;
    }
}

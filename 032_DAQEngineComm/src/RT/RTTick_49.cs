namespace DAQEngineComm.RT
{
    //server name: Tick[49]
    public class RTTick_49 : RTTickBase_Timebase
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
        /// VIX 一般盤詢價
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
        /// VIX 盤後詢價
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
        /// Base diff at closing time
        /// </summary>
        public int lMinBaseDiff;
    }
}

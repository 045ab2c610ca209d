namespace DAQEngineComm.RT
{
    //server name: Tick[73]
    public class RTTick_73 : RTTickBase_Timebase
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
        /// Base difference for the minute, kept as an int while the OHLC values in this record are
        /// doubles.
        /// </summary>
        public int lMinBaseDiff;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[26]
    public class RTTick_26 : RTTick_1
    {
        /// <summary>
        /// 商品代碼
        /// </summary>
        public string sSymbolID;

        /// <summary>
        /// 昨日收盤
        /// </summary>
        public int lPreClose;

        /// <summary>
        /// 昨日總成交口数
        /// </summary>
        public int lPreTotalVolume;
    }
}

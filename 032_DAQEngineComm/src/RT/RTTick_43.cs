namespace DAQEngineComm.RT
{
    //server name: Tick[43]
    public class RTTick_43 : RTTickBase_NonTimebase
    {
        /// <summary>
        /// 複式單代碼
        /// </summary>
        public string sProdID;

        /// <summary>
        /// 子商品委託價格 x10000
        /// </summary>
        public int lPrice;

        /// <summary>
        /// 委買賣別
        /// </summary>
        public char cBidAskType;

        /// <summary>
        /// 子商品ID
        /// </summary>
        public int lLegID;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[27]
    public class RTTick_27 : RTTickBase_NonTimebase
    {
        /// <summary>
        /// 委買賣別
        /// </summary>
        public char cBidAskType;

        /// <summary>
        /// 中盤報價商ID
        /// </summary>
        public string sBrokerID;

        /// <summary>
        /// 委託價格
        /// </summary>
        public int lPrice;

        /// <summary>
        /// 中盤報價商 委託量
        /// </summary>
        public int lBrokerSize;
    }
}

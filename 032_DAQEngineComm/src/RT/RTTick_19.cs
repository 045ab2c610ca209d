namespace DAQEngineComm.RT
{
    //server name: Tick[19]
    public class RTTick_19 : RTTickBase_NonTimebase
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
        /// 中盤報價商 委託量
        /// </summary>
        public int lBrokerSize;

        /// <summary>
        /// 零股量
        /// </summary>
        public int lOddVolume;
    }
}

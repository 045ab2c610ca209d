namespace DAQEngineComm.RT
{
    //server name: Tick[33]
    public class RTTick_33 : RTTick_PVT
    {
        /// <summary>
        /// 買價
        /// </summary>
        public int lBid;

        /// <summary>
        /// 賣價
        /// </summary>
        public int lAsk;

        /// <summary>
        /// 內外盤別
        /// </summary>
        public char cInOut;

        /// <summary>
        /// 內外盤價差 用來標示內外盤別之價差 如買價賣價無顯示
        /// </summary>
        public int lRS;

        /// <summary>
        /// 成交型態
        /// </summary>
        public char cType;

        /// <summary>
        /// 成交對應總量之最後筆之magic number
        /// </summary>
        public int lLastIndex;
    }
}

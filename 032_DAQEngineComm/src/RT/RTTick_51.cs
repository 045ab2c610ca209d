namespace DAQEngineComm.RT
{
    //server name: Tick[51]
    public class RTTick_51 : RTTick_PVT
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
        /// Same layout as Tick[23] up to the ask price, then the product code and base difference
        /// sit before the in/out flag.
        /// </summary>
        public string sProdID;
        public int lBaseDif;

        /// <summary>
        /// 內外盤別
        /// </summary>
        public char cInOut;
    }
}

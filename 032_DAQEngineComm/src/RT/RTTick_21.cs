namespace DAQEngineComm.RT
{
    //server name: Tick[21]
    public class RTTick_21 : RTTick_PVT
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
        /// 與上筆Tick_PVT價格之差 (價格漲跌)
        /// </summary>
        public int lBaseDif;	// Base diff between Bid-Ask and prev time's Close
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[24]
    public class RTTick_24 : RTTick_PVT
    {
        /// <summary>
        /// 委託買進價格
        /// </summary>
        public int lBid;

        /// <summary>
        /// 委託賣出價格
        /// </summary>
        public int lAsk;

        /// <summary>
        /// 券商代號
        /// </summary>
        public string sContributor;
    }
}

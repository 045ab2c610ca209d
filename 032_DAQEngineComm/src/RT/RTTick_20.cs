namespace DAQEngineComm.RT
{
    //server name: Tick[20]
    public class RTTick_20 : RTTickBase_Timebase
    {
        /// <summary>
        /// 買進委託口數
        /// </summary>
        public int lBidContract;

        /// <summary>
        /// 賣出委託口數
        /// </summary>
        public int lAskContract;
    }
}

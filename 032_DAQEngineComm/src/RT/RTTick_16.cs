namespace DAQEngineComm.RT
{
    //server name: Tick[16]
    public class RTTick_16 : RTTickBase_Timebase
    {
        /// <summary>
        /// 總委託買進筆數
        /// </summary>
        public int lTotalBidContract;

        /// <summary>
        /// 總委託買進口數
        /// </summary>
        public int lTotalBidSize;

        /// <summary>
        /// 總委託賣出筆數
        /// </summary>
        public int lTotalAskContract;

        /// <summary>
        /// 總委託賣出口數
        /// </summary>
        public int lTotalAskSize;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[36]
    public class RTTick_36 : RTTick_35
    {
        /// <summary>
        /// 揭示量
        /// </summary>
        public int lBidVolume;

        /// <summary>
        /// 總委託/界限價格
        /// </summary>
        public int lValue;

        /// <summary>
        /// 若為總委託則為總委託量  否則為0
        /// </summary>
        public int lValueSize;
    }
}

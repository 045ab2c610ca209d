namespace DAQEngineComm.RT
{
    //server name: Tick[38]
    public class RTTick_38 : RTTick_35
    {
        /// <summary>
        /// 回報時間
        /// </summary>
        public int lRecallTime;

        /// <summary>
        /// 委託時間
        /// </summary>
        public int lEntrustTime;

        /// <summary>
        /// 委託價格 /* x10000*/
        /// </summary>
        public int lPrice;
    }
}

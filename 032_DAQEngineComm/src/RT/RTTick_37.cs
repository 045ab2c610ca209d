namespace DAQEngineComm.RT
{
    //server name: Tick[37]
    public class RTTick_37 : RTTick_35
    {
        /// <summary>
        /// 委託/撤銷 筆數
        /// </summary>
        public int lCount;
    }
}

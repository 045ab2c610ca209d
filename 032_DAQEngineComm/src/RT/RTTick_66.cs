namespace DAQEngineComm.RT
{
    //server name: Tick[66]
    public class RTTick_66 : RTTickBase_Timebase
    {
        /// <summary>
        /// 資料識別碼(6碼)
        /// </summary>
        public string sGUID { get; set; }
    }
}

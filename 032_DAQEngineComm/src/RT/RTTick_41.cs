namespace DAQEngineComm.RT
{
    //server name: Tick[41]
    public class RTTick_41 : RTTickBase_Timebase
    {
        /// <summary>
        /// 台指VIX (x10000)
        /// </summary>
        public int lVIX;
    }
}

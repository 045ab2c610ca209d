namespace DAQEngineComm.RT
{
    //server name: Tick[40]
    public class RTTick_40 : RTTick_PVT
    {
        /// <summary>
        /// 內外盤別
        /// </summary>
        public char cInOut;
    }
}

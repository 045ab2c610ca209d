namespace DAQEngineComm.RT
{
    //server name: Tick[17]
    public class RTTick_17 : RTTickBase_Timebase
    {
        /// <summary>
        /// 上漲家數
        /// </summary>
        public short nUpStk;

        /// <summary>
        /// 平盤家數
        /// </summary>
        public short nEqualStk;

        /// <summary>
        /// 下跌家數
        /// </summary>
        public short nDownStk;
    }
}

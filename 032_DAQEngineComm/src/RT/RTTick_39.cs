namespace DAQEngineComm.RT
{
    //server name: Tick[39]
    public class RTTick_39 : RTTick_PVT
    {
        /// <summary>
        /// 內外盤別
        /// </summary>
        public char cInOut;

        /// <summary>
        /// 造市者成交口數
        /// </summary>
        public int lTotalMakeSize;

        /// <summary>
        /// 內外盤價差 用來標示內外盤別之價差 如買價賣價無顯示
        /// </summary>
        public int lRS;
    }
}

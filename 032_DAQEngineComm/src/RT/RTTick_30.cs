namespace DAQEngineComm.RT
{
    //server name: Tick[30]
    public class RTTick_30 : RTTickBase_Timebase
    {
        /// <summary>
        /// 運算波動率用的CALL個數
        /// </summary>
        public int lHighCount;

        /// <summary>
        /// 運算波動率用的PUT個數
        /// </summary>
        public int lLowCount;
    }
}

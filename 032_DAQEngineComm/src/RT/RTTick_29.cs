namespace DAQEngineComm.RT
{
    //server name: Tick[29]
    public class RTTick_29 : RTTickBase_Timebase
    {
        /// <summary>
        /// 波動度 (x10000)
        /// </summary>
        public int lVolatility;

        /// <summary>
        /// 波動度差
        /// </summary>
        public int lRatioVol;

        /// <summary>
        /// 隱含波動率值(買價&賣價的平均) (x10000)
        /// </summary>
        public int lImplyVola;
    }
}

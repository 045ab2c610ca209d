namespace DAQEngineComm.RT
{
    //server name: Tick[28]
    public class RTTick_28 : RTTickBase_Timebase
    {
        /// <summary>
        /// Delta (x10000)
        /// </summary>
        public int lDelta;

        /// <summary>
        /// Gamma (x10000)
        /// </summary>
        public int lGamma;

        /// <summary>
        /// Theta (x10000)
        /// </summary>
        public int lTheta;

        /// <summary>
        /// Vega (x10000)
        /// </summary>
        public int lVega;

        /// <summary>
        /// 隱含波動率值(買價&賣價的平均) (x10000)
        /// </summary>
        public int lVolatilityImply;

        /// <summary>
        /// 理論價格 (x10000)
        /// </summary>
        public int lTheoryPrice;

        /// <summary>
        /// RHO (x10000)
        /// </summary>
        public int lRHO;

        /// <summary>
        /// 歷史波動度 (x10000)
        /// </summary>
        public int lProbVolatility;

        /// <summary>
        /// 計算歷史波動度的Bar數
        /// </summary>
        public int lProbVolatilityImply;

        /// <summary>
        /// 時間價值 (x10000)
        /// </summary>
        public int lTimeValue;
    }
}

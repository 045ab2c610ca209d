namespace DAQEngineComm.RT
{
    //server name: Tick[46]
    public class RTTick_46 : RTTick_PVT
    {
        /// <summary>
        /// 歷史波動度為BAR數
        /// SymbolID為Empty時，表示運算至到期日
        /// </summary>
        public string sSymbolID;

        /// <summary>
        /// 價格變動比例 * / x10000
        /// </summary>
        public int lPriceChangeRatio;

        /// <summary>
        /// 單位市值漲跌幅  / X10000
        /// </summary>
        public int lSingleValue;

        /// <summary>
        /// 內外價比  x10000
        /// </summary>
        public int lWInOutRatio;

        /// <summary>
        /// 槓桿比率  x10000
        /// </summary>
        public int lWLeverRatio;

        /// <summary>
        /// 隱含波動率  x10000
        /// </summary>
        public int lVolatilityImply;

        /// <summary>
        /// 評估報酬率 x10000
        /// </summary>
        public int lEstimatedRate;

        /// <summary>
        /// 委託買賣別
        /// </summary>
        public char cInOut;
    }
}

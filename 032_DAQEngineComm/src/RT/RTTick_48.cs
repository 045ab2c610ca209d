namespace DAQEngineComm.RT
{
    //server name: Tick[48]
    public class RTTick_48 : RTTickBase_NonTimebase
    {
        /// <summary>
        /// 指數多方 剩餘有效成本(以結算價 計算)    X10000
        /// </summary>
        public int lLTradeValue_Long;

        /// <summary>
        /// 指數多方 剩餘有效成本值比率(以結算價 計算)  X10000 
        /// </summary>
        public int lLTradeRatio_Long;

        /// <summary>
        /// 指數多方 剩餘有效成本值(以結算價 計算) X10000
        /// </summary>
        public int lLTradeValue_Short;

        /// <summary>
        /// 指數多方 剩餘有效成本值比率(以結算價 計算) X10000
        /// </summary>
        public int lLTradeRatio_Short;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[42]
    public class RTTick_42 : RTTick_PV
    {
        /// <summary>
        /// 複式單代碼
        /// </summary>
        public string sProdID;

        /// <summary>
        /// 子商品ID
        /// </summary>
        public int lLegID;

        /// <summary>
        /// 成交對應類型
        /// </summary>
        public char cType;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[45]
    public class RTTick_45 : RTTick_1
    {
        /// <summary>
        /// 委託買方 成交筆數
        /// </summary>
        public int lTotalBidMatchTx;

        /// <summary>
        /// 委託賣方 成交筆數
        /// </summary>
        public int lTotalAskMatchTx;

        /// <summary>
        /// 日期 格式: yyyyMMdd
        /// </summary>
        public int lDate;

        /// <summary>
        /// 微秒   //時間格式 xxhhmmsspppppp
        /// </summary>
        public int lMicroSecond;
    }
}

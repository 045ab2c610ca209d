namespace DAQEngineComm.RT
{
    //server name: Tick[44]
    public class RTTick_44 : RTTick_PVT
    {
        /// <summary>
        /// 買價
        /// </summary>
        public int lBid;

        /// <summary>
        /// 賣價
        /// </summary>
        public int lAsk;

        /// <summary>
        /// 買賣價之間之間距
        /// </summary>
        public int lBaseDif;

        /// <summary>
        /// 內外盤別
        /// </summary>
        public char cInOut;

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

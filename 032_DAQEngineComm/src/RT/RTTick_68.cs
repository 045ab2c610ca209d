namespace DAQEngineComm.RT
{
    //server name: Tick[68]
    public class RTTick_68 : RTTick_PVT
    {
        /// <summary>
        /// 買價
        /// </summary>
        public int lBid { get; set; }

        /// <summary>
        /// 賣價
        /// </summary>
        public int lAsk { get; set; }

        /// <summary>
        /// 內外盤別
        /// </summary>
        public char cInOut { get; set; }
        
        /// <summary>
        /// 與上筆Tick_PV價格之差
        /// </summary>
        public int lBaseDif { get; set; }	// Base diff between Bid-Ask and prev time's Close
    
        /// <summary>
        /// 造市者報價對會記錄 char[0]:買方，char[1]:賣方
        /// </summary>
        public char cTickInfoFlag { get; set; }

        /// <summary>
        /// 微秒 時間格式 xxhhmmsspppppp
        /// </summary>
        public int lMicroSecond { get; set; }
    }
}

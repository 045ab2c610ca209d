namespace DAQEngineComm.RT
{
    //server name: Tick[47]
    public class RTTick_47 : RTTick_PVT
    {
        /// <summary>
        /// sSymbolID
        /// SymbolID = "" 計算到期日
        /// SymbolID = "Settlement" 計算結算日
        /// SymbolID = "realTradeLast"計算現貨成交均價
        /// SymbolID = "realTradeEntry"計算現貨委託均價
        /// SymbolID = "realTradeBid"計算現貨買進均價
        /// SymbolID = "realTradeAsk"計算現貨賣出均價
        /// SymbolID = "futTradeLast"計算期貨成交均價
        /// SymbolID = "futTradeEntry"計算期貨委託均價
        /// SymbolID = "futTradeBid"計算期貨買進均價
        /// SymbolID = "futTradeAsk"計算期貨賣出均價
        /// </summary>
        public string sSymbolID;

        /// <summary>
        /// 價格變動比例 * / x10000
        /// </summary>
        public int lPriceChangeRatio;

        /// <summary>
        /// 計算成本公式1 / x10000
        /// </summary>
        public int lLTradeValue_ShortLong;

        /// <summary>
        /// 計算成本公式2 /x10000
        /// </summary>
        public int lLTradeValue_ShortShort;
    }
}

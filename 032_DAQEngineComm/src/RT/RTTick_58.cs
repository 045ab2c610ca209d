/*
 * Holds one per-minute Tick[58] record: in/out sizes, base difference, average price, order-book
 * totals, bid/ask match counts, up/down volume and tick counts, all plain auto-properties.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[58]
    public class RTTick_58 : RTTickBase_Timebase
    {
        /// <summary>
        /// 期貨一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }
        /// <summary>
        /// Time half of the minute offset pair; the same field in RTTick_55 is documented as
        /// hhmmssppp.
        /// </summary>
        public int lMinDeltaTime { get; set; }

        public int lInSize { get; set; }
        public int lOutSize { get; set; }
        public double dBaseDif { get; set; }
        public int lAvgPrice { get; set; }

        public int lTotalBidContract { get; set; }
        public int lTotalBidSize { get; set; }
        public int lTotalAskContract { get; set; }
        public int lTotalAskSize { get; set; }

        public int lTotalBidMatchTx { get; set; }
        public int lTotalAskMatchTx { get; set; }

        public int lUpVolume { get; set; }
        public int lDownVolume { get; set; }

        public int lTotalTicks { get; set; }
        public int lTotalInTicks { get; set; }
        public int lTotalOutTicks { get; set; }
    }
}

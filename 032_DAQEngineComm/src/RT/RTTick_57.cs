/*
 * Holds one per-minute Tick[57] record with the same members as RTTick_56 except
 * lExpectTotalVolume, dBaseDif and the lTotalBid/Ask and lTotalMake counters. It stays a plain set
 * of auto-properties on RTTickBase_Timebase with no logic.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[57]
    public class RTTick_57 : RTTickBase_Timebase
    {
        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate { get; set; }

        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 hhmmssppp)
        /// </summary>
        public int lMinDeltaTime { get; set; }
        
        public double dStockValue { get; set; }
        public int lInSize { get; set; }
        public int lOutSize { get; set; }
        public double dVolatility { get; set; }
        public int lAvgPrice { get; set; }

        /// <summary>
        /// Short counters cap at 32767, unlike the int volume fields.
        /// </summary>
        public short nUpStk { get; set; }
        public short nDownStk { get; set; }
        public short nUpLimitStk { get; set; }
        public short nDownLimitStk { get; set; }
        public int lUpVolume { get; set; }
        public int lDownVolume { get; set; }
        public short nInNo { get; set; }
        public short nOutNo { get; set; }

        /// <summary>
        /// Only Out/In values are kept per XL, L, M, S and A group; volumes and tick counts for
        /// these groups are not carried here.
        /// </summary>
        public double dXLOrderOutValue { get; set; }
        public double dXLOrderInValue { get; set; }
        public double dLOrderOutValue { get; set; }
        public double dLOrderInValue { get; set; }
        public double dMOrderOutValue { get; set; }
        public double dMOrderInValue { get; set; }
        public double dSOrderOutValue { get; set; }
        public double dSOrderInValue { get; set; }

        public double dAOrderOutValue { get; set; }
        public double dAOrderInValue { get; set; }
    }
}

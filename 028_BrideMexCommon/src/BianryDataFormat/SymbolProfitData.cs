using System.Runtime.InteropServices;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SymbolProfitData
    {
        /// <summary>
        /// The record is 144 bytes with no padding: 40 + 20 + 6×4 + 2×8 + 16 + 2×4 + 2×8 + 4. Field
        /// order fixes every offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string StrategyID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string SymbolID;
        public int LotMultiplier;
        public int QuantityBought;
        public int QuantitySold;
        public int QuantityBuying;
        public int QuantitySelling;
        public int InitPosition;
        public double InitPositionPrice;
        public double InitPositionFee;
        /// <summary>
        /// decimal marshals as a 16-byte DECIMAL, unlike the 8-byte doubles around it.
        /// </summary>
        public decimal HistoryProfit;
        public int Position;
        public int RealtimeFilled;
        public double TotalProfit;
        public double SectionCProfit;
        public int DealCount;
    }
}

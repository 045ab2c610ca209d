using System.Runtime.InteropServices;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct StrategyStatement
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string StrategyID;
        public decimal TotalProfit;
        public decimal SectionCProfit;
        public long PositionCount_Long;
        public long PositionAmount_Long;
        public long PositionAmount_Short;
        public long PositionCount_Short;
        public int QuantityBought;
        public int QuantitySold;
        public int SymbolProfitCount;
    }
}

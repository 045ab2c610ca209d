using System.Runtime.InteropServices;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SymbolStatementData
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string StrategyID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string SymbolID;
        public int Position;
        public double AveragePrice;
    }
}

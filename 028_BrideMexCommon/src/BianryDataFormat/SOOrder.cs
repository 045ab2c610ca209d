using System.Runtime.InteropServices;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SOOrder
    {
        public int BS;
        public int Line;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Label;
        public int P0;
        public int P1;
        public int Filled;
        public double BuyPrice;
        public int BuyPriceMode;
        public double SellPrice;
        public int SellPriceMode;
    }
}

using System.Runtime.InteropServices;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SymbolStop
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Cause;
    }
}

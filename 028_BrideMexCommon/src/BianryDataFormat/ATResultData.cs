using System.Runtime.InteropServices;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct ATResultData
    {
        /// <summary>
        /// With Pack = 1 there is no padding, so the record is 103 bytes: 4 + 40 + 20 + 32 + 4 + 1
        /// + 1 + 1.
        /// </summary>
        public int ActionType;
        /// <summary>
        /// SizeConst includes the terminating null, so at most 39 characters fit; longer text is
        /// truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string StrategyID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string SymbolID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string TriggerTime;
        public int EventSerialID;
        /// <summary>
        /// I1 makes each bool one byte, whereas the default bool marshalling uses four.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool HasTriggerInfo;
        [MarshalAs(UnmanagedType.I1)]
        public bool HasSymbolStatementData;
        [MarshalAs(UnmanagedType.I1)]
        public bool HasStrategyStatement;
    }
}

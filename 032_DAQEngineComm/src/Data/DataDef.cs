using System;
using System.Runtime.InteropServices;
using DAQEngineComm.RT;

namespace DAQEngineComm.Data
{
    // Records the data engine sends in its symbol-cache and history replies. They are read with
    // NetworkUtil.Deserialize/DeserializeArray, so each is laid out back to back with no padding.

    /// <summary>
    /// One exchange of Symbol_ListAllExchanges: its numeric ID and two-letter code ("TW").
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct ExchInfo
    {
        public int nExchID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.ExchCodeLength + 2)]
        public string sCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolNameLength)]
        public string sName;
    }

    /// <summary>
    /// One group (root group, sub group or child) of the group tree.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct GroupFields
    {
        public int nGroupType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolIDLength)]
        public string sGroupID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolNameLength)]
        public string sName;
    }

    /// <summary>
    /// Identity of one symbol: full ID "keyword.exchcode" ("2330.TW"), name, type and exchange.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SymbolInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolFullIDLength + 1)]
        public string sID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolNameLength)]
        public string sName;
        public int nSymbolType;
        public int nExchID;
    }

    /// <summary>
    /// Symbol_FindSymbols record: the symbol and its quote attributes (decimal places of prices).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SymbolInfo_QuoteFields
    {
        public SymbolInfo SymInfo;
        public int nDP;
    }

    /// <summary>
    /// Symbol_SearchSymbols_SearchInfo record: one symbol the keyword matched and its trade code
    /// (the ID without the exchange, "2330").
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SearchInfo
    {
        public SymbolInfo SymInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolIDLength)]
        public string sTradeID;
    }

    /// <summary>
    /// Symbol_SearchSymbols_SymbolGroup reply: counts and the text body as sent.
    /// </summary>
    public struct Data_SearchSymbols
    {
        public int nSymbolGroupCount;
        public int nGroupIDNamePairCount;
        public uint lDataLen;
        public string sData;
    }

    /// <summary>
    /// Head of a day/week/month history reply (KData_DWM); RecordCount records follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct HistHeader_DWM
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JDDef.SymbolFullIDLength + 1)]
        public string sID;
        public int nFreq;
        public int nDP;
        public int RecordCount;

        public override string ToString()
        {
            return string.Format("ID={0} Freq={1} DP={2} Count={3};", sID, nFreq, nDP, RecordCount);
        }
    }

    /// <summary>
    /// One day/week/month bar; prices are integers scaled by the header's decimal places.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HistRecord_DWM
    {
        public int nDate;
        public int lOpen;
        public int lHigh;
        public int lLow;
        public int lClose;
        public int lVolume;

        public override string ToString()
        {
            return string.Format("Date={0} O={1} H={2} L={3} C={4} V={5};", nDate, lOpen, lHigh, lLow, lClose, lVolume);
        }
    }
}

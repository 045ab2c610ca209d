namespace DAQEngineComm.RT
{
    /// <summary>
    /// JS Definition
    /// </summary>
    internal static class JDDef
    {
        /// <summary>
        /// These are ushort constants, so any derived expression must stay within 0..65535 or it
        /// will not compile as a constant.
        /// </summary>
        public const ushort MaxHeaderType = 24;     // Max header types
        public const ushort MaxTick = 24;           // Max ticks per packet
        public const ushort MaxFixPage = 2;         // Max fixed pages
        /// <summary>
        /// Indexes from this value upward are treated as fixed pages; with MaxFixPage at 2, the
        /// fixed-page indexes are 100 and 101.
        /// </summary>
        public const ushort FixPage_StartIdx = 100; // Fix page start index
        public const ushort MaxOffsetLen = 128;     // Offset data length


        /// <summary>
        /// Derived value: with MaxHeaderType at 24 this is 24 * 2 + 21 = 69, so changing
        /// MaxHeaderType also changes the number of detail tick types.
        /// </summary>
        public const ushort MaxTickType = MaxHeaderType * 2 + 21;  // Max detail ticks
        public const ushort MaxFixPageType = 2;    // Max fixed pages

        public const ushort BrokerIDLength = 12;      // Product code
        public const ushort MaxNewsHeaderType = 2;   // Max number of news header types
        public const ushort MaxNewsTickType = 3;

        public const ushort SymbolIDLength = 16;   // Symbol ID
        public const ushort SymbolNameLength = 48; // Symbol Name
        public const ushort ExchCodeLength = 2;     // Exchange code
        /// <summary>
        /// 19 equals SymbolIDLength (16) + ExchCodeLength (2) + 1, so keep it in step with those
        /// two lengths.
        /// </summary>
        public const ushort SymbolFullIDLength = 19;
        public const ushort ReportLength = 64;
        public const ushort InfoLength = 32;       // Contract information length
        public const ushort MaxRule = 16;       // Maximum number of rules

        public const ushort FieldNameLength = 24;      // Field name length
        public const ushort NewsProviderLength = 6;   // News source length
        public const ushort NewsDateLength = 8;   // Date length
        public const ushort NewsTimeLength = 6;   // Time length
        public const ushort HeadlineLength = 120; // Headline length
        public const ushort ReporterLength = 32;   // Reporter length
        public const ushort RelatedStocks = 100; // Maximum number of related stocks
        public const ushort Categories = 10;  // Maximum number of categories
        public const ushort CategoryLength = 12; // Category string length
        public const ushort FragmentLength = 512; // News content length
        public const ushort ContributorLength = 4;
        public const ushort AreaLength = 4;
        public const ushort PosLength = 64;
        public const ushort OptKeyLength = 6;
        public const ushort NewsGUIDLength = 36;

        public const ushort DASNameLength = 64; // Name of RT
        public const ushort ServerIPLength = 128; // RT host IP
        public const ushort MsgParamLength = 32;
        /// <summary>
        /// At 3072 this is the largest length here besides ParamLen, 2048.
        /// </summary>
        public const ushort NotifyParamLength = 3072;
        public const ushort ExtendAttrLength = 128;
        public const ushort MaxSymbolChangeItems = 10;
        public const ushort MaxFramSTAT = 10;
        public const ushort TAParamLength = 20;
        public const ushort FNameLen = 64;
        public const ushort SNameLen = 48;
        public const ushort RTNameLen = 32;
        public const ushort EXIDCount = 2;
        public const ushort XMLCACHDAYS = 7;
        public const ushort DateLen = 8;
        public const ushort TimeLen = 6;
        public const ushort TypeLen = 16;
        public const ushort ParamLen = 2048;
        public const ushort Volatitlity2Len = 16;
        public const ushort SerialLength = 13;
        public const ushort ExchTitle = 128;
        public const ushort AuthDateTimeLength = 12;
        public const ushort StragegyLength = 36;
    }

    /// <summary>
    /// FRTS exchange definition
    /// </summary>
    public enum RTExchID
    {
        Exch_TW = 1,
        Exch_TE = 2,
        Exch_TF = 3,
        Exch_SG = 4,
        Exch_FX = 5,
        Exch_FS = 6,
        Exch_HK = 7,
        Exch_SH = 8,
        Exch_SZ = 9,
        Exch_KS = 10,
        Exch_JP = 11,
        Exch_US = 12,
        Exch_WS = 13,
        Exch_DJ = 17,
        Exch_CS = 18,
        Exch_SJ = 19,
        Exch_NQ = 20,
        Exch_LN = 21,
        Exch_GE = 22,
        Exch_ST = 23,
        Exch_CB = 25,
        Exch_SF = 31,
        Exch_DF = 32,
        Exch_CF = 33,
        Exch_FF = 34,
        Exch_GF = 35,
        /// <summary>
        /// The numeric values are not contiguous and are not in declaration order, so never iterate
        /// by range or assume value order; the gaps have no members.
        /// </summary>
        Exch_HK2 = 57,
        Exch_US2 = 62,
        Exch_US3 = 72,
        Exch_FX2 = 55,
        Exch_FS2 = 56,
        Exch_FS3 = 76,
        Exch_SH2 = 58,
        Exch_SZ2 = 59,
        Exch_CB2 = 75,
    };
}

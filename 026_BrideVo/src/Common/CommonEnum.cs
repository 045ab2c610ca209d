namespace BrideVo.Common
{

    #region EL Precision
    /// <summary>
    /// Numeric precision for script values; only the range from -1 to 4 is named here, and -1
    /// leaves the choice of digits to the runtime.
    /// </summary>
    public enum ELPrecision
    {
        NoSpecify          = -1,            //Don't specify EL numeric precision ,XS'EL system will handle it automatically. 
        Min                = 0,             //Specify EL Precision the smallest unit is 0 digits after the decimal point.
        Max                = 4              //Specify EL Precision the biggest unit is 4 digits after the decimal point.
    }

    /// <summary>
    /// Backed by uint so that the top bit can be used as a flag without the value turning negative.
    /// </summary>
    public enum SpecialValue : uint
    {
        None     = 0,          //Default to 0.
        /// <summary>
        /// Only bit 31 is set (0x80000000), so the flag can be tested with a mask and does not
        /// clash with values held in the low 31 bits.
        /// </summary>
        Invalid  = (1u << 31)  //Invalid number or string.
    }
    #endregion


    /// <summary>
    /// soure code status alias name
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// 正常可编辑
        /// </summary>
        Normal          = 0,
        /// <summary>
        /// 只可读
        /// </summary>
        ReadOnly        = 1,
        /// <summary>
        /// 可读
        /// </summary>
        SourceCodeReadable = 2,
        /// <summary>
        /// 未生成动态链接库
        /// </summary>
        DllNone         = 16,
        /// <summary>
        /// 动态链接库已生成但有更新
        /// </summary>
        DllDirty        = 32,
        /// <summary>
        /// 动态链接库已生成
        /// </summary>
        DllOK           = 64,
    };


    /// <summary>
    /// Category of a data field, which IDependentGraph.FieldPriority uses to order builds.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None             =  0,

        /// <summary>
        /// 行情
        /// </summary>
        Quote            =  1,  

        /// <summary>
        /// 历史
        /// </summary>
        Hist             =  2,

        /// <summary>
        /// 技术指标
        /// </summary>
        TA               =  3,

        /// <summary>
        /// 过滤条件
        /// </summary>
        Filter           =  4,

        /// <summary>
        /// 基本面
        /// </summary>
        BS               =  5,

        /// <summary>
        /// 科学计算字段
        /// </summary>
        SIF              =  6,

        // Spellings used by the parser's nodes.
        QUOTE = Quote, FIELD = Hist, DEFINE = TA, BRICK = BS, SymbolInfo = SIF, Symbol = SIF,
        /// <summary>K-bar data: no member above.</summary>
        KData = 7
    };

    /// <summary>
    /// FirstCall
    /// </summary>
    public enum FirstCallType
    {
        /// <summary>
        /// These members count up from zero rather than using separate bits, so they cannot be
        /// combined as flags.
        /// </summary>
        FirstCallType_Default               = 0x00,

        FirstCallType_Realtime              = 0x01,

        FirstCallType_Date                  = 0x02,
        
        FirstCallType_Bar                   = 0x03,

        FirstCallType_RealBar               = 0x04
    }


    /// <summary>
    /// How a script parameter is shown for editing; DependParam marks a parameter whose choices
    /// depend on another parameter.
    /// </summary>
    public enum UIType
    {
        None                = 0,
        EditBox             = 1,
        ComboBox            = 2,
        DependParam         = 3,
    }

    public enum ListType
    {
        None = 0,
        Component = 1,
        Warrant = 2,
        Future = 3,
        ConvertBond = 4,
        Option = 5,
        CB = ConvertBond,
        COMPONENT = Component,
        WARRANT = Warrant,
        FUTURE = Future,
        OPTION = Option,
    };

    /// <summary>
    /// Lower-case names are kept as they are, since desc is 0 and is therefore the default value.
    /// </summary>
    public enum OrderBy
    {
        desc  = 0,
        asc   = 1,
        OrderByDesc = desc,
        OrderByAsc = asc,
    };

    /// <summary>
    /// The mode a function tracker runs under, taken from IFunctionTracker.Mode.
    /// </summary>
    public enum EngineMode
    {
        None                    = 0,
        BackTest                = 1,
        Filter                  = 2,
        Backtest                = BackTest,
    };

    public enum XSGroup
    {
        None                        = (0),

        Revenue                     = (1),

        FinancialState              = (2),

        Accumulation                = (3),

        Final                       = (4),

        Other                       = (5),

        Depository                  = (6),

        Insider                     = (7),

        HoldingByFunds              = (8),

        _13FHoldings                = (9),

        EPSForecast                 = (10),

        Recommendation              = (11),

        Dividend                    = (12),

        ReportedInvestorConference  = (13),               
    }


    /// <summary>
    /// Keys of runtime information items; the trailing comment on each one gives the value's type
    /// and its meaning.
    /// </summary>
    public enum InfoType
    {
        InfoType_Instance           = (1),   //int  1 Single Mode 3 Protect Mode

        InfoType_CalcMode           = (2),   //int  0 Fixed 1 Incremental 2 OnlyKLine

        InfoType_IsRealTime         = (3),   //int  0 History 1 RealTime

        InfoType_FilterMode         = (4),   //int  0 Normal Filter 1 CombinselPart

        InfoType_TradeMode          = (5),   //int  0 CANAUS 1 TAIWAN 2 HongKong

        InfoType_AT_EnableTrade     = (6),   //int  0 Disable Auto Trade 1 Enable Auto Trade

        InfoType_AT_BID             = (7),   //string Broker ID 

        InfoType_AT_AccType         = (8),   //int  0 Simulate 1 Real

        InfoType_AT_AID             = (9),   //string Account ID

        InfoType_TDCC_Mode          = (10),  // true TDCC 運算( 時間是切跟 TDCC 上一棒的時間 ), false K-Line 運算( 時間是切跟 K 棒一樣的時間 )

        InfoType_IsTimerMode        = (11)  // 區分是否是以Timer方式運行公式
    };

    /// <summary>
    /// The values are not in time order: the 2, 3, 20 and 45 minute frequencies and the longer
    /// intraday ones were added after Year = 16. Compare frequencies by member, never by numeric
    /// size.
    /// </summary>
    public enum XSFreq
    {
        Freq_Tick               = (1),

        Freq_1Min               = (2),

        Freq_5Min               = (3),

        Freq_10Min              = (4),

        Freq_15Min              = (5),

        Freq_30Min              = (6),

        Freq_60Min              = (7),

        Freq_Day                = (8),

        Freq_Week               = (9),

        Freq_Month              = (10),

        Freq_DayAdj             = (11),

        Freq_WeekAdj            = (12),

        Freq_MonthAdj           = (13),

        Freq_Quarter            = (14),

        Freq_HalfYear           = (15),

        Freq_Year               = (16),

        Freq_20Min              = (17),

        Freq_3Min               = (18),

        Freq_45Min              = (19),

        Freq_90Min              = (20),

        Freq_120Min             = (21),

        Freq_180Min             = (22),

        Freq_2Min               = (23),

        Freq_135Min             = (24),

        Freq_240Min             = (25),

        /// <summary>
        /// The Adj_ minute variants run in a contiguous block from 26 to 40.
        /// </summary>
        Freq_Adj_1Min           = (26),

        Freq_Adj_2Min           = (27),

        Freq_Adj_3Min           = (28),

        Freq_Adj_5Min           = (29),

        Freq_Adj_10Min          = (30),

        Freq_Adj_15Min          = (31),

        Freq_Adj_20Min          = (32),

        // Spellings used by the parser's nodes.
        OneMinute = Freq_1Min, Min3 = Freq_3Min, Daily = Freq_Day, _1Day = Freq_Day, Weekly = Freq_Week,
        Monthly = Freq_Month, OneMonth = Freq_Month, ThreeMonth = Freq_Quarter,
        /// <summary>Frequencies with no member above.</summary>
        TenSec = 33, Aggregate3Day = 34, Once = 35, ExposeWeekly = 36, ExposeMonthly = 37, Custom = 38, O = 39, order_qty_order_price = 40,

        Freq_Adj_30Min          = (33),

        Freq_Adj_45Min          = (34),

        Freq_Adj_60Min          = (35),

        Freq_Adj_90Min          = (36),

        Freq_Adj_120Min         = (37),

        Freq_Adj_135Min         = (38),

        Freq_Adj_180Min         = (39),

        Freq_Adj_240Min         = (40),

        /// <summary>
        /// BaseField and MAX sit well outside the frequency range; MAX = 1000 can act as an upper
        /// bound in range checks.
        /// </summary>
        Freq_BaseField          = (999),

        Freq_MAX                = (1000),
    }
    /// <summary>
    /// The numeric values identify the sender and must stay stable wherever they are stored or
    /// sent.
    /// </summary>
    public enum KnownSenders
    {
        XSSchedule = 0,
        XSBackTest = 1,
        XFilter = 2,
        XSAutoTrade = 3,
    }

    public enum ShareDataTableScope
    {
        None = 0,
        Symbol = 1,
        Strategy = 2,
        Global = 3,
        SCRIPT = Strategy,
        GlobalTable = Global,
    }

    public enum ELExecType
    {
        None = 0,
        Auto = 1,
        Simple = 2,
        Series = 3,
        /// <summary>Spellings used by the parser's nodes; they have no member above.</summary>
        Tick = 4,
        Time = 5,
        IndexFunc = 6,
    }

    public enum AlignMode
    {
        All = 0,
        BS = 1,
        RevenueFinancial = 2,
        Chip = BS,
        Fundamental = RevenueFinancial,
    }

    public enum ELInputkindType
    {
        None = 0,
        Dict = 1,
        NumRange = 2,
        SymbolPrice = 3,
        DateRange = 4,
        ExchangeRange = 5,
        SymbolGroup = 6,
        QUESTION = None,
        SYMBOL = SymbolPrice,
    }

    public enum ELType
    {
        None = 0,
        Numeric = 1,
        TrueFalse = 2,
        String = 3,
        eInvalid = None,
        eDouble = Numeric,
        eBool = TrueFalse,
        eString = String,
        number_ = Numeric,
        bool_ = TrueFalse,
        string_ = String,
        NONE = None, Unknown = None, eUnknow = None,
        NUMERIC = Numeric, Number = Numeric, NUMBER = Numeric, Num = Numeric, NumberType = Numeric, ELNumeric = Numeric,
        Double = Numeric, EL_DOUBLE = Numeric, ELDouble = Numeric, DBL = Numeric, Integer = Numeric, INT = Numeric,
        Float = Numeric, ELT_FLOAT = Numeric, ELDate = Numeric,
        BOOL = TrueFalse, Bool = TrueFalse, BOOLEAN = TrueFalse, Boolean = TrueFalse, ELBoolean = TrueFalse, TF = TrueFalse, BooleanType = TrueFalse,
        STRING = String, ELString = String, ELT_STRING = String, EL_STRING = String, Str = String, STR = String, StringType = String, ELT_Literal = String,
        OFile = File,
        /// <summary>Types with no spelling among the above: the return type of a function, of a local rank script, a string array.</summary>
        Function = 26,
        LocalTmpRank = 27,
        String_Array = 28,
        /// <summary>Spellings of the compiler's wrapper writer: an undefined type, a container (array) argument.</summary>
        UNDEFINED = None, CONTAINER = String_Array,
        /// <summary>
        /// File is 25, not 4; keep the gap so the value matches whatever reads it.
        /// </summary>
        File = 25,
    }

    public enum PRICE_TYPE
    {
        REAL_PRICE =0,
        UI_PRICE =1,
        MARKET =2,
    }

    public enum FiscalType
    {
        None = 0,
        FinancialState = 1,
        EPSForecast = 2,
        ReportedInvestorConference = 3,
    }
}

namespace BrideVo
{
    /// <summary>
    /// Column positions in a field-definition table. Parameter sets begin at StartOfParamSets (17),
    /// so adding a column in front of them moves every parameter column.
    /// </summary>
    public enum ColumnIndex
    {
        FieldConstraint = 0,
        GUID = 1,
        Field = 2,
        Rule = 3,
        Enable = 4,
        Freq_Day = 5,
        Freq_Week = 6,
        Freq_Month = 7,
        Freq_Quarter = 8,
        Freq_HalfYear = 9,
        Freq_Year = 10,
        Freq_BaseField = 11,
        Freq_DayAdj = 12,
        Freq_WeekAdj = 13,
        Freq_MonthAdj = 14,
        SourceCode = 15,
        DisplayLabel = 16,
        StartOfParamSets = 17
    }

    /// <summary>
    /// Offsets within one basic parameter set that starts at StartOfParamSets.
    /// </summary>
    public enum BSParamSetsEx
    {
        Name = 0,
        Limit = 1,
        Default = 2,
        Type = 3,
        ComboSel = 4,
        dependParamName = 5,
        DependParamPair = 6
    }

    /// <summary>
    /// ParamSetsEx matches ParamSets and adds Default at index 3, so an extended set takes four
    /// columns where a plain one takes three.
    /// </summary>
    public enum ParamSetsEx
    {
        Max = 0,
        Min = 1,
        Step = 2,
        Default = 3
    }


    public enum ParamSets
    {
        Max = 0,
        Min = 1,
        Step = 2
    }

    /// <summary>
    /// Unit jumps to 15, which leaves columns 5 to 14 with no name in this enum.
    /// </summary>
    public enum DescriptionColumnIndex
    {
        Field = 0,
        Description = 1,
        Type = 2,
        Classes = 3,
        IsSupportRank = 4,
        Unit = 15,
    }
}

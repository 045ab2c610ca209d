namespace DAQEngineComm.RT
{
    /// <summary>
    /// Value type of a field in item.xml (its Type attribute).
    /// </summary>
    public enum FieldType
    {
        NONE = 0,
        NUMBER = 1,
        STRING = 2,
        TIME = 3,
        DATE = 4,
        CHAR = 5,
        DOUBLE = 6,
    }

    /// <summary>
    /// Tick types of the dynamic-information boxes (the tick type equals the box number).
    /// </summary>
    public enum RTTickType
    {
        VolumeBox = 6,
        StockDynamicInfo = 56,
        IndexDynamicInfo = 57,
        FrontierDynamicInfo = 58,
        WarrantIndexInfo = 59,
        FutureDynamicInfo = 60,
        WarrantDynamicInfo = 61,
    }

    /// <summary>
    /// Tick types of the boxes in RTTicks_506-537 (the tick type equals the box number).
    /// </summary>
    public static class RTType
    {
        public const int TotalBidAskTick = 3;
        public const int Futures1MTick = 24;
        public const int Futures5MTick = 25;
        public const int IndicatorTaiexTick = 26;
        public const int FuopSpreadTick = 27;
        public const int OptionsGreeksTick = 28;
        public const int OptionsVolaTick = 29;
        public const int StockADVTick = 30;
        public const int IndicatorWtxTick = 31;
        public const int StockOverviewTick = 32;
        public const int StockTickTick = 33;
        public const int BondTickTick = 34;
        public const int TradeOfBondTick = 35;
        public const int StockTradeTick = 36;
        public const int StockTradeVolumeTick = 37;
    }
}

namespace DAQEngineComm
{
    /// <summary>
    /// Separators of the text tick/quote segments: "index GS type US type ... GS value US value ... GS".
    /// </summary>
    public static class Consts
    {
        public const byte FRAME_SEGMENT_DIVIDER = 0x1D;
        public const byte FRAME_DATA_DIVIDER = 0x1F;
        public const int FRAME_SEGMENT_DIVIDER_LENGTH = 1;
        public const byte FM_TYPE_NUMBER = FRAME_SEGMENT_DIVIDER;
        public const byte FM_TYPE_TYPE = FRAME_DATA_DIVIDER;
        public const int TICK_ID_PRICE = (int)RT.RTTickID.PRICE;
    }

    /// <summary>
    /// Frame types of the real-time feed (see the FrameData.IsXxx helpers): 1 is the sunrise frame,
    /// 2-19 symbol frames, 20-23 ASCII symbol frames, then options, extended, news and control.
    /// </summary>
    public enum FrameType
    {
        Sunrise = 1,
        Normal = 2,
        Sequential = 3,
        SequentialUp = 4,
        SequentialDown = 5,
        WarrantPRCRatio = 19,
        AsciiNormal = 20,
        AscTWFPrice = 21,
        OPTION_FLOORPRICING = 24,
        OPTION_DAILY_RANGE = 25,
        COMMON_DEFINE = 26,
        OrganMarket = 30,
        SuspendCode = 31,
        TimeFixFrame = 40,
        News1 = 41,
        News5 = 45,
        ControlBegin = 50,
        MultiLanguageMSG = 59,
        ObservationHour = 60,
        TStatusTable = 69,
        Broadcast = 70,
        Heartbreak = 80,
        XsSensor = 90,
    }
}

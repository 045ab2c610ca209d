namespace JalsaZo
{
    /// <summary>
    /// 日誌等級
    /// </summary>
    public static class LogLevel
    {
        public const int Debug = 10;
    }

    /// <summary>
    /// 日誌等級 (level of the agent's log calls)
    /// </summary>
    public enum DJLogInfoFilter
    {
        TASK = 10,
    }

    /// <summary>
    /// 買賣別
    /// </summary>
    public static class EnumBSType
    {
        public const string Long = "B";
        public const string Short = "S";
    }

    /// <summary>
    /// 股票單別 (OrderType of stock matches and positions)
    /// </summary>
    public enum EnumStatementOrderType
    {
        Normal = 0,
        Sell1B = 1,
        Cover2S = 2,
        CoverSimple = 16,
    }

    /// <summary>
    /// 事件處理結果
    /// </summary>
    public static class EventResult
    {
        public const int Success = 1;
    }

    /// <summary>
    /// 事件名稱
    /// </summary>
    public static class EventName
    {
        public const string JOBREQUEST = "JOBREQUEST";
        public const string SAVE = "SAVE";
        public const string SAVES = "SAVES";
        public const string TIME = "TIME";
        public const string GETOBJECTINFO = "GETOBJECTINFO";
    }

    /// <summary>
    /// 日期時間格式 (type of FenroDex.GetCurrentDate/GetCurrentTime and DJDateInfo)
    /// </summary>
    public enum DJDateTimeFormat
    {
        HHMI = 1,
        HHMISS = 2,
        YYYYMMDD1 = 10,
    }

    /// <summary>
    /// 計量項目 (index of Measure)
    /// </summary>
    public enum DJMeasureCode
    {
        TASK_PROCESS = 0,
    }

    /// <summary>
    /// 計量項目 (index of Measure)
    /// </summary>
    public static class Performance
    {
        public const int TaskTotal = 0;
    }

    /// <summary>
    /// WebService 請求日誌
    /// </summary>
    public enum WebServiceRequestLog
    {
        NO_USE = 0,
        ENABLE = 1,
    }
}

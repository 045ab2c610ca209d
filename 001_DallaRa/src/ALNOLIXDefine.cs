namespace DallaRa
{
    /// <summary>
    /// 日誌等級
    /// </summary>
    public static class ALNOLIXDebugLogConst
    {
        public const int LEVEL_10 = 10;
    }

    /// <summary>
    /// 日誌等級
    /// </summary>
    public static class LogLevel
    {
        public const int DEBUG = 10;
    }

    /// <summary>
    /// 期貨單別 (OrderType of futures statements and positions)
    /// </summary>
    public enum DJEOrderType
    {
        Openning = 0,
        Switch = 1,
        Exprie = 4,
    }

    /// <summary>
    /// 計量項目 (index of Measure)
    /// </summary>
    public enum DJMEASURE
    {
        ProcessEvent = 0,
    }

    /// <summary>
    /// 成交回報: 補回 (Time) 或即時 (RT)
    /// </summary>
    public enum DJERealTimeMatch
    {
        Time = 0,
        RT = 1,
    }
}

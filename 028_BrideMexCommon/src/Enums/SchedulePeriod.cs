namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Two name sets overlap: AfterClose shares 0 with 證券, and Day shares 1 with 選擇權日盤.
    /// </summary>
    public enum SchedulePeriod
    {
        AfterClose = 0,
        Day = 1,
        證券 = 0,
        選擇權日盤 = 1,
        選擇權夜盤 = 2,
        全品日盤 = 3,
        全品夜盤 = 4,
        自訂 = 5
    }
}

namespace BrideMex.Common.Enums
{
    public enum SchedulePeriod
    {
        AfterClose = 0,
        Day = 1
    }
}

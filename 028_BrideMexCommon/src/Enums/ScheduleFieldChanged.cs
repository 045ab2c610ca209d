namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Only two values exist: StartTime, startTime, ExecutionTime and Time are 0, and the other
    /// four names are 1.
    /// </summary>
    public enum ScheduleFieldChanged
    {
        StartTime = 0,
        startTime = StartTime,
        Enable = 1,
        EnableSetting = Enable,
        ExecuteSetting = Enable,
        ExecutionTime = StartTime,
        Time = StartTime,
        schedulerType = Enable
    }
}

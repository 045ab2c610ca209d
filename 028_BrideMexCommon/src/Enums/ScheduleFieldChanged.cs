namespace BrideMex.Common.Enums
{
    public enum ScheduleFieldChanged
    {
        StartTime = 0,
        startTime = StartTime,
        Enable = 1,
        EnableSetting = Enable,
        ExecuteSetting = 2,
        ExecutionTime = 3,
        Time = 4,
        schedulerType = 5
    }
}

namespace BrideMex.Common.Enums
{
    public enum StopBy
    {
        /// <summary>
        /// Several names share each value, so ToString may return any of them. Compare values, not
        /// strings.
        /// </summary>
        Manual = 0,
        Mannual = Manual,
        ManualStop = Manual,
        Stop_ManualAction = Manual,
        User = Manual,
        Notification = 1,
        Phone = Notification,
        Stop_PushNotificationAction = Notification,
        System = 2,
        SERVER = System,
        Limit = 3,
        Scheduler = 4,
        StrategyOverview = 5
    }
}

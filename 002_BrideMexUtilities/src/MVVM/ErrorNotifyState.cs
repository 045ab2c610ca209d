namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    /// 錯誤通知狀態: whether a view model raises ErrorsChanged, and whether turning it on replays
    /// the errors collected meanwhile.
    /// </summary>
    public enum ErrorNotifyState
    {
        Enabled = 0,
        Disabled = 1,
        Off = Disabled,
        NonRetrospective = 2,
        None = 3,
        Observer = 4,
        ForceTriggered = 5,
        ForceTriggeredBeforeIgnore = 6
    }
}

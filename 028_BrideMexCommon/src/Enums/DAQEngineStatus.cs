namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Each alias shares a number with the name before it; for example, Error and ErrorEixt are
    /// both 3.
    /// </summary>
    public enum DAQEngineStatus
    {
        Connected = 0,
        ForeverProcessing = Connected,
        Executing = 1,
        DeleteProcessing = Executing,
        ConnectFail = 2,
        StrategyNotConnect = ConnectFail,
        ErrorEixt = 3,
        Error = ErrorEixt,
        Initialized = 4,
        Unexpected = 5
    }
}

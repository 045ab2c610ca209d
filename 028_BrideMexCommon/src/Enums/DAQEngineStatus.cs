namespace BrideMex.Common.Enums
{
    public enum DAQEngineStatus
    {
        ConnectFail = 0,
        Connected = 1,
        DeleteProcessing = 2,
        Error = 3,
        ErrorEixt = 4,
        Executing = 5,
        ForeverProcessing = 6,
        Initialized = 7,
        StrategyNotConnect = 8,
        Unexpected = 9
    }
}

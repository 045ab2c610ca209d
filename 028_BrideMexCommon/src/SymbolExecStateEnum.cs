namespace BrideMex.Common
{
    /// <summary>
    /// Several names share zero, so zero alone cannot tell them apart. Value 6 is unused.
    /// </summary>
    public enum SymbolExecStateEnum
    {
        Stop = 0,
        Stoped = Stop,
        SymbolExecState_Stopped = Stop,
        NotStart = Stop,
        Preparing = 1,
        Prepare = Preparing,
        Executing = 2,
        Running = Stop,
        Waiting = 3,
        Waitting = Waiting,
        Error = 4,
        DaqTimeOut = 5,
        Finished = Stop,
        ReserveStoped = 7,
        WaitStop = 8
    }
}

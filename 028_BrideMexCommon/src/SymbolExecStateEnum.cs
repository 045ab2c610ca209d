namespace BrideMex.Common
{
    public enum SymbolExecStateEnum
    {
        NotStart = 0,
        Preparing = 1,
        Prepare = Preparing,
        Executing = 2,
        Running = Executing,
        Stop = 3,
        Stoped = Stop,
        SymbolExecState_Stopped = Stop,
        Waiting = 4,
        Waitting = Waiting,
        Error = 5,
        DaqTimeOut = 6,
        Finished = 7,
        ReserveStoped = 8,
        WaitStop = 9
    }
}

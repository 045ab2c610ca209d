namespace DAQEngineComm.RT
{
    //server name: Tick[32]
    public class RTTick_32 : RTTick_26
    {
    }
}

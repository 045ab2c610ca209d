namespace DAQEngineComm.RT
{
    //server name: Tick[22]
    public class RTTick_22 : RTTick_PV
    {
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[31]
    public class RTTick_31 : RTTickBase_Timebase
    {
    }
}

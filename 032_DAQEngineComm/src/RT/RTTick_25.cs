namespace DAQEngineComm.RT
{
    //server name: Tick[25]
    public class RTTick_25 : RTTickBase_NonTimebase
    {
    }
}

/*
 * Adds nothing to RTTickBase_NonTimebase; RTTick_36, 37 and 38 derive from it.
 */
namespace DAQEngineComm.RT
{
    public class RTTick_35 : RTTickBase_NonTimebase
    {
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[72]
    public class RTTick_72 : RTTickBase_Timebase
    {
        /// <summary>
        /// Only a base difference is carried on top of the time-based base.
        /// </summary>
        public int lBaseDif;
    }
}

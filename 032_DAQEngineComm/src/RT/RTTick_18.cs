namespace DAQEngineComm.RT
{
    //server name: Tick[18]
    public class RTTick_18 : RTTickBase_Timebase
    {
        /// <summary>
        /// 紅單量
        /// </summary>
        public int lUpVolume;

        /// <summary>
        /// 平盤量
        /// </summary>
        public int lEqualVolume;

        /// <summary>
        /// 黑單量
        /// </summary>
        public int lDownVolume;
    }
}

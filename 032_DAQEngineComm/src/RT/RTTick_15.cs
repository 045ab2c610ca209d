namespace DAQEngineComm.RT
{
    //server name: Tick[15]
    public class RTTick_15 : RTTickBase_Timebase
    {
        /// <summary>
        /// 第5檔買進委託口數
        /// </summary>
        public int lFiveBidSize;

        /// <summary>
        /// 第5檔買進委託量
        /// </summary>
        public int lFiveBidVolume;

        /// <summary>
        /// 第5檔賣出委託口數
        /// </summary>
        public int lFiveAskSize;

        /// <summary>
        /// 第5檔賣出委託量
        /// </summary>
        public int lFiveAskVolume;
    }
}

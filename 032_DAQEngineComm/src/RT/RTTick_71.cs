namespace DAQEngineComm.RT
{
    //server name: Tick[71]
    public class RTTick_71 : RTTickBase_Timebase
    {
        /// <summary>
        /// Allocates the fixed 50 slots up front so that readers can index the array without a null
        /// check.
        /// </summary>
        public RTTick_71()
        {
            this.arrDoubleValue = new double[50];
        }

        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 yyyyMMdd)
        /// </summary>
        public int lMinDeltaDate;

        /// <summary>
        /// 一分鐘開盤跟前一分鐘收盤的相差時間(格式 hhmmssppp)
        /// </summary>
        public int lMinDeltaTime;

        /// <summary>
        /// 50個目標分鐘(給WarrantDashBoard使用)
        /// </summary>
        public double[] arrDoubleValue;
    }
}

namespace DAQEngineComm.RT
{
    //server name: Tick[34]
    public class RTTick_34 : RTTick_PV
    {
        /// <summary>
        /// 牌告 序號
        /// </summary>
        public int nSeqNo;

        /// <summary>
        /// 牌告 標明種類
        /// </summary>
        public short nIssueType;

        /// <summary>
        /// 牌告 獨家標明
        /// </summary>
        public short nDealType;

        /// <summary>
        /// 牌告 發行日期
        /// </summary>
        public short nIssueDate;

        /// <summary>
        /// 牌告 框線別
        /// </summary>
        public short nFrameType;
    }
}

/*
 * Holds an order-range record for Tick[63] (begin and end indices, type, total volume, in/out
 * flag) and implements IRTTick directly.
 */
namespace DAQEngineComm.RT
{
    //server name: Tick[63]
    public class RTTick_63 : IRTTick
    {
        private int m_nTickType = -1;
        public int lOrderBeginIdx { get; set; }
        public int lOrderEndIdx { get; set; }
        public int lOrderType { get; set; }
        public int lOrderTotalVolume { get; set; }
        public char cOrderInOut { get; set; }

        /// <summary>
        /// No time sequence: the tick index stays -1 and SetTickIdx ignores its argument.
        /// </summary>
        public bool IsTimeSeq() { return false; }
        public int GetTickIdx() { return -1; }
        public void SetTickIdx(int nTickIdx) { }
        public int GetTickType() { return m_nTickType; }
        public void SetTickType(int nTickType) { m_nTickType = nTickType; }
    }
}

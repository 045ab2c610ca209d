/*
 * Holds a Tick[52] quote: product ID plus bid and ask prices with best sizes.
 */
namespace DAQEngineComm.RT
{
	//server name: Tick[52]
	public class RTTick_52 : IRTTick
	{
        private int m_nTickType = -1;

        public int lBid;
        public int lBestBidSize;
        public string sProdID;
        public int lAsk;
		public int lBestAskSize;

        /// <summary>
        /// Not time-sequenced: the index is fixed at -1 and SetTickIdx discards its argument.
        /// </summary>
        public bool IsTimeSeq() { return false; }
        public int GetTickIdx() { return -1; }
        public void SetTickIdx(int nTickIdx) { }
        public int GetTickType() { return m_nTickType; }
        public void SetTickType(int nTickType) { m_nTickType = nTickType; }
    }
}

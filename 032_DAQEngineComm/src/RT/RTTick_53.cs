using System.Linq;


namespace DAQEngineComm.RT
{
    //server name: Tick[53]
    public class RTTick_53 : RTTickBase_Timebase
    {
        /// <summary>
        /// Price response from Server [dPrice]
        /// </summary>
        public double dPrice { get; set; }

        /// <summary>
        /// Volume response from Server [lVolume]
        /// </summary>
        public int lVolume { get; set; }

        /// <summary>
        /// Bid response from Server [dBid]
        /// </summary>
        public double dBid { get; set; }

        /// <summary>
        /// Ask response from Server [dAsk]
        /// </summary>
        public double dAsk { get; set; }

        /// <summary>
        /// Total Volume response from Server [lTotalVolume]
        /// </summary>
        public int lTotalVolume { get; set; }

        /// <summary>
        /// InOut response from Server [cInOut]
        /// </summary>
        public char cInOut { get; set; }

        /// <summary>
        /// Prints the inherited type, index and tick time followed by the double-valued price, bid
        /// and ask. The volumes and the in/out flag come last, in that fixed order. Any parsing of
        /// this text depends on the field order in the format string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("TickType={0} Idx={1} TickTime={2} Price={3} Bid={4} Ask={5} Vol={6} TotalVol={7} InOut={8}",
                                 m_nTickType, m_nIdx, m_nTickTime, dPrice, dBid, dAsk, lVolume, lTotalVolume, cInOut);
        }
    }
}

using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// A trade account the host knows: its ids, name, kind and broker.
    /// </summary>
    public class TradeAccountInfo
    {
        public string AccountID { get; set; }

        public string AccountName { get; set; }

        public string TSID { get; set; }

        public string UID { get; set; }

        public string BID { get; set; }

        public TradeAccountType AccountType { get; set; }
    }
}

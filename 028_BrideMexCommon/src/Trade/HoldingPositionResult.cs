using System.Collections.Generic;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// The answer to a holdings query of a trade account.
    /// </summary>
    public class HoldingPositionResult
    {
        public bool Status { get; set; }

        public string TSID { get; set; }

        public string UID { get; set; }

        public List<TradePosition> Positions { get; set; } = new List<TradePosition>();

        public System.DateTime UpdateTime { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// A state message of a trade server or account, with the strategies it concerns.
    /// </summary>
    public class TradeMessage
    {
        public string TSID { get; set; }

        public string TSName { get; set; }

        public string AccountID { get; set; }

        public int Status { get; set; }

        public string ActionMsg { get; set; }

        public DateTime Time { get; set; }

        public List<string> strategyIDList { get; set; } = new List<string>();
    }
}

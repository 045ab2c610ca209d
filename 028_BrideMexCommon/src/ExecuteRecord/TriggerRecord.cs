using System;
using BrideMex.Common.Enums;
using Newtonsoft.Json.Linq;

namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// A record the strategy centre itself adds to a strategy's execution log.
    /// </summary>
    public class TriggerRecord
    {
        public string StrategyID { get; set; }

        public string SymbolID { get; set; } = string.Empty;

        public DateTime TriggerTime { get; set; }

        public ActionType State { get; set; }

        public JObject Data { get; set; }
    }
}

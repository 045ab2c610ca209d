/*
 * Carries a strategy ID, an instance number and a time together.
 */
namespace JalriLia
{
    using System;

    public class XSTradeStrategyExecRecord
    {
        public string StrategyID { get; set; }
        public long InstanceNum { get; set; }
        public DateTime ExecTime { get; set; }
    }
}

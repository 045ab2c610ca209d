/*
 * Plain record of one failed security check: its cause, the symbols involved, and the strategy and
 * account it concerns.
 */
using System.Collections.Generic;

namespace BrideMex.Common
{
    using BrideMex.Common.Enums;

    public class SecurityCheckError
    {
        public SecurityCheckOption Cause { get; set; }
        //股票代碼
        public List<string > Symbols { get; set; } = new List<string>();
        public string StrategyID { get; set; } = string.Empty;
        public string AccountID { get; set; } = string.Empty;
    }
}

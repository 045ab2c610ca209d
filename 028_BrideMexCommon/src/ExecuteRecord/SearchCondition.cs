using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// Filter of an execution record query: the action types wanted (none means all) and a symbol keyword.
    /// </summary>
    public class SearchCondition
    {
        public List<ActionType> Actions { get; set; } = new List<ActionType>();

        public string SymbolKeyword { get; set; } = string.Empty;
    }
}

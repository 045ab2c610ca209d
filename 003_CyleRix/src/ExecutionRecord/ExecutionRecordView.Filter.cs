using System;
using System.Linq;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;

namespace CyleRix.ExecutionRecord
{
    public partial class ExecutionRecordView
    {
        /// <summary>
        /// The filter the user has set in the bar: the search text and the record types picked
        /// in the type box (every type when none is picked).
        /// </summary>
        private SearchCondition GetUIFilterCondition()
        {
            var selected = uxTypeSelectionBox.SelectedItems.OfType<ActionType>().ToList();
            return new SearchCondition
            {
                SymbolKeyword = uxSearchTextBox.Text ?? string.Empty,
                Actions = selected.Any() ? selected : Enum.GetValues(typeof(ActionType)).Cast<ActionType>().Distinct().ToList(),
            };
        }
    }
}

/*
 * Holds one sortable title per overview column as plain properties exposed through
 * IOverviewColumnManager; it builds and sorts nothing itself.
 */
using CyleRix.StrategyOverview.Common;
using CyleRix.StrategyProfit.ViewModel;

namespace CyleRix.StrategyOverview.ViewModel
{
    class OverviewColumnManager : IOverviewColumnManager
    {
        public ISortableTitle Name { get; set; }
        public ISortableTitle TotalProfit { get; set; }
        public ISortableTitle TotalPosition { get; set; }

        /// <summary>
        /// Get-only with no initializer or constructor, so this title and the long and short filled
        /// titles always read null.
        /// </summary>
        public ISortableTitle LongTotalPosition { get; }

        public ISortableTitle ShortTotalPosition { get; }

        public ISortableTitle FilledPosition { get; set; }
        public ISortableTitle LongFilledPosition { get; }
        public ISortableTitle ShortFilledPosition { get; }

        public ISortableTitle UnrealizedProfit { get; set; }
        public ISortableTitle RealizedProfit { get; set; }
        public ISortableTitle ExecuteState { get; set; }
        public ISortableTitle Account { get; set; }
        public ISortableTitle SchedulerInfo { get; set; }
    }
}

/*
 * Holds the overview's filter toggles and search text, and publishes a row predicate whenever any
 * of them changes. Each setter raises property change through Set and, only if the value actually
 * changed, pushes a signal that maps to a new predicate. The predicate reads the current toggles
 * each time it tests a row, not the values at the time it was emitted. The toggles form four
 * groups: traded/scheduled, loss/profit, long/short, and search.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using GalaSoft.MvvmLight;
using System.Reactive.Subjects;
using CyleRix.StrategyOverview.Common;
using static BrideMex.Utilities.MVVM.RxUtilityExtensions;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategyOverview.Utility;

namespace CyleRix.StrategyOverview.ViewModel
{
    class FilterController
        : ViewModelBase
        , IFilterController
    {
        private bool _isTraded = false;
        private bool _isScheduled = false;

        private bool _isLoss = false;
        private bool _isProfit = false;

        private bool _isLong = false;
        private bool _isShort = false;

        private string _searchText;


        /// <summary>
        /// Set returns false when the value is unchanged, so assigning the same value neither
        /// notifies nor recalculates.
        /// </summary>
        public bool IsTraded { get => _isTraded; set { if (Set(ref _isTraded, value, propertyName: nameof(IsTraded))) Recalculate(); } }
        public bool IsScheduled { get => _isScheduled; set { if (Set(ref _isScheduled, value, propertyName: nameof(IsScheduled))) Recalculate(); } }
        public bool IsLoss { get => _isLoss; set { if (Set(ref _isLoss, value, propertyName: nameof(IsLoss))) Recalculate(); } }
        public bool IsProfit { get => _isProfit; set { if (Set(ref _isProfit, value, propertyName: nameof(IsProfit))) Recalculate(); } }
        public bool IsLong { get => _isLong; set { if (Set(ref _isLong, value, propertyName: nameof(IsLong))) Recalculate(); } }
        public bool IsShort { get => _isShort; set { if (Set(ref _isShort, value, propertyName: nameof(IsShort))) Recalculate(); } }
        public string SearchText { get => _searchText; set { if (Set(ref _searchText, value, propertyName: nameof(SearchText))) Recalculate(); } }

        private Subject<bool> _recalculateSignals = new Subject<bool>();

        private bool IsTradedOperator(OverviewRow r)
            => r.IsTraded;


        /// <summary>
        /// Rows without scheduler info count as not scheduled.
        /// </summary>
        private bool IsScheduledOperator(OverviewRow r)
            => r.SchedulerInfo != null &&
               r.SchedulerInfo.IsScheduled;

        /// <summary>
        /// A total profit of exactly zero passes neither the loss test nor the profit test.
        /// </summary>
        private bool IsLossOperator(OverviewRow r)
            => r.TotalProfit < 0;

        private bool IsProfitOperator(OverviewRow r)
            => 0 < r.TotalProfit;

        private bool IsLongOperator(OverviewRow r)
            => r.IsLong;

        private bool IsShortOperator(OverviewRow r)
            => r.IsShort;

        /// <summary>
        /// string.Contains is ordinal and case-sensitive, and rows with a null name never match.
        /// </summary>
        private bool IsSearchMatched(OverviewRow r, IFilterController f)
            => r.Name != null && r.Name.Contains(f.SearchText);

        private void Recalculate() => _recalculateSignals.OnNext(true);

        /// <summary>
        /// Each read of this property builds a new sequence. StartWith makes every subscriber
        /// receive a predicate at once, before any toggle changes.
        /// </summary>
        public IObservable<Func<OverviewRow, bool>> FilterFunctionSequence
            => _recalculateSignals
            .StartWith(true)
            .Select(_ => new Func<OverviewRow, bool>(r =>
            {
                // Each group pairs its toggles with row tests wrapped in Lazy, so a test runs only
                // when its Value is read. Within a group the values read are ORed, and Any stops
                // at the first true; the group results are then ANDed.
                var result = LazyExtension.AnyAndValue(
                    RxUtilityExtensions.Filter(
                        new AnyValueArgs<bool>[]
                        {
                            LazyExtension.AnyAndLazyValue(RxUtilityExtensions.Filter(new[]
                            {
                                (IsTraded, Lazy.Create(() => IsTradedOperator(r))),
                                (IsScheduled, Lazy.Create(() => IsScheduledOperator(r))),
                            }), condList => condList.Any(cond => cond)),


                            LazyExtension.AnyAndLazyValue(RxUtilityExtensions.Filter(new[]
                            {
                                (IsLoss, Lazy.Create(() => IsLossOperator(r))),
                                (IsProfit, Lazy.Create(() => IsProfitOperator(r))),
                            }), condList => condList.Any(cond => cond)),

                            LazyExtension.AnyAndLazyValue(RxUtilityExtensions.Filter(new[]
                            {
                                (IsLong, Lazy.Create(() => IsLongOperator(r))),
                                (IsShort, Lazy.Create(() => IsShortOperator(r))),
                            }), condList => condList.Any(cond => cond)),


                            LazyExtension.AnyAndLazyValue(RxUtilityExtensions.Filter(new[]
                            {
                                (searchStringInput : !string.IsNullOrWhiteSpace(SearchText), isMatchedIn : Lazy.Create(() => IsSearchMatched(r, this))),
                            }), condList => condList.Any(cond => cond)),
                        }
                        .Select(i => (i.HasAny, i.Value))),
                    condList => condList.All(cond => cond));
                // A row passes when no group produced anything, or when every group's combined
                // test was true.
                return result.HasAny == false || result.Value == true;
            }));
    }
}

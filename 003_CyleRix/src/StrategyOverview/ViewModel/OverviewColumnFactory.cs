/*
 * Maps each overview column interface type to a lazily built header description, then turns a
 * requested list of column types into the sort titles and column descriptors the grid receives.
 * The constructor fills the map once. Each entry pairs a column interface with its cell interface
 * and with a header object carrying the view model's EditColumnsCommand. Sortable entries also
 * hold a SortableTitle with row comparers. Convert reads the map per request, and
 * ComparerByPosition supplies the comparers that order rows by their long and short position
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleRix.StrategyOverview.Common;
using CyleRix.StrategyOverview.ViewModel;
using CyleRix.StrategyProfit.ViewModel;
using CyleRix.Utility.XamlExtension.DynamicColumn;
using CyleRix.StrategyOverview.Utility;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities;

namespace CyleRix.StrategyOverview.ViewModel
{
    class OverviewColumnFactory
    {
        /// <summary>
        /// Result of one map entry. The select and action columns set HasSortableTitle to false and
        /// leave Title null; every entry built by From sets both.
        /// </summary>
        public class TitleInfo
        {
            public SortableTitle<OverviewRow> Title { get; set; }
            public IColumnInfo ColumnInfo { get; set; }
            public bool HasSortableTitle { get; set; } = true;
        }

        /// <summary>
        /// HeaderType holds the column interface type used as the map key, not the runtime type of
        /// HeaderObject; Attributes is never set in this class.
        /// </summary>
        public class ColumnInfo : IColumnInfo
        {
            public object HeaderObject { get; set; }
            public Type HeaderType { get; set; }
            public string CellProperty { get; set; }
            public Type CellType { get; set; }
            public object Attributes { get; set; }
        }

        /// <summary>
        /// Shared header shape for sortable columns. From needs a parameterless constructor, so
        /// each column gets its own empty subclass below, whose runtime type also implements that
        /// column's interface.
        /// </summary>
        private class ColumnBase : IColumnBase, IColumnWithMenuBase
        {
            public ISortableTitle Title { get; set; }
            public GalaSoft.MvvmLight.Command.RelayCommand EditColumnsCommand { get; set; }
        }

        /// <summary>
        /// Header for the select column; it has no Title because that column is never sorted.
        /// </summary>
        private class SelectColumn: ISelectColumn, IColumnWithMenuBase
        {
            public GalaSoft.MvvmLight.Command.RelayCommand EditColumnsCommand { get; set; }
        }

        /// <summary>
        /// Header for the action column built by FromStop; like SelectColumn it carries only the
        /// edit command.
        /// </summary>
        private class ActionColumn : IActionColumn, IColumnWithMenuBase
        {
            public GalaSoft.MvvmLight.Command.RelayCommand EditColumnsCommand { get; set; }
        }

        private class NameColumn: ColumnBase, INameColumn
        {
       
        }
        
        
        private class TotalPositionColumn: ColumnBase, ITotalPositionColumn
        {
     
        }
        private class TotalPositionLongColumn: ColumnBase, ITotalPositionLongColumn
        {
    
        }
        private class TotalPositionShortColumn : ColumnBase, ITotalPositionShortColumn
        {
  
        }
        private class FilledPositionColumn : ColumnBase, IFilledPositionColumn
        {
         
        }
        private class FilledPositionLongColumn : ColumnBase, IFilledPositionLongColumn
        {
        
        }
        private class FilledPositionShortColumn: ColumnBase, IFilledPositionShortColumn
        {
        
        }
        private class TotalProfitColumn: ColumnBase, ITotalPositionColumn
        {
      
        }
        private class ExecuteStateColumn : ColumnBase, IExecuteStateColumn
        {
     
        }
        private class AccountColumn : ColumnBase, IAccountColumn
        {
      
        }

        private class SchedulerInfoColumn: ColumnBase, ISchedulerInfoColumn
        {

        }

        /// <summary>
        /// Keyed by column interface type. Each value is built on first Value access and then
        /// cached, so repeated Convert calls hand out the same header and title objects.
        /// </summary>
        private Dictionary<Type, Lazy<TitleInfo>> _titleDict;

        private IStrategyOverviewViewModel _viewModel;

        public OverviewColumnFactory(IStrategyOverviewViewModel viewModel)
        {
            _viewModel = viewModel;
            // Runs after _viewModel is set, because the lazy builders read
            // _viewModel.EditColumnsCommand when they are first evaluated.
            InitializeDict();
        }

        private void InitializeDict()
        {
            var factory = new CompareComponentFactory<OverviewRow>();
            // Comparer for the scheduler column, composed from whether the row is scheduled (false
            // when SchedulerInfo is null) and its SchedulerStartTime.
            var sortByActive = factory
                .One(i => i.SchedulerInfo?.IsScheduled ?? false,
                    factory.Property(i => i.SchedulerStartTime),
                    factory.Zero);
            // Each column type may appear only once here, since a duplicate key makes ToDictionary
            // throw during construction.
            var pair = new[]
            {
                // SelectColumn is not sorted
                FromStop2<ISelectColumn, ISelectCell>(),
                FromStop<IActionColumn, IStopCell>(),
                From<NameColumn, INameColumn, INameCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) => l.Name.SafeCompare(r.Name)))),
                From<TotalProfitColumn, ITotalProfitColumn, ITotalProfitCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) => l.TotalProfit.CompareTo(r.TotalProfit)))),
                From<AccountColumn, IAccountColumn, IAccountCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) => l.Account.SafeCompare(r.Account)))),
                From<SchedulerInfoColumn, ISchedulerInfoColumn, ISchedulerInfoCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) => sortByActive.Compare(l, r)))),
                From<ExecuteStateColumn, IExecuteStateColumn, IExecuteStateCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) => l.ExecuteState.CompareTo(r.ExecuteState)))),

                From<TotalPositionColumn, ITotalPositionColumn, ITotalPositionCell>(() => new SortableTitle<OverviewRow>("", "", ComparerByPosition(i => i.TotalPosition, true), ComparerByPosition(i => i.TotalPosition))),
                From<TotalPositionLongColumn, ITotalPositionLongColumn, ITotalPositionLongCell>(()=> new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l,r)=> {
                    // If either row has no TotalPosition the pair compares equal (0), instead of
                    // the missing side being read as zero as in ComparerByPosition.
                    if (l.TotalPosition == null || r.TotalPosition == null)
                        return 0;
                    return l.TotalPosition.Long.CompareTo(r.TotalPosition.Long);
                }))),
                From<TotalPositionShortColumn, ITotalPositionShortColumn, ITotalPositionShortCell>(()=> new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l,r)=>{
                    if (l.TotalPosition == null || r.TotalPosition == null)
                        return 0;
                    return l.TotalPosition.Short.CompareTo(r.TotalPosition.Short);
                }))),
                
                From<FilledPositionColumn, IFilledPositionColumn, IFilledPositionCell>(() => new SortableTitle<OverviewRow>("", "", ComparerByPosition(i => i.FilledPosition, true), ComparerByPosition(i => i.FilledPosition))),
                From<FilledPositionLongColumn, IFilledPositionLongColumn, IFilledPositionLongCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) =>
                {
                    // Same rule as the total position columns: a missing FilledPosition on either
                    // side yields 0.
                    if (l.FilledPosition == null || r.FilledPosition == null)
                        return 0;
                    return l.FilledPosition.Long.CompareTo(r.FilledPosition.Long);
                }))),
                From<FilledPositionShortColumn, IFilledPositionShortColumn, IFilledPositionShortCell>(() => new SortableTitle<OverviewRow>("", "", Comparer<OverviewRow>.Create((l, r) =>
                {
                    if (l.FilledPosition == null || r.FilledPosition == null)
                        return 0;
                    return l.FilledPosition.Short.CompareTo(r.FilledPosition.Short);
                }))),
            };

            // Each tuple's Type becomes the key and its Lazy the value. No Lazy has been evaluated
            // yet; only the titleGetter calls inside From have run.
            _titleDict = pair.ToDictionary(i => i.Type, i => i.Pair);
        }

        /// <summary>
        /// Builds the unsortable action column entry. The header is created inside the Lazy, so
        /// EditColumnsCommand is read from the view model on first use and is not refreshed
        /// afterwards.
        /// </summary>
        private (Type Type, Lazy<TitleInfo> Pair) FromStop<TColumn, TCell>()
        {
            var type = typeof(TColumn);
            var cellType = typeof(TCell);
            var lazy = Lazy.Create(() =>
            {
                var header = new ActionColumn() { EditColumnsCommand = _viewModel.EditColumnsCommand };
                var info = new ColumnInfo() { HeaderType = type, HeaderObject = header, CellType = cellType };
                return new TitleInfo() { HasSortableTitle = false, ColumnInfo = info };
            });
            return (type, lazy);
        }

        /// <summary>
        /// Same as FromStop, but with a SelectColumn header for the select column.
        /// </summary>
        private (Type Type, Lazy<TitleInfo> Pair) FromStop2<TColumn, TCell>()
        {
            var type = typeof(TColumn);
            var cellType = typeof(TCell);
            var lazy = Lazy.Create(() =>
            {
                var header = new SelectColumn() { EditColumnsCommand = _viewModel.EditColumnsCommand };
                var info = new ColumnInfo() { HeaderType = type, HeaderObject = header, CellType = cellType };
                return new TitleInfo() { HasSortableTitle = false, ColumnInfo = info };
            });
            return (type, lazy);
        }

        private (Type Type, Lazy<TitleInfo> Pair) From<TColumnBase, TColumn, TCell>(Func<SortableTitle<OverviewRow>> titleGetter)
            where TColumnBase: ColumnBase, new()
        {
            var type = typeof(TColumn);
            var cellType = typeof(TCell);
            // The title is created now, once per entry and outside the Lazy. The header and the
            // TitleInfo built later both reference this same SortableTitle object.
            var title = titleGetter();

            var lazy = Lazy.Create(() =>
            {
                var header = new TColumnBase() { EditColumnsCommand = _viewModel.EditColumnsCommand, Title = title };
                var info = new ColumnInfo() { HeaderType = type, HeaderObject = header, CellType = cellType };
                return new TitleInfo() { HasSortableTitle = true, ColumnInfo = info, Title = title };
            });
            return (type, lazy);
        }

        public void Convert(IEnumerable<Type> typeList
            , out IList<SortableTitle<OverviewRow>> titleList, out IList<IColumnInfo> columnInfoList)
        {
            // Each requested type is paired with the TryGetValue flag so that Filter() can act on
            // lookup success. Reading .Value here builds any entry not built yet, and the output
            // keeps the order of typeList.
            var pair = typeList.Select(key => (_titleDict.TryGetValue(key, out Lazy<TitleInfo> value), value))
                .Filter()
                .Select(i => i.Value).ToArray();

            // Titles pass through Filter() keyed on HasSortableTitle, whereas columnInfoList takes
            // every found entry. The two lists can therefore differ in length when the select or
            // action column is requested.
            titleList = pair.Select(i => (i.HasSortableTitle, i.Title)).Filter().ToArray();
            columnInfoList = pair.Select(i => i.ColumnInfo).ToArray();
        }

        /// <summary>
        /// Builds a row comparer from a position selector and reads a missing position as Long 0
        /// and Short 0. For example, a row whose position is null, compared with a row whose Long
        /// is 5, compares as 0 against 5. The normal variant lists the long comparison before the
        /// short one; the reversed variant lists reversed short first, then reversed long.
        /// </summary>
        internal static Comparer<OverviewRow> ComparerByPosition(Func<OverviewRow, IPositionData> positionGetter, bool isReversed = false)
        {
            Func<OverviewRow, OverviewRow, int> longSort = (l, r) => ComparerUtility.CompareWith(l, r, i => positionGetter(i) != null ? positionGetter(i).Long : 0);
            Func<OverviewRow, OverviewRow, int> shortSort = (l, r) => ComparerUtility.CompareWith(l, r, i => positionGetter(i) != null ? positionGetter(i).Short : 0);
            
            if(isReversed == false)
                return ComparerUtility.ToComparer(new[] { longSort, shortSort });
            else
                return ComparerUtility.ToComparer(new[] { ComparerUtility.Reverse(shortSort), ComparerUtility.Reverse(longSort) });
        }
    }
}

/*
 * Lets the user choose and reorder the strategy-overview columns, and turns that choice into a
 * list of column interface types. The constructor fills a map from each column's display text to
 * its type, loads the saved settings (or the storage defaults) and builds one drag-and-reorder
 * view model. It keeps the types of that model's checked rows as the initial columns.
 * TryEditColumns shows the same view model in a modal window and listens for its finish, cancel
 * and reset-to-default signals; only finishing saves the rows and produces a new type list. Rows
 * and types are matched only by display text, so the map keys must exactly match the stored
 * descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;
using BrideMex.Utilities.Performance;
using CyleRix.Components.DragReorderListView.ViewModels;
using CyleRix.Components.DragReorderListView.Views;
using CyleRix.Components.XSWindow;
using CyleRix.StrategyOverview.Common;
using static BrideMex.Utilities.MVVM.RxUtilityExtensions;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategyOverview.Utility;
using DragReorderViewModel = CyleRix.Components.DragReorderListView.ViewModels.DragReorderViewModel;

namespace CyleRix.StrategyOverview.Service
{
    public class ColumnEditService : IColumnEditService
    {
        public ColumnEditService(IColumnEditStorage storage)
        {
            _storage = storage;

            // Dictionary.Add throws on a repeated key, so each description here must be unique;
            // the select column uses the empty string as its key. A stored row whose text is not
            // one of these keys has no type to map to.
            RxUtilityExtensions.Foreach(new[]
            {
                (columnType: typeof(ISelectColumn), Description: ""), 
                (columnType: typeof(IActionColumn), Description: "動作"), 
                (columnType: typeof(INameColumn), Description: "策略名稱"), 
                (columnType: typeof(ITotalPositionColumn), Description: "目標部位"), 
                (columnType: typeof(IFilledPositionColumn), Description: "實際部位"), 
                (columnType: typeof(ITotalProfitColumn), Description: "損益"), 
                (columnType: typeof(IExecuteStateColumn), Description: "狀態"), 
                (columnType: typeof(IAccountColumn), Description: "帳號"), 
                (columnType: typeof(ISchedulerInfoColumn), Description: "策略排程"), 
                (columnType: typeof(ITotalPositionLongColumn), Description: "目標部位(多)"), 
                (columnType: typeof(ITotalPositionShortColumn), Description: "目標部位(空)"), 
                (columnType: typeof(IFilledPositionLongColumn), Description: "實際部位(多)"), 
                (columnType: typeof(IFilledPositionShortColumn), Description: "實際部位(空)"),
            },
            e =>
            {
                var (columnType, Description) = e;
                _typeAndNameMap.Add(Description, columnType);
            });
            // Rows are sorted by their stored OrderIndex before being shown. The resulting view
            // model is kept and reused by every later TryEditColumns call.
            _dragReorderViewModel = ToViewModel(ToRows(LoadSettings()));
            // Initial columns are the checked rows in display order; each description is looked up
            // in the map, and the lookup flag is paired with the type before the pairs go through
            // Filter. Unchecked rows, such as the four split-position columns in the defaults, are
            // left out.
            _originalColumns = _dragReorderViewModel
                .DragReorderListViewModel
                .DragReorderListItemViewModels
                .Where(vm => vm.IsChecked == true)
                .Select(vm => (isCovert: _typeAndNameMap.TryGetValue(vm.Description, out var type), type))
                .Filter()
                .ToArray();
        }

        /// <summary>
        /// 取得 左邊欄位 及 策略總覽 欄位 預設值
        /// </summary>
        public IList<Type> GetInitColumns()
        {
            // Returns the list computed in the constructor. It is never reassigned, so it does not
            // reflect later edits made through TryEditColumns.
            return _originalColumns;
        }

        /// <summary>
        /// Returns false with infos set to null when the dialog closes without finishing.
        /// </summary>
        public bool TryEditColumns(out IList<Type> infos)
        {
            var dragWindow = new DragReorderListView()
            {
                DataContext = _dragReorderViewModel
            };
            var win = new XSCustomerWindow()
            {
                Owner = BrideMexMainWindow.Instance,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Background = Brushes.White,
                Title = "欄位設定",
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }.Through(i => i.Child = dragWindow);
            // Closing the window by any route, including the Close calls below, executes the
            // list's cancel command. The Finished handler sets finishSuccess before it calls
            // Close, so a completed edit still returns true.
            win.Closed += delegate
            {
                _dragReorderViewModel.DragReorderListViewModel.CancelCommand.Execute(null);
            };


            // Collects the three subscriptions made on the shared view model so they are disposed
            // when the dialog ends. Without this, each call would leave handlers attached that
            // close an old window and write to old locals.
            var windowDisposer = new CompositeDisposable();

            // The Finished handler writes these while ShowDialog blocks, and they are read after
            // it returns.
            var finishSuccess = false;
            IList<Type> resultInfo = default;
            _dragReorderViewModel
                .DragReorderListViewModel
                .Finished
                .Subscribe(_ =>
                {
                    finishSuccess = true;
                    // Every row is saved, checked or not, in its current order, before the checked
                    // ones are turned into types.
                    SaveItemData(_dragReorderViewModel
                        .DragReorderListViewModel
                        .DragReorderListItemViewModels);
                    var columns = _dragReorderViewModel
                        .DragReorderListViewModel
                        .DragReorderListItemViewModels
                        .Where(vm => vm.IsChecked == true)
                        .Select(vm => vm.Description)
                        .ToArray();
                    resultInfo = columns
                    .Select(i => (isCovert: _typeAndNameMap.TryGetValue(i, out var type), type))
                    .Filter()
                    .ToArray();
                    win.Close();
                }).DisposeBy(windowDisposer);
            _dragReorderViewModel
                .DragReorderListViewModel
                .Canceled
                .Subscribe(_ =>
                {
                    win.Close();
                }).DisposeBy(windowDisposer);
            _dragReorderViewModel
                .DragReorderListViewModel
                .AfterResetToDefault
                .Subscribe(_ =>
                {
                    // Resetting only swaps the list's items for the storage defaults; nothing is
                    // saved unless the user then finishes.
                    var toSave = _storage.GetDefault();
                    var toList = ToRows(toSave);
                    _dragReorderViewModel
                        .DragReorderListViewModel
                        .TemporaryChangeItems(toList);
                }).DisposeBy(windowDisposer);

            // Blocks until the window closes, whether by finish, cancel or the window's own close.
            win.ShowDialog();

            if (finishSuccess == false)
            {
                infos = default;
                windowDisposer.Dispose();
                return false;
            }
            infos = resultInfo;
            windowDisposer.Dispose();
            return true;
        }

        private DragReorderViewModel ToViewModel(IList<DragReorderListItemViewModel> rows)
            => new DragReorderViewModel(new DragReorderListViewModel().Through(i => i.InitItems(rows)));

        private IList<DragReorderListItemViewModel> ToRows(IList<IColumnSetting> settings)
            => settings
            .OrderBy(item => item.OrderIndex)
            .Select(item => new DragReorderListItemViewModel(
                item.Description,
                item.IsEnabled,
                item.IsChecked,
                item.IsVisibleInPopup)).ToArray();

        private IList<IColumnSetting> LoadSettings()
        {
            if (_storage.TryLoad(out var val) == false)
            {
                return _storage.GetDefault();
            }
            return val;
        }

        private void SaveItemData(IEnumerable<DragReorderListItemViewModel> dragReorderListItemViewModels)
        {
            // OrderIndex comes from the row's position, so the saved order is the order shown; for
            // example, a row dragged to the top is saved with 0.
            var toSave = dragReorderListItemViewModels
                .Select((model, index) => new StrategyOverviewFieldSetting
                {
                    Description = model.Description,
                    IsChecked = model.IsChecked,
                    IsEnabled = model.IsEnabled,
                    OrderIndex = index,
                    IsVisibleInPopup = model.IsVisibleInPopup
                }).ToArray();
            _storage.Save(toSave);
        }

        private IColumnEditStorage _storage;
        private IList<Type> _originalColumns;
        private DragReorderViewModel _dragReorderViewModel;
        /// <summary>
        /// Maps display text to column type. It is filled once in the constructor and used by both
        /// the initial lookup and the post-edit lookup.
        /// </summary>
        private Dictionary<string, Type> _typeAndNameMap = new Dictionary<string, Type>();
    }
}

/*
 * Lets the user choose, order and reset the symbol profit columns in a modal drag-reorder window.
 * The constructor loads settings from storage once, falling back to the storage defaults, and
 * builds one view model that every TryEditColumns call reuses. TryEditColumns subscribes to the
 * view model's finish, cancel and reset streams, then blocks on ShowDialog. On finish it saves
 * every row and returns only the checked ones. The subscriptions are disposed once the dialog
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CyleRix.Components.DragReorderListView.ViewModels;
using CyleRix.Components.DragReorderListView.Views;
using CyleRix.Components.XSWindow;
using CyleRix.StrategyProfit.Interface;
using BrideMex.Utilities.Performance;
using System.Windows;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.Service
{
    public class ColumnEditService : IColumnEditService
    {
        private IColumnEditStorage _storage;
        /// <summary>
        /// Assigned only in the constructor, so later saves do not change what
        /// GetInitColumnSettings returns.
        /// </summary>
        private IList<IColumnSetting> _originalColumnSettings;
        /// <summary>
        /// Shared across TryEditColumns calls; each call adds its own subscriptions and disposes
        /// them after its dialog closes.
        /// </summary>
        private DragReorderViewModel _dragReorderViewModel;

        public ColumnEditService(IColumnEditStorage storage)
        {
            _storage = storage;
            // LoadSettings reads _storage, so the storage must be assigned before this line.
            _originalColumnSettings = LoadSettings();
            _dragReorderViewModel = ToViewModel(ToRows(_originalColumnSettings));
        }

        public IList<IColumnSetting> GetInitColumnSettings()
        {
            // Returns a new list sorted by OrderIndex; stored indexes 2, 0, 1 come back as 0, 1,
            // 2.
            return _originalColumnSettings.OrderBy(s => s.OrderIndex).ToList();
        }

        public bool TryEditColumns(out IList<IColumnSetting> columnSettings)
        {
            DragReorderListView control = new DragReorderListView
            {
                DataContext = _dragReorderViewModel
            };
            XSCustomerWindow win = new XSCustomerWindow()
            {
                Owner = BrideMexMainWindow.Instance,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Background = Brushes.White,
                Title = "欄位設定",
                
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            win.Child = control;
            // Runs on every close, including the Close inside the Finished handler, so
            // CancelCommand also executes after a successful finish.
            win.Closed += (o, e) => {
                _dragReorderViewModel.DragReorderListViewModel.CancelCommand.Execute(null); 
            };
            CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
            // The handlers below write these locals, and they are read only after ShowDialog
            // returns.
            bool finishSuccess = false;
            IList<IColumnSetting> resultColumnSettings = null;
                
            _dragReorderViewModel.DragReorderListViewModel.Finished.Subscribe((_) =>
            {
                finishSuccess = true;
                // Saves every row, checked or not, with OrderIndex set to its current position in
                // the list.
                SaveItemData(_dragReorderViewModel.DragReorderListViewModel.DragReorderListItemViewModels);
                // Returns only the checked rows, renumbered from zero. With rows A checked, B
                // unchecked and C checked, the save stores 0, 1, 2, but the result is A=0 and C=1.
                resultColumnSettings = _dragReorderViewModel.DragReorderListViewModel.DragReorderListItemViewModels.Where(i => i.IsChecked == true).Select((model, index) =>
                      new SymbolProfitFieldSetting
                      {
                          Description = model.Description,
                          IsChecked = model.IsChecked,
                          IsEnabled = model.IsEnabled,
                          IsVisibleInPopup = model.IsVisibleInPopup,
                          OrderIndex = index
                      }).OrderBy(s => s.OrderIndex).ToArray();
                win.Close();
            }).DisposeBy(disposables);

            _dragReorderViewModel.DragReorderListViewModel.Canceled.Subscribe((_) =>
            {
                win.Close();
            }).DisposeBy(disposables);


            _dragReorderViewModel.DragReorderListViewModel.AfterResetToDefault.Subscribe((_) =>
            {
                // Reset swaps in the storage defaults only as temporary items. Nothing is saved
                // unless the user then finishes.
                IList<IColumnSetting> defaultColumnSettings = _storage.GetDefault();
                IList<DragReorderListItemViewModel> defaultRows = ToRows(defaultColumnSettings);
                _dragReorderViewModel.DragReorderListViewModel.TemporaryChangeItems(defaultRows);
            }).DisposeBy(disposables);

            // Blocks until the window closes, whether by Finished, Canceled or the window's own
            // close.
            win.ShowDialog();

            if (finishSuccess)
            {
                columnSettings = resultColumnSettings;
                // Disposing in both branches keeps these handlers from stacking with those added
                // on the next call.
                disposables.Dispose();
                return true;
            }
            else
            {
                columnSettings = null;
                disposables.Dispose();
                return false;
            }
        }

        public IList<IColumnSetting> GetDefault()
        {
            return _storage.GetDefault() ;
        }

        private DragReorderViewModel ToViewModel(IList<DragReorderListItemViewModel> rows)
        {
            DragReorderListViewModel data = new DragReorderListViewModel();
            data.InitItems(rows);
            return new DragReorderViewModel(data);
        }

        private IList<DragReorderListItemViewModel> ToRows(IList<IColumnSetting> settings)
        {
            // Sorting by OrderIndex makes each row's position match the saved order.
            return settings.OrderBy(item => item.OrderIndex).Select(item => new DragReorderListItemViewModel(item.Description, item.IsEnabled, item.IsChecked, item.IsVisibleInPopup)).ToArray();
        }

        private IList<IColumnSetting> LoadSettings()
        {
            // If storage reports no saved settings, the hard-coded defaults are used instead.
            if (_storage.TryLoad(out IList<IColumnSetting> result))
            {
                return result;
            }
            else
            {
                return  _storage.GetDefault();
            }
        }

        private void SaveItemData(IEnumerable<DragReorderListItemViewModel> dragReorderListItemViewModels)
        {
            SymbolProfitFieldSetting[] arrSetting = dragReorderListItemViewModels.Select((model, index) =>
                new SymbolProfitFieldSetting
                {
                    Description = model.Description,
                    IsChecked = model.IsChecked,
                    IsEnabled = model.IsEnabled,
                    IsVisibleInPopup = model.IsVisibleInPopup,
                    OrderIndex = index
                }).ToArray();

            _storage.Save (arrSetting);
        }
    }
}

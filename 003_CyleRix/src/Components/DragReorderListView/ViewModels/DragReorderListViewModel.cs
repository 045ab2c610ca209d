/*
 * Keeps an ordered, duplicate-free list of row view models that a drag-and-drop view can reorder,
 * together with a restorable snapshot of that list. Rows arrive through InitItems or
 * TemporaryChangeItems, and InsertItem moves them; bindings see the live list. CaptureUndo records
 * every row's values into _undo, and CancelCommand replays them to rebuild the list. Finish,
 * Cancel and ResetToDefault each push true through their own subject, and owners react by
 * subscribing to Finished, Canceled and AfterResetToDefault.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Forms;
using System.Windows.Input;
using BrideMex.Utilities.MVVM;
using CyleRix.Components.DragReorderListView.Commands;

namespace CyleRix.Components.DragReorderListView.ViewModels
{
    public class DragReorderListViewModel : ViewModelBase
    {
        private readonly ObservableCollection<DragReorderListItemViewModel> _dragReorderListItemViewModels;
        private DragReorderListItemViewModel _incomingDragReorderListItemViewModel;
        private DragReorderListItemViewModel _removedDragReorderListItemViewModel;
        private DragReorderListItemViewModel _insertedDragReorderListItemViewModel;
        private DragReorderListItemViewModel _targetDragReorderListItemViewModel;

        private ICommand _finishCommand;
        private ICommand _cancelCommand;
        private ICommand _resetToDefaultCommand;
        /// <summary>
        /// This stays null until CaptureUndo first runs, so invoking CancelCommand before InitItems
        /// or FinishCommand calls a null delegate and throws NullReferenceException.
        /// </summary>
        private Action _undo;

        /// <summary>
        /// Returns the live collection itself, so callers that add through this list bypass the
        /// duplicate check in AddItem and TemporaryChangeItems.
        /// </summary>
        public IList<DragReorderListItemViewModel> DragReorderListItemViewModels => _dragReorderListItemViewModels;

        public DragReorderListItemViewModel IncomingDragReorderListItemViewModel
        {
            get { return _incomingDragReorderListItemViewModel; }
            set => Set(() => IncomingDragReorderListItemViewModel, ref _incomingDragReorderListItemViewModel, value);
        }

        public DragReorderListItemViewModel RemovedDragReorderListItemViewModel
        {
            get { return _removedDragReorderListItemViewModel; }
            set => Set(() => RemovedDragReorderListItemViewModel, ref _removedDragReorderListItemViewModel, value);
        }

        public DragReorderListItemViewModel InsertedDragReorderListItemViewModel
        {
            get { return _insertedDragReorderListItemViewModel; }
            set => Set(() => InsertedDragReorderListItemViewModel, ref _insertedDragReorderListItemViewModel, value);
        }

        public DragReorderListItemViewModel TargetDragReorderListItemViewModel
        {
            get { return _targetDragReorderListItemViewModel; }
            set => Set(() => TargetDragReorderListItemViewModel, ref _targetDragReorderListItemViewModel, value);
        }

        public ICommand ItemReceivedCommand { get; }

        public ICommand ItemInsertedCommand { get; }

        public ICommand FinishCommand => _finishCommand ??= new RelayCommand(() =>
                                         {
                                             // The snapshot is taken first, so a later Cancel
                                             // returns to the list as it stood at this finish
                                             // rather than at an earlier capture.
                                             CaptureUndo();

                                             DragReorderListItemViewModels
                                                .Select(i =>
                                                 (i.IsChecked, i.Description))
                                                .Filter()
                                                .ToArray();

                                             _finishedSubject.OnNext(true);
                                         });

        public ICommand CancelCommand => _cancelCommand ??= new RelayCommand(() =>
                                         {
                                             // Replaces the items with fresh copies built from the
                                             // last snapshot, then signals; the old instances are
                                             // dropped from the list.
                                             _undo();

                                             _canceledSubject.OnNext(true);
                                         });

        public ICommand ResetToDefaultCommand => _resetToDefaultCommand ??= new RelayCommand(() =>
                                                 {
                                                     // This only signals; subscribers to
                                                     // AfterResetToDefault perform the reset itself.
                                                     _afterResetToDefaultSubject.OnNext(true);
                                                 });

        /// <summary>
        /// Each command pushes true into its subject; the subjects are exposed read-only as the
        /// observables at the end of the class.
        /// </summary>
        Subject<bool> _finishedSubject = new Subject<bool>();
        Subject<bool> _canceledSubject = new Subject<bool>();
        Subject<bool> _afterResetToDefaultSubject = new Subject<bool>();

        public DragReorderListViewModel()
        {
            _dragReorderListItemViewModels = new ObservableCollection<DragReorderListItemViewModel>();
            ItemInsertedCommand = new ItemInsertedCommand(this);
            ItemReceivedCommand = new ItemReceivedCommand(this);
        }

        public void AddItem(DragReorderListItemViewModel item)
        {
            // Contains uses Equals, so the same instance is never listed twice.
            if (!_dragReorderListItemViewModels.Contains(item))
            {
                _dragReorderListItemViewModels.Add(item);
            }
        }

        public void InitItems(IEnumerable<DragReorderListItemViewModel> rows)
        {
            // Replacing the rows before capturing makes these rows the state that Cancel restores.
            TemporaryChangeItems(rows);
            CaptureUndo();
        }

        public void TemporaryChangeItems(IEnumerable<DragReorderListItemViewModel> rows)
        {
            // No snapshot is taken here, so Cancel still returns to the previously captured list.
            // A row repeated in rows keeps only its first position.
            _dragReorderListItemViewModels.Clear();

            rows.Foreach(item =>
            {
                if (!_dragReorderListItemViewModels.Contains(item))
                {
                    _dragReorderListItemViewModels.Add(item);
                }
            });
        }

        /// <summary>
        /// Each row's four values are copied into locals now, so later edits to the live rows leave
        /// the snapshot unchanged. Undo builds new instances every time it runs: if a captured,
        /// checked row A is later unchecked, Cancel yields a new checked A', and any reference to A
        /// held elsewhere no longer matches a list item.
        /// </summary>
        private void CaptureUndo()
        {
            var undoList = _dragReorderListItemViewModels
                                    .Select(i =>
                                    {
                                        var enabled = i.IsEnabled;
                                        var isChecked = i.IsChecked;
                                        var description = i.Description;
                                        var isVisibleInPopup = i.IsVisibleInPopup;

                                        return new Func<DragReorderListItemViewModel>(() =>
                                        {
                                            return new DragReorderListItemViewModel(description, enabled, isChecked, isVisibleInPopup);
                                        });
                                    })
                                    .ToArray();

            _undo = () =>
            {
                _dragReorderListItemViewModels.Clear();

                undoList.Foreach(i =>
                {
                    var viewModel = i();
                    _dragReorderListItemViewModels.Add(viewModel);
                });
            };
        }

        public void InsertItem(DragReorderListItemViewModel InsertedItem, DragReorderListItemViewModel TargetItem)
        {
            if (InsertedItem == TargetItem)
                return;

            var oldIndex = _dragReorderListItemViewModels.IndexOf(InsertedItem);
            var newIndex = _dragReorderListItemViewModels.IndexOf(TargetItem);

            //觸發指令的物件與被放開的物件都必須要能夠在item集合內找到, 且插入的目標必須是可編輯的狀態
            if (oldIndex > -1 && newIndex > -1 && TargetItem.IsEnabled)
            {
                // Move removes the row at oldIndex and inserts it at newIndex, so the dragged row
                // takes the target's index. In [A,B,C], dropping A on C gives Move(0,2) and
                // [B,C,A]; dropping C on A gives Move(2,0) and [C,A,B]. Only the target's
                // IsEnabled is checked, not the dragged row's.
                _dragReorderListItemViewModels.Move(oldIndex, newIndex);
            }
        }

        public void RemoveItem(DragReorderListItemViewModel item)
        {
            // An absent item leaves the list unchanged. No snapshot is taken, so Cancel brings the
            // removed row back.
            _dragReorderListItemViewModels.Remove(item);
        }

        public IObservable<bool> Finished => _finishedSubject;

        public IObservable<bool> Canceled => _canceledSubject;

        public IObservable<bool> AfterResetToDefault => _afterResetToDefaultSubject;
    }
}

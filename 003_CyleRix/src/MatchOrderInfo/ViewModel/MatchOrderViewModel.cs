/*
 * Holds the order rows for one view, together with the state of its header check box, multi-stop
 * control and executing flag, all as bindable dependency properties. Rows enter Records through
 * AppendRecord, AppendRange or InsertRecord. DisplaySource is the default collection view over
 * that same collection, so any filter on it decides which rows the select-all step touches.
 * RefreshHeaderUIElement recomputes the header flags from each row's Cancelable and IsChecked;
 * AppendRange, CheckBoxReset and Clear call it, while single-row adds leave the flags unchanged.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using CyleRix.MatchOrderInfo.Utility;
using System.Linq;
using System.Windows.Data;
using System.Reactive.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using CyleRix.MatchOrderInfo.Enums;
using BrideMex.Common.Enums;

using BrideMex.Utilities.MVVM;

namespace CyleRix.MatchOrderInfo.ViewModel
{
    public class MatchOrderViewModel : DependencyObject
    {
        private string _strategyId;
        /// <summary>
        /// DisplaySource is taken once from the Records instance created in the constructor, so
        /// assigning a new collection to Records later does not move the view to it.
        /// </summary>
        public ICollectionView DisplaySource { get; }


        #region Property
        public RangedObservableCollection<MatchOrderRowData> Records { get; set; }
        public ObservableCollection<StateElementData> StateElementArray { get; private set; }
        #endregion

        public static readonly DependencyProperty IsAllCheckProperty = DependencyProperty.Register(
            "IsAllCheck",
            typeof(bool),
            typeof(MatchOrderViewModel),
            null);

        public bool IsAllCheck
        {
            get { return (bool)GetValue(IsAllCheckProperty); }
            set { SetValue(IsAllCheckProperty, value); }
        }

        public static readonly DependencyProperty IsAllCheckEnabledProperty = DependencyProperty.Register(
            "IsAllCheckEnabled",
            typeof(bool),
            typeof(MatchOrderViewModel),
            null);

        public bool IsAllCheckEnabled
        {
            get { return (bool)GetValue(IsAllCheckEnabledProperty); }
            set { SetValue(IsAllCheckEnabledProperty, value); }
        }

        public static readonly DependencyProperty ShowMultiStopProperty = DependencyProperty.Register(
            "ShowMultiStop",
            typeof(bool),
            typeof(MatchOrderViewModel),
            null);

        public bool ShowMultiStop
        {
            get { return (bool)GetValue(ShowMultiStopProperty); }
            set { SetValue(ShowMultiStopProperty, value); }
        }

        public static readonly DependencyProperty IsExecutingProperty = DependencyProperty.Register(
            "IsExecuting",
            typeof(bool),
            typeof(MatchOrderViewModel),
            null);

        public bool IsExecuting
        {
            get { return (bool)GetValue(IsExecutingProperty); }
            set { SetValue(IsExecutingProperty, value); }
        }

        /// <summary>
        /// Checks or unchecks each cancelable row whose OrderNo appears among the rows the view
        /// currently shows, so rows hidden by a filter keep their state. ShowMultiStop follows the
        /// new state only when at least one row matched; when none match, nothing changes.
        /// </summary>
        public void IsCheckedChangeByRows(bool state)
        {
            if (Records == null)
            {
                return;
            }

            var filterSource = (from s in DisplaySource.OfType<MatchOrderRowData>()
                                select s.OrderNo).ToList();

            var matchRows = (from w in Records
                             where w.Cancelable && filterSource.Exists((f) => f == w.OrderNo)
                             select w).ToList();

            if (!matchRows.Any())
            {
                return;
            }
            ShowMultiStop = state;
            foreach (var item in matchRows)
            {
                item.IsChecked = state;
            }
        }

        /// <summary>
        /// Example: with three rows, two of them cancelable and one of those checked, select-all is
        /// enabled, ShowMultiStop is true and IsAllCheck stays false. Checking the second
        /// cancelable row makes IsAllCheck true. With no cancelable rows, all three flags stay
        /// false.
        /// </summary>
        public void RefreshHeaderUIElement()
        {
            // All three flags are cleared first, so each stays false unless a later test sets it.
            ShowMultiStop = false;
            IsAllCheckEnabled = false;
            IsAllCheck = false;

            if (Records.Any())
            {
                var hasCancel = Records.Where(w => w.Cancelable).Any();
                if (hasCancel)
                {
                    IsAllCheckEnabled = true;
                    var hasSelect = Records.Where(w => w.Cancelable && w.IsChecked == true).Any();
                    ShowMultiStop = hasSelect;
                    var noSelect = Records.Where(w => w.Cancelable && w.IsChecked == false).Any();
                    if (!noSelect)
                    {
                        IsAllCheck = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every row, cancelable or not, then refreshes. This leaves ShowMultiStop and
        /// IsAllCheck false, and enables select-all only if a cancelable row exists.
        /// </summary>
        public void CheckBoxReset()
        {
            IsAllCheck = false;
            foreach (var record in Records)
            {
                record.IsChecked = false;
            }
            RefreshHeaderUIElement();
        }

        /// <summary>
        /// States not listed here leave IsExecuting as it was.
        /// </summary>
        public void SetExecutingState(StrategyState state)
        {
            switch (state)
            {
                case StrategyState.Reconnect:
                case StrategyState.Ready:
                case StrategyState.Danger:
                case StrategyState.Exclusive:
                    IsExecuting = false;
                    break;
                case StrategyState.Monitor:
                case StrategyState.Trading:
                    IsExecuting = true;
                    break;
                default:
                    break;
            }
        }

        #region Function
        /// <summary>
        /// The first filter entry, typed StateFilterEnum.None, starts checked and the second, typed
        /// Trading, starts unchecked. Records is created before DisplaySource because the view is
        /// built over it.
        /// </summary>
        public MatchOrderViewModel()
        {
            StateElementArray = new ObservableCollection<StateElementData>();
            StateElementArray.Add(new StateElementData()
            {
                DisplayName = "全部",
                IsCheck = true,
                StateType = StateFilterEnum.None
            });

            StateElementArray.Add(new StateElementData()
            {
                DisplayName = "可刪改",
                IsCheck = false,
                StateType = StateFilterEnum.Trading
            });

            Records = new RangedObservableCollection<MatchOrderRowData>();
            DisplaySource = CollectionViewSource.GetDefaultView(Records);
        }

        /// <summary>
        /// Returns at once when Records is null. Otherwise it empties Records and resets the check
        /// boxes, which with no rows clears all three header flags.
        /// </summary>
        public void Clear()
        {
            if(Records == null)
            {
                return;
            }

            Records.Clear();
            CheckBoxReset();
        }

        /// <summary>
        /// Adds the row at the end without refreshing the header flags; call RefreshHeaderUIElement
        /// after a batch of single adds.
        /// </summary>
        public void AppendRecord(MatchOrderRowData data)
        {
            Records.Add(data);
        }

        public void AppendRange(List<MatchOrderRowData> datas)
        {
            Records.AddRange(datas);
            RefreshHeaderUIElement();
        }

        /// <summary>
        /// Inserts at index 0, so the newest row sits first in source order. Like AppendRecord, it
        /// does not refresh the header.
        /// </summary>
        public void InsertRecord(MatchOrderRowData data)
        {
            Records.Insert(0, data);
        }

        /// <summary>
        /// Creates Records if it is null, then adds each given row one at a time with no header
        /// refresh.
        /// </summary>
        private void RenewUI(List<MatchOrderRowData> records)
        {
            if (Records == null)
            {
                Records = new RangedObservableCollection<MatchOrderRowData>();
            }

            foreach (var record in records)
            {
                Records.Add(record);
            }
        }

        public void RenewStrategyId(string id)
        {
            _strategyId = id;
        }

        /// <summary>
        /// Returns the first row, in Records order, whose OrderNo is equal, or null if there is
        /// none. It searches all of Records, not the filtered view.
        /// </summary>
        public MatchOrderRowData FindRecordByOrderNo(string orderNo)
        {
            return Records.Where(w => w.OrderNo == orderNo).FirstOrDefault();
        }
        #endregion

        #region Command
        /// <summary>
        /// The command properties start null, since this class never assigns them. CancelCmd takes
        /// a row as its parameter, while MultiCancelCmd takes none.
        /// </summary>
        public static readonly DependencyProperty CancelCmdProperty = DependencyProperty.Register(
            "CancelCmd",
            typeof(RelayCommand<MatchOrderRowData>),
            typeof(MatchOrderViewModel),
            null);

        public RelayCommand<MatchOrderRowData> CancelCmd
        {
            get { return (RelayCommand<MatchOrderRowData>)GetValue(CancelCmdProperty); }
            set { SetValue(CancelCmdProperty, value); }
        }
        public static readonly DependencyProperty MultiCancelCmdProperty = DependencyProperty.Register(
    "MultiCancelCmd",
    typeof(RelayCommand),
    typeof(MatchOrderViewModel),
    null);

        public RelayCommand MultiCancelCmd
        {
            get { return (RelayCommand)GetValue(MultiCancelCmdProperty); }
            set { SetValue(MultiCancelCmdProperty, value); }
        }

        #endregion
    }
}

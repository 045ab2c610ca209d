/*
 * Shows a list of named, checkable rows in a panel, lets the user filter it by search text, and
 * keeps at most one row checked. The public AddItems builds rows from name/checked pairs and keeps
 * them in _rowItems. Every later refresh works from that list: typing clears the panel and
 * restarts a 30 ms one-shot timer. When the timer fires, the panel is refilled with all rows, or
 * only those whose name contains the text. All panel changes are queued on the dispatcher, and
 * _operation holds the last one queued. Each step waits for it first, so clears and adds stay in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using CyleRix.Components.SelecterItem;
using CyleRix.Components.XSTextBox;

namespace CyleRix.UserControls {
    /// <summary>
    /// AccountSelecterContent.xaml 的互動邏輯
    /// </summary>
    public partial class AccountSelecterContent : UserControl {
        public AccountSelecterContent() {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// AutoReset is false, so the timer fires once per Start; this is what lets
        /// SearchTextBox_TextChanged debounce typing by restarting it.
        /// </summary>
        private void Initialize() {
            this._rowItems = new List<XSSelecterItem>();
            this._timer = new System.Timers.Timer {
                AutoReset = false,
                Interval = 30,
            };
            _timer.Elapsed += Timer_Elapsed;

            // The search button is disabled and has no click handler, so it only marks the empty
            // state; the cancel button takes its place once there is text.
            this._searchButton = this.SearchTextBox.AddRightButton(XSTextBoxIcon.Search);
            this._searchButton.IsEnabled = false;
            this._cancelButton = this.SearchTextBox.AddRightButton(XSTextBoxIcon.Cancel);
            this._cancelButton.Click += this.CancelButton_Click;
            this._cancelButton.Visibility = Visibility.Collapsed;

            this.SearchTextBox.TextChanged += this.SearchTextBox_TextChanged;
        }

        /// <summary>
        /// Replaces every row: the panel is cleared and _rowItems is rebuilt, with Item1 as the
        /// row's name and Item2 as its initial checked state. A null argument changes nothing. An
        /// empty sequence clears the panel, and the private AddItems then returns early, leaving no
        /// rows.
        /// </summary>
        public void AddItems(IEnumerable<Tuple<string, bool>> items) {
            if (items == null) {
                return;
            }

            this.CleanItems();

            // Every dispatcher job here is queued at Normal priority and runs in queue order, so
            // waiting on the last one queued also covers the earlier ones.
            if (_operation != null && this._operation.Status != DispatcherOperationStatus.Completed) {
                this._operation.Wait();
            }

            this._rowItems.Clear();
            foreach (var item in items) {
                var selectItem = new XSSelecterItem();
                selectItem.ItemName.Text = item.Item1;
                if (item.Item2) {
                    selectItem.Select();
                }
                else {
                    selectItem.Unselect();
                }
                this._rowItems.Add(selectItem);
            }
            this.AddItems(this._rowItems);
        }

        /// <summary>
        /// Returns a deferred query, so the checked state is read each time it is enumerated; a
        /// null IsChecked counts as unchecked.
        /// </summary>
        public IEnumerable<XSSelecterItem> SelectedItems {
            get {
                if (this._rowItems == null) {
                    return null;
                }
                return from r in this._rowItems
                       where r.ItemChecker.IsChecked.GetValueOrDefault()
                       select r;
            }
        }

        /// <summary>
        /// Queues the removal of every row from the panel, along with its click handler; _rowItems
        /// is left intact so filtering can later re-add rows.
        /// </summary>
        private void CleanItems() {
            if (_operation != null && this._operation.Status != DispatcherOperationStatus.Completed) {
                this._operation.Wait();
            }

            this._operation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                foreach (var item in this.ItemsPanel.Children) {
                    (item as XSSelecterItem).PreviewMouseLeftButtonUp -= this.Item_PreviewMouseLeftButtonUp;
                }
                this.ItemsPanel.Children.Clear();
            }));
        }

        /// <summary>
        /// Appends rows without clearing, so callers clear the panel first through CleanItems. Each
        /// row gets its own queued job, and _operation ends up holding the last one.
        /// </summary>
        private void AddItems(IEnumerable<XSSelecterItem> items) {
            if (items == null || items.Count() == 0) {
                return;
            }

            if (this._operation != null && this._operation.Status != DispatcherOperationStatus.Completed) {
                this._operation.Wait();
            }

            foreach (var item in items) {
                this._operation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    item.HorizontalAlignment = HorizontalAlignment.Stretch;
                    item.VerticalAlignment = VerticalAlignment.Stretch;
                    item.PreviewMouseLeftButtonUp += this.Item_PreviewMouseLeftButtonUp;
                    DockPanel.SetDock(item, Dock.Top);
                    this.ItemsPanel.Children.Add(item);
                }));
            }
        }

        /// <summary>
        /// Elapsed runs on a timer thread, so the work is marshalled to the dispatcher. Matching
        /// uses string.Contains, which is ordinal and case-sensitive: "Ann" matches "Joanne" but
        /// "ann" does not match "Ann".
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e) {
            this.Dispatcher.InvokeAsync(() => {
                if (string.IsNullOrEmpty(this.SearchTextBox.Text)) {
                    this.AddItems(this._rowItems);
                }
                else {
                    var text = this.SearchTextBox.Text;
                    var selectItems = from r in this._rowItems
                                      where r.ItemName.Text.Contains(this.SearchTextBox.Text)
                                      select r;
                    this.AddItems(selectItems);
                }
            });
        }

        /// <summary>
        /// Checks the clicked row and unchecks every other checked row in _rowItems, including rows
        /// hidden by the filter, then enables Confirm.
        /// </summary>
        private void Item_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (_operation != null && this._operation.Status != DispatcherOperationStatus.Completed) {
                this._operation.Wait();
            }

            _operation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                var item = sender as XSSelecterItem;
                item.Select();

                foreach (var row in _rowItems) {
                    if (row != item && row.ItemChecker.IsChecked.GetValueOrDefault()) {
                        row.Unselect();
                    }
                }

                this.Confirm.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Scrolls so the checked row sits about three rows below the top, using its index in the
        /// full list. With a row height of 20, index 5 gives offset 100, which is more than 60, so
        /// the offset becomes 40. Index 2 gives 40, which is not more than 60, so it is kept.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            this.SearchTextBox.Clear();

            var select = _rowItems.Find(r => r.ItemChecker.IsChecked.GetValueOrDefault());
            if (select != null) {
                var itemCount = _rowItems.IndexOf(select);
                var offset = itemCount * select.ActualHeight;
                if (offset > (select.ActualHeight * 3)) {
                    offset -= (select.ActualHeight * 3);
                }
                this.uxScrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        /// <summary>
        /// Clearing the text also raises this event, so the cancel path refills the full list after
        /// the timer delay.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            this._searchButton.Visibility = this.SearchTextBox.HasText ? Visibility.Collapsed : Visibility.Visible;
            this._cancelButton.Visibility = this.SearchTextBox.HasText ? Visibility.Visible : Visibility.Collapsed;

            this.CleanItems();
            this._timer.Stop();
            this._timer.Start();
        }

        /// <summary>
        /// All rows ever added, including those the current filter leaves out of the panel.
        /// </summary>
        private List<XSSelecterItem> _rowItems;
        private Button _searchButton;
        private Button _cancelButton;

        private DispatcherOperation _operation;

        private System.Timers.Timer _timer;
    }
}

/*
 * Shows a window of checkboxes over a strategy tree, keeps their checks consistent between folders
 * and strategies, filters the tree by a search keyword, and writes the checked items to a file.
 * Build loads the flat item list for a system type and nests it by parent id into TreeViewItems,
 * whose headers are ExportHeaderSource objects also kept in one flat list. Checkbox clicks and the
 * search both change IsExport and Visibility on those headers and items. The export button takes
 * every header with IsExport set from the flat list, asks for a file path and runs the export off
 * the UI thread while the window is locked.
 */
#pragma warning disable CS1591 // remove the warning cs1591 from document generation

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using BrideMex;
using BrideMex.Common.ExportImport;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities;
using CyleRix.Components.MessageBox;
using CyleRix.Components.SearchTextBox;
using CyleRix.StrategyTreeView.Utility;
using CyleRix.StrategyTreeView.ViewModel;
using JalriLia;

namespace CyleRix.StrategyTreeView.UserControls
{
    /// <summary>
    /// StrategyExportView.xaml 的互動邏輯
    /// </summary>
    public partial class StrategyExportView : UserControl
    {
        /// <summary>
        /// Shorthand for the tree declared in XAML; search, lookup and default selection all walk
        /// it.
        /// </summary>
        private TreeView _tree => MainTreeView;

        /// <summary>
        /// Icon resources for tree nodes; GenerateTreeItem reads the folder drawing from it by key.
        /// </summary>
        private ResourceDictionary _icon = new ResourceDictionary { Source = new Uri("/CyleRix;component/Resource/TreeNode.xaml", UriKind.RelativeOrAbsolute) };

        /// <summary>
        /// Host window, set on Loaded; it receives the Escape binding and is disabled, along with
        /// its owner, during export.
        /// </summary>
        private Window _win;

        /// <summary>
        /// Flat item list for the current system type; children are found by matching ParentItemId
        /// to ItemId.
        /// </summary>
        private IReadOnlyCollection<StrategyTreeItemSource> _treeSource;
        private StrategyExportViewModel _bean;
        /// <summary>
        /// Every header created by GenerateTreeItem, whatever its depth or visibility, so counting
        /// and exporting need not walk the tree.
        /// </summary>
        private List<ExportHeaderSource> _exportSource;

        /// <summary>
        /// The search timer is created here, after InitializeComponent, because its field
        /// initializer leaves it null.
        /// </summary>
        public StrategyExportView()
        {
            _bean = new StrategyExportViewModel();
            _exportSource = new List<ExportHeaderSource>();
            InitializeComponent();
            _searchTimer = new DispatcherTimer();
            _searchTimer.Tick += OnWaiting_Tick;
            _searchTimer.Interval = TimeSpan.FromMilliseconds(TimerInterval);
            this.DataContext = _bean;
            this.Loaded += StrategyExportView_Loaded;
        }

        private void StrategyExportView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once so the Escape binding is added only on the first Loaded event.
            this.Loaded -= StrategyExportView_Loaded;
            RegisterKeyCommandByWindow();
        }

        private void RegisterKeyCommandByWindow()
        {
            // Window.GetWindow needs the control to be inside a window, which is why this runs on
            // Loaded and not in the constructor.
            _win = Window.GetWindow(this);
            _win.InputBindings.Add(new KeyBinding(new GalaSoft.MvvmLight.Command.RelayCommand(CloseWindow),
                                                  Key.Escape,
                                                  ModifierKeys.None));
        }

        public void Build(TreeViewSystemType systemType)
        {
            // The label font size is read from the view settings as text; if it does not parse as
            // a double, 16 is used.
            var fontSizeStr = CyleRix.ViewConfig.ViewSettingManager.ViewSetting.GetParameterValue(BrideMex.Common.Enums.ConfigEnum.TreeViewLabelFontSize);
            var fontSize = 16d;
            MainTreeView.FontSize = double.TryParse(fontSizeStr, out fontSize) ? fontSize : 16d;
            BuildProcess(systemType);
        }

        public void Build(TreeViewSystemType systemType, List<string> ids) {
            // The tree must exist before the preset ids can be found in it, so the build comes
            // first.
            Build(systemType);
            DefaultChooseItems(ids);
        }

        private void BuildProcess(TreeViewSystemType systemType)
        {

            // Roots are picked by IsRoot, and each root's subtree is built from the same list by
            // parent id.
            _treeSource = JalriLia.ClassifyTreeManager.TreeViewManager.GetTreeBySystemType(systemType);

            if (_treeSource == null || _exportSource == null) { return; }
            foreach (var item in _treeSource.Where(w => w.IsRoot))
            {
                var parent = GenerateTreeItem(item);
                parent.IsExpanded = true;
                if (parent != null)
                {
                    // The root is added to the tree only after its full subtree has been attached.
                    MainTreeView.Items.Add(GenerateTreeItemMember(parent));
                    Sort(parent);
                }
            }
        }
        /// <summary>
        /// Each id that is found is checked together with all its ancestors, which are also
        /// expanded, and its visible descendants; ids not found are skipped.
        /// </summary>
        private void DefaultChooseItems(List<string> ids) {
            if (ids == null) { return; }
            TreeViewItem item = null;
            foreach (var iid in ids) {
                item = FindItemByGUID(_tree, iid);
                if (item != null) {
                    (item.Header as ExportHeaderSource).IsExport = true;
                    UpperItemExportStatusChange(item, true, true);
                    UnderItemExportStatusChange(item, true, true);
                }
            }
        }


        /// <summary>
        /// Builds depth first: each child gets its own subtree before it is added, and the parent's
        /// items are re-sorted after each add. A header that is not an ExportHeaderSource yields
        /// null.
        /// </summary>
        private TreeViewItem GenerateTreeItemMember(TreeViewItem parentItem)
        {
            if (parentItem.Header == null || !(parentItem.Header is ExportHeaderSource)) { return null; }
            var parent_source = parentItem.Header as ExportHeaderSource;
            foreach (var item in _treeSource.Where(w => w.ParentItemId == parent_source.StrategyData.ItemId))
            {
                var child = GenerateTreeItemMember(GenerateTreeItem(item));
                parentItem.Items.Add(child);
                Sort(parentItem);
            }
            return parentItem;
        }

        /// <summary>
        /// Every header starts unchecked and is recorded in _exportSource; only Classify and
        /// Category items get the folder icon.
        /// </summary>
        private TreeViewItem GenerateTreeItem(StrategyTreeItemSource source)
        {
            if (source == null) { return null; }

            TreeViewItem item = new TreeViewItem();
            ExportHeaderSource header = new ExportHeaderSource()
            {
                StrategyData = source,
                IsExport = false,
            };

            if (source.ItemType == TreeViewItemType.Classify || source.ItemType == TreeViewItemType.Category)
            {
                header.Icon = _icon["tree_folder_blue_gray"] as DrawingImage;

            }
            this._exportSource.Add(header);

            item.Header = header;
            return item;
        }

        /// <summary>
        /// The clicked item's own flag is not set here; only the box's new value is read. Ticking
        /// recomputes the ancestors and, for a folder, ticks its visible descendants; unticking
        /// clears the visible descendants, then recomputes the ancestors.
        /// </summary>
        private void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null) { return; }
            if (checkBox.IsChecked.GetValueOrDefault())
            {
                // The checkbox sits inside the item's header template, so the item is found by
                // climbing the visual tree.
                var item = this.FindParent<TreeViewItem>(checkBox);
                if (item == null) { return; }
                UpperItemExportStatusChange(item);
                var headersource = item.Header as ExportHeaderSource;
                if (headersource != null &&
                    (headersource.StrategyData.ItemType == TreeViewItemType.Category || headersource.StrategyData.ItemType == TreeViewItemType.Classify)) {
                    UnderItemExportStatusChange(item, true, false);
                }
            }
            else
            {
                var item = this.FindParent<TreeViewItem>(checkBox);
                if (item == null) { return; }
                UnderItemExportStatusChange(item, false, true);
                UpperItemExportStatusChange(item);
            }
            UpdateSelectedCount();
        }

        /// <summary>
        /// Only Strategy items are counted, so folders being checked do not change the number; for
        /// example, a folder with three checked strategies gives three. Zero clears the text.
        /// </summary>
        private void UpdateSelectedCount()
        {
            // This reads the flat list, so checked strategies hidden by the search are counted
            // too.
            var selectedCount = _exportSource.Where(w => w.IsExport).Select(s => s.StrategyData).Where(d => d.ItemType == TreeViewItemType.Strategy).Count();
            if (selectedCount > 0)
            {
                _bean.SelectedCount = "已選 " + selectedCount.ToString() + " 個交易策略";
            }
            else
            {
                _bean.SelectedCount = "";
            }
        }

        /// <summary>
        /// Depth-first search from the top level, descending into Classify and Category items; the
        /// first match wins.
        /// </summary>
        private TreeViewItem FindItemByGUID(TreeView parent, string id)
        {
            if (parent == null || id == null) { return null; }
            foreach (TreeViewItem item in parent.Items)
            {
                var myObject = item.Header as ExportHeaderSource;
                if (myObject != null)
                {
                    if (myObject.StrategyData.ItemId == id) { return item; }
                    else if (myObject.StrategyData.ItemType == TreeViewItemType.Classify || myObject.StrategyData.ItemType == TreeViewItemType.Category)
                    {
                        var childItem = FindItemByGUID(item, id);
                        if (childItem != null) { return childItem; }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Below the top level, only Category items are descended into.
        /// </summary>
        private TreeViewItem FindItemByGUID(TreeViewItem parent, string id)
        {
            if (parent == null || id == null) { return null; }
            foreach (TreeViewItem item in parent.Items)
            {
                var myObject = item.Header as ExportHeaderSource;
                if (myObject != null)
                {
                    if (myObject.StrategyData.ItemId == id) { return item; }
                    else if (myObject.StrategyData.ItemType == TreeViewItemType.Category)
                    {
                        var childItem = FindItemByGUID(item, id);
                        if (childItem != null) { return childItem; }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets each ancestor to checked if any of its direct children is checked, climbing one
        /// level per call. With children A checked and B unchecked, the parent becomes checked,
        /// then its own parent is recomputed the same way. It stops at a top-level item, whose
        /// logical parent is the TreeView.
        /// </summary>
        private void UpperItemExportStatusChange(TreeViewItem item)
        {
            if (item == null) { return; }
            if (item.Parent.GetType().Equals(typeof(TreeViewItem)))
            {
                var parent = item.Parent as TreeViewItem;
                var header = parent.Header as ExportHeaderSource;
                if (header != null)
                {
                    header.IsExport = IsAnyNextLayerChildChecked(parent);
                    UpperItemExportStatusChange(parent);
                }
            }
        }

        /// <summary>
        /// Forces every ancestor to the given flag and sets the expansion of the item passed in at
        /// each level, so the path from the root down to a preset item ends up open.
        /// </summary>
        private void UpperItemExportStatusChange(TreeViewItem item,bool isExport,bool isExpanded)
        {
            if (item == null) { return; }
            if (item.Parent.GetType().Equals(typeof(TreeViewItem)))
            {
                var parent = item.Parent as TreeViewItem;
                var header = parent.Header as ExportHeaderSource;
                if (header != null)
                {
                    item.IsExpanded = isExpanded;
                    header.IsExport = isExport;
                    UpperItemExportStatusChange(parent,isExport,isExpanded);
                }
            }
        }


        /// <summary>
        /// Walks all descendants, hidden ones included, but sets the flag only on visible ones, so
        /// a filtered tree does not check strategies the user cannot see.
        /// </summary>
        private void UnderItemExportStatusChange(TreeViewItem item, bool isExport,bool isExpanded)
        {
            foreach (TreeViewItem child in item.Items)
            {
                var header = child.Header as ExportHeaderSource;
                if (header != null)
                {
                    if (child.Visibility == Visibility.Visible)
                    {
                        header.IsExport = isExport;
                    }

                    UnderItemExportStatusChange(child,isExport,isExpanded);
                }
            }
        }

        /// <summary>
        /// Looks only at direct children, visible or not; deeper levels are already reflected in
        /// those children's flags.
        /// </summary>
        private bool IsAnyNextLayerChildChecked(TreeViewItem item)
        {
            foreach (TreeViewItem child in item.Items)
            {
                var source = child.Header as ExportHeaderSource;
                if (source.IsExport) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Follows VisualTreeHelper parents upward and returns the nearest T, or null at the top of
        /// the visual tree.
        /// </summary>
        private T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null) return null;

            if (parent is T)
                return (T)parent;
            else
                return FindParent<T>(parent);
        }

        private async void ExportButton_Click(object sender, RoutedEventArgs e)
        {

            // This query is deferred; Count() runs it once for the empty check and ToList below
            // takes the snapshot passed to the export.
            var exportItems = this._exportSource.Where(w => w.IsExport).Select(s => s.StrategyData);
            if (exportItems == null || exportItems.Count() == 0)
            {
                System.Windows.MessageBox.Show("尚未挑選任何內容,請確認!!");
                return;
            }
            // With the password option on, an empty password is refused; with it off, no password
            // is passed as ExportKey, whatever is in the box.
            if (_bean.IsPassword && UserPassword.Password == string.Empty) {
                System.Windows.MessageBox.Show("密碼尚未設定!!");
                return; }

            // When an app id is returned, the file extension becomes ".xso_" followed by that id;
            // otherwise it stays ".xso".
            var appid = BrideMexMgr.Instance.XQAppInfoManager.GetAppidByAuth(false);
            var extension = ".xso";
            if (!string.IsNullOrEmpty(appid)) extension += "_" + appid; 

            string filter = $"Text documents ({extension})|*{extension}";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The default file name starts with today's date in yyyyMMdd form.
            saveFileDialog.FileName = $"{DateTime.Now:yyyyMMdd}匯出的自動交易";
            saveFileDialog.DefaultExt = extension;
            saveFileDialog.Filter = filter;
            saveFileDialog.CheckFileExists = false;
            // A cancelled dialog skips the export and leaves this window open.
            var result = saveFileDialog.ShowDialog(BrideMexMainWindow.Instance);
            bool success = true;
            var items = exportItems.ToList();
            var exportfilePath = saveFileDialog.FileName;

            if (result == true)
            {
                XSTradeStrategyExportSetting export_obj = new XSTradeStrategyExportSetting();
                export_obj.FilePath = exportfilePath;
                export_obj.ExportKey = _bean.IsPassword ? UserPassword.Password : string.Empty;
                export_obj.RefDependencyFunction = _bean.RefDependencyFunction; //把關聯函式一起匯出
                export_obj.CannotViewCode = _bean.CannotViewCode; //加密不可看到明細
                export_obj.IncludeFilterStock = _bean.IncludeFilterStock; //加入篩選條件CAFE

                // The window handle is read here on the UI thread and passed to the export.
                var hWnd = (HwndSource)PresentationSource.FromVisual(this);

                uxProgress.Visibility = Visibility.Visible;
                // Both this window and its owner are disabled, and closing is cancelled through
                // Window_Closing, until the export returns.
                _win.IsEnabled = false;
                _win.Owner.IsEnabled = false;
                _win.Closing += Window_Closing;
                string msg = "";
                // Export runs on a pool thread so the progress control can render; items is a
                // ToList copy and msg is written through the closure, so both are read only after
                // the await. An exception from Export is reported as a failed export with its
                // message, so the windows are enabled again and the dialog closes.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        success = JalriLia.JalriLia.Instance.Export(items, export_obj, hWnd.Handle, out msg);
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        msg = ex.Message;
                    }
                });

                uxProgress.Visibility = Visibility.Hidden;
                _win.Closing -= Window_Closing;
                _win.IsEnabled = true;
                _win.Owner.IsEnabled = true;

                // The window closes whatever the outcome; a failure is then shown with the message
                // from the export.
                CloseWindow();
                if (!success)
                {
                    XSMessageBox.ShowMessage("匯出時發生錯誤", msg, XSMessageBoxButtonType.Confirm);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// Attached only while an export runs, so the window cannot close under it.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Falls back to looking up the window if Loaded has not yet stored it.
        /// </summary>
        private void CloseWindow()
        {
            if (_win == null) { _win = Window.GetWindow(this); }
            _win.Close();
        }

        #region Search
        private DispatcherTimer _searchTimer = null;
        /// <summary>
        /// Milliseconds between ticks; search runs at most once per interval while typing
        /// continues.
        /// </summary>
        private const int TimerInterval = 50;
        private Regex _regexCode = null;

        /// <summary>
        /// A tick with a pending box searches it and keeps the timer running; a tick with nothing
        /// pending stops it. For keystrokes at 0, 20 and 40 ms, the first searches at once, the
        /// later two only store the box, and the 50 ms tick searches the latest text.
        /// </summary>
        private void OnWaiting_Tick(object sender, EventArgs e)
        {
            if (_searchTimer.Tag != null)
            {
                _searchTimer.Start();
                SearchAction(_searchTimer.Tag);
                _searchTimer.Tag = null;
            }
            else
            {
                _searchTimer.Stop();
            }
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_tree == null)
            {
                return;
            }
            OnSearchBox_TextChanged(sender, e);
        }

        public void OnSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var searchBox = sender as XSSearchTextBox;

            // The search info is shown for any non-empty text and collapsed when the box is
            // cleared.
            if (searchBox.Text != string.Empty)
                _bean.SearchInfo = Visibility.Visible;
            else
                _bean.SearchInfo = Visibility.Collapsed;

            // While the timer runs, only the latest box is stored in Tag; the next tick runs the
            // search.
            if (_searchTimer.IsEnabled)
            {
                _searchTimer.Tag = searchBox;
                return;
            }
            _searchTimer.Start();
            SearchAction(searchBox);
        }

        /// <summary>
        /// Filters each root in place, then totals the roots' ChildCount into SearchCount; for
        /// roots with 2 and 0 matches the count is 2.
        /// </summary>
        public void SearchAction(object obj)
        {
            TextBox searchBox = obj as TextBox;
            if (searchBox == null || _searchTimer == null) { return; }
            string keyword = searchBox.Text;
            foreach (TreeViewItem item in _tree.Items) { KeyWordSearch(item, keyword); }
            var childs = _tree.Items.Cast<TreeViewItem>().Select(child => (ExportHeaderSource)child.Header);
            _bean.SearchCount = childs.Any() ? childs.Select(s => s.ChildCount).Sum() : 0;
        }

        /// <summary>
        /// A strategy is shown when its name contains the keyword, ignoring case, and counts as 1
        /// either way. A folder's count is the sum over its visible children, so a folder with
        /// three strategies of which two match gets 2.
        /// </summary>
        private TreeViewItem KeyWordSearch(TreeViewItem root, string searchCode)
        {
            var source = root.Header as ExportHeaderSource;

            if (source.StrategyData.ItemType == TreeViewItemType.Strategy)
            {

                if (source.StrategyData.ItemName.IndexOf(searchCode, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    root.Visibility = Visibility.Visible;
                    source.ChildCount = 1;
                }
                else
                {
                    root.Visibility = Visibility.Collapsed;
                    source.ChildCount = 1;
                }
            }
            else
            {
                if (root.Items.Count > 0)
                {
                    foreach (TreeViewItem child in root.Items) { KeyWordSearch(child, searchCode); }
                }

                // Recomputed after the children have been filtered, so only visible children count
                // toward the total and the check state.
                var childs = root.Items.Cast<TreeViewItem>().Where(child => child.Visibility == Visibility.Visible).Select(child => (ExportHeaderSource)child.Header);
                source.ChildCount = childs.Any() ? childs.Select(s => s.ChildCount).Sum() : 0;
                // The folder's check now follows only its visible children; with none visible it
                // is unchecked.
                source.IsExport = childs.Any() ? childs.Count(s => s.IsExport) > 0 : false;
                // An empty keyword keeps every folder shown and expanded, which restores the full
                // tree.
                if (source.ChildCount == 0 && searchCode != string.Empty)
                {
                    // Root items are never hidden, only collapsed, so the top level stays in place
                    // when nothing matches.
                    if (!source.StrategyData.IsRoot)
                    {
                        root.Visibility = Visibility.Collapsed;
                    }
                    root.IsExpanded = false;
                }
                else
                {
                    if (!source.StrategyData.IsRoot)
                    {
                        root.Visibility = Visibility.Visible;
                    }
                    root.IsExpanded = true;
                }
            }
            return root;
        }

        private TreeViewItem KeyWordSearch(TreeViewItem root)
        {
            if (_regexCode == null)
                return root;

            var source = root.Header as ExportHeaderSource;
            if (source.StrategyData.ItemType == TreeViewItemType.Strategy)
            {
                if (_regexCode.IsMatch(source.StrategyData.ItemName))
                    root.Visibility = Visibility.Visible;
                else
                    root.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (root.Items.Count > 0)
                {
                    foreach (TreeViewItem child in root.Items)
                        KeyWordSearch(child);
                }
            }
            return root;
        }

        #endregion

        /// <summary>
        /// Sorts children by item type, then by name, both ascending; the property paths go through
        /// each TreeViewItem's Header. Earlier sort descriptions are cleared first so repeated
        /// calls do not stack.
        /// </summary>
        public void Sort(TreeViewItem parentitem)
        {
            if (parentitem == null) { return; }
            parentitem.Items.SortDescriptions.Clear();
            parentitem.Items.SortDescriptions.Add(new SortDescription("Header.StrategyData.ItemType", ListSortDirection.Ascending));
            parentitem.Items.SortDescriptions.Add(new SortDescription("Header.StrategyData.ItemName", ListSortDirection.Ascending));
            parentitem.Items.Refresh();
        }
    }
}
#pragma warning restore CS1591 // Leave the warning cs1591 from document generation

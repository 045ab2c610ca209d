using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrideMex.Common.ExportImport;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Utility;
using CyleRix.StrategyTreeView.ViewModel;
using static CyleRix.ViewConfig.ViewSettingManager;
using CyleRix.ViewConfig;
using BrideMex.Common.Enums;
using BrideMex.Common.Interface;
using JalriLia;
using static JalriLia.ClassifyTreeManager;
using CyleRix.Components.MessageBox;

namespace CyleRix.StrategyTreeView.UserControls
{
    public partial class StrategyCopyView : UserControl
    {
        private Window _win;
        private IReadOnlyCollection<StrategyTreeItemSource> _treeSource;
        private StrategyCopyViewModel _bean;

        public StrategyCopyView()
        {
            InitializeComponent();
            InitializeModel();
            // Builds the tree after InitializeModel because Builld reads _treeSource.
            LoadDefaultStyle();

            Loaded += StrategyCopyView_Loaded;
        }

        private void StrategyCopyView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked so repeated Loaded events add no second Escape binding.
            Loaded -= StrategyCopyView_Loaded;

            RegisterKeyCommandByWindow();
        }

        private void InitializeModel()
        {
            _treeSource = TreeViewManager.GetTreeBySystemType(TreeViewSystemType.Free);
            _bean = new StrategyCopyViewModel();
            _bean.ConfirmCmd = new RelayCommand(ConfirmProcess);
            _bean.CancelCmd = new RelayCommand(CancelProcess);
            DataContext = _bean;
        }

        private void LoadDefaultStyle()
        {
            var styleValue = ViewSetting.GetParameterValue(ConfigEnum.DefultFontSize);
            var styleNumer = 16d;
            // Falls back to 16 when the setting is missing or not a number.
            FontSize = double.TryParse(styleValue, out styleNumer)
                ? styleNumer
                : 16;

            Builld();
        }

        private void RegisterKeyCommandByWindow()
        {
            _win = Window.GetWindow(this);
            _win.InputBindings.Add(new KeyBinding(_bean.CancelCmd, Key.Escape, ModifierKeys.None));
        }


        /// <summary>
        /// Adds each root with its folder subtree; only folders are added under roots, since the
        /// user picks a target folder, not a strategy.
        /// </summary>
        private void Builld()
        {
            if (_treeSource == null) { return; }
            var roots = _treeSource.Where(w => w.IsRoot);
            foreach (var source in roots)
            {
                var item = GenerateTreeItem(source);               
                if (item != null)
                {
                    MainTreeView.Items.Add(GenerateTreeItemMember(item));
                    Sort(item);
                }
            }
        }

        /// <summary>
        /// Returns null when the header is not an ExportHeaderSource; callers add that result
        /// without checking.
        /// </summary>
        private TreeViewItem GenerateTreeItemMember(TreeViewItem parentItem)
        {
            if (parentItem.Header == null || !(parentItem.Header is ExportHeaderSource))
            {
                return null;
            }
            var parent_source = parentItem.Header as ExportHeaderSource;
            var childSource = _treeSource.Where(w => w.ParentItemId == parent_source.StrategyData.ItemId && w.ItemType == TreeViewItemType.Folder);
            foreach (var source in childSource)
            {
                var child = GenerateTreeItemMember(GenerateTreeItem(source));
                parentItem.Items.Add(child);
                // Sorting runs again after each child; only the last run matters, but the order of
                // the result is the same.
                Sort(parentItem);
            }
            return parentItem;
        }

        private TreeViewItem GenerateTreeItem(StrategyTreeItemSource source)
        {
            if (source == null) { return null; }
            var treeItem = new TreeViewItem();
            ExportHeaderSource header = new ExportHeaderSource
            {
                StrategyData = source,
                IsExport = false,
                Icon = source.IsRoot ? IconManage.GetIconBySystemType(source.SystemType) : IconManage.GetIconByItemType(source.ItemType)
            };
            treeItem.Header = header;
            return treeItem;
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tree = sender as TreeView;
            if (tree == null) { return; }
            var selectedItem = tree.SelectedItem as TreeViewItem;
            if (selectedItem == null) { return; }

            // Any selected node, root or folder, becomes the target.
            _bean.TargetSource = selectedItem.Header != null ? selectedItem.Header as ExportHeaderSource : null;
            _bean.TargetSource = selectedItem.Header as ExportHeaderSource;

        }

        private void ConfirmProcess()
        {
            if (_bean.TargetSource == null) 
            {
                XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", "尚未選取目標資料夾!!", this);
                return; 
            }
            // Checks the new name against the chosen folder; the dialog stays open and shows the
            // message while the check fails.
            var verify = TreeViewManager.CreateNameVerification(_bean.TargetSource.StrategyData.ItemId, _bean.NewStrategyName);
            if (!verify.IsPass)
            {
                XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", verify.Message, this);
                return;
            }
            CloseWindow(true);
        }

        private void CancelProcess()
        {
            CloseWindow(false);
        }

        private void CloseWindow(bool winResult)
        {
            if (_win == null) { _win = Window.GetWindow(this); }
            _win.DialogResult = winResult;
            _win.Close();
        }

        /// <summary>
        /// Prefills the name as "複製-" plus the original name. The position option is shown and
        /// checked by default only when the cloned strategy takes its starting position from manual
        /// input.
        /// </summary>
        public void SetModifyContent(StrategyTreeItemSource modify)
        {
            _bean.ModifySource = modify;
            _bean.NewStrategyName = "複製-" + modify.ItemName;
            if (JalriLia.JalriLia.Instance.GetClonedStrategy(modify.ItemId).TradeParameter.PositionSource == InitPositionSource.Manual)
            {
                _bean.IsCopyPositionInfoShow = Visibility.Visible;
                _bean.IsCopyPositionInfo = true;
            }
            else
            {
                _bean.IsCopyPositionInfoShow = Visibility.Collapsed;
            }

            // Preselects and expands toward the folder that holds the original, so confirming
            // right away copies next to it.
            UpperItemExportSatausChange(modify);
        }

        /// <summary>
        /// Only valid after a confirm: the name is trimmed, and TargetSource is known to be
        /// non-null at that point.
        /// </summary>
        public StrategyTreeItemSource Result()
        {
            StrategyTreeItemSource source = new StrategyTreeItemSource
            {
                ItemName = _bean.NewStrategyName.Trim(),
                ParentItemId = _bean.TargetSource.StrategyData.ItemId
            };
            return source;
        }

        public bool GetIsCopyPositionInfo()
        {
            return _bean.IsCopyPositionInfo;
        }

        /// <summary>
        /// Sorts children by item type, then by name, using binding paths built from nameof so
        /// renames stay in step.
        /// </summary>
        public void Sort(TreeViewItem parentitem)
        {
            if (parentitem == null)
            {
                return;
            }
            parentitem.Items.SortDescriptions.Clear();
            parentitem.Items.SortDescriptions.Add(new SortDescription($"Header.{nameof(ExportHeaderSource.StrategyData)}.{nameof(StrategyTreeItemSource.ItemType)}", ListSortDirection.Ascending));
            parentitem.Items.SortDescriptions.Add(new SortDescription($"Header.{nameof(ExportHeaderSource.StrategyData)}.{nameof(StrategyTreeItemSource.ItemName)}", ListSortDirection.Ascending));
            parentitem.Items.Refresh();
        }

        /// <summary>
        /// Strategies outside the Free tree fall back to the first Root item of the Free tree as
        /// the preselected folder.
        /// </summary>
        private void UpperItemExportSatausChange(StrategyTreeItemSource modify)
        {
            string parent;
            if (modify.SystemType != TreeViewSystemType.Free)
            {
                parent = _treeSource.Where(w => w.ItemType == TreeViewItemType.Root).Select(s => s.ItemId).FirstOrDefault();
            }
            else
            {
                parent = modify.ParentItemId;
            }
            var element = FindItemByGUID(MainTreeView, parent);
            if (element != null)
            {
                UpperItemExportSatausChange(element);
                element.IsSelected = true;
                element.Focus();
            }
        }

        /// <summary>
        /// Expands the item and every ancestor up to the TreeView. Any other parent type stops the
        /// walk without expanding.
        /// </summary>
        private void UpperItemExportSatausChange(TreeViewItem item)
        {
            if (item == null) { return; }
            if (item.Parent.GetType().Equals(typeof(TreeView)))
            {
                item.IsExpanded = true;
                return;
            }
            if (item.Parent.GetType().Equals(typeof(TreeViewItem)))
            {
                item.IsExpanded = true;
                var parent = item.Parent as TreeViewItem;
                if (parent != null) { UpperItemExportSatausChange(parent); }
            }
        }

        /// <summary>
        /// Depth-first search from the top level; it only goes into folders and roots, since other
        /// items are never added.
        /// </summary>
        private TreeViewItem FindItemByGUID(TreeView parent, string id)
        {
            if (parent == null || id == null) { return null; }
            foreach (TreeViewItem child in parent.Items)
            {
                var itemHeader = child.Header as ExportHeaderSource;
                if (itemHeader != null)
                {
                    if (itemHeader.StrategyData.ItemId == id)
                    {
                        return child;
                    }
                    if (itemHeader.StrategyData.ItemType == TreeViewItemType.Folder || itemHeader.StrategyData.ItemType == TreeViewItemType.Root)
                    {
                        var result = FindItemByGUID(child, id);
                        if (result != null) { return result; }
                    }
                }
            }
            return null;
        }

        private TreeViewItem FindItemByGUID(TreeViewItem parent, string id)
        {
            if (parent == null || id == null) { return null; }
            foreach (TreeViewItem child in parent.Items)
            {
                var itemHeader = child.Header as ExportHeaderSource;
                if (itemHeader != null)
                {
                    if (itemHeader.StrategyData.ItemId == id)
                    {
                        return child;
                    }
                    if (itemHeader.StrategyData.ItemType == TreeViewItemType.Folder)
                    {
                        var result = FindItemByGUID(child, id);
                        if (result != null) { return result; }
                    }
                }
            }
            return null;
        }

    }
}

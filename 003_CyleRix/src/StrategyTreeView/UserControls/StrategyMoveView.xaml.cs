using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using CyleRix.Components.MessageBox;
using CyleRix.StrategyTreeView.Utility;
using CyleRix.StrategyTreeView.ViewModel;
using static JalriLia.ClassifyTreeManager;

namespace CyleRix.StrategyTreeView.UserControls
{
    /// <summary>
    /// Dialog content for moving tree items: the folders of the items' tree to pick the target
    /// from. The window closes with DialogResult true on confirm; Result gives the target folder.
    /// </summary>
    public partial class StrategyMoveView : UserControl
    {
        private readonly StrategyMoveViewModel _bean;
        private IReadOnlyCollection<StrategyTreeItemSource> _treeSource;

        public StrategyMoveView()
        {
            InitializeComponent();
            _bean = new StrategyMoveViewModel();
            // Confirm needs a chosen target. Cancel always closes with false.
            _bean.ConfirmCmd = new RelayCommand(ConfirmProcess);
            _bean.CancelCmd = new RelayCommand(() => CloseWindow(false));
            DataContext = _bean;
        }

        /// <summary>
        /// The items to move; the tree shows the folders of their system.
        /// </summary>
        public void SetMoveItems(List<StrategyTreeItemSource> sources)
        {
            _bean.MoveList = sources;
            // The tree comes from the first item's system. The other items only matter for
            // excluding themselves from the tree.
            _bean.ModifySource = sources.FirstOrDefault();
            // With no items there is no tree, and confirming only shows the warning.
            if (_bean.ModifySource == null)
            {
                return;
            }
            _treeSource = TreeViewManager.GetTreeBySystemType(_bean.ModifySource.SystemType);
            if (_treeSource == null)
            {
                return;
            }
            // Only roots go in at the top. Their folders are added below by CreateItem,
            // recursively.
            foreach (var root in _treeSource.Where(w => w.IsRoot))
            {
                var item = CreateItem(root);
                // Roots are expanded so that the first level of folders is visible.
                item.IsExpanded = true;
                MainTreeView.Items.Add(item);
            }
        }

        /// <summary>
        /// The id of the chosen target folder.
        /// </summary>
        public string Result()
        {
            // This is null when nothing was chosen.
            return _bean.TargetSource?.StrategyData.ItemId;
        }

        private TreeViewItem CreateItem(StrategyTreeItemSource source)
        {
            var treeItem = new TreeViewItem
            {
                Header = new ExportHeaderSource
                {
                    StrategyData = source,
                    IsExport = false,
                    Icon = source.IsRoot ? IconManage.GetIconBySystemType(source.SystemType) : IconManage.GetIconByItemType(source.ItemType)
                }
            };
            // A folder being moved cannot take itself or its children.
            var moved = _bean.MoveList.Select(m => m.ItemId).ToList();
            // Only folders are shown. Skipping a moved folder also leaves out its whole subtree.
            foreach (var child in _treeSource.Where(w => w.ParentItemId == source.ItemId && w.ItemType == TreeViewItemType.Folder && !moved.Contains(w.ItemId)))
            {
                treeItem.Items.Add(CreateItem(child));
            }
            // The sort path runs through the header object, so items sort by
            // StrategyData.ItemName.
            treeItem.Items.SortDescriptions.Add(new SortDescription($"Header.{nameof(ExportHeaderSource.StrategyData)}.{nameof(StrategyTreeItemSource.ItemName)}", ListSortDirection.Ascending));
            return treeItem;
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selection whose header is not an ExportHeaderSource clears the target.
            _bean.TargetSource = (MainTreeView.SelectedItem as TreeViewItem)?.Header as ExportHeaderSource;
        }

        private void ConfirmProcess()
        {
            if (_bean.TargetSource == null)
            {
                // The dialog stays open so a folder can still be chosen.
                XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", "尚未選取目標資料夾!!", this);
                return;
            }
            CloseWindow(true);
        }

        private void CloseWindow(bool result)
        {
            var win = Window.GetWindow(this);
            // Outside a window, neither command does anything.
            if (win == null)
            {
                return;
            }
            // DialogResult can only be set on a window opened with ShowDialog. On any other window
            // it throws InvalidOperationException.
            win.DialogResult = result;
            win.Close();
        }
    }
}

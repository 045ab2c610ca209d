/*
 * Code-behind for a WPF tree of strategies and folders. It keeps its own selection list beside the
 * tree's single SelectedItem and supports plain, Ctrl and Shift clicks, rename by a slow second
 * click, drag-and-drop moves and right-click menus. The constructor builds the view model and
 * rename timer. The Loaded handler then creates the tree manager and menu manager and hands the
 * manager a TreeViewActions wrapper. Mouse handlers share _multiSelectedList, _shiftClickItem and
 * _renameObj, and each change to the selection list is published through EventRoute.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.StrategyEventArgs;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Interface;
using CyleRix.StrategyTreeView.Utility;
using CyleRix.ViewConfig;
using CyleRix.ViewModel;
using CyleRix.StrategyTreeView.ViewModel;
using System.Windows.Controls;
using System.Windows.Media;
using CyleRix.Utility;
using System.Windows.Threading;
using CyleRix.StrategyTreeView.Components;
using JalriLia;
using static JalriLia.ClassifyTreeManager;
using CyleRix.Components.MessageBox;

namespace CyleRix.UserControls
{
    /// <summary>
    /// StrategyTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyTreeView : XSTreeViewBase
    {
        #region fileds
        /// <summary>
        /// Set only while the Drop handler runs; MouseMove returns while it is set, so no new drag
        /// starts during a drop.
        /// </summary>
        private bool _isDraging=false;
        /// <summary>
        /// The DockPanel that got the first rename click. A second left click on the same panel
        /// before the timer ticks starts a rename.
        /// </summary>
        private object _renameObj;
        // bean
        private StrategyTreeViewModel _bean;

        /// <summary>
        /// Anchor for Shift range selection. Plain, Ctrl and cross-parent clicks move it, but Shift
        /// clicks do not, so repeated Shift clicks all measure from the same item.
        /// </summary>
        private StrategyTreeViewItem _shiftClickItem;

        // view manager
        private TreeViewManage _treeViewManage;

        /// <summary>
        /// Items in the order they were added. The outside-click handler keeps its last entry, and
        /// all entries must share one parent id (see SelectItemManage).
        /// </summary>
        private List<StrategyTreeViewItem> _multiSelectedList;

        // menu manager 
        private ResourceMapper<ContextMenuTypes, ContextMenu> _localResources;
        /// <summary>
        /// Created in the Loaded handler and null before it, which is why MenuWidthChange checks
        /// it.
        /// </summary>
        private TreeItemMenuManager _treeItemMenu;

        /// <summary>
        /// Reads the tree's SelectedItem on each access rather than holding a copy.
        /// </summary>
        private object _cruuentTreeItem =>  XSTreeView.SelectedItem;

        #endregion

        /// <summary>
        /// Sends the item's system type, item type and id as a double-click event. It runs when a
        /// single item gets selected or when the sole selected item is pressed again.
        /// </summary>
        private void OpenAutoTrade(StrategyTreeViewItem item)
        {
            var arg = new TreeItemDoubleClickEventArgs
            {
                SystemType = item.OriginalSource.SystemType,
                ItemType = item.OriginalSource.ItemType,
                ItemId = item.OriginalSource.ItemId
            };

            EventRoute.PushTreeItemDoubleClick(this, arg);
        }

        /// <summary>
        /// Reached only through TreeViewActions, which the tree manager receives.
        /// </summary>
        private void PushExecuteStrategies(List<string> strategyList) 
        {
            var arg = new ExecuteStrategiesEventArgs
            {
                strategyIds = strategyList
            };
            EventRoute.PushExecuteStrategies(this, arg);
        }

        /// <summary>
        /// Rename window: a second click must come within 1800 ms of the first (see
        /// DockPanel_PreviewMouseUp).
        /// </summary>
        private DispatcherTimer _renameTimer = new DispatcherTimer();

        #region Constructors

        public StrategyTreeView()        
        {
            _multiSelectedList = new List<StrategyTreeViewItem>();
            // FontInfoChange writes _bean.FontInfo, so _bean must exist before it runs. Its
            // MenuWidthChange call does nothing yet because _treeItemMenu is null, so Loaded calls
            // MenuWidthChange again.
            InitializeComponent();            
            _bean = new StrategyTreeViewModel();
            FontInfoChange();
            this.DataContext = _bean;
            _renameTimer.Interval = TimeSpan.FromMilliseconds(1800);
            // When the window expires the stored panel is forgotten, so a late second click starts
            // a new wait instead of renaming.
            _renameTimer.Tick += _renameTimer_Tick;
            this.Loaded += StrategyTreeView_Loaded;
        }

        private void _renameTimer_Tick(object sender, EventArgs e)
        {
            _renameObj = null;
            _renameTimer.Stop();
        }

        #region private events

        private void StrategyTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the managers are built once even if the control raises Loaded
            // again.
            this.Loaded -= StrategyTreeView_Loaded;            

            _treeViewManage = new TreeViewManage(XSTreeView);
            // The context menus come from the tree's XAML resources and are keyed by
            // ContextMenuTypes.
            _localResources = new ResourceMapper<ContextMenuTypes, ContextMenu>(XSTreeView.Resources);            
            _treeItemMenu = new TreeItemMenuManager(_localResources.ToDictionary(), _treeViewManage);

            MenuWidthChange();


            // Gives the manager the selection and the two push methods without handing it the
            // control itself.
            _treeViewManage.SetCanExecutes(new TreeViewActions(this));
            EvenRegist();
        }        
        private void EvenRegist()
        {
            this.MouseDown += OnTreeViewOutsideMouseDown;
            ViewSettingManager.ViewSetting.XSTreeFontInfoChange += OnFontSizeChange;
        }

        /// <summary>
        /// Selections returns the control's own list object, so changes made through it change the
        /// live selection.
        /// </summary>
        public class TreeViewActions
        {
            private StrategyTreeView _tree;

            public IList<StrategyTreeViewItem> Selections => _tree._multiSelectedList;
            public void OpenAutoTrade(StrategyTreeViewItem item)
            {
                _tree.OpenAutoTrade(item);
            }

            public void PushExecuteStrategies(List<string> strategyList)
            {
                _tree.PushExecuteStrategies(strategyList);
            }

            public TreeViewActions(StrategyTreeView tree)
            {
                _tree = tree;
            }
        }

        #endregion

        #region ui events

        private void OnFontSizeChange(object sender, XSFontInfoChangeEventArgs args)
        {
            FontInfoChange();
        }
        private void FontInfoChange()
        {
            var fontInfoLevelValue = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.XSTreeFontInfo);
            // A missing or empty setting is replaced by "0" before the check below.
            fontInfoLevelValue = string.IsNullOrEmpty(fontInfoLevelValue) ? "0" : fontInfoLevelValue;

            // Enum.IsDefined with a string matches member names. A value that is not a
            // FontSizeLevel name leaves the font size and menu as they were.
            if (!Enum.IsDefined(typeof(FontSizeLevel), fontInfoLevelValue))
            {
                return;
            }
            var fontInfoLevel = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), fontInfoLevelValue);
            this.FontSize = XSFontInfoManager.Manager.GetFontInfo(fontInfoLevel).FontSize;
            var info = XSFontInfoManager.Manager.GetFontInfo(fontInfoLevel);
            // Only a non-null font info is stored and pushed to the menu width.
            if (info != null)
            {
                _bean.FontInfo = info;
                MenuWidthChange();
            }            
        }

        private void MenuWidthChange()
        {
            if (_bean.FontInfo == null || _treeItemMenu == null)
            {
                return;
            }
            _treeItemMenu.FontSizeChange(_bean.FontInfo);
        }

        /// <summary>
        /// A press whose original source is a Grid collapses a multi-selection to the most recently
        /// added item, and that item stays selected.
        /// </summary>
        private void OnTreeViewOutsideMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Grid && _multiSelectedList.Any())
            {
                var lastItem = _multiSelectedList.Last();
                CleanMultiSelected();
                AddMultiItem(lastItem);
            }
        }

        private void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            // These editing and search handlers can fire before Loaded has created the manager, so
            // each one returns until it exists.
            if (_treeViewManage == null)
            {
                return ;
            }

            _treeViewManage.OnKeyDown(sender, e);
        }

        private void Edittext_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_treeViewManage == null)
            {
                return;
            }
            _treeViewManage.OnRenameModeFinish(sender, e);
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_treeViewManage == null)
            {
                return;
            }
            _treeViewManage.OnSearchBox_TextChanged(sender, e);
        }        
        #endregion
        #endregion

        #region Tree item event
        /// <summary>
        /// Chooses one of four cases: an item under a different parent, a Ctrl click, a Shift
        /// click, or a plain click.
        /// </summary>
        private void SelectItemManage(StrategyTreeViewItem item)
        {
            if (item == null)
            {
                return;
            }
            // The selection is kept to siblings. Clicking an item whose ParentItemId differs from
            // the first selected item resets the selection to that item, whatever modifier is
            // held.
            if (_multiSelectedList.Count() != 0 && _multiSelectedList.FirstOrDefault().OriginalSource.ParentItemId != item.OriginalSource.ParentItemId)
            {
                _shiftClickItem = item;
                CleanMultiSelected();
                AddMultiItem(item);
            }
            else if (CtrlPressed)
            {
                // Ctrl toggles the item and cancels any pending rename. Removal is refused when
                // the item is the last one left.
                _shiftClickItem = item;
                _renameTimer.Stop();
                _renameObj = null;
                if (!_multiSelectedList.Contains(item))
                    AddMultiItem(item);
                else
                    RemoveMultiItem(item);
            }
            else if (ShiftPressed)
            {
                _renameTimer.Stop();
                _renameObj = null;
                CleanMultiSelected();
                // If the clicked item's Parent is not a StrategyTreeViewItem, the selection is
                // left empty.
                var parentItem = item.Parent as StrategyTreeViewItem;
                if (parentItem != null)
                {
                    int shiftIndex = parentItem.Items.IndexOf(_shiftClickItem);
                    int current = parentItem.Items.IndexOf(item);
                    // Example: anchor at index 4 and click at index 1 gives start 1 and end 4, so
                    // items 1 to 4 are added. An anchor missing from this parent gives IndexOf -1,
                    // so the range runs from index 0 to the clicked item.
                    int start = shiftIndex > current ? current : shiftIndex;
                    int end = shiftIndex > current ? shiftIndex : current;
                    foreach (var subItem in parentItem.Items)
                    {
                        int subIndex = parentItem.Items.IndexOf(subItem);
                        if (subIndex >= start && subIndex <= end && !_multiSelectedList.Contains<object>(subItem))
                            AddMultiItem(subItem as StrategyTreeViewItem);
                    }
                }
            }
            else
            {
                _shiftClickItem = item;
                CleanMultiSelected();
                AddMultiItem(item);
            }
        }




        /// <summary>
        /// Preview events tunnel through nested items, so only the innermost item (sender equal to
        /// Source) acts.
        /// </summary>
        private void OnTreeItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // if sender not same as e.source , means source is from children.
            if (sender != e.Source)
            {
                return;
            }
            var item = e.Source as StrategyTreeViewItem;
            if (item == null)
                return;

            if (item == null)
                return;

            // Returns unless the item's IsEdit is Visible.
            if (item.IsEdit != Visibility.Visible)
                return;

            // Pressing the item that is already the sole selection sends it again. A right press,
            // or a press when nothing is selected, selects and focuses the item so the menu opens
            // on it.
            if (_cruuentTreeItem != null && _cruuentTreeItem.Equals(item) && _multiSelectedList.Count == 1)
            {
                OpenAutoTrade(item);
            }
            else if (_cruuentTreeItem == null || e.ChangedButton == MouseButton.Right)
            {
                item.IsSelected = true;
                item.Focus();
            }
        }

        private void OnTreeItemPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // if sender not same as e.source , means source is from children.
            if (sender != e.Source)
            {
                return;
            }
            var item = e.Source as StrategyTreeViewItem;

            if (item == null)
                return;

            if (_cruuentTreeItem == null || item == null)
                return;

            if (!item.Equals(_cruuentTreeItem))
                return;

            // Right release opens the menu. Left release applies selection unless
            // TreeView_SelectedItemChanged already did for this click, which sets
            // HasSelectedItemChanged. The flag is then reset for the next click.
            if (e.ChangedButton == MouseButton.Right)
            {
                HandleContextMenu(item);
            }
            else if (!item.HasSelectedItemChanged)
            {
                SelectItemManage(item);
            }
            item.HasSelectedItemChanged = false;
        }

        /// <summary>
        /// Items already in the selection list are skipped here, so Ctrl and Shift handling on
        /// mouse-up is not overridden.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue as StrategyTreeViewItem;

            if (_cruuentTreeItem == null || item == null)
                return;

            if (_multiSelectedList.Contains(item))
                return;

            SelectItemManage(item);

            // IsFindMode suppresses the open event once and is then cleared.
            if (_multiSelectedList.Count == 1 && !item.IsFindMode)
            {
                OpenAutoTrade(item);
            }

            item.IsFindMode = false;
            item.HasSelectedItemChanged = true;
        }
     
        private void StrategyTreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the current item cancels any pending slow-click rename.
            if (e.Source != null && !e.Source.Equals(_cruuentTreeItem))
                return;
            _renameTimer.Stop();
            _renameObj = null;
        }


        public List<string> StrategyTreeSelectedList()
        {
            if (_multiSelectedList == null)
            {
                return null;
            }
            // Returns the ItemIds in selection order.
            return _multiSelectedList.Select(s => s.OriginalSource.ItemId) .ToList();
        }

        private bool CtrlPressed
        {
            get
            {
                // Each of these reads the live key state at the moment of the call, not the state
                // when the click began.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    return true;
                return false;
            }
        }

        private bool EscPressed
        {
            get
            {
                if (Keyboard.IsKeyDown(Key.Escape))
                    return true;
                return false;
            }
        }

        private bool ShiftPressed
        {
            get
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    return true;
                return false;
            }
        }
        private void AddMultiItem(StrategyTreeViewItem item)
        {
            // No duplicate check is made here; callers test Contains first. The whole id list is
            // published after every add, so a Shift range of n items publishes n times.
            _multiSelectedList.Add(item);
            item.IsMultiSelected = true;
            if (_multiSelectedList != null)
            {
                var arg = new TreeItemAllSelectedEventArgs
                {
                    SelectedList = StrategyTreeSelectedList()
                };
                EventRoute.PushTreeItemAllSelected(this, arg);
            }
        }
        private void RemoveMultiItem(StrategyTreeViewItem item)
        {
            // At least one item is always kept selected, and removal publishes no event.
            if (_multiSelectedList == null || _multiSelectedList.Count() == 1)
                return;
            _multiSelectedList.Remove(item);
            item.IsMultiSelected = false;
            item.UpdateLayout();
        }
        private void CleanMultiSelected()
        {
            // Flags are cleared before the list is emptied, and no event is published.
            foreach (var item in _multiSelectedList)
                item.IsMultiSelected = false;
            _multiSelectedList.Clear();
        }

        #region drag&drop

        private void StrategyTreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only with the left button held, on the currently selected item, when
            // IsEdit is Visible, for a non-root item of the Strategy system type.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            if (!sender.Equals(_cruuentTreeItem))
            {
                return;
            }

            if (_isDraging)
            {
                return;
            }

            var item = sender as StrategyTreeViewItem;
            if (item == null)
            {
                return;
            }
            if (item.IsEdit != Visibility.Visible)
                return;            
            if (item.OriginalSource.SystemType != TreeViewSystemType.Strategy)
            {
                return;
            }

            if (item.OriginalSource.ItemType == TreeViewItemType.Root)
            {                
                return;
            }
            item.HasSelectedItemChanged = false;

            var data = new DataObject();
            // The payload is the selection list itself, under the key the Drop handler reads.
            data.SetData("DragContent", _multiSelectedList);
            DragDrop.DoDragDrop(item, data, DragDropEffects.Move);
        }

        /// <summary>
        /// Same decision as DragOver. None applies for a different system type, a failed name
        /// check, or a target inside any dragged item. Scroll applies when the target is itself
        /// dragged. Move applies to any target that is not a leaf Item, and the target is
        /// highlighted.
        /// </summary>
        private void StrategyTreeViewItem_DragEnter(object sender, DragEventArgs e)
        {
            if (!sender.Equals(e.Source))
            {
                return;
            }

            var target = sender as StrategyTreeViewItem;
            var drag = _cruuentTreeItem as StrategyTreeViewItem;

            // get same krind;
            if (target == null || drag == null || target.OriginalSource.SystemType != drag.OriginalSource.SystemType
                || !TreeViewManager.DragNameVerification(target.OriginalSource, _multiSelectedList.Select(s => s.OriginalSource).ToList()))
            {
                e.Effects = DragDropEffects.None;
            }
            else if (!ChildFolderCheck(target, drag) || _multiSelectedList.Any(s => !ChildFolderCheck(target, s)))
            {
                e.Effects = DragDropEffects.None;
            }
            else if (_multiSelectedList.Contains(target))
                e.Effects = DragDropEffects.Scroll;
            else if (target.OriginalSource.ItemType != TreeViewItemType.Item)
            {
                e.Effects = DragDropEffects.Move;
                target.IsDragTarget = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Repeats the DragEnter decision so the effect and highlight keep up as the pointer moves
        /// over the target.
        /// </summary>
        private void StrategyTreeViewItem_DragOver(object sender, DragEventArgs e)
        {
            if (!sender.Equals(e.Source))
            {
                return;
            }

            var target = sender as StrategyTreeViewItem;
            var drag = _cruuentTreeItem as StrategyTreeViewItem;

            // get same krind;
            if (target == null || drag == null || target.OriginalSource.SystemType != drag.OriginalSource.SystemType
                 || !TreeViewManager.DragNameVerification(target.OriginalSource, _multiSelectedList.Select(s => s.OriginalSource).ToList()))
            {
                e.Effects = DragDropEffects.None;
            }
            else if (!ChildFolderCheck(target, drag) || _multiSelectedList.Any(s => !ChildFolderCheck(target, s)))
            {
                e.Effects = DragDropEffects.None;
            }
            else if (_multiSelectedList.Contains(target))
                e.Effects = DragDropEffects.Scroll;
            else if (target.OriginalSource.ItemType != TreeViewItemType.Item)
            {
                e.Effects = DragDropEffects.Move;
                target.IsDragTarget = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void StrategyTreeViewItem_DragLeave(object sender, DragEventArgs e)
        {
            // Removes the highlight set by DragEnter or DragOver.
            if (sender is StrategyTreeViewItem)
            {
                (sender as StrategyTreeViewItem).IsDragTarget = false;
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void StrategyTreeViewItem_Drop(object sender, DragEventArgs e)
        {
            _isDraging = true;
            // Acts only on the innermost target and only when the effect is Move.
            if (sender.Equals(e.Source) && e.Effects == DragDropEffects.Move)
            {
                var target = sender as StrategyTreeViewItem;
                var header = target.Header;                
                if (e.Data.GetDataPresent("DragContent"))
                {
                    var drag = e.Data.GetData("DragContent") as List<StrategyTreeViewItem>;

                    if (drag != null && !drag.Contains(target))
                    {
                        // The move is all or nothing: if any dragged item is IsSystem, nothing
                        // moves.
                        if (drag.Where(w => w.OriginalSource.IsSystem) .Count()== 0)
                            _treeViewManage.MoveTreeItem(target.OriginalSource.ItemId, drag.Select(s => s.OriginalSource.ItemId).ToList());
                    }
                }

                target.IsDragTarget = false;
            }
            e.Handled = true;
            _isDraging = false;
        }

        /// <summary>
        /// validate target parent including  drag item
        /// </summary>
        /// <param name="target"></param>
        /// <param name="dragItem"></param>
        /// <returns></returns>
        private bool ChildFolderCheck(StrategyTreeViewItem target, StrategyTreeViewItem dragItem)
        {
            // Walks up the target's parents and returns false if dragItem is one of them. Example:
            // dragging A onto C in A/B/C checks B, then finds A and rejects. Reaching an item
            // flagged IsRoot accepts. Target equal to dragItem is not rejected here; it gets
            // Scroll instead.
            if (target == null || dragItem == null)
                return false;
            var parent = target.Parent as StrategyTreeViewItem;
            // have root
            if (target.OriginalSource.IsRoot)
            {
                return true;
            }
            if (parent == null)
                return false;
            if (parent.Equals(dragItem))
            {
                return false;
            }
            return ChildFolderCheck(parent, dragItem);
        }

        #endregion

        #endregion

        #region context menu 

        /// <summary>
        /// 右键菜单处理
        /// </summary>
        /// <param name="item"></param>
        private void HandleContextMenu(StrategyTreeViewItem item)
        {
            // The menu is rebuilt on each right release from the current selection. The main
            // window's content transform is copied so the menu scales with the content.
            item.ContextMenu = null;
            if (item == null)
                return;
            _treeItemMenu.Refresh(item, _multiSelectedList.ToArray());
            if (_treeItemMenu.TreeItemMenu != null && BrideMexMainWindow.Instance.uxContentDecorator != null)
                _treeItemMenu.TreeItemMenu.LayoutTransform = BrideMexMainWindow.Instance.uxContentDecorator.LayoutTransform;

            item.ContextMenu = _treeItemMenu.TreeItemMenu;
        }
        #endregion

        #region 改名
        private void XSTreeView_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Losing keyboard focus cancels any pending rename.
            _renameTimer.Stop();
            _renameObj = null;
        }

        private void DockPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Stopping first means every first click restarts the full 1800 ms window.
            _renameTimer.Stop();
            if (e.ChangedButton != MouseButton.Left)
                return;
            var dockPanel = sender as DockPanel;
            if (dockPanel == null)
            {
                return;
            }
            var item = FindParent<StrategyTreeViewItem>(dockPanel); 
            if (item == null)
                return;
            // Second click on the same panel within the window: rename if allowed, otherwise
            // forget the click.
            if (_renameObj != null && sender.Equals(_renameObj))
            {
                if (!RenameCheck(item))
                {
                    _renameTimer.Stop();
                    _renameObj = null;
                    return;
                }
                _renameObj = null;                
                _treeViewManage.RenameTreeItemAction(item);
            }
            else
            {
                _renameObj = sender;
                _renameTimer.Start();
            }
        }

        private bool RenameCheck(StrategyTreeViewItem item)
        {
            // Rename needs a known, non-system Strategy item. A leaf Item must also have state
            // Init, and it must not be part of a multi-selection.
            var strategyTreeItemSource = TreeViewManager.GetTreeItemSourceById(item.OriginalSource.ItemId);
            if (strategyTreeItemSource == null)
            {
                return false;
            }


            if (strategyTreeItemSource.IsSystem)
            {
                return false;
            }
            if (strategyTreeItemSource.SystemType != TreeViewSystemType.Strategy)
            {
                return false;
            }
            if (strategyTreeItemSource.ItemType == TreeViewItemType.Item 
                && JalriLia.JalriLia.Instance.GetStrategyState(item.OriginalSource.ItemId) != StrategyState.Init)
            {
                return false; 
            }

            if (_multiSelectedList.Contains(item) && _multiSelectedList.Count != 1)
            {
                return false; 
            }
            return true;
        }


        private T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            // Searches visual ancestors only, not the starting object. Returns null if no ancestor
            // is of type T.
            var parent = VisualTreeHelper.GetParent(dependencyObject);
            if (parent == null)
                return null;
            var parentT = parent as T;
            return parentT ?? FindParent<T>(parent);
        }

        #endregion

        /// <summary>
        /// 右键菜单自适应界面大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {     
            var visual = e.Source as Visual;
            var contextMenu = sender as ContextMenu;
            if (visual != null)
            {
                // The app scale is divided by the monitor DPI factor. Example: app scale 1.5 on a
                // 144 DPI screen (M11 1.5) gives 1.5/1.5 = 1.0, so the menu is not scaled twice.
                double scale = BrideMexMainWindow.Instance.GetDPIScale();
                double hdpi = 96, vdpi = 96;
                PresentationSource pres = PresentationSource.FromVisual(this);
                if (pres != null)
                {
                    hdpi = 96 * pres.CompositionTarget.TransformToDevice.M11;
                    vdpi = 96 * pres.CompositionTarget.TransformToDevice.M22;
                }
                contextMenu.LayoutTransform = new ScaleTransform(scale / (hdpi / 96.0), scale / (vdpi / 96.0));
                contextMenu.IsOpen = true;        
            }                        
        }
    }
}

/*
 * Keeps a WPF strategy tree in step with the ClassifyTreeManager.TreeViewManager model and carries
 * out the tree's context commands. The constructor builds one populated root per system category
 * from GetIntegralTree, records each root in _systemItem by SystemType, and then subscribes to the
 * model's add, remove, rename, favorite, running, push and schedule events. Those handlers add or
 * remove StrategyTreeViewItem nodes and then re-sort and recount them. User commands arrive
 * through the explicit ITreeViewCommandExecuters methods, which read the current Selections from
 * the TreeViewActions given to SetCanExecutes and mostly call back into the model or the JalriLia
 * engine. Search text is throttled by a 50 ms DispatcherTimer and applied by recomputing each
 * node's StrategyCount as a match count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Interface.Manager;
using BrideMex.Utilities.Logger;
using CyleRix.Components.DragTabWindow;
using CyleRix.Components.MessageBox;
using CyleRix.Components.XSTextBox;
using CyleRix.Components.XSWindow;
using CyleRix.Extensions;
using CyleRix.Interface;
using CyleRix.Properties;
using CyleRix.StrategyTreeView.Components;
using CyleRix.StrategyTreeView.UserControls;
using CyleRix.UserControls;
using CyleRix.Utility;
using JalriLia;

namespace CyleRix.StrategyTreeView.Utility
{
    /// <summary>
    /// Mediates between the tree control and the model. SetCanExecutes must be called before any
    /// command method, and before an AddTreeItem event for a strategy item, because both read
    /// _treeViewActions.
    /// </summary>
    public class TreeViewManage : ITreeViewCommandExecuters
    {
        /// <summary>
        /// Latest search box text. Nodes created later by event handlers are matched against it
        /// through KeyWordCompare, so they follow a filter that is already active.
        /// </summary>
        private string _searchCode;

        /// <summary>
        /// Maximum number of strategies that may be executing at once under a trial authorization.
        /// CheckTrialExecLimit subtracts the engine's executing count from it.
        /// </summary>
        private const int _bTrialExecLimit = 5;

        private TreeView _strategyTreeView;
        /// <summary>
        /// Throttles searching together with OnSearchBox_TextChanged and OnWaiting_Tick. Its Tag
        /// serves as a pending flag: non-null means the text changed while the timer was running.
        /// </summary>
        private DispatcherTimer _searchTimer;
        /// <summary>
        /// Node whose inline editor is open. RenameTreeItemProcess sets it and every finishing or
        /// cancelling path clears it, so null means no rename is in progress.
        /// </summary>
        private StrategyTreeViewItem _renameItem = null;
        /// <summary>
        /// Top-level root for each system category, filled once in TreeViewBuild. Handlers index it
        /// directly for Favorite, Push, Schedule and MySetting, so a category the model never
        /// supplied makes those lookups throw KeyNotFoundException.
        /// </summary>
        private Dictionary<TreeViewSystemType, StrategyTreeViewItem> _systemItem;

        private JalriLia.JalriLia Manager => JalriLia.JalriLia.Instance;

        private CyleRix.UserControls.StrategyTreeView.TreeViewActions _treeViewActions;
        /// <summary>
        /// Forwards to the actions object, so it is only usable after SetCanExecutes has run.
        /// </summary>
        private IList<StrategyTreeViewItem> Selections => _treeViewActions.Selections;
        private readonly object _runLock = new object();

        /// <summary>
        /// A change deep in the tree alters every ancestor's count, so counts are refreshed from
        /// the top-level root that contains the node. Only the given node is re-sorted.
        /// </summary>
        private void RecalculateCount(StrategyTreeViewItem root)
        {
            StrategyTreeViewTool.RefreshTreeViewItemCount(StrategyTreeViewTool.FindRootTreeViewItem(root));
            Sort(root);
        }

        /// <summary>
        /// The control is cleared and _systemItem created before TreeViewBuild fills them. Events
        /// are registered last, after the roots that the handlers look up already exist.
        /// </summary>
        public TreeViewManage(TreeView treeview)
        {           
            _searchCode = string.Empty;
            _strategyTreeView = treeview;
            _strategyTreeView.Items.Clear();
            _systemItem = new Dictionary<TreeViewSystemType, StrategyTreeViewItem>();
            _searchTimer = new DispatcherTimer();
            _searchTimer.Tick += OnWaiting_Tick;
            // Interval of 0 days, 0 h, 0 min, 0 s and 50 ms between search ticks while typing
            // continues.
            _searchTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);            
            TreeViewBuild();
            EventRegister();
        }

        public void SetCanExecutes(CyleRix.UserControls.StrategyTreeView.TreeViewActions actions)
        {
            _treeViewActions = actions;
        }

        /// <summary>
        /// Nothing is subscribed if the model manager is null. The positioning subscription also
        /// needs the main window, and it attaches only to the drag tab that has focus when this
        /// runs.
        /// </summary>
        private void EventRegister()
        {
            if(ClassifyTreeManager.TreeViewManager == null)
            {
                return;
            }

            ClassifyTreeManager.TreeViewManager.AddTreeItem += OnAddTreeItem;
            ClassifyTreeManager.TreeViewManager.RemoveTreeItem += OnRemoveTreeItem;
            ClassifyTreeManager.TreeViewManager.RenameTreeItem += OnRenameTreeItem;
            ClassifyTreeManager.TreeViewManager.FavoriteStatus += OnFavoriteChange;
            ClassifyTreeManager.TreeViewManager.RunningStatusChange += OnExecuteStateChange;
            ClassifyTreeManager.TreeViewManager.PushStatusChange += OnPushChange;
            ClassifyTreeManager.TreeViewManager.ScheduleSettingChange += OnScheduleSettingChange;

            if(BrideMexMainWindow.Instance == null)
            {
                return;
            }

            BrideMexMainWindow.Instance.GetFocusDragTab().StrategyPositioningClicked += OnStrategyPositioningClicked;
        }

        /// <summary>
        /// Reveals the strategy with the clicked Guid: expands all its ancestors, flags it as
        /// found, then selects it, scrolls it into view and focuses it. Only a match under
        /// MySetting or at a Root is used, so copies under Favorite, Push, Running or Schedule are
        /// passed over.
        /// </summary>
        private void OnStrategyPositioningClicked(object sender, CyleRix.Interface.StrategyInfo e)
        {
            DragSupportTabControl tabControl = sender as DragSupportTabControl;
            var sourceWindow = Window.GetWindow(_strategyTreeView);

            // A tree that is no longer hosted in any window is treated as gone, so the handler
            // unsubscribes itself from the sender.
            if(sourceWindow == null)
            {
                tabControl.StrategyPositioningClicked -= OnStrategyPositioningClicked;
                return;
            }

            // The search is lazy and yields matches depth-first in display order, and
            // FirstOrDefault stops at the first match that passes the category filter.
            StrategyTreeViewItem searchItem = TreeItemCompleteSearchById(_strategyTreeView.Items, e.Guid).FirstOrDefault(w => w.OriginalSource.SystemType == TreeViewSystemType.MySetting || w.OriginalSource.SystemType == TreeViewSystemType.Root);
            
            if(searchItem != null)
            {
                UpperItemExportSatausChange(searchItem, true);
                searchItem.IsFindMode = true;
                searchItem.IsSelected = true;
                searchItem.BringIntoView();
                searchItem.Focus();
            }
        }

        /// <summary>
        /// Walks upward and sets IsExpanded on each ancestor. The recursion stops at the first
        /// parent that is not exactly a StrategyTreeViewItem, such as the TreeView that holds the
        /// top-level roots.
        /// </summary>
        private void UpperItemExportSatausChange(StrategyTreeViewItem item, bool isExpanded)
        {
            if (item == null)
            {
                return;
            }

            if (item.Parent.GetType().Equals(typeof(StrategyTreeViewItem)))
            {
                StrategyTreeViewItem parent = item.Parent as StrategyTreeViewItem;

                if (parent != null && parent.GetType().Equals(typeof(StrategyTreeViewItem)))
                {
                    parent.IsExpanded = isExpanded;
                    UpperItemExportSatausChange(parent, isExpanded);
                }
            }
        }

        /// <summary>
        /// Undoes the model subscriptions made in EventRegister. The positioning handler is not
        /// removed here; it unsubscribes itself once its tree has no window.
        /// </summary>
        private void Dispose()
        {
            ClassifyTreeManager.TreeViewManager.AddTreeItem -= OnAddTreeItem;
            ClassifyTreeManager.TreeViewManager.RemoveTreeItem -= OnRemoveTreeItem;
            ClassifyTreeManager.TreeViewManager.RenameTreeItem -= OnRenameTreeItem;
            ClassifyTreeManager.TreeViewManager.FavoriteStatus -= OnFavoriteChange;
            ClassifyTreeManager.TreeViewManager.RunningStatusChange -= OnExecuteStateChange;
            ClassifyTreeManager.TreeViewManager.PushStatusChange -= OnPushChange;
            ClassifyTreeManager.TreeViewManager.ScheduleSettingChange -= OnScheduleSettingChange;
        }

        /// <summary>
        /// Attaches a model-created node under the node whose id is ParentId. It applies the
        /// current search filter, expands and re-sorts the parent, recounts from the root, and then
        /// focuses and selects the new node.
        /// </summary>
        private void OnAddTreeItem(object sender , AddTreeItemEventArgs args)
        {
            // Without a source or with an empty ParentId there is nowhere to attach. A ParentId
            // that is not found in the tree is also ignored, just below.
            if (args.Source == null || args.ParentId == string.Empty)
            {
                return;
            }

            // Searches every root depth-first and takes the first node with that id.
            StrategyTreeViewItem parent = TreeItemSearchById(_strategyTreeView, args.ParentId);

            if (parent == null)
            {
                return;
            }

            if (args.Source != null)
            {
                StrategyTreeViewItem item = StrategyTreeViewItemFactory.Generate(args.Source);
                StrategyTreeViewTool.KeyWordCompare(item, _searchCode);
                parent.Items.Add(item);
                Sort(parent);
                parent.IsExpanded = true;
                RecalculateCount(parent);
                item.Focus();
                item.IsSelected = true;

                // Only a new strategy item, not a folder, is opened in the trading view, and the
                // bottom tab control is switched to its first tab.
                if(args.Source.ItemType == TreeViewItemType.Item)
                {
                    _treeViewActions.OpenAutoTrade(item);
                    BrideMexMainWindow.Instance.GetXSBottomTabControl().SelectedIndex = 0;
                }  
            }
        }

        /// <summary>
        /// The same strategy can appear under several categories, such as MySetting and Favorite,
        /// so each removed id is looked up under every system root. At most one node per root is
        /// removed, because the search returns the first match, and that parent's counts and icon
        /// are then refreshed.
        /// </summary>
        private void OnRemoveTreeItem(object sender, RemoveTreeItemEventArgs e)
        {
            foreach (string removeid in e.Source)
            {
                foreach (var systemItems in _systemItem)
                {
                    StrategyTreeViewItem removeItem = TreeItemSearchById(systemItems.Value, removeid);

                    if (removeItem != null)
                    {
                        StrategyTreeViewItem removeItemParent = removeItem.Parent as StrategyTreeViewItem;
                        removeItemParent.Items.Remove(removeItem);

                        // Counts and icon are refreshed only when FindRootTreeViewItem finds a
                        // root above the parent.
                        if (StrategyTreeViewTool.FindRootTreeViewItem(removeItemParent) != null)
                        {
                            StrategyTreeViewTool.RefreshTreeViewItemCount(removeItemParent);
                            StrategyTreeViewItemFactory.ResetIcon(removeItemParent);
                        }                      
                    }
                }
            }
        }

        /// <summary>
        /// Updates every node that carries the renamed id, in every category, with the name read
        /// back from the engine. Each node's parent is then re-sorted so that name order holds.
        /// </summary>
        private void OnRenameTreeItem(object sender, RenameTreeItemEventArgs e)
        {
            // The sequence is lazy and is walked by the foreach below. Nodes are only edited while
            // it runs; adding or removing items during the walk would invalidate the
            // ItemCollection enumeration.
            IEnumerable<StrategyTreeViewItem> renameitemList = TreeItemCompleteSearchById(_strategyTreeView.Items, e.Source.ItemId);

            if (renameitemList == null)
            {
                return;
            }

            //更新 targetitem的itemname
            string itemname = JalriLia.JalriLia.Instance.GetStrategyName(e.Source.ItemId);

            foreach (StrategyTreeViewItem renameitem in renameitemList)
            {
                // Only strategy items take the engine's name here. Folder names are written
                // locally in OnRenameModeFinish, but every match is still re-sorted.
                if(renameitem.OriginalSource.ItemType == TreeViewItemType.Item)
                {
                    renameitem.OriginalSource.ItemName = itemname;
                    StrategyTreeItemData data = renameitem.Header as StrategyTreeItemData;
                    if (data != null)
                    {
                        data.ItemName = itemname;
                    }                   
                }
                StrategyTreeViewItem renameitemparent = renameitem.Parent as StrategyTreeViewItem;
                Sort(renameitemparent);

                // Focus moves only to the copy under MySetting, not to copies under the other
                // categories.
                if (renameitem.OriginalSource.SystemType == TreeViewSystemType.MySetting)
                {
                    renameitem.Focus();
                }
            }   
        }

        /// <summary>
        /// Mirrors a strategy's run state into the Running root: Starting or Running adds the item
        /// if it is absent, None or Error removes it, and Unknow only logs. The work is posted to
        /// the tree's dispatcher so the tree is only touched on its own thread, and a null sender
        /// drops the notification.
        /// </summary>
        private void OnExecuteStateChange(object sender, RunningStatusChangeEventArgs args)
        {
            if (sender == null)
            {
                return;
            }

            _strategyTreeView.Dispatcher.BeginInvoke((Action)(() =>
            {
                Logger.LogUI.Info("TreeViewManage.OnRunningStatusChange", args.Source.ItemName + " - 接收通知 狀態:" + args.Status);

                if (!_systemItem.ContainsKey(TreeViewSystemType.Running))
                {
                    Logger.LogUI.Info("TreeViewManage.OnRunningStatusChange", "找不到TreeViewSystemType.Running");
                    return;
                }

                StrategyTreeViewItem rootItem = _systemItem[TreeViewSystemType.Running];
                // Only direct children of the Running root are checked, because this handler only
                // ever adds items directly under it.
                StrategyTreeViewItem item = rootItem.Items.Cast<StrategyTreeViewItem>().Where(treeItem => treeItem.OriginalSource.ItemId == args.Source.ItemId).FirstOrDefault();

                switch (args.Status)
                {
                    case StrategyState.Unknow:
                        Logger.LogUI.Info("TreeViewManage.OnRunningStatusChange", "case by StrategyState_Unknow");
                        break;
                    case StrategyState.None:
                        Logger.LogUI.Info("TreeViewManage.OnRunningStatusChange", "case by StrategyState_None");
                        if (item != null)
                        {                           
                            rootItem.Items.Remove(item);
                            RecalculateCount(rootItem);
                            StrategyTreeViewItemFactory.ResetIcon(rootItem);
                        }
                        break;
                    case StrategyState.Starting:
                    case StrategyState.Running:
                        Logger.LogUI.Info("TreeViewManage.OnRunningStatusChange", "case by StrategyState_Excuting");
                        // The null check stops a Starting notice followed by a Running notice for
                        // the same id from adding a second node.
                        if (item == null)
                        {
                            StrategyTreeViewItem treeItem = StrategyTreeViewItemFactory.Generate(args.Source);
                            StrategyTreeViewTool.KeyWordCompare(treeItem, _searchCode);
                            rootItem.Items.Add(treeItem);
                            RecalculateCount(rootItem);
                            StrategyTreeViewItemFactory.ResetIcon(rootItem);
                        }
                        break;
                    case StrategyState.Error:
                        Logger.LogUI.Info("TreeViewManage.OnRunningStatusChange", "case by StrategyState_Error");
                        if (item != null)
                        {                      
                            rootItem.Items.Remove(item);
                            RecalculateCount(rootItem);
                            StrategyTreeViewItemFactory.ResetIcon(rootItem);
                        }
                        break;
                }
            }));            
        }

        /// <summary>
        /// A true status adds a fresh node for the source under the Favorite root. A false status
        /// removes the first direct child with the same id. Either way RecalculateCount refreshes
        /// counts and sorting, and the root icon is reset.
        /// </summary>
        private void OnFavoriteChange(object sender, FavoriteStatusEventArgs args)
        {
            StrategyTreeViewItem favoriteItem = _systemItem[TreeViewSystemType.Favorite];
                       
            if (args.Status)
            {
                StrategyTreeViewItem favItem = StrategyTreeViewItemFactory.Generate(args.Source);
                StrategyTreeViewTool.KeyWordCompare(favItem, _searchCode);
                favoriteItem.Items.Add(favItem);
            }
            else
            {
                StrategyTreeViewItem item = favoriteItem.Items.Cast<StrategyTreeViewItem>().Where(treeItem => treeItem.OriginalSource.ItemId == args.Source.ItemId).FirstOrDefault();

                if (item != null)
                {
                    favoriteItem.Items.Remove(item);
                }
            }
            RecalculateCount(favoriteItem);
            StrategyTreeViewItemFactory.ResetIcon(favoriteItem);
        }

        /// <summary>
        /// Same add-or-remove pattern as the favorite handler, applied to the Push root.
        /// </summary>
        private void OnPushChange(object sender, PushStatusEventArgs e)
        {
            StrategyTreeViewItem pushItem = _systemItem[TreeViewSystemType.Push];

            if (e.Status)
            {
                StrategyTreeViewItem item = StrategyTreeViewItemFactory.Generate(e.Source);
                StrategyTreeViewTool.KeyWordCompare(item, _searchCode);
                pushItem.Items.Add(item);
            }
            else
            {
                StrategyTreeViewItem item = pushItem.Items.Cast<StrategyTreeViewItem>().Where(treeItem => treeItem.OriginalSource.ItemId == e.Source.ItemId).FirstOrDefault();

                if (item != null)
                {
                    pushItem.Items.Remove(item);
                }             
            }
            RecalculateCount(pushItem);
            StrategyTreeViewItemFactory.ResetIcon(pushItem);
        }

        /// <summary>
        /// Reacts only to Enable and StartTime changes. Enabling adds the source under the Schedule
        /// root and disabling removes it. A start-time change only re-sorts, because Sort orders
        /// the schedule root by StartTime.
        /// </summary>
        private void OnScheduleSettingChange(StrategyTreeItemSource source, ScheduleChangeEventArgs args)
        {
            StrategyTreeViewItem scheduleItem = _systemItem[TreeViewSystemType.Schedule];

            if(args.fieldChanged == ScheduleFieldChanged.Enable)
            {
                if (args.Enable)
                {
                    StrategyTreeViewItem item = StrategyTreeViewItemFactory.Generate(source);
                    StrategyTreeViewTool.KeyWordCompare(item, _searchCode);
                    scheduleItem.Items.Add(item);
                }
                else
                {
                    StrategyTreeViewItem item = scheduleItem.Items.Cast<StrategyTreeViewItem>().Where(treeItem => treeItem.OriginalSource.ItemId == source.ItemId).FirstOrDefault();

                    if (item != null)
                    {
                        scheduleItem.Items.Remove(item);
                    }
                }
                RecalculateCount(scheduleItem);
                StrategyTreeViewItemFactory.ResetIcon(scheduleItem);
                Sort(scheduleItem);
            }
            else if (args.fieldChanged == ScheduleFieldChanged.StartTime)
            {
                Sort(scheduleItem);
            }
        }

        //* AddSubfolder Action -----
        public void AddFolderTreeItemAction()
        {
            // The selected node becomes the parent. The model creates the folder source, and the
            // node is added here, shown expanded and selected. Inline rename starts once the node
            // has loaded.
            StrategyTreeViewItem parent = _strategyTreeView.SelectedItem as StrategyTreeViewItem;

            if (parent == null)
            {
                return;
            }

            StrategyTreeViewItem item = StrategyTreeViewItemFactory.Generate(ClassifyTreeManager.TreeViewManager.CreateFolderTreeItem(parent.OriginalSource));
            parent.Items.Add(item);
            Sort(parent);
            parent.IsExpanded = true;
            item.IsSelected = true;
            // The editor TextBox exists only after the item's template is applied, so the rename
            // is deferred to the Loaded event.
            item.Loaded += OnNewFolderTreeItemLoaded;           
        }

        //* AddStrategy Action ----
        public void AddStrategyTreeItemAction()
        {
            // Opens the wizard under the selected node's id. Only a confirmed wizard that returns
            // a strategy is passed to the model, and no tree node is added in this method.
            StrategyTreeViewItem parent = _strategyTreeView.SelectedItem as StrategyTreeViewItem;

            if (parent == null)
            {
                return;
            }

            XSTradeStrategy strategy;

            if (WizardUtility.OpenWizard(out strategy, parent.OriginalSource.ItemId, null, BrideMexMainWindow.Instance) && strategy != null)
            {
                ClassifyTreeManager.TreeViewManager.CreateStrategy(parent.OriginalSource, strategy);
                BrideMexMainWindow.Instance.GetXSBottomTabControl().SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Collects the node's id and the ids of all its descendants, then asks the model whether
        /// all of them may be removed. It either removes them or warns that a strategy is running.
        /// The tree itself is not changed here; nodes go away when RemoveTreeItem is raised.
        /// </summary>
        public void DeleteTreeItemAction(StrategyTreeViewItem targetItem)
        {
            if (targetItem == null || targetItem.Header == null)
            {
                return;
            }

            List<string> delList = new List<string>();
            CompleteTreeItemToList(targetItem, delList);

            if (ClassifyTreeManager.TreeViewManager.CanRemove(delList))
            {
                ClassifyTreeManager.TreeViewManager.RemoveItem(delList);
            }
            else
            {
                XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", "策略執行中!!", BrideMexMainWindow.Instance);
            }           
        }

        /// <summary>
        /// Re-applies _searchCode to each top-level root, overwriting every StrategyCount with a
        /// match count.
        /// </summary>
        public void SearchAction()
        {
            foreach (StrategyTreeViewItem root in _strategyTreeView.Items)
            {
                KeyWordSearch(root, _searchCode);
            }
        }

        /// <summary>
        /// Acts on the tree control's current selection and does nothing when no node is selected.
        /// </summary>
        public void RenameTreeItemAction(StrategyTreeViewItem item)
        {
            StrategyTreeViewItem parent = _strategyTreeView.SelectedItem as StrategyTreeViewItem;

            if (parent == null)
            {
                return;
            }
                        
            RenameTreeItemProcess(parent);
        }

        /// <summary>
        /// Pre-order walk, node id first and then each subtree. For example, a folder F holding
        /// strategies S1 and S2 appends F, S1, S2.
        /// </summary>
        private void CompleteTreeItemToList(StrategyTreeViewItem item, List<string> delList)
        {
            delList.Add(item.OriginalSource.ItemId);

            foreach (StrategyTreeViewItem chil in item.Items)
            {                
                CompleteTreeItemToList(chil, delList);
            }
        }

        /// <summary>
        /// Only passes the ids to the model. The Favorite root changes when the model raises
        /// FavoriteStatus.
        /// </summary>
        public void AddFavoriteAction(IEnumerable<StrategyTreeViewItem> items)
        {
            List<string> list = items.Select(s => s.OriginalSource.ItemId).ToList();
            ClassifyTreeManager.TreeViewManager.FavoriteProcess(list, true);
        }

        public void RemoveFavoriteAction(IEnumerable<StrategyTreeViewItem> items)
        {
            List<string> list = items.Select(s => s.OriginalSource.ItemId).ToList();
            ClassifyTreeManager.TreeViewManager.FavoriteProcess(list, false);
        }

        private void PushToPhoneAction(List<string> items  , bool isPush)
        {
            if (items == null)
            {
                return;
            }

            ClassifyTreeManager.TreeViewManager.PushToPhoneProcess(items, isPush);
        }

        /// <summary>
        /// The model move must succeed first; a refusal logs the target and item ids and returns
        /// false without touching the tree. Then, inside MySetting only, each item that is found is
        /// detached, given the target's id as ParentItemId and appended to the target. After that
        /// the target is sorted and expanded, and counts are recomputed from its root.
        /// </summary>
        public bool MoveTreeItem(string target, IEnumerable<string> moveItems)
        {
            if (ClassifyTreeManager.TreeViewManager.MoveTreeItem(target, moveItems) == false)
            {
                Logger.LogUI.Info("TreeViewManage.MoveTreeItem", "Target ID：" + target);
                foreach (string id in moveItems)
                {
                    Logger.LogUI.Info("Item ID：" + id);
                }
                return false;
            }

            StrategyTreeViewItem targetItem = TreeItemSearchById(_systemItem[TreeViewSystemType.MySetting], target);

            if (targetItem == null)
            {
                return false;
            }

            foreach (string strid in moveItems)
            {
                StrategyTreeViewItem item = TreeItemSearchById(_systemItem[TreeViewSystemType.MySetting], strid);

                if (item != null)
                {
                    StrategyTreeViewItem parent = item.Parent as StrategyTreeViewItem;

                    if (parent != null)
                    {
                        // Removal comes before the add because a WPF element can have only one
                        // logical parent.
                        parent.Items.Remove(item);
                        item.OriginalSource.ParentItemId = targetItem.OriginalSource.ItemId;
                        targetItem.Items.Add(item);                      
                    }
                }
            }
            Sort(targetItem);
            targetItem.IsExpanded = true;
            StrategyTreeViewTool.RefreshTreeViewItemCount(StrategyTreeViewTool.FindRootTreeViewItem(targetItem));

            return true;
        }

        // private function -----
        private void OnNewFolderTreeItemLoaded(object sender, RoutedEventArgs e)
        {
            StrategyTreeViewItem item = sender as StrategyTreeViewItem;

            if (item == null)
            {
                return;
            }

            item.Loaded -= OnNewFolderTreeItemLoaded;            
            RenameTreeItemProcess(item);
        }

        /// <summary>
        /// Selects the StrategyTreeViewItem that is the routed event's source, so the clicked node
        /// is the selection before a command reads it. Clicks whose source is not a tree item are
        /// ignored.
        /// </summary>
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            StrategyTreeViewItem treeItem = e.Source as StrategyTreeViewItem;
            if (treeItem == null)
            {
                return;
            }
            treeItem.IsSelected = true;
        }

        /// <summary>
        /// Commits the inline rename on a keyboard focus change. It trims the text and asks the
        /// model to verify it; on failure it restores the stored name and shows a message, and
        /// otherwise it calls ReNameTreeItem when the name changed. Every path past the first two
        /// checks hides the editor and clears _renameItem.
        /// </summary>
        public void OnRenameModeFinish(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_renameItem == null)
            {
                return;
            }

            var data = _renameItem.Header as StrategyTreeItemData;
            TextBox textBox = sender as TextBox;

            if (textBox == null)
            {
                return;
            }

            // Trimming first makes '  Alpha ' and 'Alpha' the same name for both verification and
            // comparison.
            textBox.Text = textBox.Text.Trim();

            var vm = ClassifyTreeManager.TreeViewManager.ReNameVerification(_renameItem.OriginalSource.ItemId, textBox.Text);

            // A null verification result is treated as an error distinct from a failed check and
            // gets a fixed message instead of the model's.
            if (vm == null)
            {
                textBox.Text = _renameItem.OriginalSource.ItemName;
                _renameItem.IsEdit = Visibility.Collapsed;
                _renameItem = null;
                XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", "重新命名發生異常", BrideMexMainWindow.Instance);
                return;
            }

            if (!vm.IsPass)
            {
                textBox.Text = _renameItem.OriginalSource.ItemName;
                _renameItem.IsEdit = Visibility.Collapsed;
                _renameItem = null;
                XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", vm.Message, BrideMexMainWindow.Instance);
                return;
            }

            // An unchanged name skips the model call but still closes the editor below. A rejected
            // rename puts the old name back into the text box.
            if (_renameItem.OriginalSource.ItemName != textBox.Text)
            {
                if (!ClassifyTreeManager.TreeViewManager.ReNameTreeItem(_renameItem.OriginalSource.ItemId, textBox.Text))
                {
                    textBox.Text = _renameItem.OriginalSource.ItemName;
                }
                else
                {
                    // Only folders are updated locally. Strategy items receive the new name in
                    // OnRenameTreeItem.
                    if (_renameItem.OriginalSource.ItemType == TreeViewItemType.Folder)
                    {
                        _renameItem.OriginalSource.ItemName = textBox.Text;
                        data.ItemName = textBox.Text;
                        StrategyTreeViewItem parent = _renameItem.Parent as StrategyTreeViewItem;
                        Sort(parent);
                    }
                }
            }

            _renameItem.IsEdit = Visibility.Collapsed;
            _renameItem = null;
        }

        /// <summary>
        /// Return in a TextBox clears keyboard focus. This is how an edit is committed, because
        /// OnRenameModeFinish runs on a keyboard focus change.
        /// </summary>
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox))
            {
                return;
            }

            if (e.Key == Key.Return)
            {
                if (e.Key == Key.Return)
                {
                    Keyboard.ClearFocus();
                }
            }
        }

        /// <summary>
        /// Search runs at once on the first keystroke and then starts the timer. While the timer
        /// runs, later keystrokes update _searchCode and mark a search as pending for the tick.
        /// </summary>
        public void OnSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearableSearchBox textbox = sender as ClearableSearchBox;

            if (textbox == null)
            {
                return;
            }

            _searchCode = textbox.Text;

            if (!_searchTimer.IsEnabled)
            {
                SearchAction();
                _searchTimer.Start();
            }
            else
            {
                // Tag only needs to be non-null. For example, typing 'abc' quickly searches at
                // once for 'a' and starts the timer; 'b' and 'c' only set Tag; the next tick
                // searches once for 'abc'; and a tick that finds no Tag stops the timer.
                _searchTimer.Tag = true;
            }
        }

        /// <summary>
        /// Builds one fully populated subtree per root source, in the model's order, and registers
        /// each under its SystemType. Two roots with the same SystemType would make Dictionary.Add
        /// throw.
        /// </summary>
        private void TreeViewBuild()
        {            
            foreach (StrategyTreeItemSource source in ClassifyTreeManager.TreeViewManager.GetIntegralTree().ToArray().Where(w => w.IsRoot))
            {
                StrategyTreeViewItem rootItem = TreeViewItemMemberBuild(StrategyTreeViewItemFactory.Generate(source));
                _systemItem.Add(source.SystemType, rootItem);
                _strategyTreeView.Items.Add(rootItem);
                StrategyTreeViewItemFactory.ResetIcon(rootItem);
            }
        }

        /// <summary>
        /// Recursively attaches every source whose ParentItemId equals this node's id, then sorts
        /// the children. Each level filters the whole integral tree again to find its children.
        /// </summary>
        private StrategyTreeViewItem TreeViewItemMemberBuild(StrategyTreeViewItem parentItem)
        {
            if (parentItem.OriginalSource == null)
            {
                return null;
            }

            foreach (StrategyTreeItemSource source in ClassifyTreeManager.TreeViewManager.GetIntegralTree().Where(w => {return w.ParentItemId == parentItem.OriginalSource.ItemId;}).ToArray())
            {
                ClassifyTreeManager.TreeViewManager.GetTreeItemPath(source.ItemId);
                StrategyTreeViewItem childItem = TreeViewItemMemberBuild(StrategyTreeViewItemFactory.Generate(source));

                parentItem.Items.Add(childItem);
                // Counts roll up: a folder's StrategyCount becomes the sum of its children's
                // counts, each taken after that child's own subtree was built.
                parentItem.StrategyCount += childItem.StrategyCount;
            }
            Sort(parentItem);
            return parentItem;
        }

        /// <summary>
        /// Shows the inline editor, records the node as _renameItem, and finds the first TextBox in
        /// the node's visual tree. It hooks Escape handling, then focuses the box and selects all
        /// its text. If no TextBox is found yet, the editor stays visible and _renameItem stays
        /// set.
        /// </summary>
        private void RenameTreeItemProcess(StrategyTreeViewItem item)
        {
            if (item == null)
            {
                return;
            }
            item.IsEdit = Visibility.Visible;
            item.IsSelected = false;
            _renameItem = item;

            DependencyObject dpobj = GetChildDependencyObjectFromVisualTree(item, typeof(TextBox));

            if (dpobj == null)
            {
                return;
            }

            (dpobj as TextBox).KeyUp += Edittext_KeyUp;

            TextBox findtext = dpobj as TextBox;

            findtext.Focus();
            findtext.SelectAll();
        }

        /// <summary>
        /// Escape cancels only when the key came from the editor of the node currently being
        /// renamed. The handler unhooks itself, restores the stored name, hides the editor,
        /// reselects and focuses the node, and clears _renameItem and keyboard focus.
        /// </summary>
        private void Edittext_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                //取消重新命名
                if (!(sender is TextBox))
                {
                    return;
                }

                if (_renameItem == null)
                {
                    return;
                }

                DependencyObject dpobj = GetChildDependencyObjectFromVisualTree(_renameItem, typeof(TextBox));
                TextBox textbox = sender as TextBox;

                if (textbox.Equals(dpobj))
                {
                    textbox.KeyUp -= Edittext_KeyUp;
                    textbox.Text = _renameItem.OriginalSource.ItemName;
                    _renameItem.IsEdit = Visibility.Collapsed;
                    // Setting IsSelected to false and then true makes sure a change to selected is
                    // raised, even if the node was still selected.
                    _renameItem.IsSelected = false;
                    _renameItem.IsSelected = true;
                    _renameItem.Focus();
                    _renameItem = null;
                    Keyboard.ClearFocus();
                }
            }
        }

        /// <summary>
        /// Replaces the node's sort order. The node with id ScheduleRoot sorts by ItemType, then
        /// StartTime, then ItemName; every other node sorts by ItemType, then ItemName, so children
        /// group by type before name. The property paths run through each child's OriginalSource,
        /// and Refresh re-applies the view.
        /// </summary>
        public void Sort(StrategyTreeViewItem parentitem)
        {
            if (parentitem == null)
            {
                return;
            }

            parentitem.Items.SortDescriptions.Clear();

            if (parentitem.OriginalSource.ItemId.Equals("ScheduleRoot"))
            {
                SortByStartTime(parentitem);
            }
            else
            {
                parentitem.Items.SortDescriptions.Add(new SortDescription("OriginalSource.ItemType", ListSortDirection.Ascending));
                parentitem.Items.SortDescriptions.Add(new SortDescription("OriginalSource.ItemName", ListSortDirection.Ascending));
            }

            parentitem.Items.Refresh();
        }

        public void SortByStartTime(StrategyTreeViewItem parentitem)
        {
            parentitem.Items.SortDescriptions.Add(new SortDescription("OriginalSource.ItemType", ListSortDirection.Ascending));
            parentitem.Items.SortDescriptions.Add(new SortDescription("OriginalSource.StartTime", ListSortDirection.Ascending));
            parentitem.Items.SortDescriptions.Add(new SortDescription("OriginalSource.ItemName", ListSortDirection.Ascending));
        }

        // private event ----
        private void OnWaiting_Tick(object sender, EventArgs e)
        {
            // A non-null Tag means text changed during the last interval. That text is searched
            // once and the timer keeps running; when a whole interval passes without a change, the
            // timer stops.
            if (_searchTimer.Tag != null)
            {
                SearchAction();
                _searchTimer.Start();
                _searchTimer.Tag = null;
            }
            else
            {
                _searchTimer.Stop();
            }
        }

        // 搜尋匹配之關鍵字，列出所有相關節點 Root為一次要開啟之節點集合
        private StrategyTreeViewItem KeyWordSearch(StrategyTreeViewItem root, string searchCode)
        {
            StrategyTreeItemData data = root.Header as StrategyTreeItemData;
            // A null code is treated as empty. IndexOf with an empty string returns 0, so clearing
            // the box makes every item match and restores the full counts.
            searchCode = searchCode == null ? string.Empty : searchCode;

            if (root.OriginalSource.ItemType != TreeViewItemType.Root)
            { 
                root.IsSearchMode = !searchCode.Equals(string.Empty);
            }

            if (root.OriginalSource.ItemType == TreeViewItemType.Item)
            {
                root.StrategyCount = 0;

                if (data.ItemName.IndexOf(searchCode, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    root.StrategyCount = 1;
                }
                else
                {
                    root.StrategyCount = 0;
                }

            }
            else
            {
                root.StrategyCount = 0;
                if (root.Items.Count > 0)
                {
                    foreach (StrategyTreeViewItem item in root.Items)
                    {
                        root.StrategyCount += KeyWordSearch(item, searchCode).StrategyCount;
                    }
                }
            }
            return root;
        }

        /// <summary>
        /// Searches each top-level root in turn and returns the first node whose id matches, or
        /// null when none does.
        /// </summary>
        private StrategyTreeViewItem TreeItemSearchById(TreeView root, string id)
        {
            if (root == null)
            {
                return null;
            }
            StrategyTreeViewItem result = null;

            // Level 1       
            foreach (StrategyTreeViewItem item in root.Items)
            {
                result = TreeItemSearchById(item, id);

                if (result != null)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Depth-first, pre-order: the node itself is checked before its children, and the first
        /// match ends the search.
        /// </summary>
        private StrategyTreeViewItem TreeItemSearchById(StrategyTreeViewItem root, string id)
        {
            if (root == null)
            {
                return null;
            }

            if (root.OriginalSource.ItemId == id)
            {
                return root;
            }

            StrategyTreeViewItem result = null;

            foreach (StrategyTreeViewItem item in root.Items)
            {
                result = TreeItemSearchById(item, id);

                if (result != null)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Lazily enumerates every node with the id, depth-first, including copies of one strategy
        /// under different roots. The tree must not gain or lose items while a caller is still
        /// enumerating.
        /// </summary>
        private IEnumerable<StrategyTreeViewItem> TreeItemCompleteSearchById(ItemCollection items, string id)
        {
            foreach (StrategyTreeViewItem item in items)
            {
                if (item.OriginalSource.ItemId == id)
                {
                    yield return item;
                }

                var chlidrenResult = TreeItemCompleteSearchById(item.Items, id);

                foreach (StrategyTreeViewItem chil in chlidrenResult)
                {
                    yield return chil;
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first descendant that is an instance of
        /// the type, checking each child before its subtree. A node whose template has not been
        /// applied has no visual children, so the result is null.
        /// </summary>
        private DependencyObject GetChildDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(startObject); i++)
            {
                if (type.IsInstanceOfType(VisualTreeHelper.GetChild(startObject, i))) return VisualTreeHelper.GetChild(startObject, i);
                DependencyObject obj = VisualTreeHelper.GetChild(startObject, i);

                if (obj == null)
                {
                    return null;
                }
                DependencyObject child = GetChildDependencyObjectFromVisualTree(obj, type);
                if (type.IsInstanceOfType(child)) return child;
            }
            return null;
        }

        /// <summary>
        /// Turns the selection into model ids. A single selected Running, Favorite or Push root
        /// expands to that category's full list from the engine, and a single root of any other
        /// category gives null. Any other selection gives the selected ids, and no selection gives
        /// null.
        /// </summary>
        private List<string> GetSelections()
        {
            if (Selections == null || !Selections.Any())
            {
                return null;
            }

            List<string> result = null;

            if (Selections.Count() == 1 && Selections.FirstOrDefault().OriginalSource.IsRoot)
            {
                StrategyTreeItemSource source = Selections.FirstOrDefault().OriginalSource;

                if (source.SystemType == TreeViewSystemType.Running)
                {
                    result = JalriLia.JalriLia.Instance.GetExecutingList(false);
                }
                else if (source.SystemType == TreeViewSystemType.Favorite)
                {
                    result = JalriLia.JalriLia.Instance.GetFavoriteList();
                }
                else if (source.SystemType == TreeViewSystemType.Push)
                {
                    result = JalriLia.JalriLia.Instance.GetPushList();
                }
            }
            else
            {
                result = Selections.Select(s => s.OriginalSource.ItemId).ToList();
            }

            return result;
        }

        /// <summary>
        /// Filters the strategies to start. Items with no cloned strategy are dropped. Strategies
        /// on a logged-in real-deal account with initial positions enabled, and whose state is None
        /// or Error, are held back for NotifyCheckCustomPosition, which appends an item to the
        /// returned list for each id it calls back with. All other items pass straight through.
        /// </summary>
        private List<StrategyTreeViewItem> CheckInitPositions(IList<StrategyTreeViewItem> selections)
        {
            List<StrategyTreeViewItem> result = new List<StrategyTreeViewItem>();
            Dictionary<string, StrategyTreeViewItem> checkItems = new Dictionary<string, StrategyTreeViewItem>();
            foreach (StrategyTreeViewItem item in selections)
            {
                string itemId = item.OriginalSource.ItemId;
                XSTradeStrategy clonedStrategy = Manager.GetClonedStrategy(itemId);
                if (clonedStrategy == null)
                {
                    continue;
                }

                // A Custom position source turns EnableInitPosition off on this object, so such
                // strategies skip the initial-position check below.
                if (clonedStrategy.TradeParameter.PositionSource == InitPositionSource.Custom)
                {
                    clonedStrategy.TradeParameter.EnableInitPosition = false;
                }

                string tradeAccount = clonedStrategy.TradeParameter.Account.AccountID;
                if (clonedStrategy.TradeParameter.Account.EnableRealDeal &&
                    clonedStrategy.TradeParameter.EnableInitPosition &&
                    Manager.XQTradeHelperWrapper.IsTradeAccountsLogin(tradeAccount))
                {
                    if (Manager.GetStrategyState(itemId) == StrategyState.None ||
                        Manager.GetStrategyState(itemId) == StrategyState.Error) // 自動化交易還沒執行
                    {
                        // Dictionary.Add throws on a repeated id, so each selected strategy must
                        // appear once in the selection.
                        checkItems.Add(itemId, item);
                        continue;
                    }
                }

                result.Add(item);
            }

            if (checkItems.Count > 0)
            {
                CustomPositionUtility.NotifyCheckCustomPosition(checkItems.Keys, (guid) => {
                    result.Add(checkItems[guid]);
                }, BrideMexMainWindow.Instance, ExecuteBy.Manual);
            }
            return result;
        }

        void ITreeViewCommandExecuters.AddAutoTrade()
        {

            AddStrategyTreeItemAction();
        }

        /// <summary>
        /// True adds the whole selection to favorites and false removes it. The tree changes
        /// through the model's FavoriteStatus event.
        /// </summary>
        void ITreeViewCommandExecuters.AddOrRemoveStar(bool parameter)
        {
            if (parameter)
            {
                AddFavoriteAction(Selections);
            }
            else
            {
                RemoveFavoriteAction(Selections);
            }
        }

        void ITreeViewCommandExecuters.AddSubdirectory()
        {
            _ = Selections[0];
            AddFolderTreeItemAction();

        }

        /// <summary>
        /// Needs exactly one selection. The main window's native handle is given to the engine as
        /// the owner for the regression test.
        /// </summary>
        void ITreeViewCommandExecuters.BackTest()
        {
            if (Selections.Count != 1)
            { 
                return;
            }

            StrategyTreeViewItem treeItem = Selections[0];
            Window owner = Window.GetWindow(BrideMexMainWindow.Instance);
            Manager.StartRegressionTest(treeItem.OriginalSource.ItemId, new WindowInteropHelper(owner).Handle);
        }

        /// <summary>
        /// Needs exactly one selection and shows a modal copy dialog. On confirm, the model copies
        /// the original id under the chosen parent with the new name, with or without position info
        /// as the dialog chose.
        /// </summary>
        void ITreeViewCommandExecuters.Copy()
        {
            if(Selections.Count != 1)
            {
                return;
            }

            StrategyTreeItemSource treeItemSource = Selections.First().OriginalSource;
            StrategyCopyView copyVeiw = new StrategyCopyView();
            copyVeiw.SetModifyContent(treeItemSource);

            XSCustomerWindow customerWindow = new XSCustomerWindow()
            {
                Title = "複製策略",
                Owner = BrideMexMainWindow.Instance,
                Child = copyVeiw,
                Background = Brushes.White,
                Width = 800,
                Height = 600,
            };

            if (customerWindow.ShowDialog() == true)
            {
                var newSource = copyVeiw.Result();
                bool isCopyPositionInfo = copyVeiw.GetIsCopyPositionInfo();
                ClassifyTreeManager.TreeViewManager.CopyProcess(newSource.ParentItemId, newSource.ItemName, treeItemSource.ItemId, isCopyPositionInfo);
            }
        }

        /// <summary>
        /// Builds the confirmation text from the number of selected folders and the summed
        /// StrategyCount of the selection. For example, one folder holding 3 strategies gives
        /// folderCount 1 and strategyCount 3, and the message names that folder and 3.
        /// StrategyCount reflects the current search filter, because KeyWordSearch overwrites it.
        /// </summary>
        void ITreeViewCommandExecuters.Delete()
        {
            int folderCount = Selections.Where(w => w.OriginalSource.ItemType == TreeViewItemType.Folder).Count();
            int strategyCount = Selections.Sum(s => s.StrategyCount);
            string title = "";

            if(folderCount != 0 && strategyCount != 0)
            {
                if(folderCount == 1)
                {
                    string strFolderName = Selections.Where(w => w.OriginalSource.ItemType == TreeViewItemType.Folder).Select(s => s.OriginalSource.ItemName).FirstOrDefault();
                    title = $"確定移除 {strFolderName} 並刪除 {strategyCount} 個自動交易?";
                }
                else
                {
                    title = $"確定移除 {folderCount} 個目錄並刪除 {strategyCount} 個自動交易?";
                }
            }
            else if(folderCount != 0 && strategyCount == 0)
            {
                if (folderCount == 1)
                {
                    title = $"確定移除 " + Selections.FirstOrDefault().OriginalSource.ItemName + " 資料夾?";
                }
                else if(folderCount > 1)
                {
                    title = $"確定移除 {folderCount} 目錄?";
                }
                else
                {
                    return;
                }
            }
            else if(folderCount == 0 && strategyCount != 0)
            {
                if(strategyCount == 1)
                {
                    title = $"確定刪除 " + Selections.FirstOrDefault().OriginalSource.ItemName + "?";
                }
                else if(strategyCount > 1)
                {
                    title = $"確定刪除 {strategyCount} 自動交易?";
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Reached when nothing is counted on either side; no dialog is shown.
                return;
            }           

            if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "刪除自動交易", title, BrideMexMainWindow.Instance, XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm)
            {
                // The selection is copied to an array first, so the deletes walk a fixed list even
                // if Selections changes while they run.
                var deleteList = Selections.ToArray();

                foreach (var item in deleteList)
                {
                    DeleteTreeItemAction(item);
                }
            }            
        }

        /// <summary>
        /// Opens a non-modal export window centred on screen and filled from GetSelections, which
        /// may be null.
        /// </summary>
        void ITreeViewCommandExecuters.Export()
        {
            XSCustomerWindow window = new XSCustomerWindow()
            {
                Width = 800,
                Height = 600,
                Background = Brushes.White,
                Title = "匯出自動交易策略",
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            StrategyExportView view = new StrategyExportView();
            view.Build(TreeViewSystemType.MySetting, GetSelections());
            window.Child = view;
            window.Owner = BrideMexMainWindow.Instance;
            window.Show();
        }

        /// <summary>
        /// Needs exactly one selection. A selected Push or Running root expands to the engine's
        /// full list for that category; anything else sends the selected id.
        /// </summary>
        void ITreeViewCommandExecuters.PushToPhone(bool parameter)
        {
            if (Selections.Any() == false || Selections.Count != 1)
            {
                return;
            }

            StrategyTreeViewItem selectedItem = Selections.FirstOrDefault();

            if (selectedItem == null)
            {
                return;
            }

            List<string> sourceList = null;

            if (selectedItem.OriginalSource.ItemType == TreeViewItemType.Root && selectedItem.OriginalSource.SystemType == TreeViewSystemType.Push)
            {
                //推送
                sourceList = JalriLia.JalriLia.Instance.GetPushList();
            }
            else if(selectedItem.OriginalSource.ItemType == TreeViewItemType.Root && selectedItem.OriginalSource.SystemType == TreeViewSystemType.Running)
            {
                //正在執行
                sourceList = JalriLia.JalriLia.Instance.GetExecutingList(false);
            }
            else
            {
                sourceList = Selections.Select(s => s.OriginalSource.ItemId).ToList();
            }

            PushToPhoneAction(sourceList, parameter);
        }

        /// <summary>
        /// Finds the window that hosts the strategy by id. In the main window, the focused drag tab
        /// opens its edit page. Otherwise that window is activated, and its first tab opens the
        /// edit page if it is a CloseEnabledTabItem. If no window hosts the strategy, nothing
        /// happens.
        /// </summary>
        void ITreeViewCommandExecuters.Edit()
        {
            if (Selections == null || Selections.Count() != 1)
            {
                return;
            }
            var id = Selections.First().OriginalSource.ItemId;

            var strategys = DragWindowManager.Instance.AllWindows.GetStrategys(id);

            if (strategys != null)
            {
                if (strategys.Item1.IsMainWindow)
                {
                    var mainwindow = BrideMexMainWindow.Instance;
                    mainwindow.GetFocusDragTab().OpenEditPage();
                }
                else
                {
                    DragWindowManager.Instance.SetWindowActivate(strategys.Item1 as Window);

                    if (strategys.Item1 is TabWindow window)
                    {
                        if (window.TabItems[0] is CloseEnabledTabItem tabitem)
                        {
                            tabitem.OpenEditPage();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a modal move dialog for the selected sources. On confirm, the selected ids are
        /// moved under the chosen target through MoveTreeItem.
        /// </summary>
        void ITreeViewCommandExecuters.Move()
        {
            if (Selections == null)
            {
                return;
            }

            List<StrategyTreeItemSource> sources = Selections.Select(s => s.OriginalSource).ToList();
            StrategyMoveView moveview = new StrategyMoveView();
            moveview.SetMoveItems(sources);

            XSCustomerWindow customerWindow = new XSCustomerWindow()
            {
                Owner = BrideMexMainWindow.Instance,
                Title = "移動策略",
                Child = moveview,
                Background = Brushes.White,
                Width = 800,
                Height = 600,
            };

            if (customerWindow.ShowDialog() == true)
            {
                string targetId = moveview.Result();
                List<string> sourceId = Selections.Select(s => s.OriginalSource.ItemId).ToList();
                MoveTreeItem(targetId, sourceId);
            }
        }

        /// <summary>
        /// Assumes at least one selection, because index 0 is read directly.
        /// </summary>
        void ITreeViewCommandExecuters.Open()
        {
            var treeItem = Selections[0];
            _treeViewActions.OpenAutoTrade(treeItem);
        }

        /// <summary>
        /// Assumes at least one selection. The rename itself still works on the tree control's
        /// selected node.
        /// </summary>
        void ITreeViewCommandExecuters.Rename()
        {
            var treeItem = Selections[0];
            RenameTreeItemAction(treeItem);
        }

        /// <summary>
        /// Start pipeline. Under trial authorization the selection is cut to the free run slots.
        /// Any dirty script blocks the whole run with a warning. CA expiry reminders are shown and
        /// items failing CASignTest are dropped. CheckInitPositions filters the rest, and each
        /// survivor is executed manually and reported through PushExecuteStrategies.
        /// </summary>
        void ITreeViewCommandExecuters.Run()
        {
            if (!Selections.Any()) return;
            var AppInfoManager = JalriLia.JalriLia.Instance.XQAppWrapper;
            if (AppInfoManager == null) return;

            IList<StrategyTreeViewItem> AuthorizedSelections = Selections.ToList();

            if(AppInfoManager.GetAutoTradeAuth() == AutoTradeAuth.Trial)
            {
                int nRunnable = 0;
                if (CheckTrialExecLimit(out nRunnable) == false)
                    return;
                // For example, with limit 5, 3 strategies running and 4 selected, nRunnable is 2,
                // so after the user confirms only the first two selections are kept.
                if(nRunnable < Selections.Count)
                {
                    AuthorizedSelections.Clear();
                    for (int i = 0; i < nRunnable; i++)
                        AuthorizedSelections.Add(Selections[i]);
                }
            }

            // Returns -1 as soon as any strategy cannot be loaded, which ends the run without a
            // message. Otherwise it returns the number of strategies whose script is dirty.
            Func<int> getUncompleteScriptCount = () => {
                int count = 0;

                foreach (var item in AuthorizedSelections)
                {
                    var clonedStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(item.OriginalSource.ItemId);
                    if (clonedStrategy == null)
                    {
                        return -1;
                    }

                    if (BrideMexMgr.Instance.XQScriptMgr.IsScriptDirty(clonedStrategy.ScriptSetting.Script.GroupID, clonedStrategy.ScriptSetting.Script.ScriptID))
                    {
                        count++;
                    }
                }

                return count;
            };

            var count = getUncompleteScriptCount();
            if (count == -1)
            {
                return;
            }

            if (count != 0)
            {
                if (AuthorizedSelections.Count == 1)
                {
                    var clonedStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(AuthorizedSelections.FirstOrDefault().OriginalSource.ItemId);
                    // With a single strategy the warning is titled with its script name; with
                    // several, the count goes into the message.
                    XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, BrideMexMgr.Instance.XQScriptMgr.GetScriptName(clonedStrategy.ScriptSetting.Script.GroupID, clonedStrategy.ScriptSetting.Script.ScriptID), "腳本異常，請重新調整後再執行策略", this, XSMessageBoxButtonType.Confirm);
                }
                else
                {
                    XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, "腳本異常", String.Format("{0} 個腳本異常，請重新調整後再執行策略", count), this, XSMessageBoxButtonType.Confirm);
                }

                return;
            }

            UICACheckUtility.RemindMultipleCAExpire(AuthorizedSelections.Select(s => s.OriginalSource.ItemId).ToList());
            // CA signing is tested per item, and failing items are left out of the run without a
            // message.
            var caSign = AuthorizedSelections.Where(s => UICACheckUtility.CASignTest(s.OriginalSource.ItemId)).ToList();
            var executeStrategies = CheckInitPositions(caSign);
            foreach (var item in executeStrategies)
            {
                Manager.Execute(item.OriginalSource.ItemId, ExecuteBy.Manual);
            }
            // Only ids actually passed to Execute are reported.
            _treeViewActions.PushExecuteStrategies(executeStrategies.Select(s => s.OriginalSource.ItemId).ToList());
        }

        /// <summary>
        /// Returns whether the run may go ahead, and outputs the free slot count. While the
        /// selection fits, no dialog is shown and true is returned. With no free slot the Exceed
        /// warning appears; with some free slots but too many selected, the Limited warning appears
        /// with the free count. Only Confirm continues; Buy and LearnMore call into the app info
        /// manager and stop, like Cancel.
        /// </summary>
        private bool CheckTrialExecLimit(out int nRunnable)
        {
            int nToExec = Selections.Count;
            int nExecutingCount = JalriLia.JalriLia.Instance.GetExecutingList(false).Count;

            // 可允許執行腳本數量
            nRunnable = _bTrialExecLimit - nExecutingCount;

            // 要執行的數量超過可允許執行的數量
            int overLimitCount = nExecutingCount + nToExec - _bTrialExecLimit;

            Window owner = Window.GetWindow(BrideMexMainWindow.Instance);
            TrialWarningMessageBoxResult result = TrialWarningMessageBoxResult.Cancel;

            bool showWarningMsg = false;

            if (nRunnable <= 0)
            {
                result = TrialWarningMessageBox.ShowDialog(owner, TrialWarningMessageStyle.Exceed, 0);
                showWarningMsg = true;
            }
            else if (overLimitCount > 0)
            {
                result = TrialWarningMessageBox.ShowDialog(owner, TrialWarningMessageStyle.Limited, nRunnable);
                showWarningMsg = true;
            }

            if(showWarningMsg)
            {
                switch (result)
                {
                    case TrialWarningMessageBoxResult.Buy:
                        BrideMexMgr.Instance.XQAppInfoManager.ExtModuleForExpired(3);
                        return false;
                    case TrialWarningMessageBoxResult.LearnMore:
                        var hWnd = new WindowInteropHelper(owner).Handle;
                        BrideMexMgr.Instance.XQAppInfoManager.ShowTrialDialog(hWnd);
                        return false;
                    case TrialWarningMessageBoxResult.Cancel:
                        return false;
                    case TrialWarningMessageBoxResult.Confirm:
                        return true;
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Needs exactly one selection and opens the schedule dialog modally. It is titled for
        /// editing when an enabled setting exists and for adding otherwise. It is built from the
        /// found setting, or from the item id when none exists.
        /// </summary>
        void ITreeViewCommandExecuters.Schedule()
        {
            if (Selections.Count != 1)
            {
                return;
            }

            StrategyTreeItemSource source = Selections.First().OriginalSource;
            bool isfound = XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(source.ItemId, out StrategyScheduleSetting setting);
            bool isenable = setting.Enable;
            string title;

            if (isfound && isenable)
            {
                title = Resources.EditScheduleSetting;
            }
            else if (isfound && !isenable)
            {
                title = Resources.AddScheduleSetting;
            }
            else
            {
                title = Resources.AddScheduleSetting;
            }

            XSCustomerWindow window = new XSCustomerWindow()
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                Background = Brushes.White,
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            ScheduleSetting view = isfound? new ScheduleSetting(setting) : new ScheduleSetting(source.ItemId);
            window.Child = view;
            window.Owner = BrideMexMainWindow.Instance;
            window.ShowDialog();
        }

        /// <summary>
        /// Ids are captured before the modal dialog. On confirm, each one is stopped manually, with
        /// the dialog checkbox deciding whether the stop also acts on orders.
        /// </summary>
        void ITreeViewCommandExecuters.Stop()
        {
            string[] itemIds = Selections.Select(i => i.OriginalSource.ItemId).ToArray();
            XSMessageBoxResult result = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, Resources.Stop, Resources.ConfirmStop, Resources.DeleteOrder, true, this, XSMessageBoxButtonType.ConfirmCancel);
            if (result.ButtonState == XSMessageBoxButtonType.Confirm)
            {
                foreach (var id in itemIds)
                {
                    JalriLia.JalriLia.Instance.Stop(id, StopBy.Manual, result.IsChecked.GetValueOrDefault() ? true : false);
                }
            }
        }

        void ITreeViewCommandExecuters.FontSizeChange(object parameter)
        {
            if(parameter == null)
            {
                return;
            }

            double fontSize = 16;

            if(double.TryParse(parameter.ToString() , out fontSize))
            {
                FontSizeChangeEventArgs fontSizeChangeEventArgs = new FontSizeChangeEventArgs();
                fontSizeChangeEventArgs.NewFontSize = fontSize;
                fontSizeChangeEventArgs.NewFontInfo = new FontSliderInfo { FontSize = fontSizeChangeEventArgs.NewFontSize };
            }
        }

        /// <summary>
        /// Acts on the first selection's category. Favorite runs every favorite member and Push
        /// runs every pushed id, each after CA reminders and CASignTest filtering, through the
        /// model's ExecuteStrategyProcess. Other categories do nothing.
        /// </summary>
        void ITreeViewCommandExecuters.RunChildren()
        {
            TreeViewSystemType type = Selections.First().OriginalSource.SystemType;
            if(type == TreeViewSystemType.Favorite)
            {
                var favoriteMember = ClassifyTreeManager.TreeViewManager.GetFavoriteMember();

                if (favoriteMember != null)
                {
                    UICACheckUtility.RemindMultipleCAExpire(favoriteMember.Select(s => s.ItemId).ToList());
                    List<string> executeList = favoriteMember.Where(s => UICACheckUtility.CASignTest(s.ItemId)).Select(s => s.ItemId).ToList();
                    ClassifyTreeManager.TreeViewManager.ExecuteStrategyProcess(executeList);
                }
            }
            else if(type == TreeViewSystemType.Push)
            {
                List<string> pushs = JalriLia.JalriLia.Instance.GetPushList();
                UICACheckUtility.RemindMultipleCAExpire(pushs);
                var executes = pushs.Where(s => UICACheckUtility.CASignTest(s));

                if(executes != null)
                {
                    ClassifyTreeManager.TreeViewManager.ExecuteStrategyProcess(executes.ToList());
                }
            }
        }

        /// <summary>
        /// Confirms once, then stops every member of the first selection's category: favorites,
        /// executing members or pushed ids. Other categories, or a null list, stop nothing.
        /// </summary>
        void ITreeViewCommandExecuters.StopChildren()
        {
            TreeViewSystemType type = Selections.First().OriginalSource.SystemType;

            var result = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, Resources.Stop, Resources.ConfirmStop, Resources.DeleteOrder, true , this, XSMessageBoxButtonType.ConfirmCancel);
            if (result.ButtonState == XSMessageBoxButtonType.Confirm)
            {
                List<string> items = null;

                if (type == TreeViewSystemType.Favorite)
                {
                    var favoriteMember = ClassifyTreeManager.TreeViewManager.GetFavoriteMember();

                    if (favoriteMember == null)
                    {
                        return;
                    }
                    else
                    {
                        items = favoriteMember.Select(s => s.ItemId).ToList();
                    }
                }
                else if (type == TreeViewSystemType.Running)
                {
                    var executingMember = ClassifyTreeManager.TreeViewManager.GetExecutingMember();

                    if (executingMember == null)
                    {
                        return;
                    }
                    else
                    {
                        items = executingMember.Select(s => s.ItemId).ToList();
                    }
                }
                else if(type == TreeViewSystemType.Push)
                {
                    items = JalriLia.JalriLia.Instance.GetPushList();
                }

                if (items == null)
                {
                    return;
                }

                foreach (var item in items)
                {
                    // The dialog checkbox decides whether the stop also acts on orders.
                    JalriLia.JalriLia.Instance.Stop(item, StopBy.Manual, result.IsChecked.GetValueOrDefault());
                }
            }
        }

        void ITreeViewCommandExecuters.ExportChildren()
        {
            _ = Selections.First().OriginalSource.SystemType;
        }
    }
}

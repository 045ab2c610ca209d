using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common.Enums;
using CyleRix.Interface;
using CyleRix.Modules;

namespace CyleRix.Components.DragTabWindow
{
    /// <summary>
    /// The strategy tab control of a main or tab window. Tabs whose headers no longer fit go to a
    /// history list (HiddenListBox) from which they can be reopened; the split pages the tabs
    /// show are built once per control and shared by the tabs of the same kind.
    /// </summary>
    public class DragSupportTabControl : TabControl
    {
        private const string ExecutingOverviewID = "ExecutingOverview";

        public DragSupportTabControl(bool isMainWindow)
        {
            IsMainWindow = isMainWindow;
            HiddenListBox = new ListBox { DisplayMemberPath = nameof(StrategyInfo.Name) };
            HiddenListBox.MouseDoubleClick += HiddenListBox_MouseDoubleClick;

            // One page of each kind SplitPageCreator builds.
            SplitPages = new List<StrategyPageInfo>();
            var kinds = new[]
            {
                Tuple.Create(TreeViewSystemType.UserStrategy, TreeViewItemType.StrategyEndNode),
                Tuple.Create(TreeViewSystemType.SmartOrderUI, TreeViewItemType.ChildPage),
                Tuple.Create(TreeViewSystemType.OrderManagerUI, TreeViewItemType.AccountChild),
            };
            foreach (var kind in kinds)
            {
                var page = SplitPageCreator.Instance.GetSplitPage(kind.Item1, kind.Item2, SplitPages.Select(p => p.PageName)) as UIElement;
                if (page != null)
                {
                    SplitPages.Add(new StrategyPageInfo(page));
                }
            }
            SizeChanged += (s, e) => HiddenTabs();
        }

        public bool IsMainWindow { get; }

        public bool IsMainWindowCreated { get; set; }

        /// <summary>
        /// Set while tabs are moved or inserted, so the selection change that follows saves no page.
        /// </summary>
        public bool IsSwapTabItems { get; set; }

        /// <summary>
        /// Set when a tab was detached by a header double-click.
        /// </summary>
        public bool IsHeaderDoubleClick { get; set; }

        /// <summary>
        /// Set when tabs could not be measured yet; the next tab template applied hides them.
        /// </summary>
        public bool IsNeedHiddenTab { get; set; }

        public List<StrategyPageInfo> SplitPages { get; }

        /// <summary>
        /// History of the tabs that did not fit, newest first; items are StrategyInfo.
        /// </summary>
        public ListBox HiddenListBox { get; }

        /// <summary>
        /// Raised when the user asks to find a tab's strategy in the tree.
        /// </summary>
        public event EventHandler<StrategyInfo> StrategyPositioningClicked;

        public void TriggerPositioningClicked(StrategyInfo info)
        {
            StrategyPositioningClicked?.Invoke(this, info);
        }

        public CloseEnabledTabItem GetTabByStrategyId(string guid)
        {
            return Items.OfType<CloseEnabledTabItem>().FirstOrDefault(r => r.StrategyInfo != null && r.StrategyInfo.Guid == guid);
        }

        public StrategyInfo GetHistoryListItem(string guid)
        {
            return HiddenListBox.Items.OfType<StrategyInfo>().FirstOrDefault(r => r.Guid == guid);
        }

        public void RemoveHistoryListItem(string guid)
        {
            var info = GetHistoryListItem(guid);
            if (info != null)
            {
                HiddenListBox.Items.Remove(info);
            }
        }

        /// <summary>
        /// Moves an open tab to the front (behind the executing overview) and selects it.
        /// </summary>
        public void InsertItemToFirst(CloseEnabledTabItem item)
        {
            int first = (item.StrategyInfo?.Guid != ExecutingOverviewID && GetTabByStrategyId(ExecutingOverviewID) != null) ? 1 : 0;
            int index = Items.IndexOf(item);
            if (index > first)
            {
                IsSwapTabItems = true;
                Items.RemoveAt(index);
                Items.Insert(first, item);
            }
            SelectedItem = item;
        }

        public void RemoveTabItem(TabItem tabItem)
        {
            if (Items.Contains(tabItem))
            {
                Items.Remove(tabItem);
            }
        }

        /// <summary>
        /// Opens the strategy editor of the selected tab.
        /// </summary>
        public void OpenEditPage()
        {
            (SelectedItem as CloseEnabledTabItem)?.OpenEditPage();
        }

        /// <summary>
        /// Closes every tab except the one given (none kept when null) and the executing overview.
        /// </summary>
        public void CloseAllTab(CloseEnabledTabItem keep)
        {
            foreach (var item in Items.OfType<CloseEnabledTabItem>().ToList())
            {
                if (item != keep && item.StrategyInfo?.Guid != ExecutingOverviewID)
                {
                    item.Close();
                }
            }
        }

        /// <summary>
        /// Moves the last tabs whose headers do not fit into the history list. The selected tab and
        /// the executing overview always stay.
        /// </summary>
        public void HiddenTabs()
        {
            var tabs = Items.OfType<CloseEnabledTabItem>().ToList();
            if (tabs.Any(t => t.TabItemWidth < 0) || ActualWidth <= 0)
            {
                IsNeedHiddenTab = true;
                return;
            }

            double available = ActualWidth - BorderThickness.Left - BorderThickness.Right;
            while (tabs.Sum(t => t.TabItemWidth) > available)
            {
                var last = tabs.LastOrDefault(t => t != SelectedItem && t.StrategyInfo?.Guid != ExecutingOverviewID);
                if (last == null)
                {
                    break;
                }
                tabs.Remove(last);
                if (last.StrategyInfo != null)
                {
                    SplitPageCreator.Instance.SaveSplitPage(last.Content, last.StrategyInfo);
                    HiddenListBox.Items.Insert(0, last.StrategyInfo);
                }
                Items.Remove(last);
                last.Content = null;
            }
        }

        /// <summary>
        /// Reopens a tab from the history list in front of the others.
        /// </summary>
        private void HiddenListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var info = HiddenListBox.SelectedItem as StrategyInfo;
            if (info == null)
            {
                return;
            }
            HiddenListBox.Items.Remove(info);
            var item = new CloseEnabledTabItem { Header = info.Name, StrategyInfo = info, Content = this.GetSplitPageOf(info) };
            IsSwapTabItems = true;
            Items.Insert(Items.Count > 0 ? 1 : 0, item);
            SelectedItem = item;
            SplitPageCreator.Instance.SetSplitPage(item.Content, info);
            HiddenTabs();
        }

        private UIElement GetSplitPageOf(StrategyInfo info)
        {
            return SplitPages.Find(r => r.IsExistedPage(info.SystemType, info.ItemType))?.Page;
        }
    }
}

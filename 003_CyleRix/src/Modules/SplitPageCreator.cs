/*
 * Builds the content for strategy tabs and moves per-strategy data in and out of it. GetSplitPage
 * picks one of three page builders from the tree-view system type and item type. It returns a new
 * UIElement, or, if a page of that kind is already listed, just that page's key. Each builder
 * names its element after its own method, and that name is the same string GetSplitPage compares
 * against existedPages. SetSplitPage pushes a StrategyInfo copy into every IStrategyContent inside
 * a page, and SaveSplitPage collects their temporary data back into the StrategyInfo in
 * visual-tree order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common;
using BrideMex.Common.StrategyTreeView;
using CyleRix.Components.CustomerTabControl;
using CyleRix.Components.Splitter;
using CyleRix.Extensions;
using CyleRix.Interface;
using CyleRix.StrategyOverview.View;
using CyleRix.UserControls;
using CyleRix.ViewConfig;

namespace CyleRix.Modules
{
    public class SplitPageCreator
    {
        /// <summary>
        /// Created eagerly. The constructor is also public, so other instances can exist, each with
        /// its own splitter.
        /// </summary>
        private static readonly SplitPageCreator _instance = new SplitPageCreator();
        private XQSplitter _splitter;

        public SplitPageCreator()
        {
            Initialize();
        }

        private void Initialize()
        {
            _splitter = new XQSplitter(null);
        }

        public static SplitPageCreator Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// 取得策略分頁內容
        /// </summary>
        /// <param name="systemType">策略分頁類型</param>
        /// <param name="itemType">樹狀結構項目樣式</param>
        /// <param name="existedPages">已存在的分頁GUID (若沒有可不添加)</param>
        /// <returns>回傳策略分頁內容(以GUID進行回傳已存在的分頁,以UIDlement格式回傳新建的分頁)</returns>
        public object GetSplitPage(TreeViewSystemType systemType, TreeViewItemType itemType,IEnumerable<string> existedPages=null)
        {
            // 帳號分頁的類型只能為 OrderManagerUI,則在此做出剔除和判斷式
            if ((systemType == TreeViewSystemType.OrderManagerUI) && (itemType == TreeViewItemType.AccountChild))
            {
                // Existing pages are recognised by name. For example, if existedPages contains
                // "GetStockAccountPage", the string is returned instead of a new grid, and the
                // caller is expected to reuse its existing page.
                if(existedPages==null||!existedPages.Where(r=>r.Equals(nameof(GetStockAccountPage))).Any())
                    return  GetStockAccountPage();
                else
                    return nameof(GetStockAccountPage);
            }
            else if ((systemType == TreeViewSystemType.SmartOrderUI) && (itemType == TreeViewItemType.ChildPage))
            {
                if (existedPages == null || !existedPages.Where(r => r.Equals(nameof(GetExecutingOverviewPage))).Any())
                    return GetExecutingOverviewPage();
                else
                    return nameof(GetExecutingOverviewPage);
            }
            else
            {
                if (existedPages == null || !existedPages.Where(r => r.Equals(nameof(GetUserSplitPage))).Any())
                    return GetUserSplitPage();
                else
                    return nameof(GetUserSplitPage);
            }
        }
        private UIElement GetExecutingOverviewPage()
        {
            // The font-size sequence is projected from the shared view settings; each value it
            // emits later is applied to the overview view.
            var s = ViewSettingManager.ViewSetting.XSFontInfoSequence.Select(info => info.FontSize);
            var view = new StrategyOverviewView();
            s.Subscribe((double size) => { view.FontSize = size; });
            // The element name becomes "GetExecutingOverviewPage", which matches
            // nameof(GetExecutingOverviewPage) in GetSplitPage's existence check.
            view.Name = MethodBase.GetCurrentMethod().Name;
            return view;
        }
        private UIElement GetUserSplitPage()
        {
            // Two panes: the first is Auto-sized and holds TradeInformationView, and the second
            // takes the remaining star space for XSBottomTabControl. The element list is in the
            // same order as the size list.
            Grid grid = _splitter.CreateSplitGrid(new List<Tuple<double, bool,GridUnitType>>() {
                                Tuple.Create(1.0,false,GridUnitType.Auto),
                                Tuple.Create(1.0,true,GridUnitType.Star)},
                                new List<UIElement>() { new TradeInformationView(),new XSBottomTabControl() },
                                XQSplitterDirection.Horizontal);
            grid.Name = MethodBase.GetCurrentMethod().Name;
            return grid;
        }
        private UIElement GetStockAccountPage()
        {
            // Both panes are 1* Star, so they share the available space equally.
            Grid grid = _splitter.CreateSplitGrid(new List<Tuple<double, bool,GridUnitType>>() {
                                Tuple.Create(1.0,true,GridUnitType.Star),
                                Tuple.Create(1.0,true,GridUnitType.Star)},
                                new List<UIElement>() { new TopTradeUserAccountTab(),   new BottomTradeUserAccountTab()},
                                XQSplitterDirection.Horizontal);
            grid.Name = MethodBase.GetCurrentMethod().Name;
            return grid;
        }

        /// <summary>
        /// 設置指定策略的內容
        /// </summary>
        /// <param name="pageContent">策略內容</param>
        /// <param name="info">策略資訊</param>
        public void SetSplitPage(object pageContent, StrategyInfo info)
        {
            if (info == null) return;
            if (!(pageContent is UIElement content)) return;

            var controls = content.GetVisualChildCollection<IStrategyContent>();
            // Every child gets its own copy of info. Its TemporaryData is taken from the entry at
            // the child's position in the collection, so TemporaryDataList must hold at least as
            // many entries as there are children, in the order SaveSplitPage wrote them. An empty
            // list gives each child null.
            controls.ForEach(r => {
               StrategyInfo result = new StrategyInfo(info);
                result.TemporaryData = info.TemporaryDataList.Any()?info.TemporaryDataList[controls.IndexOf(r)]:null;
                r.SetStrategy(result);
            });
        }
        /// <summary>
        /// 結束頁面前，向策略分頁回收所需儲存的資料
        /// </summary>
        /// <param name="pageContent">策略內容</param>
        /// <param name="info">策略資訊</param>
        public void SaveSplitPage(object pageContent, StrategyInfo info)
        {
            if (info == null) return;
            if (!(pageContent is UIElement content)) return;

            // Cleared for every valid call. Pages other than FilterUI account pages therefore end
            // with an empty list, and their children receive null data on the next SetSplitPage.
            info.TemporaryDataList.Clear();
            if ((info.SystemType == TreeViewSystemType.FilterUI) && (info.ItemType == TreeViewItemType.AccountChild))
            {
                
                // Appends one entry per IStrategyContent in visual-tree order, which is the index
                // SetSplitPage later uses to hand each entry back.
                content.GetVisualChildCollection<IStrategyContent>()
                    .ForEach(r => { info.TemporaryDataList.Add(r.GetTemporaryData()); });
            }
        }
    }
}

/*
 * Extension helpers for WPF elements. They convert sizes between device-independent units and
 * device pixels, search the visual tree for descendants or ancestors, and invoke a named method by
 * reflection on every matching descendant. They also open a dragged-out tab in its own TabWindow
 * with a border colour for its strategy state, clear cached tab content, find a strategy by its
 * Guid and measure text width. The helpers share no state; a few read other singletons through
 * Instance properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using CyleRix.Components.DragTabWindow;
using CyleRix.Components.Interface;
using CyleRix.Modules;
using CyleRix.Interface;
using JalriLia;

namespace CyleRix.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// 获取当前元素的像素大小矢量 windows显示默认像素为100%, 每现实1个逻辑像素为1个实际显示的物理像素.
        /// 当设置系统显示大小为150%以上的时候, 每1个逻辑像素会映射实际显示器上显示x倍物理像素, 根据系统设置可以取得不同的值
        /// 1.5倍大小为150=96x1.5=144, 1.05倍下=144x1.05=151
        /// 1.75倍大小为175=96x1.75=168, 1.05倍下=168x1.05=177
        /// 2倍为200=96x2=192, 1.05倍下=192x1.05=201
        /// 2.5倍为250=96x2.5=240, 1.05倍下=240x1.05=252
        /// 每映射的1个物理像素就是1.05个物理像素表示WITH设定的1个像素.
        /// 
        /// 当前大小*100为物理像素大小, WITH定义的大小像素大小 * (1.05 * 100)才是每个像素.
        /// </summary>
        public static Vector GetPixelSize(this FrameworkElement element)
        {
            // The element must be connected to a PresentationSource, that is, shown in a window;
            // otherwise FromVisual returns null and CompositionTarget cannot be read.
            var matrix = PresentationSource.FromVisual(element).CompositionTarget.TransformToDevice;
            // TransformToDevice scales device-independent units to device pixels, and transforming
            // a Vector ignores any translation. At 150% display scaling, M11 and M22 are 1.5, so a
            // 200 x 100 element gives 300 x 150.
            var scalingFactor = (Size) matrix.Transform(new Vector(element.ActualWidth, element.ActualHeight));
            return new Vector(scalingFactor.Width, scalingFactor.Height);
        }

        /// <summary>
        /// 获取显示器物理像素的大小.
        /// </summary>
        /// <param name="vector">当前获取的像素</param>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Vector GetOriginalPixelSize(this FrameworkElement element, Vector vector)
        {
            // This is the inverse of GetPixelSize and needs the same connected PresentationSource.
            var matrix = PresentationSource.FromVisual(element).CompositionTarget.TransformToDevice;
            // Dividing by the scale factors maps device pixels back to device-independent units,
            // e.g. 300 / 1.5 = 200. Vector is a struct, so only this copy is changed.
            vector.X = vector.X / matrix.M11;
            vector.Y = vector.Y / matrix.M22;
            return vector;
        }

        /// <summary>
        ///     查找指定类型的所有子类并执行指定的方法.
        /// </summary>
        /// <typeparam name="T">查找的类型</typeparam>
        /// <param name="element">父元素</param>
        /// <param name="methodName">要执行的方法名</param>
        /// <param name="instance">传递的实例</param>
        /// <param name="bindingFlags">枚举</param>
        /// <param name="parameters">参数</param>
        public static void RunMethod<T>(this UIElement element, string methodName, object instance,
            BindingFlags bindingFlags, params object[] parameters) where T : class
        {
            // A null element does nothing instead of throwing.
            if (element == null)
            {
                return;
            }

            // Collects every descendant of type T, then hands the list to the enumerable overload
            // below.
            RunMethod(element.GetVisualChildCollection<T>(), methodName, instance, bindingFlags, parameters);
        }

        /// <summary>
        ///     集合枚举执行指定的方法.
        /// </summary>
        /// <typeparam name="T">查找的类型</typeparam>
        /// <param name="methodName">要执行的方法名</param>
        /// <param name="instance">传递的实例</param>
        /// <param name="bindingFlags">枚举</param>
        /// <param name="parameters">参数</param>
        public static void RunMethod<T>(this IEnumerable<T> list, string methodName, object instance,
            BindingFlags bindingFlags, params object[] parameters) where T : class
        {
            // A null or empty list ends the call without any reflection work.
            if (list == null || !list.Any())
            {
                return;
            }

            foreach (T t in list)
            {
                // The method is looked up on each item's runtime type. If no method matches the
                // name and flags, GetMethod returns null and the item is skipped. If several
                // overloads match, GetMethod throws AmbiguousMatchException.
                t.GetType().GetMethod(methodName, bindingFlags)?.Invoke(t, parameters);
            }
        }

        /// <summary>
        /// Opens the given tab item in a new TabWindow at the given screen bounds, shows it and
        /// returns it.
        /// </summary>
        public static TabWindow CreateTabWindow(this Components.Interface.ITabWindow tab, double left, double top, double width,
            double height, CloseEnabledTabItem tabItem, int tabIndex)
        {
            //新建一个窗体放置这个标签页拖拽出来
            var window = new TabWindow
                         {
                             Width = width,
                             Height = height,
                             Left = left,
                             Top = top,
                             TabIndex = tabIndex,
                             FontSize = tabItem.FontSize,
                             WindowStartupLocation = WindowStartupLocation.Manual,
                             SizeToContent = SizeToContent.Manual,
                             StrategyID = tabItem.StrategyInfo?.Guid
                         };
			// For a strategy tab, a fresh page is requested by system type and item type and then
			// given the strategy info. Otherwise the item's own content is reused.
			UIElement content;
			if (tabItem.StrategyInfo != null)
			{
				content = SplitPageCreator.Instance.GetSplitPage(tabItem.StrategyInfo.SystemType, tabItem.StrategyInfo.ItemType) as UIElement;
				SplitPageCreator.Instance.SetSplitPage(content, tabItem.StrategyInfo);

				window.Title = tabItem.Header.ToString();
			}
			else
			{
				// Content that is not a Control is wrapped in a ContentControl so that AddTabItem
				// always receives a UIElement.
				content = tabItem.Content as Control;
				if (content == null)
				{
					content = new ContentControl {Content = tabItem.Content};
				}
			}

			((Components.Interface.ITabWindow) window).AddTabItem(tabItem.Header.ToString(), tabItem.StrategyInfo, content, tabIndex);
            // Without strategy info the border uses UnExecutable. The "ExecutingOverview" guid is
            // Executing while the executing list is non-empty and Stop when it is empty. Any other
            // strategy asks for its own state.
            StrategyState strategyState = StrategyState.UnExecutable;
            if (tabItem.StrategyInfo?.Guid == "ExecutingOverview")
            {
                strategyState = JalriLia.JalriLia.Instance.GetExecutingList().Count > 0 ? StrategyState.Executing : StrategyState.Stop;
            }
            else if (tabItem.StrategyInfo != null)
            {
                strategyState = JalriLia.JalriLia.Instance.GetStrategyState(tabItem.StrategyInfo.Guid);
            }
            window.SetBorderColor(tabItem.StrategyInfo?.Guid, strategyState);
            // Activate and Focus are called only after Show, so the new window is visible before
            // it takes focus.
            window.Show();
            window.Activate();
            window.Focus();

            return window;
        }

        /// <summary>
        ///     获取指定类型的所有子元素.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static List<T> GetVisualChildCollection<T>(this DependencyObject parent) where T : class
        {
            // A null parent returns null rather than an empty list, so callers must check for it.
            if (parent == null)
            {
                return null;
            }

            var visualCollection = new List<T>();
            GetVisualChildCollection(parent, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Searches depth-first in child order. A child that matches T is added but not searched
        /// further, so a T nested inside another T is not collected.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection)
            where T : class
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        ///     根据系统类型和项类型获取已存在的策略页面。
        /// </summary>
        /// <param name="tab"></param>
        /// <param name="systemType"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UIElement GetSplitPage(this DragSupportTabControl tab, TreeViewSystemType systemType, TreeViewItemType itemType)
        {
            // Returns the first cached page that reports it exists for this system type and item
            // type, or null when none does.
            StrategyPageInfo strategyPage = tab.SplitPages.Find(r => r.IsExistedPage(systemType, itemType));
            return strategyPage?.Page;
        }

        /// <summary>
        /// 清理指定策略类型的标签页内容, 保留当前选中的标签页.
        /// </summary>
        /// <param name="tab"></param>
        /// <param name="systemType"></param>
        /// <param name="itemType"></param>
        public static void ClearTabItemContent(this DragSupportTabControl tab, TreeViewSystemType systemType, TreeViewItemType itemType)
        {
            // Only CloseEnabledTabItem entries that carry strategy info are considered. The
            // selected tab keeps its content; others of the same strategy type lose theirs.
            foreach (var item in tab.Items)
            {
                var tabItem = item as CloseEnabledTabItem;
                if (tabItem == null)
                {
                    continue;
                }
                if (tabItem.StrategyInfo == null)
                {
                    continue;
                }
                if (tabItem.StrategyInfo.SystemType == systemType 
                    && tabItem.StrategyInfo.ItemType == itemType
                    && tabItem != tab.SelectedItem)
                {
                    tabItem.Content = null;
                }
            }
        }

        /// <summary>
        /// 查找策略根据标签页的ID.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static Tuple<Components.Interface.ITabWindow, StrategyInfo> GetStrategys(this IEnumerable<Components.Interface.ITabWindow> list, string guid)
        {
            // An empty or null guid returns null without searching.
            if (string.IsNullOrEmpty(guid) || !list.Any())
            {
                return null;
            }

            foreach (var dragTabWindow in list)
            {
                // Windows are visited in order, and the first whose tabs hold this guid wins.
                var items = dragTabWindow.AllItemsCollection.OfType<CloseEnabledTabItem>().Where(r => r.StrategyInfo != null && r.StrategyInfo.Guid == guid);
                if (items.Any())
                {
                    return Tuple.Create(dragTabWindow, items.First().StrategyInfo);
                }

                // If that window has no tab for the guid, the history of the main window's focused
                // drag tab is checked. A history hit is paired with the window currently being
                // visited.
                StrategyInfo history = BrideMexMainWindow.Instance.GetFocusDragTab().GetHistoryListItem(guid);
                if (history != null)
                {
                    return Tuple.Create(dragTabWindow, history);
                }
            }

            return null;
        }

        /// <summary>
        /// 标签上字符长度.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontFamily"></param>
        /// <returns></returns>
        public static double GetTextWidth(this string text, double fontSize, FontFamily fontFamily)
        {
            // Null text returns -1 as a sentinel; an empty string measures 0.
            if (text == null)
            {
                return -1;
            }

            // 以下创建了保存文本的 FormattedText 对象
            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, fontFamily.GetTypefaces().First(), fontSize, Brushes.Black);
            return formattedText.Width;
        }

        /// <summary>
        ///     返回父控件.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static object FindParent<T>(this FrameworkElement element)
        {
            // Walks up the logical tree through Parent, and the element itself is returned if it
            // already matches. When a parent is not a FrameworkElement, the as-cast gives null and
            // the recursion returns null.
            if (element == null)
            {
                return null;
            }

            if (element is T)
            {
                return element;
            }

            return (element.Parent as FrameworkElement).FindParent<T>();
        }

        /// <summary>
        /// 查找指定类型的父元素.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dependencyObject"></param>
        /// <returns></returns>
        public static T FindParent<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            // Walks up the visual tree starting from the parent, so the object passed in is never
            // returned even if it is a T. Reaching the root gives null.
            DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null)
            {
                return null;
            }

            return (parent as T) ?? FindParent<T>(parent);
        }
    }
}

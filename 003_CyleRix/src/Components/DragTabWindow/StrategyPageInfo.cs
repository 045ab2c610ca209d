using System.Windows;
using BrideMex.Common.Enums;
using CyleRix.Modules;

namespace CyleRix.Components.DragTabWindow
{
    /// <summary>
    /// One split page a tab control owns and shares between the tabs of its kind. The page kind
    /// is its name; SplitPageCreator decides which kind a system and item type show.
    /// </summary>
    public class StrategyPageInfo
    {
        public StrategyPageInfo(UIElement page)
        {
            Page = page;
            PageName = (page as FrameworkElement)?.Name ?? string.Empty;
        }

        public string PageName { get; }

        public UIElement Page { get; }

        /// <summary>
        /// True when SplitPageCreator would show this page for the given types: asked with this
        /// page as an existing one, it answers with the page's name instead of a new page.
        /// </summary>
        public bool IsExistedPage(TreeViewSystemType systemType, TreeViewItemType itemType)
        {
            return Equals(SplitPageCreator.Instance.GetSplitPage(systemType, itemType, new[] { PageName }), PageName);
        }
    }
}

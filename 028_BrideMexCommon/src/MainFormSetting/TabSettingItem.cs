using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.MainFormSetting
{
    /// <summary>
    /// Layout record for one tab; SplitIndex -1 means the tab is not split.
    /// </summary>
    public class TabSettingItem
    {
        /// <summary>
        /// Tab leaf的Index
        /// </summary>
        public int TabIndex { get; set; }

        /// <summary>
        /// Split後被指定的splitIndex，若為-1代表此項目未被指定切割
        /// </summary>
        public int SplitIndex { get; set; } = -1;

        /// <summary>
        /// Split的放置方向，取決於Position(選單的位置) Top左方、Bottom下方、None沒有切割
        /// </summary>
        public TabSettingEnum SplitOrientation { get; set; } = TabSettingEnum.None;

        /// <summary>
        /// 系統化分類
        /// </summary>
        public TreeViewSystemType SystemType { get; set; }

        /// <summary>
        /// 選單項目類型
        /// </summary>
        public TreeViewItemType ItemType { get; set; }

        public string SetInfo { get; set; } = string.Empty;
    }
}

namespace BrideMex.Common.StrategyTreeView
{
    public enum TreeViewItemType
    {
        None = 0,
        Item = 1,
        Strategy = Item,
        AccountChild = 2,
        Button = 3,
        Category = 4,
        /// <summary>
        /// ChildPage is zero, the same as None. The Chinese names share the values of existing
        /// members.
        /// </summary>
        ChildPage = None,
        Classify = 6,
        File = 7,
        Folder = 8,
        FolderItem = 9,
        LeafItem = 10,
        ParentItem = 11,
        Root = 12,
        RootItem = 13,
        StrategyEndNode = 14,
        Title = 15,
        目录 = Folder,
        策略包 = Classify,
        策略体 = StrategyEndNode,
        策略 = Strategy
    }
}

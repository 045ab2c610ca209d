namespace BrideMex.Common.StrategyTreeView
{
    public enum TreeViewItemType
    {
        AccountChild = 0,
        Button = 1,
        Category = 2,
        ChildPage = 3,
        Classify = 4,
        File = 5,
        Folder = 6,
        FolderItem = 7,
        Item = 8,
        LeafItem = 9,
        None = 10,
        ParentItem = 11,
        Root = 12,
        RootItem = 13,
        Strategy = 14,
        StrategyEndNode = 15,
        Title = 16
    }
}

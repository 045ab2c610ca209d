namespace CyleRix.StrategyTreeView.Utility
{
    /// <summary>
    /// Keys of the tree context menus held in the tree view resources (x:Key of each ContextMenu).
    /// </summary>
    public enum ContextMenuTypes
    {
        UserRootMenu,
        UserFolderMenu,
        UserFileMenu,
        UserMultiFileMenu,
        SystemFileMenu,
        SystemMultiFileMenu,
        MulitFolderMenu,
        MultiFolderAndFildMenu,
        ExecutingRootMenu,
        FavoriteRootMenu,
        PushPhoneRootMenu
    }
}

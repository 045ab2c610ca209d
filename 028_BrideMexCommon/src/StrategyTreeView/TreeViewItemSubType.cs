namespace BrideMex.Common.StrategyTreeView
{
    public enum TreeViewItemSubType
    {
        /// <summary>
        /// Zero is MSN, so an unset value reads as MSN.
        /// </summary>
        MSN = 0,
        MSNAndApp = 1,
        OnlyApp = 2,
        PushMSN = 3,
        PushPhone = 4,
        PushWhole = 5
    }
}

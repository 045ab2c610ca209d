namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Set as StrategyListChangeEventArgs.ChangeType and applies to a whole list of IDs.
    /// </summary>
    public enum StrategyListChangeEnum
    {
        Add = 0,
        Remove = 1
    }
}

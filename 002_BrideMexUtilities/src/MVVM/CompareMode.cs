namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    /// Sort direction of a comparison rule.
    /// </summary>
    public enum CompareMode
    {
        Ascending = 0,
        Descending = 1
    }
}

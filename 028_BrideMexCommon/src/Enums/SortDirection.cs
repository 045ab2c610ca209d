namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Sort order of a list column. Up and Down are the arrows the record list shows.
    /// </summary>
    public enum SortDirection
    {
        None = 0,
        NONE = None,
        NoSort = None,
        Ascending = 1,
        Descending = 2,
        Up = 3,
        Down = 4
    }
}

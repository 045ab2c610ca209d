namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Each upper-case name is an alias. Both, All and Any are 3, and Invalid is 4.
    /// </summary>
    public enum LongShortType
    {
        None = 0,
        NONE = None,
        Long = 1,
        LONG = Long,
        Short = 2,
        SHORT = Short,
        Both = 3,
        All = Both,
        Any = Both,
        Invalid = 4
    }
}

namespace BrideVo.Script
{
    /// <summary>
    /// Flags of ScriptDoc.StatusMask (kept as a decimal string): a new script is Consistent ("2");
    /// a successful build clears the three detection marks.
    /// </summary>
    [System.Flags]
    public enum StatusMask
    {
        None = 0,
        Consistent = 2,
        BreakDetected = 4,
        InfiniteLoopDetected = 8,
        ContinueDetected = 16,
    }
}

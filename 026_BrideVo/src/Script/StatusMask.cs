namespace BrideVo.Script
{
    /// <summary>
    /// Bits of ScriptDoc.StatusMask (kept as a decimal string): a new script is stored Consistent
    /// ("2"); a successful build clears the three markers.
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

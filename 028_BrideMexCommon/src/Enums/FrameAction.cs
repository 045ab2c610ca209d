namespace BrideMex.Common.Enums
{
    /// <summary>
    /// The only member is 200, so default(FrameAction), which is 0, has no name.
    /// </summary>
    public enum FrameAction
    {
        DeleteStrategyRecord = 200
    }
}

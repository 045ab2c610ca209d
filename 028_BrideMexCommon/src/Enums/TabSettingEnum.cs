namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Zero is Horizontal, not None, so an unset value reads as Horizontal.
    /// </summary>
    public enum TabSettingEnum
    {
        Horizontal = 0,
        None = 1,
        Vertical = 2
    }
}

namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Kind of change reported by IXQScriptManager.ScriptChange for one script.
    /// </summary>
    public enum ScriptChangeCode
    {
        MODIFY = 0,
        NAME_CHANGE = 1,
        REMOVE = 2
    }
}

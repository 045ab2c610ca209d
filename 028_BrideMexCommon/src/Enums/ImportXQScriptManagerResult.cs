namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Result of checking a script package before import.
    /// </summary>
    public enum ImportXQScriptManagerResult
    {
        SUCCESS = 0,
        NEEDPASSWORD = 1,
        UNKNOWREASON = 2
    }
}

namespace BrideMex.Common.Enums
{
    /// <summary>
    /// None is 1, not 0; default(ScriptArgSubType) is NUM, also named NUMBER.
    /// </summary>
    public enum ScriptArgSubType
    {
        NUM = 0,
        NUMBER = NUM,
        None = 1,
        Group = 2,
        OHLVCSTRICT = 3,
        SPROP_GENERIC = 4,
        STRING = 5
    }
}

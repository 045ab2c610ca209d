namespace BrideMex.Common.Enums
{
    /// <summary>
    /// ARG_TYPE_SYMBOL is an alias of Symbol, 3; the default is Number.
    /// </summary>
    public enum ScriptArgType
    {
        Number = 0,
        String = 1,
        Boolean = 2,
        Symbol = 3,
        ARG_TYPE_SYMBOL = Symbol,
        Enumeration = 4,
        RadioButtonArg = 5
    }
}

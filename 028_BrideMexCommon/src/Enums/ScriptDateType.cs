namespace BrideMex.Common.Enums
{
    public enum ScriptDateType
    {
        Date = 0,
        /// <summary>
        /// The prefixed names share the values of Date and Days and are not extra kinds.
        /// </summary>
        ScriptDateType_Date = Date,
        Days = 1,
        ScriptDateType_Days = Days,
        Count = 2,
        Custom = 3
    }
}

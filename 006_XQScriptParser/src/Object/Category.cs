namespace XQScriptParser.Object
{
    /// <summary>
    /// Runtime classes the translated calls are emitted on ("BIF::CurrentDate(this)").
    /// </summary>
    internal enum Category
    {
        BIF,
    }
}

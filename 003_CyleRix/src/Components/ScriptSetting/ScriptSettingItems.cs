namespace CyleRix.Components.ScriptSetting
{
    /// <summary>
    /// One row of the initial position list on the script setting page.
    /// </summary>
    public class ScriptSettingItem
    {
        public string Symbol { get; set; }
        public string Position { get; set; }
        public string Average { get; set; }
        public string CreatePositionTime { get; set; }
    }

    /// <summary>
    /// The user's stored choice whether the "strategy is running, edit anyway" tip is shown
    /// (kept in the user's data file).
    /// </summary>
    public class ScriptDBSettingItem
    {
        public bool IsShowEditable { get; set; } = true;
    }
}

namespace CyleRix.StrategySettingWizard.Utility
{
    /// <summary>
    /// An entry of a simple selector list.
    /// </summary>
    public interface ISelectionItem
    {
        string DisplayName { get; set; }
    }
}

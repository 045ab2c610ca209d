namespace CyleRix.StrategySettingWizard.Interface
{
    /// <summary>
    /// Layout of the custom position preview by its row count: none, a few rows, or many rows.
    /// </summary>
    public enum CustomPositionPreviewState
    {
        Default,
        Responsive,
        Maximum
    }
}

namespace CyleRix.StrategySettingWizard.Interface
{
    /// <summary>
    /// Answer of a yes/no/cancel question.
    /// </summary>
    public enum YesNoCancelEnum
    {
        Yes,
        No,
        Cancel
    }
}

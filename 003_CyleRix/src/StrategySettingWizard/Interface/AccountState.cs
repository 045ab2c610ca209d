namespace CyleRix.StrategySettingWizard.Interface
{
    /// <summary>
    /// State of a trading account offered by the wizard.
    /// </summary>
    public enum AccountState
    {
        Normal,
        NoAccount,
        Unknown
    }
}

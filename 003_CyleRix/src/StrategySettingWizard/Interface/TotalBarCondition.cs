namespace CyleRix.StrategySettingWizard.Interface
{
    /// <summary>
    /// How a script bounds its total bars: not at all, from a start date or by a bar count.
    /// </summary>
    public enum TotalBarCondition
    {
        None,
        OnDate,
        OnCount
    }
}

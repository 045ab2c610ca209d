namespace CyleRix.StrategySettingWizard.Utility
{
    /// <summary>
    /// Two-way conversion between a wizard value and the engine's value.
    /// </summary>
    public interface IDataConvert<TFrom, TTo>
    {
        TTo Convert(TFrom from);
        TFrom ConvertBack(TTo to);
    }
}

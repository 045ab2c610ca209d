using System;

namespace CyleRix.StrategySettingWizard.ViewModel.ScriptParameter
{
    /// <summary>
    /// One script parameter as the wizard shows it; ExportAction writes its value to the strategy.
    /// </summary>
    public interface IParameterItem
    {
        string ParameterName { get; set; }
        Action ExportAction { get; set; }
        string ParameterNameWithValue { get; set; }
        bool HasErrors { get; }
    }
}

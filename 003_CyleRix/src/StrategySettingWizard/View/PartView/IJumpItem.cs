namespace CyleRix.StrategySettingWizard.View.PartView
{
    /// <summary>
    /// An entry of the wizard's side list: a title or a group of jump points.
    /// </summary>
    public interface IJumpItem
    {
    }
}

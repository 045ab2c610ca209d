/*
 * Two authority levels: None as the default 0, then AutoTrade.
 */
namespace CyleRix.StrategySettingWizard.Enums
{
    public enum Authority
    {
        None,
        AutoTrade
    }
}

/*
 * Names the two trade setting pages, Script as 0 and Security as 1.
 */
namespace CyleRix.Components.TabContent
{
    public enum TradeSettingPage
    {
        Script = 0,
        Security = 1
    }
}

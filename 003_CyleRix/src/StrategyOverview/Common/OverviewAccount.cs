/*
 * Plain data for one account entry in the strategy overview: an ID, a display name and an
 * IsNoAccount flag.
 */
namespace CyleRix.StrategyOverview.Common
{
    /// <summary>
    /// for view display
    /// </summary>
    public class OverviewAccount
    {
        public bool IsNoAccount { get; set; }

        public string ID { get; set; }
        public string Name { get; set; }
    }
}

/*
 * A heading entry placed among jump-point groups, holding only its text.
 */
namespace CyleRix.StrategySettingWizard.View.PartView
{
    public class JumpPointTitle : IJumpItem
    {
        public string Title { get; set; }
    }
}

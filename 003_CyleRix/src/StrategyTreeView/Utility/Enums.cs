/*
 * An empty class with only a parameterless constructor and no other members.
 */
namespace CyleRix.StrategyTreeView.Utility
{
    public class Enums
    {
        public Enums()
        {
        }
    }
}

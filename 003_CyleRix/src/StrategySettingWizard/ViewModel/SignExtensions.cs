/*
 * Classifies how the signs of two integers relate: Zero wins when either value is 0, otherwise
 * positivity is compared, so (3, -2) gives Different and (-4, -1) gives Same.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    static class SignExtensions
    {
        public static SignState GetSignState(this int l, int r)
        {
            if (l == 0 || r == 0)
            {
                return SignState.Zero;
            }
            bool lp = l > 0;
            bool rp = r > 0;

            if (lp != rp)
            {
                return SignState.Different;
            }

            return SignState.Same;
        }

        public enum SignState
        {
            Same,
            Different,
            Zero
        }
    }
}

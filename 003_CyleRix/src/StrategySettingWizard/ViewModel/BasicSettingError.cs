/*
 * Gives the strategy wizard's validation code its error texts: each static read-only property
 * returns one message from the project's Resources class, read afresh on every get rather than
 * cached.
 */
using CyleRix.Properties;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    /// <summary>
    /// Has no instance state, so callers read the static properties directly without creating an
    /// object.
    /// </summary>
    public class BasicSettingError
    {
        public static string NameError
        {
            get
            {
                return Resources.StrategyNameInvalid;
            }
        }
        public static string TradeScriptIsEmpty
        {
            get
            {
                return Resources.TradeScriptEmpty;
            }
        }
        public static string TradeScriptNotFound
        {
            get
            {
                return Resources.TradeScriptNotFound;
            }
        }
        public static string DataReadSmallerThanHistory
        {
            get
            {
                return Resources.DataReadSmallerThanHistory;
            }
        }
        public static string ExecutingSymbolDataEmpty
        {
            get
            {
                return Resources.ExecutingSymbolDataEmpty;
            }
        }
        public static string ParameterInputError
        {
            get
            {
                return Resources.ParameterInputError;
            }
        }
    }
}

/*
 * Maps each wizard help topic to a fixed string key through static read-only properties; every
 * getter returns the same literal on each call.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    /// <summary>
    /// Holds no state; editing a literal here changes the key that every caller of that property
    /// receives.
    /// </summary>
    public class HelpUrl
    {
        public static string DataReadSetting
        {
            get
            {
                return "XSHelp.ATHelpHistoryStart";
            }
        }
        public static string StrategyPosition
        {
            get
            {
                return "XSHelp.ATHelpPosition";
            }
        }
        public static string TradeFee
        {
            get
            {
                return "XSHelp.ATTradeFee";
            }
        }
        public static string TradeReportWaitingTime
        {
            get
            {
                return "XSHelp.ATTradeReportWaitingTime";
            }
        }
        public static string AutoExecuteWhilePositionChange
        {
            get
            {
                return "XSHelp.ATAutoExecuteWhilePositionChange";
            }
        }
        /// <summary>
        /// Unlike the other properties, its name matches the text after the prefix of its key.
        /// </summary>
        public static string XSATAutoStock
        {
            get
            {
                return "XSHelp.XSATAutoStock";
            }
        }
    }
}

/*
 * Bundles one wizard step's displayed control, its view model, and the jump points offered for
 * navigating within it.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class StepInfo
    {
        public Control Content { get; set; }
        public ITradeScriptViewModel ViewModel { get; set; }

        /// <summary>
        /// 的可跳转部分
        /// </summary>
        public IEnumerable<JumpPoint> JumpablePart { get; set; }
    }
}

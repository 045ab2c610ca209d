/*
 * Code-behind for the strategy script editing area: the constructor loads the XAML and then runs
 * Initialize.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.UserControls
{
    /// <summary>
    /// 策略程式碼編輯區
    /// </summary>
    public partial class StrategyScriptArea : UserControl
    {
        public StrategyScriptArea()
        {
            InitializeComponent();
            Initialize();
        }



        /// <summary>
        /// Always returns true, and the constructor ignores the result.
        /// </summary>
        private bool Initialize()
        {
            return true;
        }
    }
}

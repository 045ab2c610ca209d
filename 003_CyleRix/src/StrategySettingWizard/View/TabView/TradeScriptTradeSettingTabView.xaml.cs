/*
 * Code-behind for the trade setting tab view; construction only runs InitializeComponent to build
 * the XAML content.
 */
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.TabView
{
    /// <summary>
    /// TradeScriptTradeSettingTabView.xaml 的互動邏輯
    /// </summary>
	public partial class TradeScriptTradeSettingTabView : UserControl
    {
        public TradeScriptTradeSettingTabView()
        {
            InitializeComponent();
        }
    }
}

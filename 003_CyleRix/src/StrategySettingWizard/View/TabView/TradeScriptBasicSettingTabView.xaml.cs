/*
 * Code-behind for the basic setting tab view; construction only runs InitializeComponent to build
 * the XAML content.
 */
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.TabView
{
    /// <summary>
    /// TradeScriptBasicSettingTabView.xaml 的互動邏輯
    /// </summary>
	public partial class TradeScriptBasicSettingTabView : UserControl
    {
        public TradeScriptBasicSettingTabView()
        {
            InitializeComponent();
        }
    }
}

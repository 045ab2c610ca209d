/*
 * Code-behind for a trade monitoring user control whose constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;
using CyleRix.StrategySettingWizard.ViewModel;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
	public partial class TradeMonitoring : UserControl
    {
        public TradeMonitoring()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.Component
{
    /// <summary>
    /// Adding symbols with their initial positions to a running strategy; it shows an
    /// AddSymbolViewModel.
    /// </summary>
    public partial class AddSymbol : UserControl
    {
        public AddSymbol()
        {
            InitializeComponent();
        }
    }
}

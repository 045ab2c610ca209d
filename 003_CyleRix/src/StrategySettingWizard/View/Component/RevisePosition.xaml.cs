using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.Component
{
    /// <summary>
    /// Revising a running strategy's positions against the account's holdings; it shows a
    /// RevisePositionViewModel.
    /// </summary>
    public partial class RevisePosition : UserControl
    {
        public RevisePosition()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads the settings control's XAML-defined content.
 */
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.Component
{
    public partial class CustomPositionSetting : UserControl
    {
        public CustomPositionSetting()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.Component
{
    /// <summary>
    /// The script's parameters in the basic setting step, each with the editor its kind takes;
    /// it shows the view model's ParameterViewModel.
    /// </summary>
    public partial class ScriptParameterView : UserControl
    {
        public ScriptParameterView()
        {
            InitializeComponent();
        }
    }
}

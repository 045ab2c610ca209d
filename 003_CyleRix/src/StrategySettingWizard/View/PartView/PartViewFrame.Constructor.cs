using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Windows.Controls;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    public partial class PartViewFrame
    {
        /// <summary>
        /// Shows the step views one under the other with the side list of jump points; lockBack
        /// makes the frame read-only (the strategy is no longer in the ready state).
        /// </summary>
        public PartViewFrame(IEnumerable<Control> views, IEnumerable<JumpPoint> jumpables, string title, bool lockBack)
        {
            InitializeComponent();
            IsEdittable = !lockBack;
            Controls = new ObservableCollection<Control>(views);
            uxJumpBaseLine.ItemsSource = Controls;
            SetParameters(jumpables, title);
            InitializeScrollBarState();
            Disposable.Create(() =>
            {
                ClearControls();
                ClearDataContext();
            }).DisposeBy(_disposer);
            DataContext = this;
        }
    }
}

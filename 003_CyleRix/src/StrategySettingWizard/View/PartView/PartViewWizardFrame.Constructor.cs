using System.Reactive.Disposables;
using GalaSoft.MvvmLight.Command;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    public partial class PartViewWizardFrame
    {
        /// <summary>
        /// The wizard's outer frame: its content (the part view frame) with the finish and cancel
        /// buttons; Escape cancels.
        /// </summary>
        public PartViewWizardFrame(IWizardLifecycle wizardLifeCycle, IMessageService messageService, RelayCommand finishCommand, RelayCommand cancelCommand)
        {
            InitializeComponent();
            _wizardLifeCycle = wizardLifeCycle;
            _messageService = messageService;
            FinishCommand = finishCommand;
            CancelCommand = cancelCommand;
            Disposable.Create(ReleaseReferences).DisposeBy(_disposer);
            DataContext = this;
        }
    }
}

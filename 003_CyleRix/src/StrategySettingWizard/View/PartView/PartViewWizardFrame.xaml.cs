/*
 * Code-behind for a wizard frame that exposes finish, cancel and escape commands plus an error
 * flag for binding, raising PropertyChanged only for HasError. EscCommand turns a true argument
 * into a CancelCommand call. ReleaseReferences drops the data context, services and commands, and
 * Dispose disposes what _disposer holds.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Automation;
using System.Windows.Controls;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    /// <summary>
    /// PartViewWizardFrame.xaml
    /// </summary>
    public partial class PartViewWizardFrame : UserControl, IDisposable, INotifyPropertyChanged
    {
        public RelayCommand FinishCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand<bool> EscCommand
        {
            get
            {
                // The command is created on first access and then reused. A false argument leaves
                // the frame as it is; true runs CancelCommand with no parameter.
                return _escCommand = _escCommand ?? new RelayCommand<bool>(handle =>
                {
                    if (handle == false)
                    {
                        return;
                    }

                    CancelCommand.Execute(null);
                }, false);
            }
        }

        private bool _hasError;
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                // Setting the same value raises no PropertyChanged.
                if (_hasError == value)
                {
                    return;
                }

                _hasError = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasError"));
            }
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        private void ReleaseReferences()
        {
            DataContext = null;
            _wizardLifeCycle = null;
            _messageService = null;
            FinishCommand = null;
            CancelCommand = null;
            _escCommand = null;
        }

        private IWizardLifecycle _wizardLifeCycle;
        private RelayCommand<bool> _escCommand;
        private IMessageService _messageService;
        private CompositeDisposable _disposer = new CompositeDisposable();

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

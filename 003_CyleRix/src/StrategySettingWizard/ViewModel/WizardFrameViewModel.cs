/*
 * Drives a step-by-step wizard frame. It tracks the current step index and count, shows the
 * ordinal step name and provider title, and toggles which of the Previous, Next and Finish buttons
 * appear. ChangeProviderService must run first: it sets the step count and, on its first call,
 * asks the move service for the step-0 view model. Next and Finish validate that view model first,
 * and Next and Previous export it to the strategy before the move service supplies the view model
 * for the new index.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Utility;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class WizardFrameViewModel : INotifyPropertyChanged
    {
        int _stepIndex = 0;
        public int StepIndex
        {
            get
            {
                return _stepIndex;
            }
            private set
            {
                // Every index change recomputes button visibility and republishes OrdinalStepName.
                _stepIndex = value;
                CommandStateChange();
                Notify(nameof(OrdinalStepName));
            }
        }
        public int StepCount { get; private set; }
        public string OrdinalStepName
        {
            get
            {
                // The index is zero-based but the shown ordinal is one-based: StepIndex 0 asks the
                // translator for 1, followed by the localized unit name.
                var number = _ordinalNumberTranslator.Translate(1 + StepIndex);
                var unitName = Properties.Resources.StepUnitName;
                return number + unitName;
            }
        }

        string _stepTitle;
        public string StepTitle
        {
            get { return _stepTitle; }
            set
            {
                _stepTitle = value;
                Notify(nameof(StepTitle));
            }
        }
        string _providerTitle;
        public string ProviderTitle
        {
            get { return _providerTitle; }
            private set
            {
                _providerTitle = value;
                Notify(nameof(ProviderTitle));
            }
        }

        IStepProviderInfoService _infoService;
        IStepMoveService _moveService;
        IOrdinalNumberTranslator _ordinalNumberTranslator;
        
        ICommand _finishCommand;
        ICommand _nextCommand;
        ICommand _previousCommand;
        ICommand _cancelCommand;

        public ICommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new RelayCommand(() =>
                {
                    if (Validate())
                    {
                        _moveService.Finish();
                    }
                }));
            }
        }
        public ICommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(() =>
                {
                    if (Validate())
                    {
                        _currentViewModel.ExportToStrategy();
                        // The pre-increment updates StepIndex, and with it the buttons, before
                        // StepChange receives the new index. The outgoing view model has already
                        // exported its values.
                        _currentViewModel = _moveService.StepChange(++StepIndex);
                        CommandStateChange();
                    }
                }));
            }
        }
        public ICommand PreviousCommand
        {
            get
            {
                return _previousCommand ?? (_previousCommand = new RelayCommand(() =>
                {
                    // Going back exports without validating, so a step with invalid input can
                    // still be left backward.
                    _currentViewModel.ExportToStrategy();
                    _currentViewModel = _moveService.StepChange(--StepIndex);
                    CommandStateChange();
                }));
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    _moveService.Cancel();
                }));
            }
        }

        /// <summary>
        /// Only the first error of an invalid result is passed to the move service, and the wizard
        /// stays on the current step.
        /// </summary>
        private bool Validate()
        {
            var result = _currentViewModel.Validate();
            if (!result.IsValid)
            {
                _moveService.HandleInputInvalid(result.Errors.First());
                return false;
            }
            return true;
        }

        public bool ShowFinish
        {
            get { return _showFinish; }
            set
            {
                _showFinish = value;
                Notify(nameof(ShowFinish));
            }
        }
        bool _showFinish;
        public bool ShowNext
        {
            get { return _showNext; }
            set
            {
                _showNext = value;
                Notify(nameof(ShowNext));
            }
        }
        bool _showNext;
        public bool ShowPrevious
        {
            get { return _showPrevious; }
            set
            {
                _showPrevious = value;
                Notify(nameof(ShowPrevious));
            }
        }
        bool _showPrevious;

        /// <summary>
        /// Example with StepCount 3: index 0 hides Previous and shows Next, index 1 shows Previous
        /// and Next, and index 2 shows Previous and Finish and hides Next. With StepCount 1, the
        /// first step already shows Finish.
        /// </summary>
        private bool CommandStateChange()
        {
            if (StepIndex == 0)
            {
                ShowPrevious = false;
            }
            else
            {
                ShowPrevious = true;
            }
            if (StepIndex == StepCount - 1)
            {
                ShowFinish = true;
                ShowNext = false;
            }
            else
            {
                ShowFinish = false;
                ShowNext = true;
            }
            return true;
        }

        ITradeScriptViewModel _currentViewModel;

        /// <summary>
        /// Leaves the move service and translator unset, so the commands and OrdinalStepName need
        /// the two-argument constructor.
        /// </summary>
        public WizardFrameViewModel() { }

        public WizardFrameViewModel(IStepMoveService moveService, IOrdinalNumberTranslator translator)
        {
            _moveService = moveService;
            _ordinalNumberTranslator = translator;
        }

        public void ChangeProviderService(IStepProviderInfoService service)
        {
            // Later calls replace the title and step count but keep the current view model and
            // StepIndex.
            var isFirst = _infoService == null;
            _infoService = service;
            ProviderTitle = service.Title;
            StepCount = service.StepCount;
            if (isFirst)
            {
                _currentViewModel = _moveService.StepChange(0);
            }
            CommandStateChange();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void Notify(string msg)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(msg));
        }
    }
}

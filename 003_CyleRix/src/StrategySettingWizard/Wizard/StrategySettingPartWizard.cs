/*
 * Builds a part-view strategy setting wizard and ties its steps, validation and finish/cancel flow
 * together. The constructor asks a step provider for every step and collects their jump points,
 * their view models as validators, and their content views. It wraps these in a PartViewFrame
 * inside a PartViewWizardFrame whose buttons use the commands here. Pressing finish forces error
 * display, starts error tracking and hands off to WizardLifecycleAdaptor, which validates, builds
 * and exports the strategy and reports success or cancellation to the external service. Dispose
 * runs one registered cleanup action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.View.PartView;
using CyleRix.StrategySettingWizard.View.Component;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.View.PartViewSettingPages;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using BrideMex.Common.Enums;
using BrideMex.Common;

namespace CyleRix.StrategySettingWizard.Wizard
{
    public class StrategySettingPartWizard : IDisposable
    {
        CompositeDisposable _disposer = new CompositeDisposable();
        Subject<bool> _finishPressed = new Subject<bool>();

        /// <summary>
        /// Called from the constructor right after _settingPagesService is assigned, so an override
        /// runs before a derived class's constructor body and can rely only on that field.
        /// </summary>
        protected virtual IStepProvider CreateStepProvider()
        {
            return new StepProvider.TradeScriptPartStepProvider(_settingPagesService, null);
        }
        IValidator[] _validators;
        PartViewFrame _partViewFrame;
        protected PartViewWizardFrame _view;
        protected IWizardLifecycle _wizardlifecycle;
        protected IStepProvider _stepProvider;
        protected IStrategySettingWizardService _settingPagesService;
        RelayCommand _finishCommand;
        RelayCommand _cancelCommand;

        public StrategySettingPartWizard(IStrategySettingWizardService externalService)
        {
            _settingPagesService = externalService;
            _stepProvider = CreateStepProvider();

            // Each step is fetched once by index from 0 to StepCount-1, and this array feeds the
            // jump points, validators and views.
            var steps = Enumerable.Range(0, _stepProvider.StepCount).Select(i => _stepProvider.GetStep(i)).ToArray();
            // Steps whose JumpablePart is null add no jump points; the rest are flattened into one
            // array in step order.
            var jumpPoints = steps.Select(i => i.JumpablePart).Where(i => i != null).SelectMany(i => i).ToArray();
            // Each step's ViewModel doubles as an IValidator; the adaptor checks them in this
            // order on finish.
            _validators = steps.Select(i => i.ViewModel).ToArray();

            // externalService is passed twice: as the wrapped lifecycle and as the message service
            // used to show validation errors.
            _wizardlifecycle = new WizardLifecycleAdaptor(externalService, _stepProvider, _validators, externalService);

            // Going back is locked whenever the edited strategy is not in the ready state.
            var lockBack = _stepProvider.Strategy.Strategy.State != StrategyState.ready;
            var views = steps.Select(i => i.Content);
            _partViewFrame = new PartViewFrame(views, jumpPoints, _stepProvider.Title, lockBack);

            _view = new PartViewWizardFrame(_wizardlifecycle, externalService, FinishCommand, CancelCommand)
            {
                Content = _partViewFrame
            };

            // Error tracking is wired before the finish button is enabled.
            HandleError();
            CanFinish = true;

            // The single cleanup action registered with the disposer releases the step provider,
            // frame and view and drops references; afterwards members that use these fields find
            // them null.
            Disposable.Create(() =>
            {
                _settingPagesService = null;
                _stepProvider.Dispose();
                _stepProvider = null;
                _validators = null;
                _wizardlifecycle = null;
                _partViewFrame.Dispose();
                _partViewFrame = null;
                _finishCommand = null;
                _cancelCommand = null;
                _view.Dispose();
                _view = null;
            }).DisposeBy(_disposer);
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }
        public Control Control
        {
            get
            {
                return _view;
            }
        }
        public void JumpToIndex(int i)
        {
            _partViewFrame.JumpToIndex(i);
        }
        public void FocusOnFirstText()
        {
            _stepProvider.FocusOnFirstText();
        }

        /// <summary>
        /// Swaps the strategy in the shared view model and clears the error flag. It then waits for
        /// the view's next loaded signal on the dispatcher to set both setting view models to
        /// ForceTriggeredBeforeIgnore.
        /// </summary>
        public void ChangeStrategy(XSTradeStrategy strategy)
        {
            var vm = _stepProvider.ViewModel;
            vm.ChangeStrategy(strategy, true);
            _view.HasError = false;
            _view.LoadedUnloadedSequence().Where(i => i).Take(1).ObserveOnDispatcher().Subscribe(_ =>
            {
                vm.BasicSettingViewModel.ErrorNotify = ErrorNotifyState.ForceTriggeredBeforeIgnore;
                vm.TradeSettingViewModel.ErrorNotify = ErrorNotifyState.ForceTriggeredBeforeIgnore;
            });
        }
        public RelayCommand FinishCommand
        {
            get
            {
                // Created lazily on first access, so every access shares one command; it can
                // execute only while _canFinish is true.
                return _finishCommand ?? (_finishCommand = new RelayCommand(() =>
                {
                    var vm = _stepProvider.ViewModel;
                    // Error display is forced and _finishPressed is signalled before the adaptor
                    // runs, so HandleError's subscription is live while validation happens.
                    vm.BasicSettingViewModel.ErrorNotify = ErrorNotifyState.ForceTriggered;
                    vm.TradeSettingViewModel.ErrorNotify = ErrorNotifyState.ForceTriggered;
                    _finishPressed.OnNext(true);
                    _wizardlifecycle.Finish();
                }, () => _canFinish, false));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                // Cancel has no CanExecute condition; the adaptor marks the result unsuccessful
                // before forwarding.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => _wizardlifecycle.Cancel(), false));
            }
        }

        /// <summary>
        /// Override point for showing the error state; the base sets HasError on the wizard frame.
        /// </summary>
        protected virtual void SetError(bool error)
        {
            _view.HasError = error;
        }

        private void HandleError()
        {
            Func<ValidatedViewModelBase, IObservable<bool>> hasErrorSelector = vm => vm.HasErrorSequence;
            var vmVal = _stepProvider.ViewModel;
            // Errors exist when either setting view model reports one; CombineLatest emits only
            // after both sequences have produced a value.
            var hasErrorSequence = hasErrorSelector(vmVal.BasicSettingViewModel).CombineLatest(hasErrorSelector(vmVal.TradeSettingViewModel).Select(i => i), (l, r) => l || r);

            // Each finish press resubscribes through Switch, dropping the previous subscription,
            // so SetError is never called from here before the first press; DistinctUntilChanged
            // passes only changes.
            _finishPressed
                .Select(_ => hasErrorSequence.DistinctUntilChanged())
                .Switch()
                .Subscribe(hasErrors =>
                {
                    SetError(hasErrors);
                });
        }
        /// <summary>
        /// Setting this re-evaluates the finish command's CanExecute so the bound button updates.
        /// </summary>
        protected bool CanFinish
        {
            get
            {
                return _canFinish;
            }
            set
            {
                _canFinish = value;
                FinishCommand.RaiseCanExecuteChanged();
            }
        }
        bool _canFinish;

        /// <summary>
        /// Wraps the external lifecycle so finishing first runs validation and strategy building;
        /// properties and logout pass straight through.
        /// </summary>
        private class WizardLifecycleAdaptor : IWizardLifecycle, ILogout
        {
            IWizardLifecycle _iWizardLifeCycle;
            IStepProvider _stepProvider;
            IList<IValidator> _validators;
            IMessageService _messageService;

            public bool IsSuccess
            {
                get
                {
                    return _iWizardLifeCycle.IsSuccess;
                }
                set
                {
                    _iWizardLifeCycle.IsSuccess = value;
                }
            }

            public XSTradeStrategy Strategy
            {
                get
                {
                    return _iWizardLifeCycle.Strategy;
                }
                set
                {
                    _iWizardLifeCycle.Strategy = value;
                }
            }

            public XSTradeStrategy CreateNewStrategy()
            {
                return _iWizardLifeCycle.CreateNewStrategy();
            }


            public WizardLifecycleAdaptor(IWizardLifecycle wizardLifeCycle, IStepProvider stepProvider, IList<IValidator> validators, IMessageService messageService)
            {
                _iWizardLifeCycle = wizardLifeCycle;

                _stepProvider = stepProvider;
                _validators = validators;
                _messageService = messageService;
            }

            public void Cancel()
            {
                // IsSuccess is cleared before forwarding so the wrapped lifecycle sees a failed
                // result when it handles the cancel.
                _iWizardLifeCycle.IsSuccess = false;
                _iWizardLifeCycle.Cancel();
            }

            public void Finish()
            {
                // Validators run in step order; the first invalid one shows only its first error,
                // marks failure and returns without calling Finish or Cancel on the wrapped
                // lifecycle.
                foreach (var item in _validators)
                {
                    var validateResult = item.Validate();
                    if (!validateResult.IsValid)
                    {
                        _messageService.ShowErrorMessage(validateResult.Errors.First());
                        _iWizardLifeCycle.IsSuccess = false;
                        return;
                    }
                }

                IUpdatableStrategy tempStrategy;
                // A successful build is exported, checked for auto trading, stored on the wrapped
                // lifecycle and marked successful before Finish; a failed build is handled like a
                // cancel.
                if (_stepProvider.BuildStrategy(out tempStrategy))
                {
                    tempStrategy.Export();
                    CheckAutoTradeSetting(tempStrategy.Strategy);
                    _iWizardLifeCycle.Strategy = tempStrategy.Strategy;
                    _iWizardLifeCycle.IsSuccess = true;
                    _iWizardLifeCycle.Finish();
                }
                else
                {
                    _iWizardLifeCycle.IsSuccess = false;
                    _iWizardLifeCycle.Cancel();
                    return;
                }
            }
            void CheckAutoTradeSetting(XSTradeStrategy strategy)
            {
                // Shows a reminder when auto trading is on and Totalbar is 0, and any null in the
                // chain skips it; finishing continues either way.
                if (strategy != null && strategy.ScriptSetting != null && strategy.ScriptSetting.AutoTrade && strategy.ScriptSetting.Totalbar == 0)
                {
                    _messageService.ShowMessage(Properties.Resources.Message_DoNotSupportAutoTradeInTradeTime, Properties.Resources.Message_TitleReminder);
                }
            }



            public IObservable<bool> LogoutNotification
            {
                get
                {
                    return _iWizardLifeCycle.LogoutNotification;
                }
            }
        }
    }
}

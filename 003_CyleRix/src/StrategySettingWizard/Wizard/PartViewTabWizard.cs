/*
 * Drives a two-page strategy settings editor whose basic and trade pages come from a tab step
 * provider, and wraps the inherited finish and cancel commands so caller callbacks run after them.
 * Finish takes a cloned snapshot of the stored strategy, commits, and then checks the account and
 * the position source. A failed check returns false but keeps the snapshot. Cancel then either
 * restores that snapshot and commits it again, or runs the plain cancel when no snapshot exists.
 * ChangeStrategy swaps the edited strategy and pushes it to the shared view model. A second class
 * builds preview and trade monitoring controls for one strategy.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common;
using BrideMex.Common.Enums;
using CyleRix.Components.MessageBox;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.StepProvider;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.View.PartViewSettingPages;
using CyleRix.StrategySettingWizard.ViewModel;

namespace CyleRix.StrategySettingWizard.Wizard
{
    /// <summary>
    /// Exposes the first two steps of the inherited step provider as standalone controls, and
    /// replaces the inherited commands with wrappers that call back to the owner.
    /// </summary>
    public class StrategySettingTabWizard : StrategySettingPartWizard
    {
        public Control BasicSetting { get; private set; }
        public Control TradeSetting { get; private set; }
        /// <summary>
        /// These hide the inherited FinishCommand and CancelCommand; base.FinishCommand and
        /// base.CancelCommand still reach the originals, which the wrappers call.
        /// </summary>
        public RelayCommand FinishCommand { get; private set; } = null;
        public RelayCommand CancelCommand { get; private set; } = null;

        RelayCommand _finishCommand = null;
        RelayCommand _cancelCommand = null;

        /// <summary>
        /// Read through the step provider on each access, so it follows whatever strategy the
        /// provider currently holds.
        /// </summary>
        private IUpdatableStrategy _strategy => _stepProvider.Strategy;
        Action _onFinish;
        Action _onCancel;
        Action<XSTradeStrategy> _onChangeStrategy;

        /// <summary>
        /// Clone taken at the start of Finish; it is still non-null afterwards only when Finish
        /// returned false, which is what Cancel checks to decide whether to roll back.
        /// </summary>
        XSTradeStrategy _tmpStrategy = null;

        protected override IStepProvider CreateStepProvider()
        {
            // ChangeStrategy and Finish cast _stepProvider back to TradeScriptTabStepProvider, so
            // this override must keep returning that type.
            return new TradeScriptTabStepProvider(_settingPagesService, null);
        }

        private void FontInitialize()
        {
            // ObserveOnDispatcher moves each emitted size onto the dispatcher thread before both
            // page controls are touched.
            _settingPagesService.FontSizeSequence.ObserveOnDispatcher().
                Subscribe(f =>
                {
                    BasicSetting.FontSize = f;
                    TradeSetting.FontSize = f;
                });
        }

        private void HandleCommands()
        {
            // Execute runs the base finish first and then the owner's callback; CanExecute simply
            // asks the base command.
            FinishCommand = new RelayCommand(() =>
            {
                base.FinishCommand.Execute(null);
                _onFinish();
            },
                () => base.FinishCommand.CanExecute(null),
                false);

            // Forwarding the base event lets anything bound to the wrapper query CanExecute again;
            // without it, bound buttons would keep a stale enabled state.
            base.FinishCommand.CanExecuteChanged += (o, e) => FinishCommand.RaiseCanExecuteChanged();

            CancelCommand = new RelayCommand(() => {
                base.CancelCommand.Execute(null);
                // Runs the wizard's cancel callback after the base cancel work.
                _onCancel();
            }, () => base.CancelCommand.CanExecute(null), false);

            base.CancelCommand.CanExecuteChanged += (o, e) => CancelCommand.RaiseCanExecuteChanged();
        }

        public StrategySettingTabWizard(IStrategySettingWizardService externalService, 
            Action onFinish = null, 
            Action onCancel = null, 
            Action<XSTradeStrategy> onChangeStrategy = null) : base(externalService)
        {
            // Relies on the step provider existing once the base constructor returns and holding
            // at least two steps: index 0 is the basic page and index 1 is the trade page.
            BasicSetting = _stepProvider.GetStep(0).Content;
            TradeSetting = _stepProvider.GetStep(1).Content;

            // Missing callbacks become no-ops, so later calls need no null checks.
            _onFinish = onFinish ?? (() => { });
            _onCancel = onCancel ?? (() => { });
            _onChangeStrategy = onChangeStrategy ?? ((s) => { });

            // FontInitialize touches BasicSetting and TradeSetting, so it must follow their
            // assignment above.
            FontInitialize();

            HandleCommands();
        }

        public void ChangeStrategy(XSTradeStrategy strategy, bool isNew = false, bool isCancel = false)
        {
            // The owner is notified before the edited strategy changes.
            _onChangeStrategy(strategy);

            // On cancel the given object itself becomes the edited strategy. Otherwise only its ID
            // is copied and Import is called on the wrapper, so the view model receives
            // _strategy.Strategy rather than the passed object.
            if (isCancel)
            {
                _strategy.Strategy = strategy;
            }
            else
            {
                _strategy.ID = strategy.ID;
                _strategy.Import();
            }

            var viewmodel = ((TradeScriptTabStepProvider)_stepProvider).ViewModel;
            viewmodel.ChangeStrategy(_strategy.Strategy, isNew);
            // Clears error markers left from the previous strategy on both pages.
            viewmodel.BasicSettingViewModel.ErrorNotify = BrideMex.Utilities.MVVM.ErrorNotifyState.None;
            viewmodel.TradeSettingViewModel.ErrorNotify = BrideMex.Utilities.MVVM.ErrorNotifyState.None;
        }

        protected override void SetError(bool error)
        {
            // Any validation error reported by the base disables finishing.
            CanFinish = !error;
        }

        public bool Finish()
        {
            // Snapshot of the stored strategy by ID, taken before the commit below so that Cancel
            // can restore it.
            _tmpStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategy.Strategy.ID);
            // Commits first, which also runs the owner's finish callback, so both checks below run
            // after the commit and after that callback.
            FinishCommand.Execute(null);
            var viewmodel = ((TradeScriptTabStepProvider)_stepProvider).ViewModel;

            // Inventory execution needs the symbol group to match the trade account; on a mismatch
            // a dialog is shown and false is returned with the snapshot kept.
            if (viewmodel.BasicSettingViewModel.ExecutingSymbol == SymbolState.Inventory && viewmodel.BasicSettingViewModel.SymbolData.SymbolGroupID != viewmodel.TradeSettingViewModel.RealTrade.Value.Account.ID)
            {
                string symbolErrorMessage = Properties.Resources.SymbolAccountError;
                XSMessageBox.ShowDialog(XSMessageBoxIconType.Question, Properties.Resources.AutoTradeCenter, symbolErrorMessage, BrideMexMainWindow.Instance, XSMessageBoxButtonType.Confirm);
                return false;
            }

            // When both the old and new strategies take positions from Now and
            // CompareStrategyProperty returns true, the user is asked whether to keep or modify.
            // Choosing Cancel runs the custom position's modify command and returns false.
            if (_tmpStrategy.TradeParameter.PositionSource == InitPositionSource.Now 
                && _strategy.Strategy.TradeParameter.PositionSource == InitPositionSource.Now
                && JalriLia.JalriLia.Instance.CompareStrategyProperty(_tmpStrategy, _strategy.Strategy))
            {
                string errorMessage = Properties.Resources.ModifyOrChange_Content;
                XSMessageBoxResult result = XSMessageBox.ShowDialog(Properties.Resources.ModifyOrChange_Title, errorMessage, BrideMexMainWindow.Instance, XSMessageBoxButtonType.KeepModify);
                if (result.ButtonState == XSMessageBoxButtonType.Cancel)
                {
                    viewmodel.BasicSettingViewModel.CustomPosition.Value.ModifyCommand.Execute(null);
                    return false;
                }
            }

            // Success drops the snapshot, so a later Cancel takes the plain cancel path.
            _tmpStrategy = null;
            return true;
        }

        public void Cancel()
        {
            // A snapshot here means the last Finish returned false. It is reloaded through
            // ChangeStrategy with isCancel true and committed again with FinishCommand, which
            // triggers the finish callback rather than the cancel one.
            if (_tmpStrategy != null)
            {
                _strategy.Strategy = _tmpStrategy;
                ChangeStrategy(_tmpStrategy, false, true);
                _tmpStrategy = null;
                FinishCommand.Execute(null);
            }
            else
            { 
                CancelCommand.Execute(null);
            }
        }

        /// <summary>
        /// Each button takes its enabled state from CanExecute once immediately, through
        /// Observable.Return, and again on every CanExecuteChanged of the wrapper command.
        /// </summary>
        public void HandleButtonEnablity(Button finishButton, Button cancelButton)
        {
            Observable.Return(true).
                Concat(Observable.FromEventPattern(FinishCommand, nameof(FinishCommand.CanExecuteChanged)).
                Select(_ => true))
                .Select(i => FinishCommand.CanExecute(null))
                .Subscribe(canExecute => finishButton.IsEnabled = canExecute);

            Observable.Return(true).
                Concat(Observable.FromEventPattern(CancelCommand, nameof(CancelCommand.CanExecuteChanged)).
                Select(_ => true))
                .Select(i => CancelCommand.CanExecute(null))
                .Subscribe(canExecute => cancelButton.IsEnabled = canExecute);
        }
    }

    /// <summary>
    /// Builds a settings preview control and a trade monitoring control from one service;
    /// ChangeStrategy keeps both pointed at the same strategy.
    /// </summary>
    public class StrategySettingPreviewPages : IDisposable
    {
        PreviewSettingPages _settingPages;
        TradeMonitoring _tradeMonitoring;
        ISettingPagesService _settingPagesService;
        public Control SettingPages { get => _settingPages; }
        public Control TradeMonitoring { get => _tradeMonitoring; }
        private TradeMonitoringViewModel _tradeMonitoringViewModel;
        private TradeScriptViewModel _tradeScriptViewModel;

        public StrategySettingPreviewPages(ISettingPagesService externalService)
        {
            _settingPagesService = externalService;
            var strategy = _settingPagesService.InitialStrategy;
            _tradeScriptViewModel = new TradeScriptViewModel(externalService, strategy);
            // The service must also implement IPreviewSettingPagesService, or this cast throws
            // InvalidCastException.
            var viewmodel = new PreviewSettingPagesViewModel((IPreviewSettingPagesService)_settingPagesService, _tradeScriptViewModel);
            _settingPages = new PreviewSettingPages { DataContext = viewmodel };

            _tradeMonitoringViewModel = new TradeMonitoringViewModel(externalService);
            _tradeMonitoring = new TradeMonitoring { DataContext = _tradeMonitoringViewModel };
        }

        public void ChangeStrategy(XSTradeStrategy strategy)
        { 
            // The script view model receives the whole strategy, never marked as new, while
            // monitoring needs only its ID.
            _tradeScriptViewModel.ChangeStrategy(strategy, false);
            _tradeMonitoringViewModel.SetStrategyID(strategy.ID);
        }

        private void FontSizeChange(object sender, BrideMex.Common.Events.FontSizeChangeEventArgs args)
        {
            _settingPages.FontSize = args.NewFontSize;
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        // 加入這個程式碼的目的在正確實作可處置的模式。
        void IDisposable.Dispose()
        {
            // 請勿變更這個程式碼。請將清除程式碼放入上方的 Dispose(bool disposing) 中。
            Dispose(true);
        }
        #endregion
    }
}

/*
 * Provides the pages of a wizard that sets up a script-driven strategy: a basic-settings page and
 * a trade-settings page, optionally preceded by a supplied home step. The constructor takes the
 * service's initial strategy, sets its strategy and script types, and builds one shared
 * TradeScriptViewModel that both pages bind to. Each page is created lazily on first GetStep call,
 * and its teardown is registered on the same CompositeDisposable as the constructor's cleanup, so
 * one Dispose call releases everything. BuildStrategy validates the state, pushes both
 * sub-view-models' edits into the strategy and hands it back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reactive.Disposables;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.StepProvider;
using BrideMex.Utilities.Performance;
using BrideMex.Common.Enums;
using CyleRix.StrategySettingWizard.View.PartView;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.ViewModel;
using CyleRix.StrategySettingWizard.Utility;

namespace CyleRix.StrategySettingWizard.StepProvider
{
    public class TradeScriptStepProvider : IStepProvider, IStepProviderInfoService, IDisposable
    {
        /// <summary>
        /// Lazy wrappers are needed because the list is built before _viewModel is assigned; the
        /// factories read _viewModel only when a step is first requested.
        /// </summary>
        Lazy<StepInfo>[] _caches;
        protected ITradeScriptService _tradeScriptService;
        protected TradeScriptViewModel _viewModel;
        protected IUpdatableStrategy _strategy;
        public int StepCount
        {
            get
            {
                return _caches.Count();
            }
        }
        public string Title
        {
            get
            {
                return Properties.Resources.AddStrategy;
            }
        }
        public string Description
        {
            get
            {
                return Title + " Description";
            }
        }

        public IUpdatableStrategy Strategy
        {
            get
            {
                return _strategy;
            }
        }
        public StepInfo GetStep(int index)
        {
            return _caches[index].Value;
        }
        public TradeScriptViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }
        CompositeDisposable _disposer = new CompositeDisposable();
        /// <summary>
        /// Teardown actions are registered on _disposer in the order the resources are set up.
        /// </summary>
        public TradeScriptStepProvider(ITradeScriptService tradeScriptService, StepInfo homeStep = null)
        {
            _tradeScriptService = tradeScriptService;
            Disposable.Create(() =>
            {
                _tradeScriptService = null;
            }).DisposeBy(_disposer);
            if (homeStep != null)
            {
                // With a home step, index 0 returns it and the basic and trade pages move to
                // indexes 1 and 2; without one they are 0 and 1.
                _caches = new[] { new Lazy<StepInfo>(() => homeStep) }.Concat(ConstructCacheInfo()).ToArray();
            }
            else
            {
                _caches = ConstructCacheInfo().ToArray();
            }
            Disposable.Create(() =>
            {
                _caches = null;
            }).DisposeBy(_disposer);
            // The service's initial strategy object is modified in place rather than copied here,
            // so the type changes below apply to that instance.
            _strategy = _tradeScriptService.InitialStrategy;
            _strategy.Strategy.Type = StrategyType.SL;
            _strategy.Strategy.ScriptSetting.Type = ScriptType.骨感螞蟻K線;
            _viewModel = GenerateViewModel();
            Disposable.Create(() =>
            {
                _viewModel.Dispose();
                _viewModel = null;
            }).DisposeBy(_disposer);
        }
        protected TradeScriptViewModel GenerateViewModel()
        {
            return new TradeScriptViewModel(_tradeScriptService, Strategy);
        }
        IEnumerable<Lazy<StepInfo>> ConstructCacheInfo()
        {
            yield return new Lazy<StepInfo>(this.CreateBasic);
            yield return new Lazy<StepInfo>(this.CreateTrade);
        }
        /// <summary>
        /// The view's DataContext is the whole TradeScriptViewModel, while the StepInfo carries
        /// only the basic sub-view-model; the registered action detaches both when the provider is
        /// disposed.
        /// </summary>
        protected virtual StepInfo CreateBasic()
        {
            var vm = _viewModel.BasicSettingViewModel;
            var view = new TradeScriptBasicSettingPartView()
            {
                DataContext = _viewModel
            };
            StepInfo info = new StepInfo()
            {
                Content = view,
                ViewModel = vm
            };
            Disposable.Create(() =>
            {
                view.DataContext = null;
                view = null;
                info.Content = null;
                info.ViewModel = null;
                info = null;
            }).DisposeBy(_disposer);
            return info;
        }
        /// <summary>
        /// Same pattern as CreateBasic, pairing the trade view with TradeSettingViewModel.
        /// </summary>
        protected virtual StepInfo CreateTrade()
        {
            var vm = _viewModel.TradeSettingViewModel;
            var view = new TradeScriptTradeSettingPartView()
            {
                DataContext = _viewModel
            };
            StepInfo info = new StepInfo()
            {
                Content = view,
                ViewModel = vm
            };
            Disposable.Create(() =>
            {
                view.DataContext = null;
                view = null;
                info.Content = null;
                info.ViewModel = null;
                info = null;
            }).DisposeBy(_disposer);
            return info;
        }
        public bool BuildStrategy(out IUpdatableStrategy result)
        {
            // A strategy whose ID is currently running is not rebuilt: the user gets a warning
            // box, result still holds the strategy, and false is returned.
            if (JalriLia.JalriLia.Instance.GetStrategyState(_strategy.ID) == StrategyState.RUN)
            {
                Components.MessageBox.XSMessageBox.ShowMessage(Components.MessageBox.XSMessageBoxIconType.Warning, "", "策略執行中!!", BrideMexMainWindow.Instance, Components.MessageBox.XSMessageBoxButtonType.Confirm);
                result = _strategy;
                return false;
            }
            // For an inventory symbol, the symbol's group ID must equal the chosen real-trade
            // account's ID; a mismatch fails without any message.
            if (_viewModel.BasicSettingViewModel.ExecutingSymbol == Enums.SymbolState.Inventory &&
                _viewModel.BasicSettingViewModel.SymbolData.SymbolGroupID != _viewModel.TradeSettingViewModel.RealTrade.Value.Account.ID)
            {
                result = _strategy;
                return false;
            }
            // Both exports run before the account lookup below, which reads the account ID from
            // the strategy.
            _viewModel.BasicSettingViewModel.ExportToStrategy();
            _viewModel.TradeSettingViewModel.ExportToStrategy();

            //該交易帳號回報等待時間
            var account = JalriLia.JalriLia.Instance.XQTradeHelperWrapper.GetAccountInfo(_strategy.Strategy.TradeParameter.Account.AccountID);
            // If no account info is found, the waiting time is neither registered nor copied to
            // the strategy, yet the build still succeeds.
            if (account != null)
            {
                JalriLia.JalriLia.Instance.TradeReportWaitingTimeManager.Modify(account.TSID, _viewModel.BasicSettingViewModel.TradeReportWaitingTime);
                _strategy.Strategy.TradeReportWaitingTime = _viewModel.BasicSettingViewModel.TradeReportWaitingTime;
            }

            result = _strategy;
            return true;
        }
        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        public virtual void FocusOnFirstText()
        {
        }
        /// <summary>
        /// After this, _caches and _viewModel are null, so StepCount and GetStep can no longer be
        /// used.
        /// </summary>
        public virtual void Dispose()
        {
            _disposer.Dispose();
        }
    }
}

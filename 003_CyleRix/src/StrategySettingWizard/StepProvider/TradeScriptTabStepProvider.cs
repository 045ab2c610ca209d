/*
 * Supplies the basic-settings and trade-settings steps of the strategy wizard as tab views, each
 * wrapped in a StepInfo with the view and its sub view model but no jump points. Each view's
 * DataContext is the whole _viewModel from the base class, while StepInfo.ViewModel gets only the
 * matching sub view model. The cleanup actions passed to DisposeBy with _disposer only drop the
 * view and StepInfo references, without disposing or clearing the views. Dispose runs the base
 * cleanup before disposing _disposer.
 */
using System.Reactive.Disposables;
using System.Windows;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.View.TabView;
using CyleRix.StrategySettingWizard.ViewModel;

using TradeScriptService = CyleRix.StrategySettingWizard.Interface.TradeScriptService;

namespace CyleRix.StrategySettingWizard.StepProvider
{
    internal class TradeScriptTabStepProvider : TradeScriptStepProvider
    {
        public TradeScriptTabStepProvider(TradeScriptService.ITradeScriptService tradeScriptService, StepInfo homeStep = null) : base(tradeScriptService, homeStep)
        {
        }

        private CompositeDisposable _disposer = new CompositeDisposable();

        public override void Dispose()
        {
            base.Dispose();
            _disposer.Dispose();
        }

        protected override StepInfo CreateBasic()
        {
            var viewModel = _viewModel.BasicSettingViewModel;
            var control = new TradeScriptBasicSettingTabView() { DataContext = _viewModel };

            // JumpablePart is null because the tab views expose no jump points, unlike the part
            // views.
            var info = new StepInfo()
            {
                Content = control,
                ViewModel = viewModel,
                JumpablePart = null
            };

            Disposable.Create(() =>
            {
                control = null;
                info.Content = null;
                info.ViewModel = null;
                info.JumpablePart = null;
                info = null;
            }).DisposeBy(_disposer);

            return info;
        }

        protected override StepInfo CreateTrade()
        {
            var viewModel = _viewModel.TradeSettingViewModel;
            var control = new TradeScriptTradeSettingTabView() { DataContext = _viewModel };

            var info = new StepInfo()
            {
                Content = control,
                ViewModel = viewModel,
                JumpablePart = null
            };

            Disposable.Create(() =>
            {
                control = null;
                info.Content = null;
                info.ViewModel = null;
                info.JumpablePart = null;
                info = null;
            }).DisposeBy(_disposer);

            return info;
        }

        /// <summary>
        /// Left empty, so no text box gets focus or selection in the tab layout.
        /// </summary>
        public override void FocusOnFirstText()
        {
        }
    }
}

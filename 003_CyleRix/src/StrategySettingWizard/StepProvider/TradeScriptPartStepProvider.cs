/*
 * Supplies the basic-settings and trade-settings steps of the strategy wizard as part views, each
 * wrapped in a StepInfo holding the view, its sub view model and the view's jump points. Both
 * views get the whole _viewModel from the base class as DataContext, while StepInfo.ViewModel
 * holds only the matching sub view model. Each Create method passes a cleanup action to DisposeBy
 * with _disposer. Dispose runs the base cleanup first and then disposes _disposer. The basic view
 * is also kept so focus can be moved to its strategy name box.
 */
using System.Reactive.Disposables;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.View.PartView;
using CyleRix.StrategySettingWizard.ViewModel;

using TradeScriptService = CyleRix.StrategySettingWizard.Interface.TradeScriptService;

namespace CyleRix.StrategySettingWizard.StepProvider
{
    internal class TradeScriptPartStepProvider : TradeScriptStepProvider
    {
        public TradeScriptPartStepProvider(TradeScriptService.ITradeScriptService tradeScriptService, StepInfo homeStep = null) : base(tradeScriptService, homeStep)
        {
        }


        private CompositeDisposable _disposer = new CompositeDisposable();
        private TradeScriptBasicSettingPartView _basicView;

        public override void Dispose()
        {
            base.Dispose();
            _disposer.Dispose();
        }

        protected override StepInfo CreateBasic()
        {
            var viewModel = _viewModel.BasicSettingViewModel;
            var control = new TradeScriptBasicSettingPartView() { DataContext = _viewModel, };
            // Kept for FocusOnFirstText, which does nothing while this is still null because
            // CreateBasic has not run.
            _basicView = control;

            var info = new StepInfo()
            {
                Content = control,
                ViewModel = viewModel,
                JumpablePart = control.JumpPoints
            };

            Disposable.Create(() =>
            {
                // The basic view is disposed here, while the trade view's cleanup below calls
                // ClearControl instead.
                control.Dispose();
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
            var control = new TradeScriptTradeSettingPartView() { DataContext = _viewModel };

            var info = new StepInfo()
            {
                Content = control,
                ViewModel = viewModel,
                JumpablePart = control.JumpPoints
            };

            Disposable.Create(() =>
            {
                control.ClearControl();
                control = null;
                info.Content = null;
                info.ViewModel = null;
                info.JumpablePart = null;
                info = null;
            }).DisposeBy(_disposer);

            return info;
        }

        public override void FocusOnFirstText()
        {
            if (_basicView == null)
                return;

            var t = _basicView.uxStrategyName;
            // SelectAll comes before Focus, so the existing name is highlighted and typing
            // replaces it.
            t.SelectAll();
            t.Focus();
        }
    }
}

/*
 * Ties the basic-setting and trade-setting view models to one shared updatable strategy. The
 * trade-setting model is built first because the basic-setting model takes it as a dependency.
 * ChangeStrategy loads a strategy into the shared object and has both models initialize from it,
 * and Dispose releases both.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.Utility;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class TradeScriptViewModel : IDisposable
    {
        public TradeScriptBasicSettingViewModel BasicSettingViewModel { get; private set; }
        public TradeScriptTradeSettingViewModel TradeSettingViewModel { get; private set; }

        public IUpdatableStrategy Strategy { get; private set; }

        /// <summary>
        /// 通知其它 ViewModel ，換策略了。
        /// </summary>
        /// <param name="strategy"></param>
        /// <param name="isNew"></param>
        public void ChangeStrategy(BrideMex.Common.XSTradeStrategy strategy, bool isNew = false)
        {
            Strategy.ID = strategy.ID;
            Strategy.Strategy = strategy;
            // Defaults are written before the two models initialize, so a new strategy shows them.
            // The constructor always passes isNew as true, so the initial strategy receives these
            // defaults.
            if (isNew)
            {
                SetDefaultValue();
            }
            BasicSettingViewModel.InitializeFromStrategy(isNew);
            TradeSettingViewModel.InitializeFromStrategy(isNew);
        }

        /// <summary>
        /// 設定策略 檔位一分鐘內調整數量限制 的預設值
        /// </summary>
        private void SetDefaultValue()
        {
            Strategy.Strategy.TradeParameter.SecuritySetting.EnableSecuritySetting = true;
            Strategy.Strategy.TradeParameter.SecuritySetting.MaxPositionChangePerMinute = 2;
        }

        public TradeScriptViewModel(ITradeScriptService tradeScriptService, IUpdatableStrategy updatableStrategy)
        {
            Strategy = updatableStrategy;
            TradeSettingViewModel = new TradeScriptTradeSettingViewModel(tradeScriptService, updatableStrategy, false);
            BasicSettingViewModel = new TradeScriptBasicSettingViewModel(tradeScriptService, TradeSettingViewModel, updatableStrategy);
            ChangeStrategy(updatableStrategy.Strategy, true);
        }

        public void Dispose()
        {
            ((IDisposable)BasicSettingViewModel).Dispose();
            ((IDisposable)TradeSettingViewModel).Dispose();

            // After Dispose these properties are null, so a later ChangeStrategy call throws a
            // NullReferenceException.
            BasicSettingViewModel = null;
            TradeSettingViewModel = null;
            Strategy = null;
        }
    }
}

/*
 * Declares the profit view's service, mixing direct calls keyed by strategy ID or ProfitDetailID,
 * user prompts, pull-style Update methods and push streams. Most streams are properties that take
 * no strategy ID, while symbol additions and state counts are requested per strategy ID.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategyProfit.Interface
{
    public interface IStrategyProfitService
    {
        bool IsEnabledRealDeal(string strategyID);

        bool IsStrategyRunning(string strategyID);
        void OpenStrategy(string strategyID);
        void StopStrategy(string strategyID, bool isCancelEntrust);
        /// <summary>
        /// StopSymbol takes one ID or a sequence of IDs; both forms carry the isCancelEntrust flag.
        /// </summary>
        void StopSymbol(ProfitDetailID profit, bool isCancelEntrust);
        void StopSymbol(IEnumerable<ProfitDetailID> profitList, bool isCancelEntrust);
        bool YesOrNo(string message, string caption);
        YesNoCancelEnum YesNoCancel(string message, string caption, string yesNoDescription);
        OverviewProfitData UpdateOverviewProfit(string strategyID);

        /// <summary>
        /// Try-style: the bool result reports whether data came back through out, unlike the symbol
        /// and overview Update calls that return their data directly.
        /// </summary>
        bool UpdateDetailProfit(ProfitDetailID id, out DetailProfitData data);
        SymbolProfitData UpdateSymbolProfit(ProfitDetailID id);

        IEnumerable<string> GetOverviewProfits();

        void JumpToDetail(string strategyName);

        RelayCommand StopSelectedSymbol { get; set; }

        event Action<string> OnJumpedToDetail;

        IObservable<SymbolProfitChangeArgs> SymbolProfitValueChange { get; }
        IObservable<IEnumerable<SymbolProfitData>> GetSymbolProfitAddSequence(string strategyID);
        IObservable<string> ClearStrategyProfit { get; }
        IObservable<string> ReloadStrategyProfit { get; }
        IObservable<StrategyStateChangeArgs> StrategyStateChanged { get; }
        IObservable<double> FontSizeSequence { get; }
        IObservable<StateCountArgs> GetStateCountSequence(string strategyID);
    }
}

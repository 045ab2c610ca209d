using System;
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;
using JalriLia;

namespace CyleRix.StrategySettingWizard.Interface
{
    /// <summary>
    /// Everything the strategy setting wizard asks of the program around it; WizardServiceFromXQ
    /// answers it from the strategy engine.
    /// </summary>
    public interface IStrategySettingWizardService : ITradeScriptService, IWizardLifecycle, IMessageService, ILogout, IDisposable
    {
    }

    /// <summary>
    /// Start, finish and cancel of one wizard run and the strategy it works on.
    /// </summary>
    public interface IWizardLifecycle
    {
        bool IsSuccess { get; set; }
        XSTradeStrategy Strategy { get; set; }
        XSTradeStrategy CreateNewStrategy();
        void Finish();
        void Cancel();
    }

    /// <summary>
    /// Raised once when the user logs out, so open wizards close.
    /// </summary>
    public interface ILogout
    {
        IObservable<bool> LogoutNotification { get; }
    }

    public interface IMessageService
    {
        void ShowErrorMessage(string message);
        void ShowMessage(string message, string title);
        YesNoCancelEnum YesNoCancel(string message);
        bool YesNo(string message);
    }

    public interface ILogInfo
    {
        void Log(string logMessage);
    }

    public interface IOpenUrl
    {
        void OpenUrl(string searching);
    }

    /// <summary>
    /// Turns a step number into its ordinal text for the step header.
    /// </summary>
    public interface IOrdinalNumberTranslator
    {
        string Translate(int num);
    }

    public interface IValidator
    {
        ValidateResult Validate();
    }

    public interface ISearchService
    {
        IEnumerable<SearchResult> Search(string searchText);
    }

    /// <summary>
    /// A strategy the wizard edits: Import reads it from the engine, Export writes it back.
    /// </summary>
    public interface IUpdatableStrategy
    {
        string ID { get; }
        XSTradeStrategy Strategy { get; set; }
        void Import();
        void Export();
    }

    public interface IBuildStrategyService
    {
        IUpdatableStrategy InitialStrategy { get; }
    }

    public interface ISaveStrategyModification
    {
        void SaveModification();
    }

    /// <summary>
    /// Ways to pick the symbols a strategy runs on; each asks the user and returns the choice.
    /// </summary>
    public interface IExecutingSymbolService
    {
        ExecutingSymbolData FromFile();
        ExecutingSymbolData FromFilterStock();
        ExecutingSymbolData GetInventory(string accountID);
        ExecutingSymbolData FromInventory(string initialID, out string accountID);
        ExecutingSymbolData FromSymbol(string initial);
        ExecutingSymbolData FromSymbolGroup();
    }

    public interface IAutoTradeAuthSequence
    {
        IObservable<AutoTradeAuth> AutoTradeAuthSequence { get; }
    }

    public interface IFontSizeChange
    {
        IObservable<double> FontSizeSequence { get; }
    }

    /// <summary>
    /// Changes of symbol groups, filter stocks, scripts and strategies the wizard follows.
    /// </summary>
    public interface ISymbolEvent
    {
        event SymbolGroupChangeEvent SymbolGroupChange;
        event FilterStockChangeEvent FilterStockChange;
        event ScriptChangeEvent ScriptChange;
        event StrategyPropertyChangeEvent StrategyChange;
    }

    public interface IStrategyUpdate
    {
        IUpdatableStrategy Create(XSTradeStrategy strategy);
    }

    public interface ICustomPositionService
    {
        IObservable<CustomPositionResult> Refresh(string inputID, bool isSpot);
        IObservable<CustomPositionResult> GetInventoryData(string inputID, bool isSpot);
        bool Modify(XSTradeStrategy strategy, ICustomPositionSettingService settingService, string accountName, string accountID, TradingType tradingType, CustomPositionArgs initialArgs, out CustomPositionArgs result);
    }

    /// <summary>
    /// Pages of the strategy preview: editing, the monitored profit and the position values.
    /// </summary>
    public interface IPreviewSettingPagesService
    {
        event StrategyProfitChangeEvent StrategyProfitChangeEvent;
        bool Edit(IUpdatableStrategy strategy, int jumpIndex);
        void UpdateTradeMonitoring(string id, out decimal dayProfit, out decimal strategyProfit);
        PositionData UpdatePositionValue(string id);
    }

    public interface ISettingPagesService
    {
    }
}

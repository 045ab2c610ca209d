using System;
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Script;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;

namespace CyleRix.StrategySettingWizard.Interface.TradeScriptService
{
    /// <summary>
    /// The services the trade script wizard steps use.
    /// </summary>
    public interface ITradeScriptService : IBasicSettingService, ITradeSettingService, IExecutingSymbolService, IBuildStrategyService, IStrategyUpdate, IOpenUrl, ISymbolEvent, ICustomPositionService, ILogInfo, IMessageService, IAutoTradeAuthSequence, IOrdinalNumberTranslator, IFontSizeChange, ISymbolNameGetter
    {
    }

    public interface ISymbolNameGetter
    {
        string GetSymbolName(string id);
    }

    /// <summary>
    /// The basic setting step: script, symbols, name, frequency and the account it trades on.
    /// </summary>
    public interface IBasicSettingService
    {
        string GenGroupSymbolShowName(SymbolGroupType groupType, string id);
        int TradeReportWaitingTime { get; }
        bool GetAccountTradeReportWaitingTime(Account account, out int result);
        IObservable<bool> GetAccountChangedSequence(string accountID);
        void OpenAutoTradeHelp(string key);
        void OpenTrialMessageBox(string msg);
        IEnumerable<Frequency> GetDefaultFrequencies();
        TradeScript ScriptConvert(XQScript xqScript);
        ISearchService ScriptSearchService { get; }
        string GetAccountName(string accountID);
        void OpenScriptEditor(TradeScript script);
        TradeScript ModifyTradeScript();
        void ModifyParameters(TradeScript script);
        bool CheckStrategyName(XSTradeStrategy strategy, string newName, out string errorMessage);
        string GetStrategyName(string id);
        bool CheckIsNotCompiled(string groupID, string scriptId);
        IEnumerable<IParameterItem> GetParameterItems(TradeScript inputScript);
    }

    /// <summary>
    /// The trade setting step: accounts and their safety settings.
    /// </summary>
    public interface ITradeSettingService
    {
        IObservable<IEnumerable<Account>> AccountListSequence { get; }
        void DoSafetySetting(Account account);
        IEnumerable<Account> ModifyAccountCollection();
    }

    /// <summary>
    /// What the trade setting step tells the basic setting step.
    /// </summary>
    public interface ITradeSettingInfo
    {
        IObservable<bool> IsSpotSequence { get; }
        bool SymbolDataChangeQuery(IExecutingSymbolServiceTypes.ExecutingSymbolData data);
        void SetSymbolDataProperty(Func<IExecutingSymbolServiceTypes.ExecutingSymbolData> getter, Action<string> setter);
    }
}

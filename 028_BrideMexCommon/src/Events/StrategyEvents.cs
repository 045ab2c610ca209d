using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace BrideMex.Common.Events
{
    public delegate void TrialPopupEvent(string strategyID, string msg, int nExtModuleID);

    public delegate void TrialWarningEvent(string strategyID, string msg, TrialWarningMessageStyle style);

    public delegate void ScriptArgLimitPopupEvent(string strategyID, string msg);

    /// <summary>
    /// Members of StrategyChangeEnum share values, so a handler can switch on only one name per
    /// value.
    /// </summary>
    public delegate void StrategyPropertyChangeEvent(string id, StrategyChangeEnum e);

    public delegate void StrategyStateChangeEvent(string id, StrategyState state);

    /// <summary>
    /// One event covers many IDs. The args tell whether all of them were added or removed, and
    /// under which parent.
    /// </summary>
    public delegate void StrategyListChangeEvent(List<string> idList, StrategyListChangeEventArgs e);

    public delegate void ImportFinishEvent(object sender, ImportFinishEventArgs e);

    public delegate void StrategySymbolStateEvent(string strategyID, SymbolExecState state);

    public delegate void MatchOrderRecordEvent(string strategyID, Trade.MatchOrderRecord record);

    public delegate void UpdatePushToMobileEvent(bool enable);

    public delegate void UpdatePushToMSNEvent(bool enable);

    public delegate void ScheduleSettingChangeEvent(ScheduleChangeEventArgs args);

    public delegate void ScheduleExecuteEvent(List<string> idList);

    /// <summary>
    /// Called back by the host when its UI thread is idle.
    /// </summary>
    public delegate void XQMessageNotifyEvent(int id);

    /// <summary>
    /// The args carry only the strategy ID.
    /// </summary>
    public delegate void ExcuteTimeoutEventHandler(object sender, StrategyExcuteEventArgs args);
}

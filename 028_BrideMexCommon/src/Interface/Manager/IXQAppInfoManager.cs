using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;

namespace BrideMex.Interface.Manager
{
    /// <summary>
    /// The host program's application services: settings, user, licence level, messages to the
    /// phone and alert centre, cloud sync requests. Implemented by the host.
    /// </summary>
    public interface IXQAppInfoManager
    {
        string UserID { get; }

        /// <summary>
        /// Each entry is an int paired with a string, and the list is read-only from here.
        /// </summary>
        List<Tuple<int, string>> XSTradeStrategySupportedFreq { get; }

        string GetSettingValue(string key);

        string GetXQSysParam(string key);

        string GetApInfo(string key);

        AutoTradeAuth GetAutoTradeAuth();

        string GetAppidByAuth(bool auth);

        XQSystemStatus GetXQSystemStatus();

        /// <summary>
        /// useAdjustFreq selects which mapping is used for freq.
        /// </summary>
        int GetXQFrequencyID(int freq, bool useAdjustFreq);

        /// <summary>
        /// The int is a status code. The reply comes back through resultXML.
        /// </summary>
        int ExecSync_Request(int frameHeader, string requestXML, int flag, out string resultXML, string osLang);

        bool AutoTradeRegressionTesting(string strategyJson, IntPtr hwndParent);

        void NotifyRenameToXQAlert(string strategyID, string newName);

        bool SendMonitorMsgToMobile(string message, int type);

        bool SendMsgToMobile(string message, ActionType type);

        void SendToXQAlertCenter(string strategyID, ExecutionRecordItem item);

        void SendTradeMSNMessage(string caption, string message);

        void WriteATUserActionLog(string actType, List<Tuple<string, string>> attributes);

        int XSUIRuleCheckCondition(string condition);

        int XSUIRuleGetXSSymbolGroupLimit();

        /// <summary>
        /// Pair this with UnRefUIIdleCallback using the same id.
        /// </summary>
        bool RefUIIdleCallback(int id, XQMessageNotifyEvent callback);

        void UnRefUIIdleCallback(int id);

        void InitStrategyCenterUI();

        void ExtModuleForExpired(int nExtModuleID);

        void ShowTrialDialog(IntPtr hwnd);

        void ShowTrialDialog_Filter(IntPtr hwnd);

        void ShowTrialDialog_AutoTradeAndFilter(IntPtr hwnd);
    }
}

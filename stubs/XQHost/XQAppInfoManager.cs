// Stand-in for the native host program's application services (IXQAppInfoManager): settings,
// user, licence level, messages to the phone / MSN / alert centre. There is no cloud server here:
// every sync request is refused. The licence level is the most restricted one the engine knows
// (Disabled); only a test's own call to SetAutoTradeAuth may give another.
using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Interface.Manager;

namespace XQHost
{
    public class XQAppInfoManager : IXQAppInfoManager
    {
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _sysParams = new Dictionary<string, string>();
        private AutoTradeAuth _auth = AutoTradeAuth.Disabled;

        /// <summary>
        /// The user's folder holds BrideMex.sqlite and the strategies; the system folder holds
        /// AutoTrade/AutoTradePreset.sqlite.
        /// </summary>
        public XQAppInfoManager(string userID, string userFolder, string systemFolder)
        {
            UserID = userID;
            _settings["User.XSFolder"] = userFolder;
            _settings["System.SystemPath"] = systemFolder;
            _settings["System.SYSTEMCONFIGFOLDER"] = systemFolder;
            _settings["System.APPID"] = "XQ";
            _settings["System.OSLANG"] = "CHT";
            _sysParams["SynCloudAutoTrade"] = "0";
            _sysParams["HideNoTickMinK"] = "1";
            _sysParams["ContinueAutoTrade"] = "1";
        }

        public string UserID { get; }

        public List<Tuple<int, string>> XSTradeStrategySupportedFreq { get; } = new List<Tuple<int, string>>
        {
            Tuple.Create(8, "1分鐘"), Tuple.Create(9, "5分鐘"), Tuple.Create(12, "日")
        };

        /// <summary>Messages the program asked the host to deliver, in order: (channel, text).</summary>
        public List<Tuple<string, string>> SentMessages { get; } = new List<Tuple<string, string>>();

        public List<Tuple<string, List<Tuple<string, string>>>> UserActionLog { get; } = new List<Tuple<string, List<Tuple<string, string>>>>();

        public void SetSetting(string key, string value) => _settings[key] = value;

        public void SetSysParam(string key, string value) => _sysParams[key] = value;

        public void SetAutoTradeAuth(AutoTradeAuth auth) => _auth = auth;

        public string GetSettingValue(string key) => _settings.TryGetValue(key, out var v) ? v : string.Empty;

        public string GetXQSysParam(string key) => _sysParams.TryGetValue(key, out var v) ? v : string.Empty;

        public string GetApInfo(string key) => key == "InstallFolder" ? GetSettingValue("System.SystemPath") : GetSettingValue(key);

        public AutoTradeAuth GetAutoTradeAuth() => _auth;

        public string GetAppidByAuth(bool auth) => GetSettingValue("System.APPID");

        public XQSystemStatus GetXQSystemStatus() => XQSystemStatus.SERVER_CONNECTED;

        /// <summary>The frequency the host runs a strategy at; an adjusted frequency is not offered here.</summary>
        public int GetXQFrequencyID(int freq, bool useAdjustFreq) => freq;

        public int ExecSync_Request(int frameHeader, string requestXML, int flag, out string resultXML, string osLang)
        {
            resultXML = string.Empty;
            return -1;
        }

        public bool AutoTradeRegressionTesting(string strategyJson, IntPtr hwndParent) => false;

        public void NotifyRenameToXQAlert(string strategyID, string newName) => SentMessages.Add(Tuple.Create("XQAlertRename", strategyID + ":" + newName));

        public bool SendMonitorMsgToMobile(string message, int type)
        {
            SentMessages.Add(Tuple.Create("Monitor" + type, message));
            return true;
        }

        public bool SendMsgToMobile(string message, ActionType type)
        {
            SentMessages.Add(Tuple.Create("Mobile", message));
            return true;
        }

        public void SendToXQAlertCenter(string strategyID, ExecutionRecordItem item) => SentMessages.Add(Tuple.Create("XQAlert", strategyID + ":" + item.Message));

        public void SendTradeMSNMessage(string caption, string message) => SentMessages.Add(Tuple.Create("MSN", caption + "\n" + message));

        public void WriteATUserActionLog(string actType, List<Tuple<string, string>> attributes) => UserActionLog.Add(Tuple.Create(actType, attributes));

        /// <summary>The host's UI rule check: 2 (over the limit) under any level but Authorized.</summary>
        public int XSUIRuleCheckCondition(string condition) => _auth == AutoTradeAuth.Authorized ? 0 : 2;

        /// <summary>How many symbols a strategy's group may hold under the current licence level.</summary>
        public int XSUIRuleGetXSSymbolGroupLimit() => _auth == AutoTradeAuth.Authorized ? 1000 : 5;

        public bool RefUIIdleCallback(int id, XQMessageNotifyEvent callback) => true;

        public void UnRefUIIdleCallback(int id)
        {
        }

        public void InitStrategyCenterUI()
        {
        }

        public void ExtModuleForExpired(int nExtModuleID) => SentMessages.Add(Tuple.Create("Expired", nExtModuleID.ToString()));

        public void ShowTrialDialog(IntPtr hwnd) => SentMessages.Add(Tuple.Create("TrialDialog", string.Empty));

        public void ShowTrialDialog_Filter(IntPtr hwnd) => SentMessages.Add(Tuple.Create("TrialDialog", "Filter"));

        public void ShowTrialDialog_AutoTradeAndFilter(IntPtr hwnd) => SentMessages.Add(Tuple.Create("TrialDialog", "AutoTradeAndFilter"));
    }
}

/*
 * Acts as the process-wide entry point that stores host-supplied service interfaces and forwards
 * auto-trade operations to the JalriLia singleton. The expected order is Init, then Login, then
 * LogOut and Finit. Init stores six services and hands them to JalriLia. Login loads the user
 * configuration from a SQLite file under the host's User.XSFolder setting and checks the stored
 * user-data version. LogOut tells JalriLia to log out before writing the configuration back. Most
 * other public methods are one-line pass-throughs, so their behavior is defined by JalriLia.
 */
using System;
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Interface.Manager;
using BrideMex.Interface;
using BrideMex.Utilities.Storage;
using JalriLia;
using BrideMex.Interface.Util;
using BrideMex.Utilities.Logger;

namespace BrideMex
{
    public class BrideMexMgr : IBrideMexMgr
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance on first access in a
        /// thread-safe way, and the private constructor keeps other code from creating a second
        /// one.
        /// </summary>
        private static readonly Lazy<BrideMexMgr> _instance = new Lazy<BrideMexMgr>(() => new BrideMexMgr());
        public static BrideMexMgr Instance { get { return _instance.Value; } }

        private IXQAppInfoManager _xqAppMgr;
        public IXQAppInfoManager XQAppInfoManager { get { return _xqAppMgr; } }

        private IXQSymbolGroupUtil _xqSymbolUtil;
        public IXQSymbolGroupUtil XQSymbolUtil { get { return _xqSymbolUtil; } }

        private IXQScriptManager _xqScriptMgr;
        public IXQScriptManager XQScriptMgr { get { return _xqScriptMgr; } }

        private IXSTradeDAQEngineProxyClient _xsTradePorxyClient;
        public IXSTradeDAQEngineProxyClient XSTradeProxyClient { get { return _xsTradePorxyClient; } }

        private IXQTradeHelperWrapper _xqTradeHelper;
        public IXQTradeHelperWrapper XQTradeHelperWrapper { get { return _xqTradeHelper; } }

        private IXQStockkeyWrapper _xqStockkeyWrapper;
        public IXQStockkeyWrapper XQStockkeyWrapper { get { return _xqStockkeyWrapper; } }

        /// <summary>
        /// Replaced wholesale in Init with a new default object and again in Login with the object
        /// read from disk; SaveUserConfig writes whichever instance is current.
        /// </summary>
        private UserConfiguration _config;
        public UserConfiguration UserConfig { get { return _config; } }

        /// <summary>
        /// These are re-entry guards: _bInit makes a repeated Init a no-op and _bLogin makes a
        /// repeated Login a no-op. Finit clears only _bInit and LogOut clears only _bLogin, so the
        /// two cycle independently. _bUpdate keeps the last version-check result and is only
        /// written here.
        /// </summary>
        private bool _bInit;
        private bool _bLogin;
        private bool _bUpdate;

        // 敏感版本设计：随便修改了User 目录下的值就会触发表还原
        // 用户数据版本 默认 0 
        // 1.0.0.0.54 版 从xx2016升级保存到XStrategyCenter2016 表有变动时用户数据版本为: 1 
        // 1.0.0.0.57 版 当交易密码失效时，停止执行中的策略
        // 1.0.0.0.61 版 用户数据版本为: 2 表有变动2016.12.17 
        // 1.0.0.0.62 版 从本版开始旧的策略下架user需要清除表重建
        // 1.0.0.0.63 版 解决JDS传gateway单nullable导致死机缺陷
        // 1.0.0.0.64 版 解决网络反复问题(状态需要更新) && 让execution过滤更加细; 
        // 1.0.64.83 版 添加monitor tracker表 用户数据第三版
        public string UserDataVersion { get { return "3"; } }

        private BrideMexMgr() { }

        /// <summary>
        /// 加载时调用，初始化
        /// </summary>
        public void Init(IXQAppInfoManager xqAppMgr, IXQSymbolGroupUtil xqSymbolUtil, IXQScriptManager xqScriptMgr, IXSTradeDAQEngineProxyClient xsTradeProxyClient, IXQTradeHelperWrapper xqTradeHelper, IXQStockkeyWrapper xqStockkeyWrapper)
        {
            // The arguments of a repeated call are ignored, so Finit must run before services can
            // be swapped.
            if (_bInit)
                return;
            _config = new UserConfiguration();
            _xqAppMgr = xqAppMgr;
            _xqSymbolUtil = xqSymbolUtil;
            _xqScriptMgr = xqScriptMgr;
            _xsTradePorxyClient = xsTradeProxyClient;
            _xqTradeHelper = xqTradeHelper;
            _xqStockkeyWrapper = xqStockkeyWrapper;
            // Four services are set on the JalriLia singleton as properties, while the app-info
            // manager and symbol util are passed to its Init as arguments.
            JalriLia.JalriLia.Instance.XQScriptManager = _xqScriptMgr;
            JalriLia.JalriLia.Instance.XSTradeProxyClient = _xsTradePorxyClient;
            JalriLia.JalriLia.Instance.XQTradeHelperWrapper = _xqTradeHelper;
            JalriLia.JalriLia.Instance.XQStockkeyWrapper = _xqStockkeyWrapper;

            JalriLia.JalriLia.Instance.Init(_xqAppMgr, _xqSymbolUtil);
            _bInit = true;
        }

        public void Finit()
        {
            _bInit = false;
            JalriLia.JalriLia.Instance.Finit();  // use exit
        }

        /// <summary>
        /// 启动自动交易相关子系统
        /// 如：AutoTradeEngine， ATErrorNotification
        /// 只会启动一次
        /// 登录时调用
        /// </summary>
        public void Login()
        {
            if (_bLogin)
                return;

            // Needs Init to have run, because the file path comes from _xqAppMgr; otherwise this
            // throws a NullReferenceException.
            _config = LoadUserConfig(); // load User Setting

            // userdata
            _bUpdate = CheckUserDataVersion();

            // The version check must follow the config load, since it opens the database path
            // stored in the freshly loaded _config; its result is passed here as the update flag.
            JalriLia.JalriLia.Instance.Login(_config, _bUpdate);
            _bLogin = true;
        }

        /// <summary>
        /// 登出时调用
        /// </summary>
        public void LogOut()
        {
            // Clearing the flag first lets a later Login run again, and the configuration is saved
            // only after JalriLia has logged out.
            _bLogin = false;
            JalriLia.JalriLia.Instance.LogOut();
            SaveUserConfig();
        }

        public void SaveUserConfig()
        {
            // Falls back to the same User.XSFolder path that LoadUserConfig uses, so a
            // configuration without a stored path still goes to the same BrideMex.sqlite file.
            if (string.IsNullOrEmpty(_config.UserDataPath))
            {
                UserConfigLoader loader = new UserConfigLoader(System.IO.Path.Combine(_xqAppMgr.GetSettingValue("User.XSFolder"), "BrideMex.sqlite"));
                loader.Save(_config);
            }
            else
            {
                UserConfigLoader loader = new UserConfigLoader(_config.UserDataPath);
                loader.Save(_config);
            }
        }

        /// <summary>
        /// GetExecutingCount
        /// </summary>
        public int AutoTradeExecutingCount()
        {
            // Counts the same list that GetExecutingList returns; both request it with false.
            var executingDict = JalriLia.JalriLia.Instance.GetExecutingList(false);
            return executingDict.Count;
        }

        /// <summary>
        /// 停止所有正在执行中的策略
        /// cancelOrder true 撤掉所有挂单；  false 不撤挂单
        /// </summary>
        public void StopAllAutoTrade(bool cancelOrder)
        {
            // Always records the stop as user-initiated, whereas StopAutoTrade lets the caller
            // choose the StopBy value.
            JalriLia.JalriLia.Instance.StopAll(cancelOrder, StopBy.User);
        }
       
        /// <summary>
        /// 停止策略
        /// </summary>
        public void StopAutoTrade(string strategyID, StopBy by, bool cancelOrder)
        {
            JalriLia.JalriLia.Instance.Stop(strategyID, by, cancelOrder);
        }

        /// <summary>
        /// exit 时候使用
        /// </summary>
        public void ShutdownATMonitor()
        {
            JalriLia.JalriLia.Instance.ShutdownATMonitor();
        }

        public void ProcessATMonitorCmd(string jsonCmd)
        {
            JalriLia.JalriLia.Instance.ProcessATMonitorCmd(jsonCmd);
        }

        public void JDSSystemStatusNotify(int state)
        {
            JalriLia.JalriLia.Instance.JDSSystemStatusNotify(state);
        }

        /// <summary>
        /// 启动自动交易(NewOrderTransactor的子系统)服务是否完成，受登录登出控制
        /// 即交易账户登录(TradeDaq)，并且登录成功则返回true
        /// </summary>
        public bool IsAutoTradeLoginDone()
        {
            // Reads JalriLia's own LoginDone flag, not this class's _bLogin.
            return JalriLia.JalriLia.Instance.LoginDone;
        }

        /// <summary>
        /// get strategyName dict
        /// </summary>
        public void GetStrategyDicts(out Dictionary<string, Tuple<string, string>> systemStrategyDict,
                out Dictionary<string, Tuple<string, string>> userStrategyDict)
        {
            JalriLia.JalriLia.Instance.GetStrategyDicts(out systemStrategyDict,
                out userStrategyDict);
        }

        /// <summary>
        /// get chinese name of a strategy
        /// resultDict: key strategyID, value chinese name
        /// </summary>
        public void GetStrategyChineseName(out Dictionary<string, string> resultDict, List<string> ListStrategyID)
        {
            JalriLia.JalriLia.Instance.GetStrategyChineseName(out resultDict, ListStrategyID);
        }

        /// <summary>
        /// return the execution string List
        /// </summary>
        public List<string> GetExecutingList()
        {
            return JalriLia.JalriLia.Instance.GetExecutingList(false);
        }

        public bool ExportStrategyByIDs(List<string> ids, string filePath, out string errMsg)
        {
            return JalriLia.JalriLia.Instance.ExportStrategyByIDs(ids, filePath, out errMsg);
        }


        /// <summary>
        /// 加载用户配置
        /// </summary>
        private UserConfiguration LoadUserConfig()
        {
            // UserConfigLoader.Load stores this path in UserDataPath, which CheckUserDataVersion
            // then opens.
            UserConfigLoader loader = new UserConfigLoader(System.IO.Path.Combine(
                _xqAppMgr.GetSettingValue("User.XSFolder"), "BrideMex.sqlite"));
            return loader.Load();
        }

        /// <summary>
        /// 检查用户数据配置表版本, 是否需要还原
        /// </summary>
        private bool CheckUserDataVersion()
        {
            VersionInfoReader reader = new VersionInfoReader(_config.UserDataPath);
            // check version 
            string ver;
            // When no version row exists, the current version is written at once; the comparison
            // below still decides the return value from whatever Get left in ver.
            if (!reader.Get(VersionInfoKey.UserDataVersion, out ver))
            {
                Logger.LogManager.Info("db version not found, path: \"" + _config.UserDataPath + "\"");
                reader.Update(VersionInfoKey.UserDataVersion, UserDataVersion);
            }

            // For example, if the stored value is "2" and the current one is "3", the row is
            // overwritten with "3" and the method returns true. A stored "3" leaves the row alone
            // and returns false. Any mismatch, whether older or newer, is handled the same way.
            if (ver != UserDataVersion)
            {
                // 新版本会更新表结构，if (ver < UserDataVersion)那么所有数据都需要重建    
                // 旧版本不允许直接降级使用，因为异常复杂
                reader.Update(VersionInfoKey.UserDataVersion, UserDataVersion);
            }

            Logger.LogManager.Info("db version(" + ver + "), current version(" + UserDataVersion + ")");
            return ver != UserDataVersion; // true:restore(表重建 清空旧表中数据)
        }

    }
}

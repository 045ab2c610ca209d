/*
 * Keeps the signed-in user's trade strategies and the services around them. Init hooks handlers
 * onto the trade helper, symbol group, script and proxy services and builds the profit,
 * execution-record, report-wait, push and account-position managers. Login must follow Init
 * because it calls into those managers; it loads the preset and local strategies, may pull cloud
 * data, may migrate old parameters, and then logs the helper managers in. Each setter changes one
 * strategy under _strategyLock, then uploads it, saves it to local storage and raises a change
 * event. Getters return a fallback value when the ID is not found.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using static JalriLia.XSCloudManager;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExportImport;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;
using JalriLia.AutoTest;
using JalriLia.DataTransferObject;
using JalriLia.ExecutionRecord;
using JalriLia.PushNotification;
using static BrideMex.Utilities.Logger.Logger;
using static JalriLia.AutoTest.AutoTestPrinter;
using static JalriLia.AutoTest.AutoTest;

namespace JalriLia
{
    public partial class JalriLia : IJalriLia
    {
        /// <summary>
        /// 交易策略清單
        /// </summary>
        private List<XSTradeStrategy> _strategyList = new List<XSTradeStrategy>();

        /// <summary>
        /// Set in Login from the "System.APPID" setting. The value "DAQXQLITE" turns cloud sync on
        /// whatever the system parameter says.
        /// </summary>
        private string _appID;
        private string _userID;

        /// <summary>
        /// Rebuilt on every Login at the user's data path. Every setter that persists writes the
        /// converted DTO here.
        /// </summary>
        private StrategyDataStorage<XSTradeStrategyDTO> _persistStorage;

        /// <summary>
        /// Created in Init, cleared in Login (null-conditional, so a Login before Init skips it)
        /// and uninitialized in Finit.
        /// </summary>
        private XSTradeProfitManager _profitManager;

        private ExecutionRecordManager _executionRecordManager;

        private XSTradeReportWaitingTimeManager _reportWaitingTimeManager;

        private PushNotificationManager _pushNotificationManager;

        private XSTradeAccountPositionManager _tradeAccountPositionManager;

        private UserConfiguration _userConfig;

        /// <summary>
        /// 交易策略清單鎖定
        /// </summary>
        private readonly object _strategyLock = new object();

        /// <summary>
        /// 交易邏輯管理器實體清單鎖定
        /// </summary>
        private readonly object _executerLock = new object();

        /// <summary>
        /// 交易邏輯管理器實體清單
        /// </summary>
        private ConcurrentDictionary<string, Executer> _executerList = new ConcurrentDictionary<string, Executer>();

        /// <summary>
        /// 檔案監控器
        /// </summary>
        private Dictionary<string, FileSystemWatcher> _fileWatchers = new Dictionary<string, FileSystemWatcher>();

        /// <summary>
        /// 登入到SC核心的時間
        /// </summary>
        private DateTime _appActiveTime = DateTime.Now;

        /// <summary>
        /// Guards Login against running twice. It is set only on the last line of Login, so a Login
        /// that throws partway leaves it false and a later call runs the whole sequence again.
        /// </summary>
        private bool _login;

        /// <summary>
        /// 是否同步雲端
        /// </summary>
        private bool _cloudSync;

        /// <summary>
        /// 交易策略執行紀錄清單
        /// </summary>
        private List<XSTradeStrategyExecRecord> _execRecord = new List<XSTradeStrategyExecRecord>();

        /// <summary>
        /// 最後一次收到交易策略事件流水號
        /// </summary>
        private int _lastEventSerialID = -1;

        /// <summary>
        /// Reset to 0 by both Init and Login.
        /// </summary>
        private long _instanceID;

        /// <summary>
        /// 30000 ms, so the state timer fires every 30 seconds once started.
        /// </summary>
        private const int _stateUpdate_interval = 30000;

        private const int _parse_interval = 500;

        /// <summary>
        /// 狀態更新定時器
        /// </summary>
        private System.Timers.Timer _stateUpdateTimer = new System.Timers.Timer(_stateUpdate_interval);

        /// <summary>
        /// True when the system parameter HideNoTickMinK is exactly "0". Any other value, including
        /// a missing one, gives false.
        /// </summary>
        private bool _AddFakeBar;

        private ExportPackage _ImportPackage;

        /// <summary>
        /// Starts with one free slot. Release can raise the count to at most two; a Release beyond
        /// that throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 2);
        /// <summary>
        /// Returns _lazyInstance.Value. The constructor is private, so outside code reaches the
        /// object only through this property.
        /// </summary>
        public static JalriLia Instance => _lazyInstance.Value;
        /// <summary>
        /// Assigned from outside. Init sets XQAppWrapper and XQSymbolGroupUtil itself, but it
        /// subscribes to XQTradeHelperWrapper, XSTradeProxyClient and XQScriptManager and reads
        /// XQStockkeyWrapper, so those must be assigned before Init.
        /// </summary>
        public IXQAppInfoManager XQAppWrapper { get; set; }
        public IXQSymbolGroupUtil XQSymbolGroupUtil { get; set; }
        public IXQScriptManager XQScriptManager { get; set; }
        public IXSTradeDAQEngineProxyClient XSTradeProxyClient { get; set; }
        public IXQTradeHelperWrapper XQTradeHelperWrapper { get; set; }
        public IXQStockkeyWrapper XQStockkeyWrapper { get; set; }
        public XSTradeProfitManager ProfitManager => _profitManager;

        public PushNotificationManager PushNotificationManager => _pushNotificationManager;

        public XSTradeAccountPositionManager XSTradeAccountPositionManager => _tradeAccountPositionManager;

        internal ExecutionRecordManager RecordManager => _executionRecordManager;

        public XSTradeReportWaitingTimeManager TradeReportWaitingTimeManager => _reportWaitingTimeManager;
        internal UserConfiguration UserConfig => _userConfig;
        /// <summary>
        /// Mirrors _cloudSync, which Login sets and LogOut clears.
        /// </summary>
        public bool CloudSyncAutoTrade => _cloudSync;

        public bool LoginDone => _login;
        public event TrialPopupEvent TrialPopup;

        public event TrialWarningEvent TrialWarning;

        public event ScriptArgLimitPopupEvent ScriptArgLimitPopup;

        /// <summary>
        /// Raised by the favorite and push setters with the strategy ID and the kind of property
        /// changed.
        /// </summary>
        public event StrategyPropertyChangeEvent StrategyPropertyChange;

        /// <summary>
        /// Raised only from SetStrategyState, and only when the new state differs from the old one.
        /// </summary>
        public event StrategyStateChangeEvent StrategyStateChange;

        /// <summary>
        /// Raised by AddNewStrategy with ChangeType Add. ImportStrategy adds to the list without
        /// raising it.
        /// </summary>
        public event StrategyListChangeEvent StrategyListChange;

        public event ImportFinishEvent ImportFinish;

        public event StrategySymbolStateEvent StrategySymbolStateChange;

        public event MatchOrderRecordEvent MatchOrderRecordArrive;

        /// <summary>
        /// Raised near the end of Login with the user configuration's mobile and MSN push flags.
        /// </summary>
        public event UpdatePushToMobileEvent UpdatePushToMobile;

        public event UpdatePushToMSNEvent UpdatePushToMSN;

        private JalriLia()
        {
            // Only hooks the handler; the timer is not started here. LogOut stops it.
            _stateUpdateTimer.Elapsed += new ElapsedEventHandler(updateStateTimer_Elapsed);
        }

        public void Login(UserConfiguration configData, bool bUpdate)
        {
            // A repeated Login while already logged in is a no-op. A fresh login needs LogOut
            // first.
            if (_login == true)
            {
                return;
            }
            _userID = XQAppWrapper.UserID;
            _appID = XQAppWrapper.GetSettingValue("System.APPID");
            _userConfig = configData;
            _persistStorage = new StrategyDataStorage<XSTradeStrategyDTO>(configData.UserDataPath);
            // The list is emptied before loading, so logging in again after LogOut does not
            // duplicate strategies.
            _strategyList.Clear();
            _profitManager?.ClearAll();

            // The "DAQXQLITE" app always syncs with the cloud. Other apps sync only when the
            // SynCloudAutoTrade parameter is exactly "1".
            if (_appID == "DAQXQLITE")
            {
                _cloudSync = true;
            }
            else
            {
                _cloudSync = XQAppWrapper.GetXQSysParam("SynCloudAutoTrade") == "1";
            }
            _execRecord.Clear();
            _instanceID = 0;
            _AddFakeBar = XQAppWrapper.GetXQSysParam("HideNoTickMinK") == "0";

            //下載策略範本
            LoadPresetSqlite();

            //讀取本地策略資料
            LoadLoalStrategySqlite();

            //讀取雲端策略
            if (_cloudSync)
            {
                //讀取用戶自訂範本/分組
                LogManager.Info("DownloadATClassifyData");
                // Fetches the user's classify data and returns the cache path through
                // atClassifyCachePath; that path is handed to the cloud login below.
                var downloadResult = XSSyncHelper.DownloadATClassifyData(Instance.XQAppWrapper, out var atClassifyCachePath);

                // SyncDataFromServer runs even when the download failed. The cloud manager logs in
                // only when both calls return 0.
                var syncResult = SyncDataFromServer();
                if (downloadResult == 0 && syncResult == 0)
                {
                    XSCloudManager.XSColud.Login(atClassifyCachePath);
                }
            }

            //更新舊版本策略參數
            if (bUpdate == true)
            {
                // Migration runs for every non-System strategy. It fills missing entry times on
                // MarketInventory positions, copies PushToPhone into IsPush, resets PushTarget to
                // None, then uploads and saves each strategy one by one.
                foreach (var s in _strategyList.Where(p => p.Type != StrategyType.System))
                {
                    if (s.Type == StrategyType.MarketInventory)
                    {
                        #region 修正歷史部位

                        foreach (var tp in s.TradeParameter.InitPosition)
                        {
                            // Only empty or null entries are filled. A strategy never run
                            // (LastExecuteTime is MinValue) gets today's date; otherwise the entry
                            // gets the date of the last run. Both branches format a midnight
                            // value, so the time part is always "00:00:00.000".
                            if (string.IsNullOrEmpty(tp.Entry) == true)
                            {
                                if (s.LastExecuteTime == DateTime.MinValue)
                                {
                                    tp.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                                else
                                {
                                    // Taking the date part drops the time of day, leaving
                                    // midnight of the last execution date.
                                    DateTime date = s.LastExecuteTime.Date;
                                    tp.Entry = date.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                            }
                        }

                        // Same rule as InitPosition, applied to the inventory positions.
                        foreach (var tp in s.TradeParameter.InventoryTradePosition)
                        {
                            if (string.IsNullOrEmpty(tp.Entry) == true)
                            {
                                if (s.LastExecuteTime == DateTime.MinValue)
                                {
                                    tp.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                                else
                                {
                                    DateTime date = s.LastExecuteTime.Date;
                                    tp.Entry = date.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                            }
                        }

                        #endregion 修正歷史部位
                    }

                    s.IsPush = s.PushToPhone;
                    s.PushTarget = PushTarget.None;
                    var slist = new List<XSTradeStrategy>() { s };
                    // Passes false as the second argument, where AddNewStrategy passes true.
                    uploadStrategyToServer(slist, false);
                    _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(s));
                }
            }

            // These managers are created in Init; calling Login before Init fails here on a null
            // reference.
            _reportWaitingTimeManager.Login();
            _pushNotificationManager.Login(XQAppWrapper, XQTradeHelperWrapper);
            _tradeAccountPositionManager.Login(XQTradeHelperWrapper);

            UpdatePushToMobile?.Invoke(_userConfig.EnableMobilePush);
            UpdatePushToMSN?.Invoke(_userConfig.EnableMSNPush);

            // When the DAINI.ATTest setting is "1", the auto-test strategies run and the printer
            // writes the execution count before login finishes.
            if (XQAppWrapper.GetSettingValue("DAINI.ATTest") == "1")
            {
                AutoTestManager.ExecuteAllTestStrategies();
                PrinterManager.Init(this.XQAppWrapper);
                PrinterManager.WriteAutoExecuteCount();
            }
            XSTradeSoundManager.SoundManager.Login(this.XQAppWrapper);
            XSTradeScheduleManager.ScheduleManager.Login(this.XQAppWrapper);
            ClassifyTreeManager.TreeViewManager.Login();
            _login = true;
        }

        public void LogOut()
        {
            LogManager.Info("LogOut");
            // Clears the sync flag, stops the state timer and logs out executers before the helper
            // managers. _strategyList is kept; the next Login clears it.
            _cloudSync = false;
            _stateUpdateTimer.Stop();
            logoutExecuters();
            _pushNotificationManager.LogOut();
            _tradeAccountPositionManager.Logout();
            ClassifyTreeManager.TreeViewManager.Logout();
            XSTradeSoundManager.SoundManager.Logout();
            XSTradeScheduleManager.ScheduleManager.Logout();
            _login = false;
        }

        public string GetPresetFilePath()
        {
            // With no SystemPath setting the result is an empty string. Otherwise it is
            // SystemPath\AutoTrade\AutoTradePreset.sqlite.
            var aotoTradePath = XQAppWrapper.GetSettingValue("System.SystemPath");
            if (string.IsNullOrEmpty(aotoTradePath))
            {
                return string.Empty;
            }
            return Path.Combine(aotoTradePath, "AutoTrade", "AutoTradePreset.sqlite");
        }

        public void Init(IXQAppInfoManager xqAppMgr, IXQSymbolGroupUtil xqSymbolGroupUtil)
        {
            // Each call creates new manager objects below and adds another subscription to every
            // event. Finit removes one subscription per handler.
            _execRecord.Clear();
            _instanceID = 0;

            XQAppWrapper = xqAppMgr;
            XQSymbolGroupUtil = xqSymbolGroupUtil;

            XQTradeHelperWrapper.AccountHoldingChange += OnAccountHoldingChange;
            XQTradeHelperWrapper.TradeRecordArrive += OnMatchOrderRecord;
            XQTradeHelperWrapper.TradeMessageArrive += OnTradeMessage;
            XQTradeHelperWrapper.AccountLogin += XQTradeHelperWrapper_AccountLogin;
            XQSymbolGroupUtil.SymbolGroupContentChange += OnSymbolGroupContentChange;
            XSTradeProxyClient.BinaryDataNotify += XSTradeProxyBinaryDataNotify;
            XSTradeProxyClient.StatusNotify += XSTradeProxyStatusNotify;

            XQScriptManager.ScriptChange += onScriptChange;

            XQSymbolGroupUtil.FilterStockChange += onFilterStockChangeEvent;
            XQSymbolGroupUtil.SymbolGroupChange += onSymbolGroupChange;

            _profitManager = new XSTradeProfitManager(XQStockkeyWrapper);
            _profitManager.Initialize();

            _executionRecordManager = new ExecutionRecordManager();

            _reportWaitingTimeManager = new XSTradeReportWaitingTimeManager(xqAppMgr);

            _pushNotificationManager = new PushNotificationManager();

            _tradeAccountPositionManager = new XSTradeAccountPositionManager();
        }

        public void Finit()
        {
            // Undoes the subscriptions made in Init and uninitializes the profit manager. The
            // timer and executers are handled by LogOut, not here.
            XSTradeProxyClient.BinaryDataNotify -= XSTradeProxyBinaryDataNotify;
            XSTradeProxyClient.StatusNotify -= XSTradeProxyStatusNotify;
            XQTradeHelperWrapper.AccountHoldingChange -= OnAccountHoldingChange;
            XQTradeHelperWrapper.TradeRecordArrive -= OnMatchOrderRecord;
            XQTradeHelperWrapper.TradeMessageArrive -= OnTradeMessage;
            XQTradeHelperWrapper.AccountLogin -= XQTradeHelperWrapper_AccountLogin;
            XQSymbolGroupUtil.SymbolGroupContentChange -= OnSymbolGroupContentChange;

            XQScriptManager.ScriptChange -= onScriptChange;

            XQSymbolGroupUtil.FilterStockChange -= onFilterStockChangeEvent;
            XQSymbolGroupUtil.SymbolGroupChange -= onSymbolGroupChange;

            _profitManager.Uninitialize();

            _fileWatchers.Clear();

            _execRecord.Clear();
        }

        public List<string> GetSymbolList(string id)
        {
            var strategy = getStrategyRef(id);
            // Symbols is a comma-separated string, e.g. "2330,2317" becomes ["2330", "2317"]. An
            // empty string gives one empty element.
            return strategy.Symbols.Split(',').ToList<string>();
        }

        public List<string> GetStrategyIDList()
        {
            // ToArray takes a snapshot of the list before projecting the IDs.
            return _strategyList.ToArray().Select(s => s.ID)?.ToList();
        }

        public List<string> GetStrategyIDListFromTradeAccount(IEnumerable<string> tradeAccount)
        {
            // Keeps strategies whose account ID appears in tradeAccount; an empty sequence gives
            // an empty list.
            return _strategyList.Where(s => tradeAccount.Contains(s.TradeParameter.Account.AccountID))?.Select(s => s.ID).ToList();
        }

        public List<string> GetExecutingList(bool includeWatiStop = false)
        {
            // Both modes include Execute. The flag swaps the second state: WaitStop when true,
            // WaitActive when false.
            if (includeWatiStop)
            {
                return _strategyList.Where(s => s.State == StrategyState.Execute || s.State == StrategyState.WaitStop).Select(s => s.ID).ToList();
            }
            return _strategyList.Where(s => (s.State == StrategyState.Execute || s.State == StrategyState.WaitActive)).Select(s => s.ID).ToList();
        }

        public List<string> GetFavoriteList()
        {
            return _strategyList.Where(s => s.IsFavorite == true).Select(s => s.ID).ToList();
        }

        public List<string> GetPushList()
        {
            return _strategyList.Where(s => s.IsPush == true).Select(s => s.ID).ToList();
        }

        public string GetStrategyName(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.Name;
            }
            return String.Empty;
        }

        /// <summary>
        /// Builds a new list of new TradePosition objects, so the caller can edit the result
        /// without touching the strategy.
        /// </summary>
        public List<TradePosition> GetStrategyInitPosition(string id)
        {
            var s = getStrategyRef(id);
            if (s == null)
            {
                return new List<TradePosition>();
            }

            return s.TradeParameter.InitPosition.Select(tp => new TradePosition()
            {
                Symbol = tp.Symbol,
                Position = tp.Position,
                Price = tp.Price,
                Entry = tp.Entry,
                FromLastExecution = tp.FromLastExecution
            }).ToList();
        }

        /// <summary>
        /// Stores the caller's list itself. Nothing is uploaded or saved, and no event is raised.
        /// </summary>
        public void SetStrategyInitPosition(string id, List<TradePosition> positions)
        {
            var s = getStrategyRef(id);
            if (s == null)
            {
                return;
            }

            s.TradeParameter.InitPosition = positions;
        }

        public StrategyType GetStrategyType(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.Type;
            }
            return StrategyType.Undefine;
        }

        /// <summary>
        /// 設定交易策略狀態
        /// </summary>
        /// <param name="id">策略ID</param>
        /// <param name="state">交易策略狀態</param>
        public void SetStrategyState(string id, StrategyState state)
        {
            // The old state is read and the new one written inside one lock, so the comparison
            // below uses the value this call replaced.
            StrategyState bstate = StrategyState.StopExecute;
            XSTradeStrategy s = getStrategyRef(id);
            if (s == null)
            {
                return;
            }

            lock (_strategyLock)
            {
                bstate = s.State;
                s.State = state;
            }

            // Side effects run only on a real transition; setting the same state again does
            // nothing more.
            if (bstate != state)
            {
                try
                {
                    // On stop or finish, a dynamic symbol group's file watch is dropped. s.State
                    // has already changed, so this strategy no longer counts in GetExecutingList,
                    // which only counts Execute and WaitActive; when that count reaches zero the
                    // monitor is shut down.
                    if (state == StrategyState.StopExecute ||
                        state == StrategyState.Finish)
                    {
                        if (s.SymbolGroupType == SymbolGroupType.Dynamic)
                        {
                            unWatchFileChange(s.SymbolGroupID);
                        }

                        //釋放檔監控
                        if (this.GetExecutingList().Count <= 0)
                        {
                            ShutdownATMonitor();
                        }
                    }

                    // Subscribers are told before the account name is refreshed and before the
                    // push manager gets the strategy.
                    StrategyStateChange?.Invoke(id, state);

                    // 更新策略帳號的名稱
                    var tAccount = XQTradeHelperWrapper.GetAccountInfo(s.TradeParameter.Account.AccountID);
                    if (tAccount != null)
                    {
                        s.TradeParameter.Account.AccountName = tAccount.AccountName;
                    }
                    _pushNotificationManager.UpdateState(s);
                }
                catch (Exception ex)
                {
                    LogManager.Error($"StrategyStateChange: {id}, {state:G}ㄝ");
                    LogManager.Error(ex);
                }
            }
        }

        /// <summary>
        /// 取得交易策略狀態
        /// </summary>
        /// <param name="id">策略ID</param>
        /// <returns></returns>
        public StrategyState GetStrategyState(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.State;
            }
            return StrategyState.Undefine;
        }

        public void SetStrategyFavorite(string id, bool favorite)
        {
            var s = getStrategyRef(id);
            // The lock covers only the field updates; upload, save and the event run after it is
            // released.
            lock (_strategyLock)
            {
                if (s != null)
                {
                    s.IsFavorite = favorite;
                    s.ModifyTime = DateTime.Now;
                }
            }

            var slist = new List<XSTradeStrategy>() { s };
            uploadStrategyToServer(slist, false);
            _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(s));

            StrategyPropertyChange?.Invoke(id, StrategyChangeEnum.Favorite);
        }

        public bool GetStrategyFavorite(string id)
        {
            var s = getStrategyRef(id);
            return s != null && s.IsFavorite;
        }

        public void SetStrategyPushState(string id, bool push)
        {
            var s = getStrategyRef(id);
            lock (_strategyLock)
            {
                // Unlike SetStrategyFavorite, the upload and save here run inside the lock, and
                // only when the strategy exists.
                if (s != null)
                {
                    s.IsPush = push;
                    s.ModifyTime = DateTime.Now;
                    var slist = new List<XSTradeStrategy>() { s };
                    uploadStrategyToServer(slist, false);
                    _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(s));
                }
            }
            StrategyPropertyChange?.Invoke(id, StrategyChangeEnum.Push);
        }

        public void SetStrategyPushTarget(string id, PushTarget pushTarget)
        {
            var s = getStrategyRef(id);
            lock (_strategyLock)
            {
                if (s != null)
                {
                    s.PushTarget = pushTarget;
                    s.ModifyTime = DateTime.Now;
                    var slist = new List<XSTradeStrategy>() { s };
                    uploadStrategyToServer(slist, false);
                    _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(s));
                }
            }
            // Raises the same Push change kind as SetStrategyPushState, so a subscriber cannot
            // tell a target change from an on/off change.
            StrategyPropertyChange?.Invoke(id, StrategyChangeEnum.Push);
        }

        public PushTarget GetStrategyPushTarget(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.PushTarget;
            }

            return PushTarget.None;
        }

        public LongShortType GetStrategyLongShort(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.TradeParameter.SecuritySetting.LongShort;
            }
            // An unknown ID gives Both.
            return LongShortType.Both;
        }

        public bool IsStrategyEnableRealDeal(string id)
        {
            var s = getStrategyRef(id);
            return s != null && s.TradeParameter.Account.EnableRealDeal;
        }

        public string GetStrategyTradeAccountID(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.TradeParameter.Account.AccountID;
            }
            return "";
        }

        public DateTime GetStrategyLastExecuteTime(string id)
        {
            var s = getStrategyRef(id);
            if (s != null)
            {
                return s.LastExecuteTime;
            }
            return DateTime.MinValue;
        }

        public bool IsStrategyExecuted(string id)
        {
            // _appActiveTime is set once, when this instance is created. A strategy counts as
            // executed only if its last run is strictly later than that; an unknown ID gives
            // MinValue and so false.
            return GetStrategyLastExecuteTime(id) > _appActiveTime;
        }

        public NameCheck IsStrategyNameLegal(string name)
        {
            // The duplicate check runs first and ignores strategies of type None. A blank name
            // that matches an existing strategy's name therefore returns Duplicate, not NoName.
            if (_strategyList.Exists(s => s.Name == name && s.Type != StrategyType.None))
            {
                return NameCheck.Duplicate;
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                return NameCheck.NoName;
            }
            return NameCheck.OK;
        }

        public void AddNewStrategy(string parentId, XSTradeStrategy strategy)
        {
            // SymbolName and the account's name, TSID and UID are filled in before the strategy is
            // shared. The account details are copied only when an account ID is set and its info
            // is found.
            strategy.ModifyTime = DateTime.Now;
            strategy.SymbolName = XQSymbolGroupUtil.GenGroupSymbolShowName(strategy.SymbolGroupType, strategy.SymbolGroupID);
            if (!string.IsNullOrEmpty(strategy.TradeParameter.Account.AccountID))
            {
                var tAccount = XQTradeHelperWrapper.GetAccountInfo(strategy.TradeParameter.Account.AccountID);
                if (tAccount != null)
                {
                    strategy.TradeParameter.Account.AccountName = tAccount.AccountName;
                    strategy.TradeParameter.Account.TSID = tAccount.TSID;
                    strategy.TradeParameter.Account.UID = tAccount.UID;
                }
            }
            // Adding under the lock keeps readers that take _strategyLock from seeing the list
            // mid-change.
            lock (_strategyLock)
            {
                _strategyList.Add(strategy);
            }
            var slist = new List<XSTradeStrategy>() { strategy };
            uploadStrategyToServer(slist, true);
            _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(strategy));
            StrategyListChange?.Invoke(new List<string>() { strategy.ID }, new StrategyListChangeEventArgs()
            {
                ChangeType = StrategyListChangeEnum.Add,
                ParentId = parentId
            });

            // Writes a "new" action log with three pairs: auth is "Y" only when the app's
            // auto-trade auth is Adding, atid is the strategy ID, and guid is its script ID.
            var authStr = XQAppWrapper.GetAutoTradeAuth() == AutoTradeAuth.Adding ? "Y" : "N";
            var kvpar = new List<Tuple<string, string>>()
            {
                Tuple.Create<string, string>("auth", authStr),
                Tuple.Create<string, string>("atid", strategy.ID),
                Tuple.Create<string, string>("guid", strategy.ScriptSetting.Script.ScriptID)
            };
            XQAppWrapper.WriteATUserActionLog("new", kvpar);
        }

        public void ImportStrategy(XSTradeStrategy strategy)
        {
            // Only stamps ModifyTime and adds the strategy to the list. Nothing is uploaded or
            // saved, and no list-change event is raised.
            lock (_strategyLock)
            {
                strategy.ModifyTime = DateTime.Now;
                _strategyList.Add(strategy);
            }
        }
    }
}

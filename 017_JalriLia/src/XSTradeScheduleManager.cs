/*
 * Starts and stops strategies at daily clock times. Login loads the persisted settings through the
 * nested ScheduleSettingManager and builds two minute-of-day indexes, one for start times and one
 * for stop times. It then runs every enabled strategy whose window already contains now, and arms
 * a one-shot timer that re-arms itself at each minute boundary. Each tick scans the minutes since
 * the last tick, sends certificate reminders, starts strategies not yet run in their current
 * window, and stops those whose end minute has passed. Strategies flagged ShowCheckPosition are
 * handed to ScheduleExecuteNotify listeners rather than executed directly, and _lastMinute links
 * the startup pass to the first tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using BrideMex.Common;
using BrideMex.Common.Attributes;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.Trade;
using BrideMex.Interface.Manager;
using static BrideMex.Utilities.Logger.Logger;
using BrideMex.Utilities.Storage;

namespace JalriLia
{
    public class XSTradeScheduleManager
    {
        // Singleton
        public static XSTradeScheduleManager ScheduleManager => _scheduleManager.Value;
        #region Singelton
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the factory once, even when several
        /// threads read ScheduleManager first at the same time.
        /// </summary>
        private static readonly Lazy<XSTradeScheduleManager> _scheduleManager = new Lazy<XSTradeScheduleManager>(() => new XSTradeScheduleManager());
        private XSTradeScheduleManager() { }
        #endregion

        /// <summary>
        /// Set by Login. ScheduleExecute and the certificate reminders call into it, so they need
        /// Login to have run first.
        /// </summary>
        IXQAppInfoManager _xqAppMgr;
        private ScheduleSettingManager _scheduleSettingManager = new ScheduleSettingManager();
        //Timer
        private static Timer _minuteTimer;
        /// <summary>
        /// Makes InitStrategyCenterUI run only for the first batch that contains strategies needing
        /// a position check.
        /// </summary>
        private bool _initUI = false;
        /// <summary>
        /// Maps a minute of day (for example "09:30" gives 570) to the enabled settings starting
        /// then; _stopDict does the same for end times. A time that fails to parse is filed under
        /// int.MaxValue, which the 0–1439 scan never reaches.
        /// </summary>
        private Dictionary<int, List<StrategyScheduleSetting>> _startDict;
        private Dictionary<int, List<StrategyScheduleSetting>> _stopDict;
        /// <summary>
        /// Minute of day last handled; each tick processes the minutes after it up to the current
        /// one.
        /// </summary>
        private int _lastMinute = 0;
        /// <summary>
        /// 24 × 60 minutes, used as the exclusive upper bound when a scan wraps past midnight.
        /// </summary>
        private readonly int _oneDayMinute = 1440;
        #region Public Interface

        /// <summary>
        /// Event for strategy center schedule setting changed. E.x. user changed setting in "StrategyScheduleControl"
        /// </summary>
        public event ScheduleSettingChangeEvent ScheduleSettingChange;
        /// <summary>
        /// Event for strategy center executed at selected scheduled period
        /// </summary>
        public event ScheduleExecuteEvent ScheduleExecuteNotify;

        /// <summary>
        /// Login and init strategy center
        /// </summary>
        public void Login(IXQAppInfoManager xqAppMgr)
        {
            _xqAppMgr = xqAppMgr;
            // Settings must be loaded before the indexes are built, and the indexes must exist
            // before the startup pass and the timer read them.
            _scheduleSettingManager.Load();
            ScheduleExecuteErrorPushToMobile.Instance.Login(_xqAppMgr);
            InitSettingDict();
            // The startup pass sets _lastMinute before the timer is armed, so the first tick only
            // covers minutes after login.
            StartStrategyInSchedulePeriod();
            ScheduleEveryMinute();
        }
        /// <summary>
        /// Logout and do cleanup jobs
        /// </summary>
        public void Logout()
        {
            // Stopping the timer first keeps later ticks from reading the indexes that are cleared
            // below.
            _minuteTimer.Stop();
            ScheduleExecuteErrorPushToMobile.Instance.Logout();
            ClearSettingDict();
        }
        /// <summary>
        /// Check strategy id exists or not.
        /// </summary>
        public bool CheckStrategySettingExist(string strategyID, out StrategyScheduleSetting target)
        {
            // On success target is a copy of the stored setting. On a miss it is a new object
            // carrying only the ID, not null.
            return _scheduleSettingManager.CheckStrategySettingExist(strategyID, out target);
        }
        /// <summary>
        /// Get enabled schedule settings
        /// </summary>
        public List<StrategyScheduleSetting> GetEnableScheduleStrategySetting()
        {
            // Builds a new list, but the settings in it are the same objects the manager stores
            // and the indexes hold.
            List<StrategyScheduleSetting> schedulesList = new List<StrategyScheduleSetting>();
            IEnumerable<StrategyScheduleSetting> schedules = _scheduleSettingManager.GetAllScheduleSettingList();

            foreach (var schedule in schedules)
            {
                if (schedule.Enable)
                    schedulesList.Add(schedule);
            }

            return schedulesList;
        }
        /// <summary>
        /// Get schedule count
        /// </summary>
        public int GetScheduleCount()
        {
            var schedules = _scheduleSettingManager.GetAllScheduleSettingList();
            if(schedules == null)
            {
                return 0;
            }
            else
            {
                return schedules.Count;
            }
            
        }
        /// <summary>
        /// Save strategy schedule setting. Trading schedule time period control by this settings.
        /// </summary>
        public bool SaveScheduleSetting(StrategyScheduleSetting strategyScheduleSetting)
        {
            // Starts as true so that saving a brand-new setting raises an Enable change.
            // timeChanged stays false for new settings, so they raise no Time change.
            bool enableChanged = true;
            bool timeChanged = false;
            // target is a copy taken before the save, so the comparisons below still see the old
            // values even though Save replaces the stored entry.
            if(CheckStrategySettingExist(strategyScheduleSetting.StrategyID, out StrategyScheduleSetting target))
            {
                enableChanged = target.Enable != strategyScheduleSetting.Enable;
                timeChanged |= target.StartTime != strategyScheduleSetting.StartTime;
                timeChanged |= target.EndTime != strategyScheduleSetting.EndTime;
            }

            // Save updates the in-memory list even when persisting fails. On failure this returns
            // before the indexes and events are touched.
            if (!_scheduleSettingManager.Save(strategyScheduleSetting))
                return false;

            if (strategyScheduleSetting.Enable)
            {
                // Removing by StrategyID first, then reinserting, moves the setting to its new
                // start and end minutes whatever its old times were.
                RemoveSettingFromDict(strategyScheduleSetting);
                InsertSettingToDict(strategyScheduleSetting);
            }
            else
            {
                RemoveSettingFromDict(strategyScheduleSetting);
            }

            // One save can raise both events, and the Enable change is always raised before the
            // Time change.
            if (enableChanged)
            {
                ScheduleChangeEventArgs args = ConvertSettingToChangeEventArgs(strategyScheduleSetting, ScheduleFieldChanged.Enable);
                ScheduleSettingChange?.Invoke(args);
            }
            if (timeChanged)
            {
                ScheduleChangeEventArgs args = ConvertSettingToChangeEventArgs(strategyScheduleSetting, ScheduleFieldChanged.Time);
                ScheduleSettingChange?.Invoke(args);
            }
            
            return true;
        }
        /// <summary>
        /// Disable strategy schedule
        /// </summary>
        public bool DisableScheduleSetting(StrategyScheduleSetting strategyScheduleSetting)
        {
            if (_scheduleSettingManager.CheckStrategySettingExist(strategyScheduleSetting.StrategyID, out StrategyScheduleSetting target))
            {
                // Changes the caller's own instance before saving it. The result of
                // SaveScheduleSetting is ignored, so this returns true whenever the ID existed.
                strategyScheduleSetting.Enable = false;
                SaveScheduleSetting(strategyScheduleSetting);
            }
            else
            {
                LogManager.Error($"Try to Disable Setting not exist! ID : {strategyScheduleSetting.StrategyID}");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Delete Strategies Schedule by ids
        /// </summary>
        public bool DeleteScheduleSetting(List<string> idList)
        {
            // Only IDs that exist are taken out of the indexes. The list and storage removal below
            // runs for the whole list in one range call, and its result is returned.
            foreach (string id in idList)
            {
                if (CheckStrategySettingExist(id, out StrategyScheduleSetting target))
                {
                    RemoveSettingFromDict(target);
                }
            }
            return _scheduleSettingManager.Delete(idList);
        }
        #endregion
        
        /// <summary>
        /// Startup catch-up. For example, at 14:05 now is 845, and a 09:00–13:30 setting is skipped
        /// while a 13:00–15:00 one is queued unless it already ran inside today's window.
        /// </summary>
        private bool StartStrategyInSchedulePeriod()
        {
            int now = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            List<string> noNeedCheckStrategiesID = new List<string>();
            List<string> needCheckStrategiesID = new List<string>();
            var settings = GetEnableScheduleStrategySetting();
            foreach (var setting in settings)
            {
                if (CanRunSchedule(setting.StartTime, setting.EndTime, setting.LastScheduleExecutedTime) == false)
                {
                    LogManager.Info($"{setting.StrategyID} CanNotRunSchedule");
                    continue;
                }
                // The time is stamped and saved before the period check. At exactly the end
                // minute, CanRunSchedule (inclusive end) lets a setting through while
                // IsTimeInSchedulePeriod (exclusive end) does not queue it, so it is marked as run
                // but not executed.
                setting.LastScheduleExecutedTime = DateTime.Now;
                _scheduleSettingManager.Save(setting);
                if (IsTimeInSchedulePeriod(setting, now))
                {
                    if (setting.ShowCheckPosition)
                        needCheckStrategiesID.Add(setting.StrategyID);
                    else
                        noNeedCheckStrategiesID.Add(setting.StrategyID);
                }
            }
            // Runs the execution in the background so Login returns without waiting for it.
            Task.Run(()=> ScheduleExecute(needCheckStrategiesID, noNeedCheckStrategiesID));
            _lastMinute = now;
            // True when at least one strategy was queued; Login does not use the value.
            return needCheckStrategiesID.Count + noNeedCheckStrategiesID.Count > 0;
        }

        /// <summary>
        /// TimeSpan.Parse turns "09:30" into 9 h 30 min and throws on text it cannot parse. Returns
        /// true only when now lies in the window, with both ends inclusive, and lastExecuteTime is
        /// outside that same window. This allows at most one run per window: for 09:00–13:30, a
        /// last run yesterday allows 09:05 today, and after that the stamp 09:05 blocks further
        /// runs until tomorrow.
        /// </summary>
        public bool CanRunSchedule(string scheduleStart, string scheduleEnd, DateTime lastExecuteTime)
        {
            TimeSpan startTime = TimeSpan.Parse(scheduleStart);
            TimeSpan endTime = TimeSpan.Parse(scheduleEnd);
            DateTime nowTime = DateTime.Now;
            DateTime todayStartTime = DateTime.Today.Add(startTime);
            DateTime todayEndTime = DateTime.Today.Add(endTime);
            if (startTime > endTime)
            {
                // The window that holds now opened yesterday when now is before today's end, else
                // it opens today and ends tomorrow.
                if (nowTime <= todayEndTime)
                    todayStartTime = todayStartTime.AddDays(-1);
                else
                    todayEndTime = todayEndTime.AddDays(1);
            }
            // When start equals end, the window is a single instant, so a setting with equal times
            // effectively never passes.
            bool isTimeInScheduleInterval = nowTime >= todayStartTime && nowTime <= todayEndTime;

            if (isTimeInScheduleInterval)
            {
                // A stamp anywhere inside the current window, including one from the startup pass,
                // counts as already run.
                if (lastExecuteTime >= todayStartTime && lastExecuteTime <= todayEndTime)
                    return false;

                return true;
            }
            else return false;
        }

        /// <summary>
        /// The UI is initialised synchronously before listeners are notified, so it exists when
        /// they handle the ID list.
        /// </summary>
        void ScheduleExecute(List<string> needCheckPostionIdList, List<string> noNeedCheckPostionIdList)
        {
            if (needCheckPostionIdList.Count > 0 && !_initUI)
            {
                _xqAppMgr.InitStrategyCenterUI();
                _initUI = true;
            }
            // Strategies that need no position check are executed one after another on a
            // background task. A failure is only logged and does not stop the rest.
            Task.Run(() =>
            {
                foreach (string id in noNeedCheckPostionIdList)
                {
                    if (JalriLia.Instance.Execute(id, ExecuteBy.System) == false)
                        LogManager.Error($"Schedule Execute {id} Fail");
                }
            });
            
            // Strategies that need a position check are not executed here; listeners receive their
            // IDs on the calling thread.
            if (needCheckPostionIdList.Count > 0)
                ScheduleExecuteNotify?.Invoke(needCheckPostionIdList);

        }

        /// <summary>
        /// Sends one reminder per distinct (AccountID, TSID) pair among strategies that use real
        /// trading with a non-empty AccountID. It then maps every strategy on a checked account to
        /// that account's status, and strategies without real trading get no entry.
        /// </summary>
        private Dictionary<string, CACheckStatus> RemindMultipleCAExpire(List<string> strategyIDs)
        {
            Dictionary<string, CACheckStatus> idStatus = new Dictionary<string, CACheckStatus>();
            // This is a deferred query, so each of the two loops below calls GetClonedStrategy
            // again for every ID.
            IEnumerable<XSTradeStrategy> strategies = strategyIDs.Select(s => JalriLia.Instance.GetClonedStrategy(s));
            var accIdAndTsIds = strategies.Where(s => s.TradeParameter.Account.EnableRealDeal && string.IsNullOrEmpty(s.TradeParameter.Account.AccountID) == false)
                                    .GroupBy(s => new { s.TradeParameter.Account.AccountID, s.TradeParameter.Account.TSID }, s => new {s.TradeParameter.Account.AccountID, s.TradeParameter.Account.TSID })
                                    .Select(x => new { x.Key.AccountID, x.Key.TSID});
            Dictionary<string, CACheckStatus> checkedCA = new Dictionary<string, CACheckStatus>();
            foreach (var acc in accIdAndTsIds)
            {
                CACheckStatus status = RemindCAExpireMSN(acc.AccountID, acc.TSID);
                // If one account appears with several TSIDs, every pair is still checked and
                // messaged, but only the first status is kept for the account.
                if (!checkedCA.ContainsKey(acc.AccountID))
                {
                    checkedCA.Add(acc.AccountID, status);
                }
            }

            foreach (var strategy in strategies)
            {
                if(checkedCA.ContainsKey(strategy.TradeParameter.Account.AccountID))
                    idStatus.Add(strategy.ID, checkedCA[strategy.TradeParameter.Account.AccountID]);
            }
            return idStatus;
        }

        /// <summary>
        /// Falls back to a fixed account name when no account info is found. The status comes from
        /// casting ICAExpireCheck's result to CACheckStatus.
        /// </summary>
        private CACheckStatus RemindCAExpireMSN(string accID, string tsID)
        {
            string accName = "Unknown Account";
            TradeAccountInfo tradeAccountInfo = JalriLia.Instance.XQTradeHelperWrapper.GetAccountInfo(accID);
            if(tradeAccountInfo!=null)
                accName = tradeAccountInfo.AccountName;
            CACheckStatus status = (CACheckStatus)JalriLia.Instance.XQTradeHelperWrapper.ICAExpireCheck(accID, tsID, out string expirationDate, out int remiandDays);
            // An expired certificate gets the expire title and a stop notice in the body, with no
            // day count.
            if (status == CACheckStatus.CAIsExpire)
            {
                string content = accName + "\n" + Properties.Resource.CAExpireMSN_Expire + "\n" + Properties.Resource.CAExpireMSN_Stop + "\n" + Properties.Resource.CAExpireMSN_Soruce;
                _xqAppMgr.SendTradeMSNMessage(Properties.Resource.CAExpireMSN_Expire, content);
                return status;
            }
            else if (status == CACheckStatus.CAWillExpire)
            {
                // For a certificate about to expire, for example with 10 days left, the remain
                // text is formatted with 10 and the date text with the returned expiration date.
                string remainDay = string.Format(Properties.Resource.CAExpireMSN_Remain, remiandDays);
                string date = string.Format(Properties.Resource.CAExpireMSN_Date, expirationDate);
                string content = accName + "\n" + remainDay + "\n" + date + "\n" + Properties.Resource.CAExpireMSN_Soruce;
                _xqAppMgr.SendTradeMSNMessage(Properties.Resource.CAExpireMSN, content);
                return status;
            }
            else
            {
                return status;
            }
            
        }

        /// <summary>
        /// Tests a half-open window [start, end) in minutes of day. For 09:00–13:30 (540–810), 809
        /// passes and 810 fails. For overnight 22:00–02:00 (1320–120), 1330 and 60 pass and 120
        /// fails. Equal start and end always returns false.
        /// </summary>
        public bool IsTimeInSchedulePeriod(StrategyScheduleSetting setting, int time)
        {
            int startTime = ParseTimeToMinute(setting.StartTime);
            int endTime = ParseTimeToMinute(setting.EndTime);
            // int.MaxValue is the parse-failure value from ParseTimeToMinute.
            if(startTime == int.MaxValue || endTime == int.MaxValue)
            {
                LogManager.Error($"ParseTime Error ID : {setting.StrategyID} StartTime : {setting.StartTime} EndTime : {setting.EndTime}");
                return false;
            }
            if (startTime < endTime)
            {
                if (startTime <= time && time < endTime)
                    return true;
            }
            else if (startTime > endTime)
            {
                if (startTime <= time && time < _oneDayMinute)
                    return true;
                else if (0 <= time && time < endTime)
                    return true;
            }
            return false;
        }

        private int ParseTimeToMinute(string time)
        {
            // Needs exactly two-digit 24-hour "HH:mm", so "9:30" fails while "09:30" gives 570.
            // The culture is fixed so the result does not depend on the machine's locale.
            if (DateTime.TryParseExact(time, "HH:mm", new CultureInfo("en-US"), DateTimeStyles.None, out var timeSpan))
                return timeSpan.Hour * 60 + timeSpan.Minute;
            else
                return int.MaxValue;
        }

        /// <summary>
        /// Arms the timer for the next minute boundary. At 10:15:42.300 the interval is 60000 −
        /// 42300 = 17700 ms. Each tick re-arms, so any drift is corrected every minute.
        /// </summary>
        private void ScheduleEveryMinute()
        {
            int miliSec = DateTime.Now.Millisecond;
            int second = DateTime.Now.Second;
            int intervalMilisecond = 60000 - (second * 1000 + miliSec);
            if (intervalMilisecond <= 0)
            {
                LogManager.Error($"SetStartTimer Interval <= 0");
                intervalMilisecond = 5000;
            }

            _minuteTimer?.Stop();
            _minuteTimer = new Timer(intervalMilisecond);
            _minuteTimer.Elapsed += OnMinute;
            // With AutoReset off the timer fires once; OnMinute calls ScheduleEveryMinute to set
            // up the next tick.
            _minuteTimer.AutoReset = false;
            _minuteTimer.Start();
        }

        /// <summary>
        /// Queues the minute's work on a background task and re-arms straight away, so slow work
        /// does not delay the next tick.
        /// </summary>
        private void OnMinute(object sender, ElapsedEventArgs e)
        {
            Task.Run(() => 
            {
                int nowMinute = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                List<string> noNeedCheckStrategiesID = new List<string>();
                List<string> needCheckStrategiesID = new List<string>();
                // A gap is only logged; the scan below still covers every skipped minute. Crossing
                // midnight (1439 then 0) is also logged, because 1440 is not 0.
                if (_lastMinute + 1 != nowMinute)
                    LogManager.Info($"LastMinute {_lastMinute} + 1 != nowTime {nowMinute}");
                GetNowSchuduleSettings(nowMinute, _lastMinute, out var startSettings, out var stopSettings);
                // Updated before the starts and stops run, so the next tick begins after this
                // minute even if this work is still running.
                _lastMinute = nowMinute;
                // Certificate reminders go out before starts and are not used to block execution.
                // The returned statuses are ignored here, and a reminder that fails is logged without
                // holding back the starts and stops.
                if (startSettings.Count > 0)
                {
                    var StrategyIds = startSettings.Select(s => s.StrategyID).ToList();
                    try
                    {
                        RemindMultipleCAExpire(StrategyIds);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error(ex.ToString());
                    }
                }
                // Uses the same once-per-window gate and save as the startup pass, so a strategy
                // already started at login is not started again.
                foreach (var setting in startSettings)
                {
                    if (CanRunSchedule(setting.StartTime, setting.EndTime, setting.LastScheduleExecutedTime) == false)
                    {
                        LogManager.Info($"{setting.StrategyID} CanNotRunSchedule");
                        continue;
                    }
                    setting.LastScheduleExecutedTime = DateTime.Now;
                    _scheduleSettingManager.Save(setting);
                    if (setting.ShowCheckPosition)
                        needCheckStrategiesID.Add(setting.StrategyID);
                    else
                        noNeedCheckStrategiesID.Add(setting.StrategyID);
                }
                // Starts are dispatched before stops, and each stop passes the setting's
                // DeleteTrade flag.
                ScheduleExecute(needCheckStrategiesID, noNeedCheckStrategiesID);
                foreach (var setting in stopSettings)
                {
                    JalriLia.Instance.Stop(setting.StrategyID, StopBy.System, setting.DeleteTrade);
                }
                
            });
            ScheduleEveryMinute();
        }

        /// <summary>
        /// Collects the starts and stops for the minutes after lastMinute up to nowTime. A stop
        /// seen after its start in the same scan cancels the start rather than stopping the
        /// strategy, and a later start cancels a pending stop. For example, with last 600 and now
        /// 603, a setting starting at 601 and ending at 602 ends up in neither list. Matching is by
        /// StrategyID.
        /// </summary>
        private void GetNowSchuduleSettings(int nowTime, int lastMinute, out List<StrategyScheduleSetting> startSettings, out List<StrategyScheduleSetting> stopSettings)
        {
            startSettings = new List<StrategyScheduleSetting>();
            stopSettings = new List<StrategyScheduleSetting>();
            // A normal forward scan. Two ticks within one minute give equal values and do nothing.
            // A gap longer than a day shows up only as its remainder.
            if (lastMinute < nowTime)
            {
                for (int i = lastMinute + 1; i <= nowTime; i++)
                {
                    if (_startDict.ContainsKey(i))
                    {
                        foreach (var setting in _startDict[i])
                        {
                            if (stopSettings.Contains(setting))
                            {
                                stopSettings.Remove(setting);
                            }
                        }
                        startSettings.AddRange(_startDict[i]);
                    }
                    if (_stopDict.ContainsKey(i))
                    {
                        foreach (var setting in _stopDict[i])
                        {
                            if (startSettings.Contains(setting))
                            {
                                startSettings.Remove(setting);
                            }
                            else
                            {
                                stopSettings.Add(setting);
                            }
                        }
                    }
                }
            }
            else if(lastMinute != nowTime)//線超過一天reset
            {
                // After midnight, for example with last 1438 and now 1, the first loop covers 1439
                // and the second covers 0 and 1.
                for (int i = lastMinute + 1; i < _oneDayMinute; i++)
                {
                    if (_startDict.ContainsKey(i))
                    {
                        foreach (var setting in _startDict[i])
                        {
                            if (stopSettings.Contains(setting))
                            {
                                stopSettings.Remove(setting);
                            }
                        }
                        startSettings.AddRange(_startDict[i]);
                    }
                    if (_stopDict.ContainsKey(i))
                    {
                        foreach (var setting in _stopDict[i])
                        {
                            if (startSettings.Contains(setting))
                            {
                                startSettings.Remove(setting);
                            }
                            else
                            {
                                stopSettings.Add(setting);
                            }
                        }
                    }
                }

                // Second half of the wrapped scan, running from midnight up to and including
                // nowTime.
                for (int i = 0; i <= nowTime; i++)
                {
                    if (_startDict.ContainsKey(i))
                    {
                        foreach (var setting in _startDict[i])
                        {
                            if (stopSettings.Contains(setting))
                            {
                                stopSettings.Remove(setting);
                            }
                        }
                        startSettings.AddRange(_startDict[i]);
                    }
                    if (_stopDict.ContainsKey(i))
                    {
                        foreach (var setting in _stopDict[i])
                        {
                            if (startSettings.Contains(setting))
                            {
                                startSettings.Remove(setting);
                            }
                            else
                            {
                                stopSettings.Add(setting);
                            }
                        }
                    }
                }
            }
        }

        private void InitSettingDict()
        {
            // The indexes are rebuilt from scratch and hold only enabled settings.
            _startDict = new Dictionary<int, List<StrategyScheduleSetting>>();
            _stopDict = new Dictionary<int, List<StrategyScheduleSetting>>();

            var settings = GetEnableScheduleStrategySetting();
            foreach (var setting in settings)
            {
                InsertSettingToDict(setting);
            }
        }
        /// <summary>
        /// Puts the setting in the start bucket and the stop bucket for its times. Calling it twice
        /// without removing first would list the setting twice, which is why SaveScheduleSetting
        /// removes first.
        /// </summary>
        private void InsertSettingToDict(StrategyScheduleSetting setting)
        {
            int startTimeValue = ParseTimeToMinute(setting.StartTime);
            int endTimeValue = ParseTimeToMinute(setting.EndTime);
            if (!_startDict.ContainsKey(startTimeValue))
            {
                _startDict[startTimeValue] = new List<StrategyScheduleSetting>();
            }
            if (!_stopDict.ContainsKey(endTimeValue))
            {
                _stopDict[endTimeValue] = new List<StrategyScheduleSetting>();
            }
            _startDict[startTimeValue].Add(setting);
            _stopDict[endTimeValue].Add(setting);
        }
        /// <summary>
        /// Searches every bucket because the old times are not known. Remove matches by StrategyID
        /// and removes one entry per bucket, and emptied buckets are kept as keys.
        /// </summary>
        private void RemoveSettingFromDict(StrategyScheduleSetting setting)
        {
            foreach (var startDict in _startDict)
            {
                if (startDict.Value.Contains(setting))
                {
                    startDict.Value.Remove(setting);
                }
            }
            foreach (var startDict in _stopDict)
            {
                if (startDict.Value.Contains(setting))
                {
                    startDict.Value.Remove(setting);
                }
            }
        }
        private void ClearSettingDict()
        {
            _startDict.Clear();
            _stopDict.Clear();
        }
        private ScheduleChangeEventArgs ConvertSettingToChangeEventArgs(StrategyScheduleSetting setting, ScheduleFieldChanged fieldChanged)
        {
            ScheduleChangeEventArgs args = new ScheduleChangeEventArgs
            {
                ID = setting.StrategyID,
                Enable = setting.Enable,
                StartTime = setting.StartTime,
                EndTime = setting.EndTime,
                fieldChanged = fieldChanged
            };
            return args;
        }

        /// <summary>
        /// Keeps an in-memory list alongside persistent storage. Each write updates the list first,
        /// then storage, and storage is null if Load never succeeded, in which case writes return
        /// false.
        /// </summary>
        private class ScheduleSettingManager
        {
            private List<StrategyScheduleSetting> _allScheduleSettingList = new List<StrategyScheduleSetting>();
            private StrategyDataStorage<StrategyScheduleSetting> _persistStorage;

            public bool Save(StrategyScheduleSetting strategyScheduleSetting)
            {
                // IndexOf uses StrategyID equality, so a setting with an existing ID replaces that
                // entry and a new ID is appended.
                int index = _allScheduleSettingList.IndexOf(strategyScheduleSetting);
                if (index == -1)
                {
                    _allScheduleSettingList.Add(strategyScheduleSetting);
                }
                else
                {
                    _allScheduleSettingList[index] = strategyScheduleSetting;
                }

                if (_persistStorage == null)
                {
                    LogManager.Error($"SaveScheduleSetting : _persistStorage null!");
                    return false;
                }

                bool saveResult = _persistStorage.Save(strategyScheduleSetting);
                if (!saveResult)
                    LogManager.Error($"SaveScheduleSetting : Save Error!");
                return saveResult;
            }

            public bool Delete(List<string> idList)
            {
                foreach (string id in idList)
                {
                    // Removes every list entry whose ID matches, including duplicates.
                    _allScheduleSettingList.RemoveAll(s => s.StrategyID == id);
                }

                if (_persistStorage == null)
                {
                    LogManager.Error($"DeleteScheduleSetting : _persistStorage null!");
                    return false;
                }

                bool deleteResult = _persistStorage.DeleteRange(idList);
                if (!deleteResult)
                    LogManager.Error($"DeleteScheduleSetting : DeleteRange Fail!");
                return deleteResult;
            }
            public bool Load()
            {
                // The list is emptied before the file check, so a failed load leaves it empty.
                // _persistStorage is left as it was on that path.
                _allScheduleSettingList.Clear();
                string dataPath = JalriLia.Instance.UserConfig.UserDataPath;
                // The path must name an existing file; a missing file makes the load fail.
                if (File.Exists(dataPath))
                {
                    _persistStorage = new StrategyDataStorage<StrategyScheduleSetting>(dataPath);
                }
                else
                {
                    LogManager.Error($"ScheduleManager Init : sqlfile not Found!");
                    return false;
                }
                if (_persistStorage != null)
                    _allScheduleSettingList.AddRange(_persistStorage.Load());
                else
                {
                    LogManager.Error($"ScheduleManager Init : _persistStorage = null");
                    return false;
                }
                // Drops settings whose strategy can no longer be found, from both the list and
                // storage.
                DeleteEmptyStrategySchedule(_allScheduleSettingList);
                return true;
            }

            public List<StrategyScheduleSetting> GetAllScheduleSettingList()
            {
                // Returns a copy of the list so callers can iterate while it changes. The settings
                // themselves are shared, not copied.
                return _allScheduleSettingList.ToList();
            }
            public bool CheckStrategySettingExist(string strategyID, out StrategyScheduleSetting target)
            {
                List<StrategyScheduleSetting> scheduleSettingList = GetAllScheduleSettingList();
                // A probe holding only the ID is enough for IndexOf because equality compares
                // StrategyID alone.
                target = new StrategyScheduleSetting { StrategyID = strategyID };
                var strategyScheduleSettingIndex = scheduleSettingList.IndexOf(target);
                if (strategyScheduleSettingIndex != -1)
                {
                    // Returns a copy so the caller's changes do not reach the stored object until
                    // the caller saves them.
                    target = new StrategyScheduleSetting(scheduleSettingList[strategyScheduleSettingIndex]);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            private void DeleteEmptyStrategySchedule(List<StrategyScheduleSetting> settings)
            {
                // IDs are collected first so Delete does not change the list while it is being
                // enumerated.
                List<string> toDeleteIDList = new List<string>();
                foreach (var setting in settings)
                {
                    XSTradeStrategy strategy = JalriLia.Instance.GetClonedStrategy(setting.StrategyID);
                    if (strategy == null)
                    {
                        toDeleteIDList.Add(setting.StrategyID);
                    }
                }
                if (toDeleteIDList.Count > 0)
                    this.Delete(toDeleteIDList);
            }
        }
    }

    /// <summary>
    /// Equality and hash use StrategyID alone, and the manager's IndexOf, Contains and Remove calls
    /// depend on this. A null StrategyID makes Equals and GetHashCode throw.
    /// </summary>
    public class StrategyScheduleSetting : IEquatable<StrategyScheduleSetting>
    {
        [StoragePrimaryKeyAttribute]
        public string StrategyID { get; set; }
        public SchedulePeriod DefaultPeriod { get; set; }
        /// <summary>
        /// StartTime and EndTime are expected as "HH:mm" strings, the format ParseTimeToMinute
        /// requires.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public bool ShowCheckPosition { get; set; }
        public bool Enable { get; set; }
        public bool DeleteTrade { get; set; }
        /// <summary>
        /// Stamp of the last scheduled start, which CanRunSchedule compares against the current
        /// window.
        /// </summary>
        public DateTime LastScheduleExecutedTime { get; set; }

        public StrategyScheduleSetting()
        {
        }
        /// <summary>
        /// Copies every property, giving an independent object equal by ID to the source.
        /// </summary>
        public StrategyScheduleSetting(StrategyScheduleSetting setting)
        {
            this.StrategyID = setting.StrategyID;
            this.DefaultPeriod = setting.DefaultPeriod;
            this.StartTime = setting.StartTime;
            this.EndTime = setting.EndTime;
            this.ShowCheckPosition = setting.ShowCheckPosition;
            this.Enable = setting.Enable;
            this.DeleteTrade = setting.DeleteTrade;
            this.LastScheduleExecutedTime = setting.LastScheduleExecutedTime;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any non-setting object, as well as null, compares unequal.
            StrategyScheduleSetting objAsSetting = obj as StrategyScheduleSetting;
            if (objAsSetting == null)
            {
                return false;
            }

            return Equals(objAsSetting);
        }

        public bool Equals(StrategyScheduleSetting other)
        {
            if (other == null)
            {
                return false;
            }

            return this.StrategyID.Equals(other.StrategyID);
        }

        public override int GetHashCode()
        {
            return this.StrategyID.GetHashCode();
        }
    }
}

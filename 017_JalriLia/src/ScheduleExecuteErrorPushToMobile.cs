/*
 * Batches the strategy IDs passed to Push and, one minute after the first ID arrives, sends one
 * summary message to mobile through IXQAppInfoManager. Push starts a one-shot timer when the queue
 * is empty and skips duplicate IDs. The timer or Logout calls pushToMobile, which drains the queue
 * under the lock. Login must run before Push because it creates the lock and the queue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrideMex.Interface.Manager;
using static BrideMex.Utilities.Logger.Logger;

namespace JalriLia
{
    public class ScheduleExecuteErrorPushToMobile
    {
        /// <summary>
        /// Lazy creates the single instance on first access to Instance, thread-safely by default.
        /// </summary>
        private static readonly Lazy<ScheduleExecuteErrorPushToMobile> _scheduleExecuteErrorPushToMobile = new Lazy<ScheduleExecuteErrorPushToMobile>(() => new ScheduleExecuteErrorPushToMobile());

        public static ScheduleExecuteErrorPushToMobile Instance => _scheduleExecuteErrorPushToMobile.Value;
        /// <summary>
        /// 1000 ms × 60 = 60,000 ms, the delay before a batch is sent.
        /// </summary>
        private readonly int oneMinuteInterval = 1000 * 60;

        private static System.Timers.Timer _oneMinuteTimer;
        private Queue<string> _strategyQueue;
        private static object _lockQueue;
        private string _name;
        private IXQAppInfoManager _xqAppMgr;

        public void Login(IXQAppInfoManager xqAppMgr)
        {
            _xqAppMgr = xqAppMgr;
            _lockQueue = new object();
            _strategyQueue = new Queue<string>();
        }

        public void Push(string strategyID, string strategyName)
        {
            lock (_lockQueue)
            {
                // An empty queue means no batch is pending. Any old timer is stopped, a new
                // one-shot timer starts, and this strategy's name is the one the message will
                // show.
                if (_strategyQueue.Count == 0)
                {
                    _oneMinuteTimer?.Stop();
                    _oneMinuteTimer = new System.Timers.Timer(oneMinuteInterval);
                    _oneMinuteTimer.Elapsed += onTimer;
                    _oneMinuteTimer.AutoReset = false;
                    _oneMinuteTimer.Start();
                    _name = strategyName;
                }
                // Each ID is kept once per batch, so pushing A, A, B yields a count of 2.
                if (!_strategyQueue.Contains(strategyID))
                    _strategyQueue.Enqueue(strategyID);
            }
        }

        public void Logout()
        {
            _oneMinuteTimer?.Stop();
            if (_strategyQueue?.Count > 0)
            {
                pushToMobile();
            }
        }

        private void onTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            pushToMobile();
        }

        private void pushToMobile()
        {
            int strategyCount;
            lock (_lockQueue)
            {
                strategyCount = _strategyQueue.Count;
                // The queue is counted and cleared inside the lock, so a later Push starts a new
                // batch and timer.
                _strategyQueue.Clear();
            }

            string message;
            if (strategyCount == 1)
            {
                message = string.Format(Properties.Resource.ScheduleExecuteErrorOne, _name);
            }
            else if (strategyCount > 1)
            {
                message = string.Format(Properties.Resource.ScheduleExecuteErrorMulti, _name, strategyCount);
            }
            else
            {
                LogManager.Error($"_strategyQueue Count {strategyCount}");
                return;
            }

            JObject jObject = new JObject
            {
                ["PCName"] = Environment.MachineName,
                ["Lang"] = _xqAppMgr?.GetSettingValue("System.OSLANG"),
                ["Message"] = message,
            };

            // If the manager is null, ?? false turns the result into false and nothing is logged.
            // An error is logged only when the send returns false.
            if (!_xqAppMgr?.SendMonitorMsgToMobile(jObject.ToString(Formatting.None), 10) ?? false)
            {
                LogManager.Error("SendMonitorMsgToMobile");
            }
        }
    }
}

/*
 * Fills alert fields on execution records and sends them to the XQAlert center, and separately
 * runs a mobile monitoring session with a heartbeat. XQAlertPushNotification gets the strategy for
 * an ID from the JalriLia manager and derives one long/short code from it. It then stamps each
 * qualifying record's ExtraFields with the strategy name, that code, a message and the strategy
 * notes, and sends the record through the manager's XQAppWrapper. XSATMonitor wraps an
 * IXQAppInfoManager: Launch sends type 6 and starts a timer, each timer tick sends type 5 only
 * while the monitoring flag is set, and Off stops both and sends type 7.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Enums;
using BrideMex.Interface.Manager;
using JalriLia.ExecutionRecord;

namespace JalriLia
{
    /// <summary>
    /// 用來處理當需要推播給XQAlert處理時使用
    /// </summary>
    internal class XQAlertPushNotification
    {
        /// <summary>
        /// 交易策略管理器
        /// </summary>
        private JalriLia _tradeStrategyManager;

        public XQAlertPushNotification (JalriLia manager)
        {
            _tradeStrategyManager = manager;
        }

        /// <summary>
        /// 推播到XQAlert服務
        /// </summary>
        /// <param name="strategyID">指定策略ID</param>
        /// <param name="records">實際執行記錄</param>
        public void PushToXQAlert (string strategyID , List<ExecutionRecordItem> records)
        {
            // A null strategy, which includes the case where the manager itself is null, ends the
            // call before any record is touched.
            XSTradeStrategy strategy = _tradeStrategyManager?.GetClonedStrategy(strategyID);
            if (strategy == null)
            {
                return;
            }

            // Computed once outside the loop because every record in the batch belongs to the same
            // strategy.
            int bsType = ConvertLongShortType_ForXQAlert(strategy.TradeParameter.SecuritySetting.LongShort);

            foreach (var item in records)
            {
                // Records without ExtraFields are skipped, since every field set below lives on
                // that object.
                if (item.ExtraFields == null)
                {
                    continue;
                }

                switch (item.Type)
                {
                    case ActionType.SA_ALERT_TRANSACTION_ALERT:
                    {
                        // The cast assumes records of this action type carry SymbolAlert data; any
                        // other payload type throws InvalidCastException here.
                        SymbolAlert data = (SymbolAlert)item.RecordData;

                        item.ExtraFields.AlertName = strategy.Name;
                        item.ExtraFields.BSType = bsType;

                        item.ExtraFields.Msg = ExecutionRecordMessage.Format(item.Type, item.RecordData);
                        // A non-empty Alert text from the symbol alert wins; an empty or null
                        // Alert falls back to the generic formatted message for the action type.
                        if (!string.IsNullOrEmpty(data.Alert))
                        {
                            item.ExtraFields.Msg = data.Alert;
                        }
                        else
                        {
                            item.ExtraFields.Msg = ExecutionRecordMessage.Format(item.Type, item.RecordData);
                        }
                        item.ExtraFields.Comment = strategy.Notes;

                        // One send per qualifying record; if the manager is null the send is
                        // skipped, but the record's fields have already been changed.
                        _tradeStrategyManager?.XQAppWrapper.SendToXQAlertCenter(strategyID, item);
                    }
                    break;
                    // Simulated fills also record the buy/sell side as a long, and unlike the
                    // alert case the message is always the formatted one.
                    case ActionType.SA_SIMULATOR_FILLED:
                        SOFilled sof = (SOFilled)item.RecordData;
                        item.ExtraFields.BuySell = (long)sof.BS;
                        item.ExtraFields.AlertName = strategy.Name;
                        item.ExtraFields.BSType = bsType;
                        item.ExtraFields.Msg = ExecutionRecordMessage.Format(item.Type, item.RecordData);
                        item.ExtraFields.Comment = strategy.Notes;
                        _tradeStrategyManager?.XQAppWrapper.SendToXQAlertCenter(strategyID, item);
                        break;
                    // Any other action type leaves the record unchanged and sends nothing.
                    default: continue;
                }
            }
        }

        /// <summary>
        /// 解析交易指令記錄
        /// </summary>
        /// <param name="strategy">Active交易策略物件</param>
        /// <param name="record">要解析的記錄物件</param>
        private void ParseOrderRecord (XSTradeStrategy strategy , ExecutionRecordItem record)
        {
            // Fills the same four fields as PushToXQAlert but takes Msg straight from the record's
            // own Message and sends nothing; ExtraFields must already be non-null.
            record.ExtraFields.AlertName = strategy.Name;
            record.ExtraFields.BSType = ConvertLongShortType_ForXQAlert(strategy.TradeParameter.SecuritySetting.LongShort);

            record.ExtraFields.Msg = record.Message;
            record.ExtraFields.Comment = strategy.Notes;
        }

        /// <summary>
        /// 解析交易成交指令記錄
        /// </summary>
        /// <param name="strategy">Active交易策略物件</param>
        /// <param name="record">要解析的記錄物件</param>
        private void ParseFilledRecord (XSTradeStrategy strategy , ExecutionRecordItem record)
        {
            // Uses the same field mapping as the order record variant, including Msg taken from
            // record.Message.
            record.ExtraFields.AlertName = strategy.Name;
            record.ExtraFields.BSType = ConvertLongShortType_ForXQAlert(strategy.TradeParameter.SecuritySetting.LongShort);

            record.ExtraFields.Msg = record.Message;
            record.ExtraFields.Comment = strategy.Notes;
        }

        /// <summary>
        /// 解析交易改單/刪單指令記錄
        /// </summary>
        /// <param name="strategy">Active交易策略物件</param>
        /// <param name="record">要解析的記錄物件</param>
        private void ParseAlterRecord (XSTradeStrategy strategy , ExecutionRecordItem record)
        {
            record.ExtraFields.AlertName = strategy.Name;
            record.ExtraFields.BSType = ConvertLongShortType_ForXQAlert(strategy.TradeParameter.SecuritySetting.LongShort);

            record.ExtraFields.Msg = record.Message;
            record.ExtraFields.Comment = strategy.Notes;
        }

        /// <summary>
        /// 取得交易指令標簽
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string GetTradeOrderLabel (dynamic data)
        {
            // data is dynamic, so Label is resolved at run time: a label of "Entry" becomes
            // "[Entry]", while a null or empty label yields an empty string.
            if (!string.IsNullOrEmpty(data.Label))
            {
                return $"[{data.Label}]";
            }
            return string.Empty;
        }

        /// <summary>
        /// 多空類別轉換
        /// </summary>
        /// <param name="longShort"></param>
        /// <returns></returns>
        private int ConvertLongShortType_ForXQAlert (LongShortType longShort)
        {
            // Any is forced to 0; every other value passes through as its underlying integer, so
            // the result follows the enum's declared numbers.
            switch (longShort)
            {
                case LongShortType.Any:
                    return 0;
                default:
                    return (int)longShort;
            }
        }
    }
    /// <summary>
    /// Ties the monitoring flag to the heartbeat timer. The timer only sends while the flag is set,
    /// so Off clears the flag as well as stopping the timer.
    /// </summary>
    internal class XSATMonitor
    {
        private IXQAppInfoManager _xqApp;
        private bool             _monitoring = false;

        public bool Monitoring => _monitoring;

        private System.Timers.Timer _heartbeatTimer = new System.Timers.Timer();

        public XSATMonitor (IXQAppInfoManager xqApp , int heartbeat)
        {
            _xqApp = xqApp;
            // System.Timers.Timer takes its interval in milliseconds, so heartbeat is a period in
            // ms. A value of zero or less makes setting Interval throw.
            _heartbeatTimer.Interval = heartbeat;
            _heartbeatTimer.Elapsed += TimersTimer_Elapsed;
        }

        public bool Launch ()
        {
            // Builds a compact JSON body holding the machine name and the OS language setting;
            // through dynamic JObject these become properties named PCName and Lang.
            dynamic obj = new JObject();
            obj.PCName = Environment.MachineName;
            obj.Lang = _xqApp?.GetSettingValue("System.OSLANG");
            // The flag is set and the timer started whatever the send returned, so a failed
            // announcement is still followed by heartbeats.
            bool ret = _xqApp?.SendMonitorMsgToMobile(obj.ToString(Formatting.None) , 6);
            _monitoring = true;
            _heartbeatTimer.Start();
            return ret;
        }

        public bool Off ()
        {
            // Calling Off when not monitoring sends nothing and returns false.
            if (!_monitoring)
            {
                return false;
            }

            _heartbeatTimer.Stop();
            _monitoring = false;
            return _xqApp.SendMonitorMsgToMobile("" , 7);
        }

        public bool SendMessageToMoblie (string stateJson , int type)
        {
            return _xqApp.SendMonitorMsgToMobile(stateJson , type);
        }

        private void TimersTimer_Elapsed (object sender , System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread; the flag check stops heartbeats once Off
            // has cleared it.
            if (_monitoring)
            {
                _xqApp.SendMonitorMsgToMobile("" , 5);
            }
        }
    }
}

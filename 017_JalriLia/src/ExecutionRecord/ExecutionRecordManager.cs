/*
 * Turns execution records from the server's JSON notifications and from client-side events into
 * per-strategy lists, then sends each list out to listeners and push channels.
 * AddXSServerExecutionRecord and AddCustomExecutionRecord both end in ProcessExecutionRecords on
 * the caller's thread, and the batch thread in the other part of this class calls it too.
 * ProcessExecutionRecords raises DataArrived first and then calls the mobile, XQAlert and ATError
 * handlers. Last, it sends qualifying error rows as trade messages when the strategy has push
 * enabled.
 */
namespace JalriLia.ExecutionRecord
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;
    using BrideMex.Common.Enums;
    using BrideMex.Common.ExecuteRecord;
    using static BrideMex.Utilities.Logger.Logger;

    partial class ExecutionRecordManager
    {
        /// <summary>
        /// 处理后台远端返回的策略执行记录
        /// </summary>
        /// <param name="dataArray">远端数组数据</param>
        public void AddXSServerExecutionRecord(JArray dataArray)
        {
            //按策略分组后置
            Dictionary<string, List<ExecutionRecordItem>> strategyList = new Dictionary<string, List<ExecutionRecordItem>>();
            foreach (var item in dataArray)
            {
                try
                {
                    // Non-object array entries are skipped without logging.
                    if (item.Type != JTokenType.Object)
                        continue;

                    var json = item.Value<JObject>();
                    string strStrategyID = json.GetValue("StrategyID").Value<string>();
                    // The strategy's list is created before conversion, so an item that fails to
                    // convert can leave an empty list, which ProcessExecutionRecords ignores.
                    if (!strategyList.ContainsKey(strStrategyID))
                    {
                        strategyList.Add(strStrategyID, new List<ExecutionRecordItem>());
                    }

                    ExecutionRecordItem executionRecord;
                    if (ExecutionRecordConverter.ToExecutionRecord(json, out executionRecord))
                    {
                        LogRecordItem(executionRecord);
                        strategyList[strStrategyID].Add(executionRecord);
                    }
                }
                catch (Exception e)
                {
                    //容错处理，逐条，不影响整体
                    LogManager.Error("parsing exec record notify error");
                    // Any exception while reading one item is logged and only that item is lost;
                    // the rest of the array still goes through.
                    LogManager.Error(e);
                }
            }

            // Each strategy's rows are forwarded directly on this thread, not through the batch
            // queue.
            foreach (var item in strategyList)
            {
                //批量放到队列处理
                ProcessExecutionRecords(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 记录执行记录日志
        /// </summary>
        /// <param name="record"></param>
        private void LogRecordItem(ExecutionRecordItem record)
        {
            // Only the seven error types are logged; every other type passes silently.
            switch (record.Type)
            {
                case ActionType.ATError:
                case ActionType.UserError:
                case ActionType.TaskError:
                case ActionType.RuntimeError:
                case ActionType.ReadyError:
                case ActionType.PushError:
                case ActionType.ServerNotify_Error:
                    LogManager.Info("ErrorRecord", record.TypeString + ": " + record.Message);
                    break;
            }
        }

        /// <summary>
        /// 添加客户端的执行记录
        /// </summary>
        /// <param name="triggerTime">执行时间</param>
        /// <param name="symbolID">交易标的ID</param>
        /// <param name="message">执行信息</param>
        /// <param name="state">执行状态</param>
        /// <param name="strategyID">策略ID</param>
        public void AddCustomExecutionRecord(DateTime triggerTime, string symbolID, string strategyID,
            ActionType state, string message)
        {
            ExecutionRecordItem record;
            if (ExecutionRecordConverter.ToCustomExecutionRecord(triggerTime, symbolID, state, message, out record))
            {
                // A record that fails conversion is discarded; otherwise it is forwarded alone as
                // a one-item list.
                ProcessExecutionRecords(strategyID, new List<ExecutionRecordItem>() { record });
            }
        }

        private void ProcessExecutionRecords(string strategyID, List<ExecutionRecordItem> newRecords)
        {
            // 除掉记录为空的情况
            if (newRecords.Count == 0)
            {
                // An empty list raises no event and sends no push.
                return;
            }

            // 单独更新服务器记录
            _dataArrived?.Invoke(this, new BrideMex.Common.Events.ExecutionRecordEventArgs(strategyID, newRecords));

            //移动端推送消息
            JalriLia.Instance.PushNotificationManager.Mobile_SendMessage(strategyID, newRecords);

            //XQAlert推送消息
            JalriLia.Instance.PushNotificationManager.XQAlert_PushNotification(strategyID, newRecords);

            //处理下 ATError 错误逻辑
            JalriLia.Instance.PushNotificationManager.ProcessATErrors(strategyID, newRecords);

            //TradeMSNMassageReceiver 推送消息
            AddPushToMSNRecord(strategyID, newRecords);
        }

        //将错误类执行记录通过交易消息推送
        private void AddPushToMSNRecord(string strategyID, List<ExecutionRecordItem> newRecords)
        {
            // 放个副本
            var strategy = JalriLia.Instance.GetClonedStrategy(strategyID);
            // When no strategy clone is available, nothing is pushed.
            if (strategy == null)
                return;

            // 开启推送
            if (strategy.IsPush)
            {
                // 推送消息： 1微信 2短信 。
                if (strategy.PushTarget == PushTarget.WeChat || strategy.PushTarget == PushTarget.SMS)
                {
                    foreach (var record in newRecords)
                    {
                        bool isATRaiseError = false;
                        // This set differs from the logged error types: RuntimeWarning is pushed
                        // here, while ReadyError is not.
                        switch (record.Type)
                        {
                            case ActionType.ATError:
                            case ActionType.UserError:
                            case ActionType.TaskError:
                            case ActionType.RuntimeError:
                            case ActionType.RuntimeWarning:
                            case ActionType.PushError:
                            case ActionType.ServerNotify_Error:
                                isATRaiseError = true;
                                break;
                        }

                        if (!isATRaiseError)
                            continue;

                        // A RuntimeError is skipped only when the push manager classes it as a
                        // raised runtime error and the preference value is exactly "0"; if
                        // XQAppWrapper is null, the comparison fails and the record is pushed.
                        if (
                            record.Type == ActionType.RuntimeError
                            && JalriLia.Instance.PushNotificationManager.IsRaiseRumtimeError(record)
                            && JalriLia.Instance.XQAppWrapper?.GetXQSysParam("szKey_Preference_PushRaiseRuntimeErrorAT") == "0"
                        )
                        {
                            continue;
                        }

                        // The title is the strategy name, a space and the record's stock name.
                        string strTitle = JalriLia.Instance.GetStrategyName(strategyID)
                            + " " + record.StockName;
                        string strMessage = record.Message;
                        JalriLia.Instance.SendTradeMSNMessage(strTitle, strMessage);
                    }
                }
            }
        }
    }
}

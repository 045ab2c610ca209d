/*
 * Collects binary execution records from the trading engine on a queue and lets a background
 * thread forward them in per-strategy batches, while also exposing the record event that readers
 * subscribe to. AddXSServerExecutionRecordData converts and logs each record, then enqueues it
 * with its strategy ID. ProcessBatchQueue wakes every 100 ms, drains the queue, groups rows by
 * strategy and passes each group to ProcessExecutionRecords on that thread. The queue is the state
 * shared between the producing callers and the background thread.
 */
namespace JalriLia.ExecutionRecord
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using System.Linq;
    using BrideMex.Common.BianryDataFormat;
    using BrideMex.Common.Enums;
    using BrideMex.Common.Events;
    using BrideMex.Common.ExecuteRecord;

    /// <summary>
    /// 执行记录的全局管理。
    /// </summary>
    internal partial class ExecutionRecordManager
    {
        /// <summary>
        /// Implemented by readers; it lets the manager call a subscriber back as soon as it
        /// attaches to DataArrived.
        /// </summary>
        internal interface ISubscriber
        {
            string StrategyID { get; }
            void OnDataReady(string strategyID);
        }

        private const int _FETCH_COUNT = 1000;

        private readonly Thread _batchRecordThread;
        private readonly ConcurrentQueue<(string strategyId, ExecutionRecordItem record)> _batchedRecordQueue =
            new ConcurrentQueue<(string strategyId, ExecutionRecordItem record)>();
        private bool _isBatchRunning = true;

        private event EventHandler<ExecutionRecordEventArgs> _dataArrived;

        public event EventHandler<ExecutionRecordEventArgs> DataArrived
        {
            add
            {
                // When the handler belongs to an ISubscriber, its OnDataReady runs synchronously
                // before the handler is attached, so the subscriber learns it is ready even if no
                // records ever arrive.
                if (value.Target is ISubscriber subscriber)
                {
                    subscriber.OnDataReady(subscriber.StrategyID);
                }

                _dataArrived += value;
            }
            remove
            {
                _dataArrived -= value;
            }
        }

        public ExecutionRecordManager()
        {
            // A background thread, so it does not keep the process alive; it starts with the
            // manager and loops while _isBatchRunning is true.
            _batchRecordThread = new Thread(ProcessBatchQueue) { IsBackground = true };
            _batchRecordThread.Start();
        }

        /// <summary>
        /// A record the trading engine sent as binary data: it becomes a row and joins the batch
        /// queue, which hands it on with the other rows of its strategy.
        /// </summary>
        public void AddXSServerExecutionRecordData(ATResultData info, object data, TriggerInfo? triggerInfo)
        {
            ExecutionRecordItem record;
            // Records that fail conversion are dropped without logging or queuing.
            if (ExecutionRecordConverter.ToExecutionRecordData(info, data, triggerInfo, out record))
            {
                LogRecordItem(record);
                _batchedRecordQueue.Enqueue((info.StrategyID, record));
            }
        }

        /// <summary>
        /// The error rows of the strategy's last execution, for the auto-test report. Null when the
        /// records cannot be read.
        /// </summary>
        public List<ExecutionRecordItem> GetErrorRecordForATTest(string strategyID)
        {
            using (var reader = new ExecutionRecordReader())
            {
                reader.OpenRead(strategyID);
                // No execution time means there is nothing to report, so null is returned; the
                // using block still disposes the reader.
                if (!reader.GetLastExecTime(out DateTime execTime))
                {
                    return null;
                }
                // Fetches every row from the last execution time up to now in ascending trigger
                // order, then keeps only the error types; a null fetch result stays null.
                return reader.FetchRangeByTriggerTime(execTime, DateTime.Now, int.MaxValue, ExecutionRecordOrdering.TriggerTimeAsc, new SearchCondition(), out _)
                    ?.Where(r => _errorTypes.Contains(r.Type)).ToList();
            }
        }

        private static readonly HashSet<ActionType> _errorTypes = new HashSet<ActionType>
        {
            ActionType.ATError, ActionType.UserError, ActionType.TaskError, ActionType.RuntimeError,
            ActionType.ReadyError, ActionType.PushError, ActionType.ServerNotify_Error
        };

        private void ProcessBatchQueue()
        {
            while (_isBatchRunning)
            {
                Thread.Sleep(100);

                if (!_batchedRecordQueue.IsEmpty)
                {
                    //将队列数据批量按照策略存储
                    var groupedItems = new Dictionary<string, List<ExecutionRecordItem>>();

                    // 批量处理历史执行记录 (扫描一遍队列，读取生成分组列表)
                    while (_batchedRecordQueue.TryDequeue(out var historyItem))
                    {
                        // Rows keep their queue order within each strategy's list, e.g. A1, B1, A2
                        // gives A:[A1, A2] and B:[B1].
                        if (!groupedItems.ContainsKey(historyItem.strategyId))
                        {
                            groupedItems[historyItem.strategyId] = new List<ExecutionRecordItem>();
                        }
                        groupedItems[historyItem.strategyId].Add(historyItem.record);
                    }

                    foreach (var group in groupedItems)
                    {
                        ProcessExecutionRecords(group.Key, group.Value);   // 处理执行记录(并推送)
                    }
                }
            }
        }
    }
}

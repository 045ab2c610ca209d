namespace JalriLia.ExecutionRecord
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using BrideMex.Common.Events;
    using BrideMex.Common.ExecuteRecord;

    /// <summary>
    /// 执行记录的全局管理。
    /// </summary>
    internal partial class ExecutionRecordManager
    {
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
                // Subscribers that implement ISubscriber get OnDataReady synchronously, before
                // they are attached, so they can load history first.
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
            // The thread is a background thread, so it never keeps the process alive. Nothing
            // shown clears _isBatchRunning, so the loop runs for the life of the process.
            _batchRecordThread = new Thread(ProcessBatchQueue) { IsBackground = true };
            _batchRecordThread.Start();
        }

        private void ProcessBatchQueue()
        {
            while (_isBatchRunning)
            {
                // The 100 ms sleep lets records queued in that window be merged into one batch per
                // strategy.
                Thread.Sleep(100);

                if (!_batchedRecordQueue.IsEmpty)
                {
                    //将队列数据批量按照策略存储
                    var groupedItems = new Dictionary<string, List<ExecutionRecordItem>>();

                    // 批量处理历史执行记录 (扫描一遍队列，读取生成分组列表)
                    while (_batchedRecordQueue.TryDequeue(out var historyItem))
                    {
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

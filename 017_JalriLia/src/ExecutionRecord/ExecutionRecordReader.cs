/*
 * Reads one strategy's execution records, both on request and as a live stream. Requests build a
 * frame for the strategy through FrameBuilder, send it through the trade proxy client and parse
 * the reply; the fetch methods use the ID set by OpenRead. For the stream, OpenRead subscribes to
 * the record manager's DataArrived and starts a background loop. Matching events are buffered, and
 * the loop drains the buffer and raises NewDataArrived, holding back while the UI is busy.
 * CloseRead or Dispose unsubscribes and ends the loop.
 */
namespace JalriLia.ExecutionRecord
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using BrideMex.Common.Enums;
    using BrideMex.Common.Events;
    using BrideMex.Common.ExecuteRecord;
    using global::JalriLia.Properties;
    using global::JalriLia.Request;
    using static BrideMex.Utilities.Logger.Logger;


    /// <summary>
    /// 策略执行记录-读取端。
    /// 通过 OpenRead 开始接收指定策略的执行记录，通过 CloseRead 或 Dispose 停止接收。
    /// </summary>
    public class ExecutionRecordReader : ExecutionRecordManager.ISubscriber, IDisposable
    {
        /// <summary>
        /// Volatile because OpenRead writes it while the notify loop and the event-handler thread
        /// read it.
        /// </summary>
        private volatile string _strategyID = string.Empty;
        private JalriLia _strategyMgr = JalriLia.Instance;
        /// <summary>
        /// Filled by the DataArrived handler and drained only by the notify loop.
        /// </summary>
        private ConcurrentQueue<ExecutionRecordEventArgs> _buffer = new ConcurrentQueue<ExecutionRecordEventArgs>();
        /// <summary>
        /// Wakes the notify loop when data arrives or StopNotify runs; the loop blocks on it
        /// whenever the buffer is empty.
        /// </summary>
        private AutoResetEvent _wakeNotify = new AutoResetEvent(false);
        private bool _isNotifying = false;

        /// <summary>
        /// 当订阅就绪时触发
        /// </summary>
        public event EventHandler<ExecutionRecordEventArgs> DataReady;

        /// <summary>
        /// 当策略日志产生新数据时触发
        /// </summary>
        public event EventHandler<ExecutionRecordEventArgs> NewDataArrived;

        /// <summary>
        /// 开始接收指定策略的执行记录。
        /// 使用完此类以后一定要保证调用Dispose。
        /// </summary>
        /// <param name="strategyID">欲读取的策略ID</param>
        public void OpenRead(string strategyID)
        {
            _strategyID = strategyID;
            // Removing before adding keeps a single subscription when OpenRead is called again.
            // The add also makes the manager call OnDataReady, so DataReady fires synchronously
            // inside this call, and handlers must already be attached to see it.
            _strategyMgr.RecordManager.DataArrived -= ExecutionRecordManager_OnDataArrived;
            _strategyMgr.RecordManager.DataArrived += ExecutionRecordManager_OnDataArrived;
            StartNotify();
        }

        /// <summary>
        /// 停止接收执行记录。
        /// </summary>
        public void CloseRead()
        {
            _strategyMgr.RecordManager.DataArrived -= ExecutionRecordManager_OnDataArrived;
            StopNotify();
        }

        /// <summary>
        /// 获取执行记录的时间
        /// </summary>
        public async Task<ExecutionHistoryResult> GetExecutionHistory(string strategyID)
        {
            NonBlockingRequest request = new NonBlockingRequest(_strategyMgr.XSTradeProxyClient);
            // Awaited, so the caller is not blocked; any status other than OK comes back as a
            // failed result carrying its message.
            RequestStatus status = await request.RequestAsync(XSATFrame.Client.FrameBuilder.Create(strategyID).StrategyExecTime());
            if (status != RequestStatus.OK)
            {
                return new ExecutionHistoryResult()
                {
                    OK = false,
                    StrategyID = strategyID,
                    Message = ErrorMessage(status)
                };
            }

            // A reply that cannot be turned into a time list is reported as a parse error.
            if (XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetExecTimeList(out List<DateTime> timeList))
            {
                return new ExecutionHistoryResult()
                {
                    OK = true,
                    StrategyID = strategyID,
                    ExecutionHistory = timeList
                };
            }
            return new ExecutionHistoryResult()
            {
                OK = false,
                StrategyID = strategyID,
                Message = ErrorMessage(RequestStatus.ParseError)
            };
        }

        /// <summary>
        /// 获取策略执行记录
        /// </summary>
        /// <param name="execTime">策略执行时间</param>
        /// <param name="triggerTime">触发时间</param>
        /// <param name="count">请求记录数</param>
        /// <param name="order">升序/降序</param>
        /// <param name="filter">筛选条件</param>
        /// <param name="resultCount">返回报文中的记录数量</param>
        /// <returns></returns>
        public IList<ExecutionRecordItem> FetchRangeByTriggerTime(
            DateTime execTime, DateTime triggerTime, int count, ExecutionRecordOrdering order, SearchCondition filter, out int resultCount
        )
        {
            BlockingRequest request = new BlockingRequest(JalriLia.Instance.XSTradeProxyClient);
            // Uses the ID given to OpenRead; without it, the request goes out with an empty
            // strategy ID.
            request.Request(XSATFrame.Client.FrameBuilder.Create(_strategyID).SingleExecRecords(execTime, triggerTime, count, order, filter));
            XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetExecRecords(out List<ExecutionRecordItem> items, out int totalCount);
            // resultCount is the count parsed from the reply alongside the items.
            resultCount = totalCount;
            return items;
        }

        /// <summary>
        /// 根据时间戳和索引查询日志
        /// </summary>
        /// <param name="execTime">执行批次</param>
        /// <param name="triggerTime">时间戳</param>
        /// <param name="index">当前数据行号</param>
        /// <param name="count">需要取的记录总数</param>
        /// <param name="resultCount">返回的记录总数</param>
        /// <returns></returns>
        public IList<ExecutionRecordItem> FetchRangeByTriggerTimeAndIndex(
            DateTime execTime, DateTime triggerTime, int index, int count, ExecutionRecordOrdering order, SearchCondition filter, out int resultCount
        )
        {
            BlockingRequest request = new BlockingRequest(JalriLia.Instance.XSTradeProxyClient);
            // The same request as FetchRangeByTriggerTime, with the row index added to the frame.
            request.Request(XSATFrame.Client.FrameBuilder.Create(_strategyID).SingleExecRecords(execTime, triggerTime, index, count, order, filter));
            XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetExecRecords(out List<ExecutionRecordItem> items, out int totalCount);
            resultCount = totalCount;
            return items;
        }

        /// <summary>
        /// 获取最后一笔执行记录的时间
        /// </summary>
        public bool GetLastExecTime(out DateTime execTime)
        {
            execTime = DateTime.MinValue;
            BlockingRequest request = new BlockingRequest(JalriLia.Instance.XSTradeProxyClient);
            if (request.Request(XSATFrame.Client.FrameBuilder.Create(_strategyID).StrategyExecTime()) != RequestStatus.OK)
            {
                LogManager.Error("InitExecutionDateTime", "request StrategyExecTime failed");
                return false;
            }
            XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetExecTimeList(out List<DateTime> execTimeList);
            // A null or empty list means the strategy has no execution yet, and execTime stays
            // DateTime.MinValue.
            if (execTimeList == null || execTimeList.Count <= 0)
                return false;

            // The final entry of the returned list is taken as the last execution time.
            execTime = execTimeList.Last();
            return true;
        }

        private string ErrorMessage(RequestStatus status)
        {
            // OK maps to an empty string; any status not listed falls back to the Unknown message.
            switch (status)
            {
                case RequestStatus.OK:
                    return "";
                case RequestStatus.ParseError:
                    return Resource.ExecutionRecordReaderError_ParseError;
                case RequestStatus.SendDataError:
                    return Resource.ExecutionRecordReaderError_SendData;
                case RequestStatus.Timeout:
                    return Resource.ExecutionRecordReaderError_Timeout;
                case RequestStatus.Unknown:
                    return Resource.ExecutionRecordReaderError_Unknown;
                default:
                    return Resource.ExecutionRecordReaderError_Unknown;
            }
        }

        private async void StartNotify()
        {
            // This guard stops a second OpenRead from starting another loop while one is running.
            if (_isNotifying)
                return;
            _isNotifying = true;
            var task = Task.Run(() =>
            {
                int jumpCount = 0;
                while (_isNotifying)
                {
                    // Delivery waits while records are buffered and the UI idle callback reports
                    // not idle, but at most five times in a row. jumpCount goes from 1 to 5 on
                    // skipped passes; on the sixth pass the jumpCount < 5 test fails, so the
                    // records are delivered anyway and the count resets.
                    if (_buffer.Count > 0
                        && !JalriLia
                           .Instance
                           .XQAppWrapper
                           .RefUIIdleCallback(14, (XQMessageNotifyEvent)null)
                        && jumpCount < 5)
                    {
                        ++jumpCount;
                        // Warnings are written for skips 2 through 5, not for the first.
                        if (jumpCount > 1)  //暂时不加开关，先记录日志
                        {
                            LogUI.Warn(string.Format("Excution record skipped {0} times, buffer size = {1}", jumpCount, _buffer.Count));
                        }
                    }
                    else
                    {
                        jumpCount = 0;

                        List<ExecutionRecordItem> availables = new List<ExecutionRecordItem>();
                        ExecutionRecordEventArgs record;
                        while (_buffer.TryDequeue(out record))
                        {
                            // After OpenRead switches strategies, events left over from the
                            // earlier strategy ID are dropped here.
                            if (record.StrategyID == _strategyID)
                            {
                                availables.AddRange(record.Records);
                            }
                        }

                        if (availables.Count > 0)
                        {
                            // NewDataArrived is raised on this background task, so its handlers
                            // run off the UI thread.
                            if (NewDataArrived != null)
                            {
                                var args = new ExecutionRecordEventArgs(_strategyID, availables);
                                NewDataArrived.Invoke(this, args);
                            }
                        }
                    }

                    // After each pass the loop pauses 100 ms; if the buffer is empty, it then
                    // blocks until new data or StopNotify wakes it.
                    Thread.Sleep(TimeSpan.FromMilliseconds(100));
                    if (_buffer.Count <= 0)
                        _wakeNotify.WaitOne();
                }
            });
            await task;
        }

        private void StopNotify()
        {
            // Releases idle callback 14 before clearing the flag; Set then wakes a blocked loop so
            // that it sees the flag and exits.
            JalriLia.Instance.XQAppWrapper.UnRefUIIdleCallback(14);
            _isNotifying = false;
            _wakeNotify.Set();
        }

        private void ExecutionRecordManager_OnDataArrived(object sender, ExecutionRecordEventArgs e)
        {
            // Only events for the current strategy are buffered; others are ignored.
            if (e.StrategyID == _strategyID)
            {
                _buffer.Enqueue(e);
                _wakeNotify.Set();
            }
        }

        public string StrategyID
        {
            get
            {
                return _strategyID;
            }
        }

        public void OnDataReady(string strategyID)
        {
            // The manager calls this when the reader subscribes; the event carries the current ID
            // and an empty record list.
            DataReady?.Invoke(this, new ExecutionRecordEventArgs(_strategyID, new List<ExecutionRecordItem>()));
        }

        private bool disposed = false;

        public void Dispose()
        {
            if (!disposed)
            {
                // The flag is set first, so repeated Dispose calls close the reader only once.
                disposed = true;
                this.CloseRead();
            }
        }
    }
}

/*
 * Spreads asynchronous requests over a pool of DJAsyncRequestProcessor children, and every child
 * is configured from this processor's own configuration node. InitializeTask builds the pool,
 * registers this object with the timer service and stores the children by index. StartTask,
 * SuspendTask and FinishTask then pass to each child before reaching the base class. New requests
 * go to a child chosen by an Interlocked round-robin counter, while finished results go to
 * whichever child the caller passes in. RESET and TIME events come through SendMessage and
 * ProcessEvent and are passed on to the children as RESET and CLEAN.
 */
using System;
using System.Text;
using System.Xml;
using System.Threading;
using System.Management;
using System.Collections;
using System.Collections.Generic;
namespace ZentaVio
{
    public class DJAsyncRequestProcessors : DJEventProcessor, IDJObserver
    {
        /// <summary>
        /// timer_time and timer_id read from the configuration; in this class they are only echoed
        /// by GetMonitorInfo.
        /// </summary>
        private string m_time = string.Empty;
        private string m_time_id = string.Empty;
        /// <summary>
        /// Number of children built by InitializeTask; CheckoutProcessor uses it as the round-robin
        /// modulus and skips the counter when it is 1.
        /// </summary>
        private int m_count = 0;
        /// <summary>
        /// Round-robin counter that only grows and wraps on overflow; it is reduced modulo m_count
        /// on each read, never in place.
        /// </summary>
        private int m_index = 0;
        private string m_id;
        private DJAsyncRequestResultHttpProcessor m_resultHttpProcessor;
        private DJAsyncRequestProcessor m_processor;
        private object m_server;
        /// <summary>
        /// Children keyed by index 0..count-1, the same value each child holds in Index.
        /// </summary>
        private Dictionary<int, DJAsyncRequestProcessor> m_processors = new Dictionary<int, DJAsyncRequestProcessor>();
        private string m_logFolder = string.Empty;
        public int Count { get { return m_count; } }
        public string Id { get { return m_id; } }

        public DJAsyncRequestProcessor Processor { get { return m_processor; } }
        public DJAsyncRequestResultHttpProcessor ResultHttpProcessor { get { return m_resultHttpProcessor; } set { m_resultHttpProcessor = value; } }

        public string ObserverName { get; set; }

        public object Server { get { return m_server; } set { m_server = value; } }
        public string LogFolder { get { return m_logFolder; } set { m_logFolder = value; } }


        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Observer callback that wraps the incoming head in a new message and posts it to this
        /// processor so ProcessEvent handles it; only the head is copied and itemMap is dropped.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent message = new DJEventContent();
            message.Head = head;
            this.SendMessage(message);
        }


        /// <summary>
        /// 初始化任务信息
        /// </summary>
        /// <returns></returns>
        public override int InitializeTask()
        {
            // One node supplies this pool's timer settings and, through SetConfig, each child's
            // configuration.
            XmlNode node = this.Config.ConfNode;

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            // Registers this object with the timer service so it can receive the TIME events that
            // ProcessEvent routes to ProcessTIME.
            timerService.AddTimeListen(node, this);
            m_time = FenroDex.GetDataValue(node, "timer_time", string.Empty);
            m_time_id = FenroDex.GetDataValue(node, "timer_id", string.Empty);

            m_id = FenroDex.GetDataValue(node, "id");
            // Pool size comes from the count attribute and defaults to "1" when absent. Example:
            // count="4" creates children with Index 0 to 3, and m_processor ends up as child 3.
            int count = FenroDex.GetDataValueInt(node, "count", "1");
            m_count = count;
            for (int ip = 0; ip < count; ip++)
            {
                DJAsyncRequestProcessor processor = new DJAsyncRequestProcessor();
                DJXmlConfig config = processor.Config;
                config.SetConfig(node);
                processor.Processors = this;
                processor.Index = ip;
                // Each child is initialized as it is created, before this pool's base
                // InitializeTask runs.
                processor.InitializeTask();

                m_processor = processor;
                m_processors[ip] = processor;
            }

            return base.InitializeTask();
        }

        /// <summary>
        /// Picks the request client from the node. Kind "HTTP" yields DJAsyncRequestClientHttp. Any
        /// other kind needs both assembly and type to load a DJAsyncRequestClient through
        /// FenroDex.CreateType, and the method returns null if either one is empty. Because the
        /// method is virtual, a subclass can replace the choice.
        /// </summary>
        public virtual DJAsyncRequestClient CreateClient(XmlNode node)
        {
            DJAsyncRequestClient client = null;
            string assembly = FenroDex.GetDataValue(node, "assembly", string.Empty);
            string typeName = FenroDex.GetDataValue(node, "type", string.Empty);

            switch (FenroDex.GetDataValue(node, "kind", string.Empty))
            {
                case "HTTP":
                    client = new DJAsyncRequestClientHttp();
                    break;
                default:
                    if (!string.IsNullOrEmpty(assembly) && !string.IsNullOrEmpty(typeName))
                    {
                        client = FenroDex.CreateType<DJAsyncRequestClient>(assembly, typeName);
                    }
                    break;
            }

            return client;
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        /// <param name="threads">线程并发数</param>
        /// <returns></returns>
        public override int StartTask(int threads)
        {
            // Children start first, each with the same thread count, and the base task starts
            // last; suspend and finish below keep the same order.
            foreach (KeyValuePair<int, DJAsyncRequestProcessor> pair in m_processors)
            {
                DJAsyncRequestProcessor processor = pair.Value;
                processor.StartTask(threads);
            }
            return base.StartTask(threads);
        }

        /// <summary>
        /// 挂起线程
        /// </summary>
        /// <param name="value">保留参数</param>
        /// <returns></returns>
        public override int SuspendTask(int value)
        {
            foreach (KeyValuePair<int, DJAsyncRequestProcessor> pair in m_processors)
            {
                DJAsyncRequestProcessor processor = pair.Value;
                processor.SuspendTask(value);
            }
            return base.SuspendTask(value);
        }

        /// <summary>
        /// 结束任务
        /// </summary>
        /// <returns></returns>
        public override int FinishTask()
        {
            foreach (KeyValuePair<int, DJAsyncRequestProcessor> pair in m_processors)
            {
                DJAsyncRequestProcessor processor = pair.Value;
                processor.FinishTask();
            }
            return base.FinishTask();
        }

        /// <summary>
        /// 输出监控信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Writes an XML-like element: this pool's attributes, then the base class's attributes
            // before the tag closes, then each child's output nested inside. index shows the raw
            // round-robin counter, not a child index. Always returns 1.
            mesg.AppendFormat("<DJAsyncRequestProcessors ");
            mesg.AppendFormat(" timer_id='{0}'", m_time_id);
            mesg.AppendFormat(" timer_time='{0}'", m_time);
            mesg.AppendFormat(" count='{0}'", m_count);
            mesg.AppendFormat(" index='{0}'", m_index);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            foreach (KeyValuePair<int, DJAsyncRequestProcessor> pair in m_processors)
            {
                DJAsyncRequestProcessor processor = pair.Value;
                processor.GetMonitorInfo(mesg, type);
            }

            mesg.AppendFormat("</DJAsyncRequestProcessors>");
            return 1;
        }


        /// <summary>
        /// 服务前处理过程
        /// </summary>
        /// <returns></returns>
        public override int ProcessEventBefore()
        {
            return 1;
        }
        /// <summary>
        /// 服务后处理过程
        /// </summary>
        /// <returns></returns>
        public override int ProcessEventAfter()
        {
            return 1;
        }

        /// <summary>
        /// 处理事件服务
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Only RESET and TIME are acted on; any other event name is ignored.
            string eventName = FenroDex.GetDataValue(head.EventName);
            switch (eventName)
            {
                case "RESET":
                    this.ProcessRESET(head, itemMap);
                    break;
                case "TIME":
                    this.ProcessTIME(head, itemMap);
                    break;

            }
        }

        /// <summary>
        /// 超时事件
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        private void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // The timer token and time are only logged; this handler sends CLEAN to the children
            // without checking the token.
            string time = head.Mesg;
            string token = head.Value;

            foreach (KeyValuePair<int, DJAsyncRequestProcessor> pair in m_processors)
            {
                DJAsyncRequestProcessor processor = pair.Value;
                DJEventContent message = new DJEventContent();
                message.Head.EventName = "CLEAN";
                processor.SendMessage(message);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("DJAsyncRequestProcessors::ProcessTIME (Token:{0})(Time:{1})", token, time);
            this.LogInfoMessage(sb.ToString(), "process", 10, "async", 1);
        }

        /// <summary>
        /// 强制重置
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        private void ProcessRESET(DJEventHead head, Hashtable itemMap)
        {
            foreach (KeyValuePair<int, DJAsyncRequestProcessor> pair in m_processors)
            {
                DJAsyncRequestProcessor processor = pair.Value;
                DJEventContent message = new DJEventContent();
                message.Head.EventName = "RESET";
                processor.SendMessage(message);
            }
        }

        /// <summary>
        /// Chooses the child for the next request; with a single child the counter is not touched.
        /// </summary>
        private DJAsyncRequestProcessor CheckoutProcessor()
        {
            DJAsyncRequestProcessor p = null;
            if (m_count == 1)
            {
                p = m_processor;
            }
            else
            {
                // Interlocked keeps concurrent callers from reading the same counter value.
                // Clearing the sign bit keeps the index non-negative once the counter wraps past
                // int.MaxValue into negative values.
                int index = Interlocked.Increment(ref m_index);
                index &= int.MaxValue;
                // Example with m_count 3: increments 1, 2, 3, 4 pick children 1, 2, 0, 1. After
                // the wrap, int.MinValue masks to 0 and the picks continue from child 0.
                index = index % m_count;
                p = m_processors[index];
            }
            return p;
        }

        /// <summary>
        /// 设置请求
        /// </summary>
        /// <param name="request"></param>
        /// <param name="callback"></param>
        public void SetRequest(DJAsyncRequest request, DJAsyncRequestCallback callback)
        {
            // Each call draws its own child, so two requests from one caller can land on different
            // children.
            DJAsyncRequestProcessor processor = this.CheckoutProcessor();
            processor.SetRequest(request, callback);
        }

        public void SetRequests(DJAsyncRequests requestObjs, List<DJAsyncRequest> requests, DJAsyncRequestsCallback callback)
        {
            // A whole batch goes to one child, so all of its requests are handled by that child.
            DJAsyncRequestProcessor processor = this.CheckoutProcessor();
            processor.SetRequests(requestObjs, requests, callback);
        }

        /// <summary>
        /// 设置重置
        /// </summary>
        public void SetReset()
        {
            // Posts RESET to this processor rather than to the children; ProcessEvent then calls
            // ProcessRESET, which sends RESET to each child.
            DJEventContent message = new DJEventContent();
            message.Head.EventName = "RESET";
            this.SendMessage(message);
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="processor">处理器</param>
        /// <param name="task">任务</param>
        /// <param name="data">数据</param>
        /// <param name="seqData">序列数据</param>
        /// <param name="requestType">请求类型</param>
        /// <param name="errorCode">错误码</param>
        /// <param name="errorMesg">错误信息</param>
        public void AddTask(DJAsyncRequestProcessor processor, object task, object data, string seqData, string requestType, string errorCode, string errorMesg)
        {
            // Completion time is taken here, when the result is handed over, as local DateTime
            // ticks. The result goes to the child passed in rather than one picked by
            // CheckoutProcessor, so the caller decides which child receives it.
            long taskCompletionTick = DateTime.Now.Ticks;
            processor.SetResponse(task, data, seqData, taskCompletionTick, requestType, errorCode, errorMesg);
        }

        /// <summary>
        /// 记录异常信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="exception"></param>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        /// <param name="cate"></param>
        public void LogExceptionMessage(string mesg, Exception exception, string fileName, int type, string cate)
        {
            // Example: LogFolder "logs" and cate "async" give the category logs\async; an empty
            // LogFolder leaves cate unchanged. The other logging helpers apply the same prefix.
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format(@"{0}\{1}", m_logFolder, cate);
            FenroDex.LogException(mesg, exception, type, cate, fileName);
        }

        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        /// <param name="cate"></param>
        public void LogInfoMessage(string mesg, string fileName, int type, string cate, int mode)
        {
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format(@"{0}\{1}", m_logFolder, cate);
            FenroDex.Log(mesg, type, cate, fileName, mode);
        }

        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="level"></param>
        /// <param name="service"></param>
        public void LogInfoMessage(string mesg, int level, string service)
        {
            DJLogService logService = DJSingleton<DJLogService>.Instance();
            // The category is chosen from the original service value before service itself is
            // replaced, since afterwards service would no longer be empty. An empty service gives
            // the log service's AllCate and AllLog; any other value gives category "service" with
            // service as the log name.
            string cate = string.IsNullOrEmpty(service) ? logService.AllCate : "service";
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format(@"{0}\{1}", m_logFolder, cate);
            service = string.IsNullOrEmpty(service) ? logService.AllLog : service;
            FenroDex.Log(mesg, level, cate, service);
        }

        public void LogEventMessage(string mesg, string fileName, int type, string cate)
        {
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format(@"{0}\{1}", m_logFolder, cate);
            FenroDex.LogToFile(mesg, cate, fileName, type, 10);
        }

        /// <summary>
        /// Same prefix rule as the text overload above, but it writes a raw byte buffer.
        /// </summary>
        public void LogEventMessage(byte[] buffer, string fileName, int type, string cate)
        {
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format(@"{0}\{1}", m_logFolder, cate);
            FenroDex.LogToFile(buffer, cate, fileName, type, 10);
        }
    }
}

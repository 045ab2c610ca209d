/*
 * Tracks asynchronous requests from submission to a response, a timeout or a reset. Callers use
 * SetRequest, SetRequests and SetResponse, which only package their arguments into SETREQUEST,
 * SETREQUESTS and SETRESPONSE events and pass them to SendMessage; ProcessEvent dispatches those,
 * plus CHECK, RESET and CLEAN, to the matching handlers. Pending requests live in m_requests keyed
 * by request Id, and batches live in m_batchRequests keyed by batch Id, with a countdown of
 * unfinished members. Sending and callback delivery run on round-robin job workers, on the thread
 * pool, or inline, depending on the configured sendTask and receiveTask counts. A one-second timer
 * posts CHECK to expire overdue requests with code -2.
 */
using System;
using System.Xml;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using DJEncryption;

namespace ZentaVio
{
    /// <summary>
    /// Acts as an event processor that owns the request tables, and as an observer whose Update
    /// feeds external events into the same event path.
    /// </summary>
    public class DJAsyncRequestProcessor : DJEventProcessor, IDJObserver
    {
        /// <summary>
        /// Default timeout in milliseconds, used by SetRequest and SetRequests when a request or
        /// batch has Timeout 0.
        /// </summary>
        private int m_timout = 8000;
        /// <summary>
        /// Batches keyed by batch Id; an entry stays until its UnFinishCount reaches zero, or until
        /// CLEAN replaces the table.
        /// </summary>
        private Hashtable m_batchRequests = new Hashtable();
        /// <summary>
        /// Pending single and batch-member requests keyed by request Id; a response or a timeout
        /// removes the entry, so whichever comes second finds nothing.
        /// </summary>
        private Hashtable m_requests = new Hashtable();
        private Timer m_checkTime = null;
        private string m_name = string.Empty;
        private int m_index = 0;

        /// <summary>
        /// Both worker arrays start empty, so the loops in Start, Suspend, Finish and
        /// GetMonitorInfo do nothing when the matching count is 0 or negative.
        /// </summary>
        private DJAsyncRequestJobProcessor[] m_sendProcessors = new DJAsyncRequestJobProcessor[]{};
        private DJAsyncRequestJobProcessor[] m_receiveProcessors = new DJAsyncRequestJobProcessor[]{};

        private Dictionary<string, DJAsyncRequestClient> m_clients = new Dictionary<string, DJAsyncRequestClient>();
        private object m_lockObj = new object();

        /// <summary>
        /// m_sendCount and m_receiveCount come from config: a value above 0 uses that many job
        /// workers, -1 uses the thread pool, and any other value runs the work inline. m_seq feeds
        /// both id generators, and the two index fields are the round-robin counters.
        /// </summary>
        private int m_seq; private int m_sendCount; private int m_sendIndex; private int m_receiveCount; private int m_receiveIndex;

        public string ObserverName { get; set; }
        public DJAsyncRequestProcessors Processors { get; set; }
        public int Index { get { return m_index; } set { m_index = value; } }
        public string Name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// Accepts every event, so each Update notification reaches this processor.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Forwards only the event head; itemMap is not attached to the new event content.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent e = new DJEventContent();
            e.Head = head;
            SendMessage(e);
        }

        /// <summary>
        /// Reads config and builds the timer, the worker arrays and the clients; it does not start
        /// them. Index and Processors must be set before the call, because the name template and
        /// CreateClient read them.
        /// </summary>
        public override int InitializeTask()
        {
            XmlNode conf = Config.ConfNode;

            // With check other than "1", no timer exists and pending requests never expire through
            // CHECK.
            string check = FenroDex.GetDataValue(conf, "check", "1");
            if (check == "1")
            {
                TimerCallback timeCallback = new TimerCallback(TimeElapsed);
                // Due time Timeout.Infinite creates the timer stopped; StartTask arms it with
                // Change(0, 1000), so CHECK fires at once and then every 1000 ms.
                m_checkTime = new Timer(timeCallback, this, Timeout.Infinite, 1000);
            }

            m_name = FenroDex.GetDataValue(conf, "name", "all");
            // Lets several instances share one config; for example, name "req{%INDEX%}" with Index
            // 2 becomes "req2".
            m_name = m_name.Replace("{%INDEX%}", Index.ToString());

            // SendTask
            m_sendCount = FenroDex.GetDataValueInt(conf, "sendTask", "0");
            if (m_sendCount > 0)
            {
                m_sendProcessors = new DJAsyncRequestJobProcessor[m_sendCount];
                for (int i = 0; i < m_sendCount; ++i)
                {
                    DJAsyncRequestJobProcessor processor = new DJAsyncRequestJobProcessor();
                    // Every worker gets the same config node as this processor, including its
                    // sendTask and receiveTask values.
                    processor.Config.SetConfig(conf);
                    processor.InitializeTask();
                    m_sendProcessors[i] = processor;
                }
            }

            // ReceiveTask
            m_receiveCount = FenroDex.GetDataValueInt(conf, "receiveTask", "0");
            if (m_receiveCount > 0)
            {
                m_receiveProcessors = new DJAsyncRequestJobProcessor[m_receiveCount];
                for (int i = 0; i < m_receiveCount; ++i)
                {
                    DJAsyncRequestJobProcessor processor = new DJAsyncRequestJobProcessor();
                    processor.Config.SetConfig(conf);
                    processor.InitializeTask();
                    m_receiveProcessors[i] = processor;
                }
            }

            // Each Client node becomes a client keyed by its "id" value; a repeated id overwrites
            // the earlier client in m_clients, and FindClient later looks clients up by
            // request.ClientId against these keys.
            XmlNodeList list = conf.SelectNodes("Clients/Client");
            for (int i = 0; i < list.Count; ++i)
            {
                XmlNode node = list[i];
                string id = FenroDex.GetDataValue(node, "id", string.Empty);
                DJAsyncRequestClient client = Processors.CreateClient(node);
                // The back-reference is set before Config and InitializeService, so the client
                // already knows this processor when it initializes.
                client.Processor = this;
                client.Config.SetConfig(node);
                client.InitializeService();
                m_clients[id] = client;
            }

            TaskMode = 1;
            return base.InitializeTask();
        }

        /// <summary>
        /// Timer callback; it runs on a timer thread and only posts a CHECK event, so the expiry
        /// logic itself runs in ProcessCHECK through the event path.
        /// </summary>
        public void TimeElapsed(object obj)
        {
            DJEventContent e = new DJEventContent();
            e.Head.EventName = "CHECK";
            SendMessage(e);
        }

        /// <summary>
        /// Suspends clients first, then the send workers, then the receive workers, and finally
        /// this processor's own task.
        /// </summary>
        public override int SuspendTask(int value)
        {
            foreach (KeyValuePair<string, DJAsyncRequestClient> pair in m_clients)
            {
                pair.Value.SuspendService(value);
            }

            for (int i = 0; i < m_sendProcessors.Length; ++i)
            {
                m_sendProcessors[i].SuspendTask(value);
            }

            for (int i = 0; i < m_receiveProcessors.Length; ++i)
            {
                m_receiveProcessors[i].SuspendTask(value);
            }

            return base.SuspendTask(value);
        }

        /// <summary>
        /// Starts the timer, then the workers, then the clients, so workers are running before any
        /// client begins producing traffic.
        /// </summary>
        public override int StartTask(int threads)
        {
            if (m_checkTime != null) { m_checkTime.Change(0, 1000); }

            for (int i = 0; i < m_sendProcessors.Length; ++i)
            {
                m_sendProcessors[i].StartTask(threads);
            }

            for (int i = 0; i < m_receiveProcessors.Length; ++i)
            {
                m_receiveProcessors[i].StartTask(threads);
            }

            foreach (KeyValuePair<string, DJAsyncRequestClient> pair in m_clients)
            {
                pair.Value.StartService();
            }

            return base.StartTask(threads);
        }

        /// <summary>
        /// Stops the clients before disposing the timer and finishing the workers, so incoming
        /// traffic stops before the machinery that handles it.
        /// </summary>
        public override int FinishTask()
        {
            foreach (KeyValuePair<string, DJAsyncRequestClient> pair in m_clients)
            {
                pair.Value.FinishService();
            }

            if (m_checkTime != null) { m_checkTime.Dispose(); }

            for (int i = 0; i < m_sendProcessors.Length; ++i)
            {
                m_sendProcessors[i].FinishTask();
            }

            for (int i = 0; i < m_receiveProcessors.Length; ++i)
            {
                m_receiveProcessors[i].FinishTask();
            }

            return base.FinishTask();
        }

        /// <summary>
        /// Writes an XML-like element with pending counts, then nested client info and worker info;
        /// the count attributes print the configured m_sendCount and m_receiveCount, which can be
        /// -1 or 0 while the arrays are empty.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJAsyncRequestProcessor ");
            mesg.AppendFormat(" requestCount='{0}'", m_requests.Count);
            mesg.AppendFormat(" batchRequestCount='{0}'", m_batchRequests.Count);
            // The base info is appended inside the opening tag, before " >", so it presumably
            // contributes attributes.
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            foreach (KeyValuePair<string, DJAsyncRequestClient> pair in m_clients)
            {
                pair.Value.GetCommInfo(mesg, type);
            }

            mesg.AppendFormat("<SendProcessors count='{0}'>", m_sendCount);
            for (int i = 0; i < m_sendProcessors.Length; ++i)
            {
                m_sendProcessors[i].GetMonitorInfo(mesg, type);
            }
            mesg.AppendFormat("</SendProcessors>");

            mesg.AppendFormat("<ReceiveProcessors count='{0}'>", m_receiveCount);
            for (int i = 0; i < m_receiveProcessors.Length; ++i)
            {
                m_receiveProcessors[i].GetMonitorInfo(mesg, type);
            }
            mesg.AppendFormat("</ReceiveProcessors>");

            mesg.AppendFormat("</DJAsyncRequestProcessor>");

            return 1;
        }

        public override int ProcessEventBefore()
        {
            return 1;
        }

        public override int ProcessEventAfter()
        {
            return 1;
        }

        /// <summary>
        /// Event names are matched exactly; an unknown name, or one that GetDataValue maps to
        /// empty, is ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (FenroDex.GetDataValue(head.EventName, string.Empty))
            {
                case "SETREQUEST": ProcessSETREQUEST(head, itemMap); break;
                case "SETREQUESTS": ProcessSETREQUESTS(head, itemMap); break;
                case "SETRESPONSE": ProcessSETRESPONSE(head, itemMap); break;
                case "RESET": ProcessRESET(head, itemMap); break;
                case "CLEAN": ProcessCLEAN(head, itemMap); break;
                case "CHECK": ProcessCHECK(head, itemMap); break;
            }
        }

        /// <summary>
        /// An empty head.Value reinitializes every client; otherwise only clients whose own Id
        /// property equals it, which is compared instead of the dictionary key.
        /// </summary>
        private void ProcessRESET(DJEventHead head, Hashtable itemMap)
        {
            string Id = head.Value;
            foreach (KeyValuePair<string, DJAsyncRequestClient> pair in m_clients)
            {
                DJAsyncRequestClient client = pair.Value;
                if (string.IsNullOrEmpty(Id) || pair.Value.Id == Id)
                {
                    client.InitializeService();
                }
            }
        }

        /// <summary>
        /// Swaps in fresh tables instead of clearing the old ones, so every pending request and
        /// batch is dropped without a callback. A later response for one of them takes the
        /// not-exist path, and CHECK can no longer expire it.
        /// </summary>
        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            Hashtable batchRequests = new Hashtable();
            m_batchRequests = batchRequests;
            Hashtable requests = new Hashtable();
            m_requests = requests;
            // Restarting the shared sequence means later Ids are generated again from the start.
            m_seq = 0;

            foreach (KeyValuePair<string, DJAsyncRequestClient> pair in m_clients)
            {
                pair.Value.Clean();
            }
            // The confirmation is logged after all clients have run Clean.
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJAsyncRequestProcessor::ProcessCLEAN OK");
            Processors.LogInfoMessage(mesg.ToString(), "process", 10, "async", 1);
        }

        /// <summary>
        /// Handles one request from SetRequest. The request is registered in m_requests before
        /// sending, so a response that arrives quickly can still find it. perfInfo is the entry
        /// SetRequest stored under request.Id.
        /// </summary>
        private void ProcessSETREQUEST(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent c = FenroDex.GetDJEventContent(head, itemMap);
            object[] os = c.Obj as object[];
            DJAsyncRequest request = os[0] as DJAsyncRequest;

            Hashtable performances = request.Performances;
            DJAsyncRequestPerfInfo perfInfo = performances[request.Id] as DJAsyncRequestPerfInfo;
            m_requests[request.Id] = request;

            // A simulated request is never sent: its message is built for the log, and the
            // Simulate value is passed to Processors.AddTask as the response payload under the
            // request Id. Simulate takes priority over SimulateObj.
            if (!string.IsNullOrEmpty(request.Simulate))
            {
                request.SendData = request.CreateMessage();
                StringBuilder log = new StringBuilder();
                request.CreateSendLog(string.Empty, log, string.Empty);
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("{0}\r\n", log);
                Processors.LogEventMessage(mesg.ToString(), m_name, DJLogService.NOANY, "async");
                Processors.AddTask(this, new object(), request.Simulate, request.Id, request.Kind, string.Empty, string.Empty);
            }
            else if (request.SimulateObj != null)
            {
                request.SendData = request.CreateMessage();
                StringBuilder log = new StringBuilder();
                request.CreateSendLog(string.Empty, log, string.Empty);
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("{0}\r\n", log);
                Processors.LogEventMessage(mesg.ToString(), m_name, DJLogService.NOANY, "async");
                Processors.AddTask(this, new object(), request.SimulateObj, request.Id, request.Kind, string.Empty, string.Empty);
            }
            else
            {
                // Performs the real send; the closure captures request and perfInfo, so it can run
                // later on any thread chosen below.
                DJAsyncRequestJobObjCallback callBack = delegate ()
                {
                    string errorCode = string.Empty;
                    string errorMesg = string.Empty;
                    // A ClientId without a configured client yields null, which is passed on to
                    // SendAsync as is.
                    DJAsyncRequestClient client = FindClient(request);
                    int n = request.SendAsync(request.LogSB, perfInfo, client);
                    // A SendAsync result of 0 is treated as failure: AddTask gets a null task, an
                    // empty payload and the send-API error pair, and the same pair is written into
                    // the send log.
                    if (n == 0)
                    {
                        errorCode = DJConstant.ERROR_ASYNC_SEND_API_CODE;
                        errorMesg = DJConstant.ERROR_ASYNC_SEND_API_MESG;
                        Processors.AddTask(this, null, string.Empty, request.Id, request.Kind, errorCode, errorMesg);
                    }
                    StringBuilder log = new StringBuilder();
                    request.CreateSendLog(string.Empty, log, string.Format("({0})({1})", errorCode, errorMesg));
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("{0}\r\n", log);
                    Processors.LogEventMessage(mesg.ToString(), m_name, DJLogService.NOANY, "async");
                };
                // With sendTask above 0, the whole closure becomes a JOB event on one worker
                // chosen round-robin; with -1 it goes to the thread pool; otherwise it runs here
                // on the event handler's thread.
                if (m_sendCount > 0)
                {
                    DJAsyncRequestJobProcessor processor = CheckoutSendProcessor();
                    DJAsyncRequestJobObj jobObj = new DJAsyncRequestJobObj();
                    jobObj.CallBack = callBack;
                    DJEventContent jobEvent = new DJEventContent();
                    jobEvent.Head.EventName = "JOB";
                    jobEvent.Obj = jobObj;
                    processor.SendMessage(jobEvent);
                }
                else if(m_sendCount == -1)
                {
                    ThreadPool.QueueUserWorkItem(delegate (object stateObj)
                    {
                        callBack();
                    });
                }
                else
                {
                    callBack();
                }
            }
        }

        /// <summary>
        /// Registers every member in m_requests and the batch in m_batchRequests before any send.
        /// The send closure then processes all members one after another, so a whole batch runs on
        /// a single worker, pool thread or inline call.
        /// </summary>
        private void ProcessSETREQUESTS(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent c = FenroDex.GetDJEventContent(head, itemMap);
            object[] os = c.Obj as object[];
            DJAsyncRequests requestObjs = os[0] as DJAsyncRequests;

            foreach (KeyValuePair<string, DJAsyncRequest> pair in requestObjs.Requests)
            {
                DJAsyncRequest request = pair.Value;
                m_requests[request.Id] = request;
            }
            m_batchRequests[requestObjs.Id] = requestObjs;

            DJAsyncRequestJobObjCallback callBack = delegate ()
            {
                foreach (KeyValuePair<string, DJAsyncRequest> pair in requestObjs.Requests)
                {
                    DJAsyncRequest request = pair.Value;
                    Hashtable performances = request.Performances;
                    // Each member's perfInfo is the entry SetRequests stored under that member's
                    // Id.
                    DJAsyncRequestPerfInfo perfInfo = performances[request.Id] as DJAsyncRequestPerfInfo;

                    // Simulated members are logged and handed to AddTask just like single
                    // requests, without a real send.
                    if (!string.IsNullOrEmpty(request.Simulate))
                    {
                        request.SendData = request.CreateMessage();
                        StringBuilder log = new StringBuilder();
                        request.CreateSendLog(string.Empty, log, string.Empty);
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("{0}\r\n", log);
                        Processors.LogEventMessage(mesg.ToString(), m_name, DJLogService.NOANY, "async");
                        Processors.AddTask(this, new object(), request.Simulate, request.Id, request.Kind, string.Empty, string.Empty);
                    }
                    else if (request.SimulateObj != null)
                    {
                        request.SendData = request.CreateMessage();
                        StringBuilder log = new StringBuilder();
                        request.CreateSendLog(string.Empty, log, string.Empty);
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("{0}\r\n", log);
                        Processors.LogEventMessage(mesg.ToString(), m_name, DJLogService.NOANY, "async");
                        Processors.AddTask(this, new object(), request.SimulateObj, request.Id, request.Kind, string.Empty, string.Empty);
                    }
                    else
                    {
                        string errorCode = string.Empty;
                        string errorMesg = string.Empty;
                        // Failure handling per member matches the single-request path; a failed
                        // member does not stop the loop for the rest of the batch.
                        DJAsyncRequestClient client = FindClient(request);
                        int n = request.SendAsync(request.LogSB, perfInfo, client);
                        if (n == 0)
                        {
                            errorCode = DJConstant.ERROR_ASYNC_SEND_API_CODE;
                            errorMesg = DJConstant.ERROR_ASYNC_SEND_API_MESG;
                            // This failure is reported through AddTask with the error code and
                            // message, which are also used in the send log below.
                            Processors.AddTask(this, null, string.Empty, request.Id, request.Kind, errorCode, errorMesg);
                        }
                        StringBuilder log = new StringBuilder();
                        request.CreateSendLog(string.Empty, log, string.Format("({0})({1})", errorCode, errorMesg));
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("{0}\r\n", log);
                        Processors.LogEventMessage(mesg.ToString(), m_name, DJLogService.NOANY, "async");
                    }
                }
            };
            // The same dispatch rule as for single requests applies: job worker, thread pool or
            // inline, depending on m_sendCount.
            if (m_sendCount > 0)
            {
                DJAsyncRequestJobProcessor processor = CheckoutSendProcessor();
                DJAsyncRequestJobObj jobObj = new DJAsyncRequestJobObj();
                jobObj.CallBack = callBack;
                DJEventContent jobEvent = new DJEventContent();
                jobEvent.Head.EventName = "JOB";
                jobEvent.Obj = jobObj;
                processor.SendMessage(jobEvent);
            }
            else if (m_sendCount == -1)
            {
                ThreadPool.QueueUserWorkItem(delegate (object stateObj)
                {
                    callBack();
                });
            }
            else
            {
                callBack();
            }
        }

        /// <summary>
        /// Unpacks the seven-slot array built by SetResponse, in the same order; missing trailing
        /// slots fall back to null, 0 or empty. Slot 3 is unboxed with (long), so it must hold a
        /// boxed long.
        /// </summary>
        private void ProcessSETRESPONSE(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent c = FenroDex.GetDJEventContent(head, itemMap);
            object[] os = c.Obj as object[];
            object task = (os.Length > 0 ? os[0] : null);
            object recvObj = (os.Length > 1 ? os[1] : null);
            string keyData = (os.Length > 2 ? os[2] as string : string.Empty);
            long endTick1 = (os.Length > 3 ? (long)os[3] : 0);
            string type = (os.Length > 4 ? os[4] as string : string.Empty);
            string errCode = (os.Length > 5 ? os[5] as string : string.Empty);
            string errMesg = (os.Length > 6 ? os[6] as string : string.Empty);
            keyData = FenroDex.GetDataValue(keyData, string.Empty);
            type = FenroDex.GetDataValue(type, string.Empty);
            errCode = FenroDex.GetDataValue(errCode, string.Empty);
            errMesg = FenroDex.GetDataValue(errMesg, string.Empty);

            DJAsyncRequest request = null;
            // endTick2 records when this handler began, as distinct from endTick1, which the
            // caller supplied.
            long endTick2 = DateTime.Now.Ticks;
            try
            {
                // apiBegin2 and apiEnd2 are read back to back, so the interval they record
                // contains no work.
                long apiBegin2 = DateTime.Now.Ticks;
                long apiEnd2 = DateTime.Now.Ticks;
                long apiBegin3 = 0;
                long apiEnd3 = 0;
                string procId = Processors.Id;
                string data = recvObj != null ? recvObj.ToString() : string.Empty;
                // Byte arrays are logged only by their length, for example "(512)" for a 512-byte
                // payload; any other payload is logged through ToString.
                data = recvObj is byte[] ? (recvObj as byte[]).Length.ToString() : data;
                string key = string.Format("Recv:({0}-{1}-{2}-{3})({4})({5})({6})", procId, m_name, m_index, keyData, data, errCode, errMesg);
                StringBuilder mesg1 = new StringBuilder();
                mesg1.AppendFormat("{0} {1}\r\n", FenroDex.GetCurrentTime(1), key);
                Processors.LogEventMessage(mesg1.ToString(), m_name, DJLogService.NOANY, "async");
                if (!string.IsNullOrEmpty(keyData))
                {
                    // Both a missing key and an unknown or already removed Id leave request null.
                    // An Id is already gone once a timeout or CLEAN has removed it, so a late
                    // response is only logged as an error and fires no callback.
                    request = m_requests[keyData.ToString()] as DJAsyncRequest;
                    if (request != null)
                    {
                        // The incoming codes are stored before ParseResponse runs and are read
                        // back afterwards, so the parser can replace them.
                        request.Code = errCode;
                        request.ErrMesg = errMesg;
                        apiBegin3 = DateTime.Now.Ticks;
                        request.SetResponseTask(task);
                        request.ReceiveObj = recvObj;
                        request.ParseResponse();
                        apiEnd3 = DateTime.Now.Ticks;
                        errCode = request.Code;
                        errMesg = request.ErrMesg;
                        request.EndTimeTick = DateTime.Now.Ticks;
                        // Ticks are 100 ns, so a difference of 25,000,000 ticks gives Cost 2500
                        // ms.
                        request.Cost = (int)((request.EndTimeTick - request.BeginTimeTick) / TimeSpan.TicksPerMillisecond);
                        Hashtable performances = request.Performances;
                        // The perf entry is looked up by keyData, which equals request.Id here; it
                        // was created in SetRequest or SetRequests.
                        DJAsyncRequestPerfInfo perfInfo = performances[keyData] as DJAsyncRequestPerfInfo;
                        perfInfo.EndTick1 = endTick1;
                        perfInfo.EndTick2 = endTick2;
                        perfInfo.APIBegin2 = apiBegin2;
                        perfInfo.APIEnd2 = apiEnd2;
                        perfInfo.APIBegin3 = apiBegin3;
                        perfInfo.APIEnd3 = apiEnd3;
                        perfInfo.EndTick = DateTime.Now.Ticks;
                    }
                    else
                    {
                        errCode = DJConstant.ERROR_ASYNC_RECEIVE_REQUEST_NOTEXIST_CODE;
                        errMesg = DJConstant.ERROR_ASYNC_RECEIVE_REQUEST_NOTEXIST_MESG;
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJAsyncRequestProcessor::SetResponse Request Error ({0}) ", key);
                        Processors.LogInfoMessage(mesg.ToString(), "process", 10, "async", 1);
                    }
                }
                else
                {
                    errCode = DJConstant.ERROR_ASYNC_RECEIVE_KEY_NOTEXIST_CODE;
                    errMesg = DJConstant.ERROR_ASYNC_RECEIVE_KEY_NOTEXIST_MESG;
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJAsyncRequestProcessor::SetResponse Key Error ({0}) ", key);
                    Processors.LogInfoMessage(mesg.ToString(), "process", 10, "async", 1);
                }
            }
            catch(Exception ex)
            {
                errCode = DJConstant.ERROR_ASYNC_RECEIVE_RESPONSE_EXCEPTION_CODE;
                errMesg = DJConstant.ERROR_ASYNC_RECEIVE_RESPONSE_EXCEPTION_MESG;
                StringBuilder mesg = new StringBuilder();
                mesg.Append("DJAsyncRequestProcessor::SetResponse Error");
                Processors.LogExceptionMessage(mesg.ToString(), ex, null, 10, null);
            }
            if (request != null)
            {
                // A code already set on the request, such as one set by ParseResponse, takes
                // priority over the local errCode and errMesg.
                request.Code = string.IsNullOrEmpty(request.Code) ? errCode : request.Code;
                request.ErrMesg = string.IsNullOrEmpty(request.ErrMesg) ? errMesg : request.ErrMesg;
                // The entry is removed before any callback is scheduled, so a CHECK running later
                // cannot also time this request out.
                RemoveRequest(request);
                // Only a request without a BatchId gets its own callback here, with value 1; a
                // batch member only counts down its batch.
                if (CheckSendResponse(request))
                {
                    if (request.Callback != null)
                    {
                        DJAsyncRequestJobObjCallback jobCallBack = delegate ()
                        {
                            request.Callback(1, request);
                        };
                        // Callback delivery follows m_receiveCount: a JOB event on a receive
                        // worker chosen round-robin, the thread pool for -1, or inline otherwise.
                        if (m_receiveCount > 0)
                        {
                            DJAsyncRequestJobProcessor processor = CheckoutReceiveProcessor();
                            DJAsyncRequestJobObj jobObj = new DJAsyncRequestJobObj();
                            jobObj.CallBack = jobCallBack;
                            DJEventContent jobEvent = new DJEventContent();
                            jobEvent.Head.EventName = "JOB";
                            jobEvent.Obj = jobObj;
                            processor.SendMessage(jobEvent);
                        }
                        else if (m_receiveCount == -1)
                        {
                            ThreadPool.QueueUserWorkItem(delegate (object stateObj)
                            {
                                jobCallBack();
                            });
                        }
                        else
                        {
                            jobCallBack();
                        }
                    }
                }
                else
                {
                    // The batch object is returned only when this response brings UnFinishCount to
                    // zero; the batch is then removed and its callback receives 1.
                    DJAsyncRequests requests = CheckSendResponses(request);
                    if (requests != null)
                    {
                        RemoveRequests(request);
                        if (requests.Callback != null)
                        {
                            DJAsyncRequestJobObjCallback callBack = delegate ()
                            {
                                requests.Callback(1, requests);
                            };
                            if (m_receiveCount > 0)
                            {
                                DJAsyncRequestJobProcessor processor = CheckoutReceiveProcessor();
                                DJAsyncRequestJobObj jobObj = new DJAsyncRequestJobObj();
                                jobObj.CallBack = callBack;
                                DJEventContent jobEvent = new DJEventContent();
                                jobEvent.Head.EventName = "JOB";
                                jobEvent.Obj = jobObj;
                                processor.SendMessage(jobEvent);
                            }
                            else if (m_receiveCount == -1)
                            {
                                ThreadPool.QueueUserWorkItem(delegate (object stateObj)
                                {
                                    callBack();
                                });
                            }
                            else
                            {
                                callBack();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public entry for one request. It fills in defaults and then posts SETREQUEST. A preset
        /// Id or ExpireTimeTick is kept, and the callback argument always replaces
        /// request.Callback.
        /// </summary>
        public void SetRequest(DJAsyncRequest request, DJAsyncRequestCallback callback)
        {
            int timeout = request.Timeout == 0 ? m_timout : request.Timeout;
            request.Id = string.IsNullOrEmpty(request.Id) ? CheckoutId(request) : request.Id;
            request.BeginTimeTick = DateTime.Now.Ticks;
            request.Timeout = timeout;
            // With an 8000 ms timeout, the request expires 8000 × 10,000 = 80,000,000 ticks after
            // BeginTimeTick. TicksPerMillisecond is a long, so the product does not overflow int.
            request.ExpireTimeTick = request.ExpireTimeTick == 0 ? request.BeginTimeTick + request.Timeout * TimeSpan.TicksPerMillisecond : request.ExpireTimeTick;
            request.Callback = callback;
            request.Processor = this;
            // Performances may be shared and pre-filled by the caller; a new perf entry is added
            // under this request's Id, where the send and response handlers look it up.
            request.Performances = request.Performances == null ? new Hashtable() : request.Performances;
            DJAsyncRequestPerfInfo performances = new DJAsyncRequestPerfInfo();
            performances.Id = request.Id;
            performances.BeginTick = DateTime.Now.Ticks;
            Hashtable acts = request.Performances;
            acts[performances.Id] = performances;
            DJEventContent e = new DJEventContent();
            e.Head.EventName = "SETREQUEST";
            e.Obj = new object[] { request };
            SendMessage(e);
        }

        /// <summary>
        /// Public entry for a batch. Every request in the list gets the new batch Id, and a
        /// per-request Timeout of 0 takes the batch timeout, or m_timout if that is also 0. The
        /// filled batch is then posted as SETREQUESTS.
        /// </summary>
        public void SetRequests(DJAsyncRequests requestObjs, List<DJAsyncRequest> requests, DJAsyncRequestsCallback callback)
        {
            int timeout = requestObjs.Timeout == 0 ? m_timout : requestObjs.Timeout;
            // Batch and request Ids come from the same m_seq sequence, so they do not repeat each
            // other until CLEAN resets the sequence.
            string batchId = CheckoutBatchId();
            Dictionary<string, DJAsyncRequest> requestDictionary = new Dictionary<string, DJAsyncRequest>();
            Dictionary<string, DJAsyncRequest> eventDictionary = new Dictionary<string, DJAsyncRequest>();
            foreach(DJAsyncRequest request in requests)
            {
                request.BatchId = batchId;
                request.Id = string.IsNullOrEmpty(request.Id) ? CheckoutId(request) : request.Id;
                request.Timeout = request.Timeout == 0 ? timeout : request.Timeout;
                request.BeginTimeTick = DateTime.Now.Ticks;
                request.ExpireTimeTick = request.ExpireTimeTick == 0 ? request.BeginTimeTick + request.Timeout * TimeSpan.TicksPerMillisecond : request.ExpireTimeTick;
                request.Processor = this;
                request.Performances = request.Performances == null ? new Hashtable() : request.Performances;
                requestDictionary[request.Id] = request;
                string eventName = FenroDex.GetDataValue(request.EventName, string.Empty);
                // RequestEvents is keyed by each request's EventName, so a later request with the
                // same name replaces the earlier one in that map.
                eventDictionary[eventName] = request;
                DJAsyncRequestPerfInfo performances = new DJAsyncRequestPerfInfo();
                performances.Id = request.Id;
                performances.BeginTick = DateTime.Now.Ticks;
                Hashtable acts = request.Performances;
                acts[performances.Id] = performances;
            }
            requestObjs.Id = batchId;
            // The countdown starts at the list length; CheckSendResponses decrements it once per
            // member that is answered or expired.
            requestObjs.UnFinishCount = requests.Count;
            requestObjs.Requests = requestDictionary;
            requestObjs.RequestEvents = eventDictionary;
            requestObjs.Callback = callback;
            DJEventContent e = new DJEventContent();
            e.Head.EventName = "SETREQUESTS";
            e.Obj = new object[] { requestObjs };
            SendMessage(e);
        }

        /// <summary>
        /// Only packs its arguments into a SETRESPONSE event in the slot order ProcessSETRESPONSE
        /// reads; endTick1 is boxed as a long, which is the type that handler's cast expects.
        /// </summary>
        public void SetResponse(object task, object data, string keyData, long endTick1, string requestType, string errorCode, string errorMesg)
        {
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "SETRESPONSE";
            c.Obj = new object[] { task, data, keyData, endTick1, requestType, errorCode, errorMesg };
            SendMessage(c);
        }

        /// <summary>
        /// Counts down the batch of a finished member and returns the batch only on the step that
        /// reaches zero. For example, with 3 members, the counts go 3→2→1→0 and only the third call
        /// returns it. It returns null for requests without a batch or for batches no longer in the
        /// table.
        /// </summary>
        private DJAsyncRequests CheckSendResponses(DJAsyncRequest request)
        {
            DJAsyncRequests requests = null;
            if (request != null)
            {
                if (!string.IsNullOrEmpty(request.BatchId))
                {
                    DJAsyncRequests requestClone = null;
                    bool clean = false;
                    if (m_batchRequests.ContainsKey(request.BatchId))
                    {
                        requestClone = m_batchRequests[request.BatchId] as DJAsyncRequests;
                        requestClone.UnFinishCount--;
                        if (requestClone.UnFinishCount == 0)
                        {
                            clean = true;
                        }
                    }
                    if (requestClone != null && clean)
                    {
                        requests = requestClone;
                    }
                }
            }
            return requests;
        }

        /// <summary>
        /// Returns true only for a request without a BatchId, which means the caller must deliver
        /// that request's own callback.
        /// </summary>
        private bool CheckSendResponse(DJAsyncRequest request)
        {
            bool sended = false;
            if (request != null)
            {
                if (string.IsNullOrEmpty(request.BatchId))
                {
                    sended = true;
                }
            }
            return sended;
        }

        private void RemoveRequest(DJAsyncRequest request)
        {
            if (m_requests.ContainsKey(request.Id))
            {
                m_requests.Remove(request.Id);
            }
        }

        /// <summary>
        /// Removes the whole batch entry; callers invoke this only after CheckSendResponses has
        /// reported the batch finished.
        /// </summary>
        private void RemoveRequests(DJAsyncRequest request)
        {
            if (!string.IsNullOrEmpty(request.BatchId))
            {
                if (m_batchRequests.ContainsKey(request.BatchId))
                {
                    m_batchRequests.Remove(request.BatchId);
                }
            }
        }

        /// <summary>
        /// Uses the same counter as CheckoutId, so batch Ids and request Ids share one sequence.
        /// </summary>
        private string CheckoutBatchId()
        {
            return FenroDex.GetToken(ref m_seq, 10000);
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own Id scheme; SetRequest and SetRequests call it
        /// only when the request's Id is empty.
        /// </summary>
        public virtual string CheckoutId(DJAsyncRequest request)
        {
            return FenroDex.GetToken(ref m_seq, 10000);
        }

        /// <summary>
        /// Expires requests whose ExpireTimeTick is earlier than the moment CHECK started. Expired
        /// requests are collected first and removed afterwards, because removing entries from a
        /// Hashtable while enumerating it throws InvalidOperationException.
        /// </summary>
        private void ProcessCHECK(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent c = FenroDex.GetDJEventContent(head, itemMap);
            long endTick = DateTime.Now.Ticks;
            List<DJAsyncRequest> expireRequests = new List<DJAsyncRequest>();
            List<DJAsyncRequest> finishedRequests = new List<DJAsyncRequest>();
            List<DJAsyncRequests> finishedRequestss = new List<DJAsyncRequests>();
            foreach (DictionaryEntry obj in m_requests)
            {
                DJAsyncRequest request = obj.Value as DJAsyncRequest;
                if (request.ExpireTimeTick < endTick)
                {
                    expireRequests.Add(request);
                }
            }
            foreach (DJAsyncRequest request in expireRequests)
            {
                RemoveRequest(request);
                // An expired single request gets its own callback; an expired batch member only
                // counts down its batch. For example, in a two-member batch where one member was
                // answered, the expiry of the other takes the count from 1 to 0 and fires the
                // batch callback.
                if (CheckSendResponse(request))
                {
                    finishedRequests.Add(request);
                }
                else
                {
                    DJAsyncRequests requests = CheckSendResponses(request);
                    if (requests != null)
                    {
                        finishedRequestss.Add(requests);
                        RemoveRequests(request);
                    }
                }
            }
            // Every expired request, including batch members, gets the timeout code and a log line
            // showing its begin, expire and current times.
            foreach (DJAsyncRequest request in expireRequests)
            {
                request.EndTimeTick = DateTime.Now.Ticks;
                request.Cost = (int)((request.EndTimeTick - request.BeginTimeTick) / TimeSpan.TicksPerMillisecond);
                string errCode = DJConstant.ERROR_ASYNC_TIMEOUT_CODE;
                string errMesg = DJConstant.ERROR_ASYNC_TIMEOUT_MESG;
                request.Code = errCode;
                request.ErrMesg = errMesg;
                StringBuilder mesg = new StringBuilder();
                DateTime dateTime1 = new DateTime(request.BeginTimeTick);
                DateTime dateTime2 = new DateTime(request.ExpireTimeTick);
                DateTime dateTime3 = new DateTime(endTick);
                string time1 = string.Format("{0} {1}", DJDateInfo.GetDateInfo(dateTime1, 10), DJDateInfo.GetTimeInfo(dateTime1, 1));
                string time2 = string.Format("{0} {1}", DJDateInfo.GetDateInfo(dateTime2, 10), DJDateInfo.GetTimeInfo(dateTime2, 1));
                string time3 = string.Format("{0} {1}", DJDateInfo.GetDateInfo(dateTime3, 10), DJDateInfo.GetTimeInfo(dateTime3, 1));
                string reqid = string.Format("{0}-{1}-{2}", m_name, m_index, request.Id);
                mesg.AppendFormat("DJAsyncRequestProcessor::ProcessCHECK Timout Error (Id:{0})(SendData:{1})(BeginTime:{2})(ExpireTime:{3})(NowTime:{4})(Timeout:{5})", reqid, request.SendData, time1, time2, time3, request.Timeout);
                Processors.LogInfoMessage(mesg.ToString(), "process", 10, "async", 1);
            }
            // Timeout callbacks receive -2 and run inline on this handler's thread, not through
            // the receive workers used for responses.
            foreach (DJAsyncRequest request in finishedRequests)
            {
                if (request.Callback != null)
                {
                    request.Callback(-2, request);
                }
            }
            // A finished batch's callback also receives -2, even if some of its members were
            // answered normally.
            foreach (DJAsyncRequests requests in finishedRequestss)
            {
                if (requests.Callback != null)
                {
                    requests.Callback(-2, requests);
                }
            }
        }

        /// <summary>
        /// Thread-pool style callback whose state must be object[] { request, boxed int }; the int
        /// is passed to the request's callback as its result value.
        /// </summary>
        private void DJAsyncRequestCallback(object state)
        {
            object[] os = state as object[];
            DJAsyncRequest request = os[0] as DJAsyncRequest;
            int value = (int)os[1];
            request.Callback(value, request);
        }

        /// <summary>
        /// Batch counterpart of the method above, with state object[] { batch, boxed int }.
        /// </summary>
        private void DJAsyncRequestsCallback(object state)
        {
            object[] os = state as object[];
            DJAsyncRequests requests = os[0] as DJAsyncRequests;
            int value = (int)os[1];
            requests.Callback(value, requests);
        }

        /// <summary>
        /// Returns null when no client was configured under request.ClientId; a null ClientId makes
        /// Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        private DJAsyncRequestClient FindClient(DJAsyncRequest request)
        {
            DJAsyncRequestClient client = null;
            if (m_clients.ContainsKey(request.ClientId))
            {
                client = m_clients[request.ClientId];
            }
            return client;
        }

        /// <summary>
        /// Picks a send worker round-robin. It divides by m_sendCount, so in this class it is only
        /// called when m_sendCount is above 0. The counter starts at 0, so the first job goes to
        /// worker 1 % m_sendCount.
        /// </summary>
        public DJAsyncRequestJobProcessor CheckoutSendProcessor()
        {
            // Interlocked.Increment wraps from int.MaxValue to int.MinValue; clearing the sign bit
            // keeps the index non-negative after the wrap. With 3 workers, counter 7 picks worker
            // 7 % 3 = 1.
            int index = Interlocked.Increment(ref m_sendIndex);
            index &= int.MaxValue;
            index %= m_sendCount;
            return m_sendProcessors[index];
        }

        /// <summary>
        /// Receive-side round-robin with the same wrap handling as CheckoutSendProcessor; for
        /// example, with 2 workers successive calls pick 1, 0, 1, 0.
        /// </summary>
        public DJAsyncRequestJobProcessor CheckoutReceiveProcessor()
        {
            int index = Interlocked.Increment(ref m_receiveIndex);
            index &= int.MaxValue;
            index %= m_receiveCount;
            return m_receiveProcessors[index];
        }
    }
}

/*
 * Loads the WebService section of the configuration, builds the shared resources from it, routes
 * each incoming request to a worker pool by its module id, and writes the reply back the way the
 * request arrived. InitializeService must run first: it fills the message and error tables,
 * creates per-id database connection pools, the pool processors and their module map, the count
 * processor, the HTTP and socket listeners, the operation states and the async request processors.
 * StartService, SuspendService and FinishService then walk those same members in a fixed order. A
 * request becomes a DJWebServiceContext whose Kind (1 HTTP, 2 socket, 3 URL-only) selects how its
 * query map is built and where ProcessResponse sends the encoded reply. The database connection
 * stacks and SQL command stacks are shared across threads and are guarded by Monitor locks.
 */
#region Imports

using System;
using System.IO;
using System.Text;
using System.Web.Caching;  //need System.Web.dll
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml;

using DJDB = ZentaVio.DB;

#endregion


namespace ZentaVio.WebService
{
#region DJWebService
    /// <summary>
    /// Every collection below stays empty and every listener or processor field stays null until
    /// InitializeService has run, so the lookup and request methods depend on it having been
    /// called.
    /// </summary>
    public class DJWebService : DJService
    {
        /// <summary>
        /// These codes are keys into m_errors, which is filled from the ErrorMessages entries; a
        /// code with no configured entry yields an empty message and extra message from
        /// GetErrorMessage and GetErrorExtraMessage.
        /// </summary>
        public static string ERROR_PROCESSOR_NONE = "WS10000";
        public static string ERROR_RESOURCE_NONE = "WS10010";
        public static string ERROR_RESPONSE_NONE = "WS10020";
        public static string ERROR_IPFILTER_NONE = "WS10030";
        public static string ERROR_TIMEOUT_NONE = "WS10040";
        public static string ERROR_OPERATION_SPOT_NONE = "WS10050";

        /// <summary>
        /// Signature of the callback taken by the object-based ProcessRequest overload, which calls
        /// it once with the whole reply as a byte range starting at offset 0.
        /// </summary>
        public delegate void ProcessRequestCallback(object obj, byte[] buffer, int offset, int count);

        public Object Token { get; set; }
        /// <summary>
        /// 待淘汰，.net6不支援WCF
        /// </summary>
        [Obsolete("待淘汰，.net6不支援WCF")]
        public DJWCFService Server { get; set; }

        /// <summary>
        /// Created only when the configuration has an HttpListener element; ProcessResponse uses it
        /// for Kind 1 contexts and CreateWebServiceContext reads its Zip setting.
        /// </summary>
        private DJWebServiceHttpListener m_httpListener;
        /// <summary>
        /// Created only when the configuration has a SocketListener element; ProcessResponse uses
        /// it for Kind 2 contexts.
        /// </summary>
        private DJWebServiceSocketListener m_socketListener;
        /// <summary>
        /// Always created by InitializeService, so the count helpers only see null before
        /// initialization.
        /// </summary>
        private DJWebServiceCountProcessor m_countProcessor;
        private DJAsyncRequestResultHttpProcessor m_resultHttpProcessor;
        private DJLogService m_logService;

        /// <summary>
        /// Error definitions keyed by code; filled with Add, so a duplicate code in the
        /// configuration throws during InitializeService.
        /// </summary>
        private Dictionary<string, DJWebServiceError> m_errors = new Dictionary<string, DJWebServiceError>();

        /// <summary>
        /// Pool processors keyed by the processor id attribute, or by the processor's position when
        /// it has none.
        /// </summary>
        private Dictionary<String, DJWebServicePoolProcessor> m_poolProcessors = new Dictionary<String, DJWebServicePoolProcessor>();

        /// <summary>
        /// Maps a connection-string id to a Stack of idle connections; the Hashtable itself is also
        /// the lock object for check-out and check-in.
        /// </summary>
        private Hashtable m_dbConnections = new Hashtable();
        /// <summary>
        /// Holds every connection ever created for each id, idle or checked out, keyed by a running
        /// index; used for monitoring output and for disposal in FinishService.
        /// </summary>
        private Dictionary<string, SortedDictionary<int, DJDB.IDJDBConnecttion>> m_dbConnectionMonitors = new Dictionary<string, SortedDictionary<int, DJDB.IDJDBConnecttion>>();
        /// <summary>
        /// Idle SQL command objects, one stack per stored-procedure name; each stack is locked on
        /// itself while it is used.
        /// </summary>
        private Dictionary<string, Stack<ZentaVio.DB.IDJDBCommandExt>> m_sqlCommands = new Dictionary<string, Stack<ZentaVio.DB.IDJDBCommandExt>>();

        /// <summary>
        /// Maps a module id in its configured spelling to the id of the pool processor that hosts
        /// it.
        /// </summary>
        private Dictionary<String, String> m_moduleIDs = new Dictionary<String, String>();
        /// <summary>
        /// Maps an upper-cased module id back to its configured spelling, so module lookups ignore
        /// case.
        /// </summary>
        private Dictionary<String, String> m_moduleIDUppers = new Dictionary<String, String>();

        /// <summary>
        /// Message texts keyed as id + "_" + code, e.g. id "Order" and code "E01" give the key
        /// "Order_E01".
        /// </summary>
        private Dictionary<string, string> m_messages = new Dictionary<string, string>();
        private Dictionary<string, DJWebServiceOperationState> m_operationStates
                        = new Dictionary<string, DJWebServiceOperationState>();

        private Dictionary<string, DJAsyncRequestProcessors> m_requestProcessors
                        = new Dictionary<string, DJAsyncRequestProcessors>();
        
        /// <summary>
        /// Encoding name used to turn ResponseMessage into bytes when the context sets no
        /// XmlEncoding of its own.
        /// </summary>
        private string m_xmlEncoding = "big5";
        /// <summary>
        /// Encoding used when parsing query strings and request parameters; replaced only when
        /// inputEncoding is configured.
        /// </summary>
        private Encoding m_inputEncoding = DJConstant.ENCODING;
        private string m_contentType = "text/xml";
        /// <summary>
        /// Read from the cryptKey attribute; empty when that attribute is absent.
        /// </summary>
        private string m_cryptKey = string.Empty;
        /// <summary>
        /// When non-empty, every logging helper prefixes the log category with this folder and a
        /// backslash.
        /// </summary>
        private string m_logFolder = string.Empty;

        public string CryptKey => m_cryptKey;

        public string XmlEncoding
        {
            get
            {
                return m_xmlEncoding;
            }
            set
            {
                m_xmlEncoding = value;
            }
        }

        protected Encoding InputEncoding => m_inputEncoding;

        public Dictionary<string, DJWebServiceError> Errors => m_errors;

        public Dictionary<string, string> ModuleIDs => m_moduleIDs;
        
        public int MaxCost
        {
            get
            {
                return m_maxCost;
            }
            set
            {
                m_maxCost = value;
            }
        }

        /// <summary>
        /// Read from the maxCost attribute with "0" as the default.
        /// </summary>
        private int m_maxCost = 0;

        public int Wan
        {
            get
            {
                return m_wan;
            }
            set
            {
                m_wan = value;
            }
        }

        /// <summary>
        /// When this equals 1, ProcessRequest skips the IP filter for requests whose module maps to
        /// a pool processor.
        /// </summary>
        private int m_wan = 0;

        public DJWebServiceHttpListener HttpListener => m_httpListener;

        public DJWebServiceSocketListener SocketListener => m_socketListener;

        public Dictionary<string, DJWebServicePoolProcessor> PoolProcessors => m_poolProcessors;

        public DJLogService LogService => m_logService;

        public string ContentType => m_contentType;

        public string LogFolder
        {
            get
            {
                return m_logFolder;
            }
            set
            {
                m_logFolder = value;
            }
        }

        #region Methods
        /// <summary>
        /// Reads the configuration in dependency order: pools and processors first, then the count
        /// processor, listeners, operation states and async processors; returns 1 when it finishes.
        /// </summary>
        public override int InitializeService()
        {
            XmlNode confNode = Config.ConfNode;
            m_logService = DJSingleton<DJLogService>.Instance();

            XmlNode node = confNode.SelectSingleNode("//WebService");
            m_xmlEncoding = FenroDex.GetDataValue(node, "encoding", m_xmlEncoding);

            string inputEncoding = FenroDex.GetDataValue(node, "inputEncoding", string.Empty);
            if (!string.IsNullOrEmpty(inputEncoding))
            {
                // Encoding.GetEncoding throws for a name it does not recognise, so a bad
                // inputEncoding stops initialization here.
                m_inputEncoding = Encoding.GetEncoding(inputEncoding);
            }
            m_contentType = FenroDex.GetDataValue(node, "contentType", m_contentType);

            //WS超過的cost
            m_maxCost = FenroDex.GetDataValueInt(node, "maxCost", "0");

            //DES 加密Key
            m_cryptKey = FenroDex.GetDataValue(node, "cryptKey", string.Empty);

            //WAN設定
            m_wan = FenroDex.GetDataValueInt(node, "wan", m_wan.ToString());

            XmlNodeList list;

            // Later Message entries with the same id and code overwrite earlier ones because the
            // indexer is used.
            list = confNode.SelectNodes("//WebService//Messages/Message");
            for (int i = 0; i < list.Count; i++)
            {
                node = list[i];
                string id = FenroDex.GetDataValue(node, "id", string.Empty);
                string code = FenroDex.GetDataValue(node, "code", string.Empty);
                string value = FenroDex.GetDataValue(node, "value", string.Empty);

                m_messages[id + "_" + code] = value;
            }

            list = confNode.SelectNodes("//WebService//ErrorMessages/ErrorMessage");
            for (int i = 0; i < list.Count; i++)
            {
                node = list[i];
                DJWebServiceError webServiceError = new DJWebServiceError();
                webServiceError.Code = FenroDex.GetDataValue(node, "code", string.Empty);
                webServiceError.Message = FenroDex.GetDataValue(node, "message", string.Empty);
                webServiceError.ExtraMessage = FenroDex.GetDataValue(node, "extraMessage", string.Empty);
                // Dictionary.Add throws an ArgumentException when two ErrorMessage entries share a
                // code.
                m_errors.Add(webServiceError.Code, webServiceError);
            }

            // For each connection-string entry, pre-creates "resource" connections; with resource
            // absent or 0 the pool starts empty and CheckOutDBConnection creates connections on
            // demand.
            list = confNode.SelectNodes("//WebService//DbConnectionStrings/DbConnectionString");
            for (int j = 0; j < list.Count; j++)
            {
                node = list[j];
                string id = FenroDex.GetDataValue(node, "id", string.Empty);
                int resources = FenroDex.GetDataValueInt(node, "resource", "0");

                // Assigning by id means a repeated id replaces both the monitor map and the idle
                // stack of the earlier entry.
                m_dbConnectionMonitors[id] = new SortedDictionary<int, DJDB.IDJDBConnecttion>(DJComparer<int>.Descend);
                m_dbConnections[id] = new Stack<DJDB.IDJDBConnecttion>();
                // Example: resource="3" creates three connections, pushes them onto the idle stack
                // and records them under monitor keys 0, 1 and 2.
                for (int i = 0; i < resources; i++)
                {
                    DJDB.IDJDBConnecttion connection = CreateDbConnection(node);
                    connection.Init(node);

                    Stack<DJDB.IDJDBConnecttion> stack = m_dbConnections[id] as Stack<DJDB.IDJDBConnecttion>;
                    stack.Push(connection);
                    m_dbConnectionMonitors[id][i] = connection;
                }
            }

            // The Processors element carries default attributes that apply to every Processor
            // child lacking its own value.
            node = confNode.SelectSingleNode("//WebService/Processors");
            if (node != null)
            {
                XmlNode oriPNode = node;   //set to default

                string dTask = FenroDex.GetDataValue(node, "task", string.Empty);
                string dTaskMax = FenroDex.GetDataValue(node, "taskMax", string.Empty);
                string dTaskStep = FenroDex.GetDataValue(node, "taskStep", string.Empty);
                string dAssembly = FenroDex.GetDataValue(node, "assembly", string.Empty);
                // Processors default to connection-string id "1", the same id
                // GetDbConnectionStringNode falls back to for an empty id.
                string dDbConnectionString = FenroDex.GetDataValue(node, "dbConnectionString", "1");
                string dTaskTimeout = FenroDex.GetDataValue(node, "taskTimeout", string.Empty);
                string dWaitTimeout = FenroDex.GetDataValue(node, "waitTimeout", string.Empty);
                string dWaitKind = FenroDex.GetDataValue(node, "waitKind", string.Empty);
                string dLogLevel = FenroDex.GetDataValue(node, "logLevel", string.Empty);
                string dResourceInit = FenroDex.GetDataValue(node, "resourceInit", string.Empty);
                string dShareId = FenroDex.GetDataValue(node, "shareId", string.Empty);
                string dHightWaterMark = FenroDex.GetDataValue(node, "hightWaterMark", string.Empty);
                string dPoolType = FenroDex.GetDataValue(node, "poolType", string.Empty);
                string dSingle = FenroDex.GetDataValue(node, "single", string.Empty);
                string dAsyncId = FenroDex.GetDataValue(node, "asyncId", string.Empty);

                list = confNode.SelectNodes("//WebService/Processors/Processor");
                for (int i = 0; i < list.Count; i++)
                {
                    node = list[i];

                    XmlNode oriNode = node;   //set to default

                    // Each attribute is read from the Processor with the Processors value as
                    // fallback and written back onto the node, so SetConfig and any override of
                    // SetProcessorNode see the merged values; e.g. Processors task="5" and a
                    // Processor without task ends up with task="5".
                    FenroDex.SetAttribute(node, "task", FenroDex.GetDataValue(node, "task", dTask));
                    FenroDex.SetAttribute(node, "taskMax", FenroDex.GetDataValue(node, "taskMax", dTaskMax));
                    FenroDex.SetAttribute(node, "taskStep", FenroDex.GetDataValue(node, "taskStep", dTaskStep));
                    FenroDex.SetAttribute(node, "assembly", FenroDex.GetDataValue(node, "assembly", dAssembly.ToString()));
                    FenroDex.SetAttribute(node, "dbConnectionString", FenroDex.GetDataValue(node, "dbConnectionString", dDbConnectionString));
                    FenroDex.SetAttribute(node, "taskTimeout", FenroDex.GetDataValue(node, "taskTimeout", dTaskTimeout));
                    FenroDex.SetAttribute(node, "waitTimeout", FenroDex.GetDataValue(node, "waitTimeout", dWaitTimeout));
                    FenroDex.SetAttribute(node, "waitKind", FenroDex.GetDataValue(node, "waitKind", dWaitKind));
                    FenroDex.SetAttribute(node, "logLevel", FenroDex.GetDataValue(node, "logLevel", dLogLevel));
                    FenroDex.SetAttribute(node, "resourceInit", FenroDex.GetDataValue(node, "resourceInit", dResourceInit));
                    FenroDex.SetAttribute(node, "shareId", FenroDex.GetDataValue(node, "shareId", dShareId));
                    FenroDex.SetAttribute(node, "hightWaterMark", FenroDex.GetDataValue(node, "hightWaterMark", dHightWaterMark));
                    FenroDex.SetAttribute(node, "poolType", FenroDex.GetDataValue(node, "poolType", dPoolType));
                    FenroDex.SetAttribute(node, "single", FenroDex.GetDataValue(node, "single", dSingle));
                    FenroDex.SetAttribute(node, "asyncId", FenroDex.GetDataValue(node, "asyncId", dAsyncId));
                    // A Processor without an id is given its zero-based position in the list as
                    // its id.
                    FenroDex.SetAttribute(node, "id", FenroDex.GetDataValue(node, "id", i.ToString()));

                    // Called after the defaults are merged and before the processor is created, so
                    // an override can still change the node that configures it.
                    SetProcessorNode(oriPNode, oriNode);   //for extend an adjust

                    string id = FenroDex.GetDataValue(node, "id", i.ToString());
                    // The processor gets its back-reference and merged configuration before
                    // InitializeTask runs; a repeated id replaces the earlier processor in
                    // m_poolProcessors.
                    DJWebServicePoolProcessor poolProcessor = CreatePoolProcessor(node);
                    poolProcessor.Server = this;
                    poolProcessor.Config.SetConfig(node);
                    poolProcessor.InitializeTask();
                    m_poolProcessors[id] = poolProcessor;

                    // Module ids are bound to the processor id here; if two processors list the
                    // same module, the processor read last receives it.
                    XmlNodeList moduleList = node.SelectNodes("Modules/Module");
                    for (int j = 0; j < moduleList.Count; j++)
                    {
                        node = moduleList[j];

                        string moduleID = FenroDex.GetDataValue(node, "id", string.Empty);
                        m_moduleIDs[moduleID] = id;
                        m_moduleIDUppers[moduleID.ToUpper()] = moduleID;
                    }
                }
            }

            //在RequestProcessors之前
            m_countProcessor = new DJWebServiceCountProcessor();
            // SetConfig receives the node variable as the code above left it: null when no
            // Processors element exists, the Processors element when it has no Processor children,
            // otherwise the last Module of the last Processor, or that Processor itself when it
            // has no modules.
            m_countProcessor.Server = this;
            m_countProcessor.Config.SetConfig(node);
            m_countProcessor.InitializeTask();

            // The XPath starts with //, so an HttpListener element anywhere in the configuration
            // enables the HTTP listener, not only one inside WebService.
            node = confNode.SelectSingleNode("//HttpListener");
            if (node != null)
            {
                //implement
                m_httpListener = new DJWebServiceHttpListener();
                m_httpListener.Server = this;
                m_httpListener.Config.SetConfig(node);
                m_httpListener.InitializeService();
            }

            node = confNode.SelectSingleNode("//SocketListener");
            if (node != null)
            {
                //implement
                m_socketListener = new DJWebServiceSocketListener();
                m_socketListener.Server = this;
                m_socketListener.Config.SetConfig(node);
                m_socketListener.InitializeService();
            }

            // Operation states are keyed by id; IsStopOperation queries them and unknown ids
            // report false.
            list = confNode.SelectNodes("//WebService/BaseOperationStates/BaseOperationState");
            for (int i = 0; i < list.Count; i++)
            {
                node = list[i];
                string id = FenroDex.GetDataValue(node, "id", string.Empty);
                DJWebServiceOperationState operationState = new DJWebServiceOperationState();
                operationState.Config.SetConfig(node);
                operationState.Server = this;
                operationState.InitializeService();
                m_operationStates[id] = operationState;
            }

            //在 HTTP listener  SOCKET 之前初始化 XSP會驗證不過
            node = confNode.SelectSingleNode("//WebService/AsyncRequestResultHttpProcessor");
            if (node != null)
            {
                // Created only when configured; the async request processors below receive this
                // field even when it is null.
                m_resultHttpProcessor = new DJAsyncRequestResultHttpProcessor();
                m_resultHttpProcessor.Config.SetConfig(node);
                m_resultHttpProcessor.InitializeTask();
            }

            //在 HTTP listener  SOCKET 之前初始化 XSP會驗證不過
            list = confNode.SelectNodes("//WebService/AsyncRequestProcessors");
            for (int i = 0; i < list.Count; i++)
            {
                XmlNode oriNode = list[i];   //set to default

                string id = FenroDex.GetDataValue(oriNode, "id", string.Empty);
                // sendTask and receiveTask default to "-1" and are written back onto the node so
                // the processors' SetConfig sees explicit values.
                string sendTask = FenroDex.GetDataValue(oriNode, "sendTask", "-1");
                FenroDex.SetAttribute(oriNode, "sendTask", sendTask);
                string receiveTask = FenroDex.GetDataValue(oriNode, "receiveTask", "-1");
                FenroDex.SetAttribute(oriNode, "receiveTask", receiveTask);

                DJAsyncRequestProcessors requestProcessors = new DJAsyncRequestProcessors();
                requestProcessors.Config.SetConfig(oriNode);    //for extend an adjust
                requestProcessors.ResultHttpProcessor = m_resultHttpProcessor;    //for extend an adjust
                requestProcessors.Server = this;
                requestProcessors.InitializeTask();
                m_requestProcessors[id] = requestProcessors;
            }
            return 1;
        }

        /// <summary>
        /// Every kind value returns a DJDBSQLConnecttion; a subclass overrides this to return other
        /// connection types, and both InitializeService and CheckOutDBConnection create connections
        /// through it.
        /// </summary>
        public virtual DJDB.IDJDBConnecttion CreateDbConnection(XmlNode node)
        {
            //default

            //SQL
            string kind = FenroDex.GetDataValue(node, "kind", "1");
            switch(kind)
            {
                case "1":
                //default
                default:
                    break;
            }

            return new DJDB.DJDBSQLConnecttion();
        }

        /// <summary>
        /// Empty hook called once per Processor after its defaults are merged; a subclass can
        /// adjust the processor node here.
        /// </summary>
        public virtual void SetProcessorNode(XmlNode processorsNode, XmlNode processorNode)
        {
            return;
        }

        /// <summary>
        /// Empty hook with the same purpose for Module nodes.
        /// </summary>
        public virtual void SetModuleNode(XmlNode processorNode, XmlNode moduleNode)
        {
            return;
        }

        /// <summary>
        /// Called once per Processor element; a subclass returns its own processor type, which then
        /// receives Server, Config and InitializeTask from InitializeService.
        /// </summary>
        public virtual DJWebServicePoolProcessor CreatePoolProcessor(XmlNode node)
        {
            //default

            //實作會自己new出相對的物件就好了
            return new DJWebServicePoolProcessor();
        }

        /// <summary>
        /// Starts the back end first: async request processors, the result processor, pool
        /// processors and the count processor, then the listeners that accept requests, and the
        /// operation states last; returns 1.
        /// </summary>
        public override int StartService()
        {
            //要將前端的都remove再停最後一塊
            foreach (KeyValuePair<string, DJAsyncRequestProcessors> requestProcessorPair in m_requestProcessors)
            {
                DJAsyncRequestProcessors requestProcessors = requestProcessorPair.Value;
                requestProcessors.StartTask(1);
            }
            if (m_resultHttpProcessor != null)
            {
                m_resultHttpProcessor.StartTask(1);
            }

            foreach (KeyValuePair<string, DJWebServicePoolProcessor> poolProcessorPair in m_poolProcessors)
            {
                DJWebServicePoolProcessor poolProcessor = poolProcessorPair.Value;
                poolProcessor.StartTask(1);
            }

            //在RequestProcessors之前
            if (m_countProcessor != null)
            {
                m_countProcessor.StartTask(1);
            }

            // The listeners start only after the pool processors and the count processor, so the
            // first request that arrives has workers to receive it.
            if (m_httpListener != null)
            {
                m_httpListener.StartService();
            }
            if (m_socketListener != null)
            {
                m_socketListener.StartService();
            }

            foreach (KeyValuePair<string, DJWebServiceOperationState> statePair in m_operationStates)
            {
                DJWebServiceOperationState state = statePair.Value;
                state.StartService();
            }
            return 1;
        }

        /// <summary>
        /// Suspends in the reverse direction: result and async processors, operation states and
        /// listeners before the count processor and the pool processors; value is passed unchanged
        /// to each member.
        /// </summary>
        public override int SuspendService(int value)
        {
            if (m_resultHttpProcessor != null)
            {
                m_resultHttpProcessor.SuspendTask(value);
            }
            foreach (KeyValuePair<string, DJAsyncRequestProcessors> requestProcessorPair in m_requestProcessors)
            {
                DJAsyncRequestProcessors requestProcessors = requestProcessorPair.Value;
                requestProcessors.SuspendTask(value);
            }

            foreach (KeyValuePair<string, DJWebServiceOperationState> statePair in m_operationStates)
            {
                DJWebServiceOperationState state = statePair.Value;
                state.SuspendService(value);
            }

            if (m_httpListener != null)
            {
                m_httpListener.SuspendService(value);
            }
            if (m_socketListener != null)
            {
                m_socketListener.SuspendService(value);
            }

            //在RequestProcessors之前
            if (m_countProcessor != null)
            {
                m_countProcessor.SuspendTask(value);
            }

            foreach (KeyValuePair<string, DJWebServicePoolProcessor> poolProcessorPair in m_poolProcessors)
            {
                DJWebServicePoolProcessor poolProcessor = poolProcessorPair.Value;
                poolProcessor.SuspendTask(value);
            }

            return 1;
        }

        /// <summary>
        /// Finishes members in the same order as SuspendService, then disposes the database
        /// connections.
        /// </summary>
        public override int FinishService()
        {
            if (m_resultHttpProcessor != null)
            {
                m_resultHttpProcessor.FinishTask();
            }
            foreach (KeyValuePair<string, DJAsyncRequestProcessors> requestProcessorPair in m_requestProcessors)
            {
                DJAsyncRequestProcessors requestProcessors = requestProcessorPair.Value;
                requestProcessors.FinishTask();
            }

            foreach (KeyValuePair<string, DJWebServiceOperationState> statePair in m_operationStates)
            {
                DJWebServiceOperationState state = statePair.Value;
                state.FinishService();
            }

            if (m_httpListener != null)
            {
                m_httpListener.FinishService();
            }
            if (m_socketListener != null)
            {
                m_socketListener.FinishService();
            }

            //在RequestProcessors之前
            if (m_countProcessor != null)
            {
                m_countProcessor.FinishTask();
            }

            foreach (KeyValuePair<string, DJWebServicePoolProcessor> poolProcessorPair in m_poolProcessors)
            {
                DJWebServicePoolProcessor poolProcessor = poolProcessorPair.Value;
                poolProcessor.FinishTask();
            }

            // Disposes through the monitor map, which includes connections still checked out and
            // those created on demand, not only the idle ones on the stacks.
            foreach (KeyValuePair<string, SortedDictionary<int, DJDB.IDJDBConnecttion>> connectionsPair in m_dbConnectionMonitors)
            {
                SortedDictionary<int, DJDB.IDJDBConnecttion> connections = connectionsPair.Value;
                foreach (KeyValuePair<int, DJDB.IDJDBConnecttion> connectionPair in connections)
                {
                    DJDB.IDJDBConnecttion connection = connectionPair.Value;
                    connection.Dispose();
                }
            }
            return 1;
        }

        /// <summary>
        /// 監控資訊
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // Appends a nested XML-style monitoring snapshot to mesg: error count, listeners,
            // every database connection, pool processors, module information, the count processor,
            // operation states and async processors, then closes the root element; returns 1.
            mesg.AppendFormat("<DJWebService errorMessageCount='{0}'>", m_errors.Count.ToString());

            if (m_httpListener != null)
            {
                m_httpListener.GetCommInfo(mesg, type);
            }
            if (m_socketListener != null)
            {
                m_socketListener.GetCommInfo(mesg, type);
            }

            mesg.AppendFormat("<DJDBConnecttions>");
            // Each connection is written as one element whose id is its monitor key, with its own
            // attributes added by GetMonitorInfo.
            foreach (KeyValuePair<string, SortedDictionary<int, DJDB.IDJDBConnecttion>> connectionsPair in m_dbConnectionMonitors)
            {
                SortedDictionary<int, DJDB.IDJDBConnecttion> connections = connectionsPair.Value;
                foreach (KeyValuePair<int, DJDB.IDJDBConnecttion> connectionPair in connections)
                {
                    DJDB.IDJDBConnecttion connection = connectionPair.Value;
                    int key = connectionPair.Key;

                    mesg.AppendFormat("<DJDBConnecttion ");
                    mesg.AppendFormat(" id='{0}' ", key);
                    connection.GetMonitorInfo(mesg, type);
                    mesg.AppendFormat(" />");
                }
            }
            mesg.AppendFormat("</DJDBConnecttions>");

            mesg.AppendFormat("<DJWebServicePoolProcessors>");
            foreach (KeyValuePair<string, DJWebServicePoolProcessor> poolProcessorPair in m_poolProcessors)
            {
                DJWebServicePoolProcessor poolProcessor = poolProcessorPair.Value;
                poolProcessor.GetMonitorInfo(mesg, type);
            }
            mesg.AppendFormat("</DJWebServicePoolProcessors>");
            //先找到 workerProcess 後面在塞module的信息進去
            foreach (KeyValuePair<string, DJWebServicePoolProcessor> poolProcessorPair in m_poolProcessors)
            {
                // Module details are added in a second pass over the processors, after the
                // DJWebServicePoolProcessors element has been closed.
                DJWebServicePoolProcessor poolProcessor = poolProcessorPair.Value;
                poolProcessor.GetMonitorInfoModule(mesg, type);
            }

            //在RequestProcessors之前
            if (m_countProcessor != null)
            {
                m_countProcessor.GetMonitorInfo(mesg, type);
            }

            mesg.AppendFormat("<DJWebServiceOperationStates>");
            foreach (KeyValuePair<string, DJWebServiceOperationState> statePair in m_operationStates)
            {
                DJWebServiceOperationState state = statePair.Value;
                state.GetCommInfo(mesg, type);
            }
            mesg.AppendFormat("</DJWebServiceOperationStates>");

            foreach (KeyValuePair<string, DJAsyncRequestProcessors> requestProcessorPair in m_requestProcessors)
            {
                DJAsyncRequestProcessors requestProcessors = requestProcessorPair.Value;
                requestProcessors.GetMonitorInfo(mesg, type);
            }
            if (m_resultHttpProcessor != null)
            {
                m_resultHttpProcessor.GetMonitorInfo(mesg, type);
            }

            mesg.AppendFormat("</DJWebService>");
            return 1;
        }

        /// <summary>
        /// Case-insensitive lookup of the configured spelling; e.g. "order" returns "Order" when
        /// "Order" is configured, and an unknown id is returned unchanged.
        /// </summary>
        public string GetModuleId(string moduleId)
        {
            return FenroDex.GetDataValue(m_moduleIDUppers, moduleId.ToUpper(), moduleId);
        }

        /// <summary>
        /// Returns the id of the pool processor hosting the module, or an empty string when the
        /// module is not configured.
        /// </summary>
        public string GetPoolProcessorId(string modelId)
        {
            modelId = GetModuleId(modelId);
            return FenroDex.GetDataValue(m_moduleIDs, modelId, string.Empty);
        }

        /// <summary>
        /// The module must be configured: for an unknown module the processor id is empty and the
        /// Dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public DJWebServiceModule GetModule(String moduleID)
        {
            string processorId = GetPoolProcessorId(moduleID);
            DJWebServicePoolProcessor poolProcessor = m_poolProcessors[processorId];
            return poolProcessor.CheckOutModule(null, moduleID);
        }

        /// <summary>
        /// These three helpers forward to the count processor keyed by id; before initialization
        /// they do nothing and GetPoolUnFinishCount returns 0.
        /// </summary>
        public void AddPoolCount(string id)
        {
            if (m_countProcessor != null)
                m_countProcessor.AddCount(id);
        }

        public void RemovePoolCount(string id)
        {
            if (m_countProcessor != null)
                m_countProcessor.RemoveCount(id);
        }

        public int GetPoolUnFinishCount(string id)
        {
            int count = 0;
            if (m_countProcessor != null)
                count = m_countProcessor.GetCount(id);
            return count;
        }

        /// <summary>
        /// Returns zip when the request's Accept-Encoding header contains it as a substring, e.g.
        /// zip "gzip" with header "gzip, deflate" returns "gzip"; non-HTTP contexts and a missing
        /// header give an empty string.
        /// </summary>
        public string GetZip(DJWebServiceContext wsContext, string zip)
        {
            string value = string.Empty;
            HttpListenerContext context = wsContext.Context as HttpListenerContext;
            if (context != null)
            {
                string acceptEncoding = context.Request.Headers["Accept-Encoding"];
                acceptEncoding = FenroDex.GetDataValue(acceptEncoding, string.Empty);
                value = acceptEncoding.Contains(zip) ? zip : string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Builds a Kind 1 context for an HTTP request: Kind is set before CreateQueryMap because
        /// that method branches on it, and ModuleID, PoolType and WaitTimeout are read only after
        /// PrepareQueryMap so an override can change them first.
        /// </summary>
        public virtual DJWebServiceContext CreateWebServiceContext(HttpListenerContext context, int id)
        {
            //default

            DJWebServiceContext wsContext = new DJWebServiceContext();
            wsContext.Context = context;
            wsContext.BeginTick = DateTime.Now.Ticks;
            // The True-Client-IP header is preferred; otherwise the remote endpoint string is
            // used, which for an IPEndPoint includes the port.
            string ip = context.Request.Headers.Get("True-Client-IP");
            ip = FenroDex.GetDataValue(ip, context.Request.RemoteEndPoint.ToString());
            ip = FenroDex.GetDataValue(ip, string.Empty);
            wsContext.ClientIP = FenroDex.GetDataValue(ip, string.Empty);

            wsContext.Kind = 1;
            // Reads the Zip setting from m_httpListener, so this overload relies on the HTTP
            // listener having been created.
            wsContext.Zip = GetZip(wsContext, m_httpListener.Zip);

            wsContext.DataStream = new DJWCFDataStream();
            wsContext.ContentType = m_contentType;
            wsContext.SourceId = id;

            CreateQueryMap(wsContext, context);
            PrepareQueryMap(wsContext);
            wsContext.ModuleID = FenroDex.GetDataValue(wsContext.QueryMap, "_module", string.Empty);
            wsContext.PoolType = FenroDex.GetDataValue(wsContext.QueryMap, "_poolType", string.Empty);
            // A missing _waitTimeout yields -1, which ProcessRequest replaces with the pool
            // processor's own WaitTimeout.
            wsContext.WaitTimeout = FenroDex.GetDataValueInt(wsContext.QueryMap, "_waitTimeout", "-1");
            return wsContext;
        }

        /// <summary>
        /// Builds a Kind 2 context for a socket request, parsing the query map from url; this
        /// overload creates no DataStream and always uses SourceId 0.
        /// </summary>
        public virtual DJWebServiceContext CreateWebServiceContext(string url, string clientIP)
        {
            DJWebServiceContext wsContext = new DJWebServiceContext();
            wsContext.Url = url;
            wsContext.BeginTick = DateTime.Now.Ticks;
            wsContext.ClientIP = clientIP;
            wsContext.Kind = 2;

            wsContext.ContentType = m_contentType;
            wsContext.SourceId = 0;

            CreateQueryMap(wsContext, null);
            PrepareQueryMap(wsContext);
            wsContext.ModuleID = FenroDex.GetDataValue(wsContext.QueryMap, "_module", string.Empty);
            wsContext.PoolType = FenroDex.GetDataValue(wsContext.QueryMap, "_poolType", string.Empty);
            wsContext.WaitTimeout = FenroDex.GetDataValueInt(wsContext.QueryMap, "_waitTimeout", "-1");

            //default
            return wsContext;
        }

        /// <summary>
        /// Builds a Kind 3 context from a URL alone, which the obsolete ProcessRequest overloads
        /// use; its reply is delivered through Callback instead of a listener.
        /// </summary>
        public virtual DJWebServiceContext CreateWebServiceContext(string url)
        {
            //default

            // 在 manage 這層
            DJWebServiceContext wsContext = new DJWebServiceContext();
            wsContext.Url = url;
            wsContext.BeginTick = DateTime.Now.Ticks;
            wsContext.ClientIP = string.Empty;

        
            wsContext.Kind = 3;
            wsContext.DataStream = new DJWCFDataStream();
            wsContext.ContentType = m_contentType;
            wsContext.SourceId = 0;
            CreateQueryMap(wsContext, null);
            PrepareQueryMap(wsContext);
            wsContext.ModuleID = FenroDex.GetDataValue(wsContext.QueryMap, "_module", string.Empty);
            wsContext.PoolType = FenroDex.GetDataValue(wsContext.QueryMap, "_poolType", string.Empty);
            wsContext.WaitTimeout = FenroDex.GetDataValueInt(wsContext.QueryMap, "_waitTimeout", "-1");
            // ClientIP is set only when fromAction, compared in lower case, is "socketorder"; then
            // it takes the exIP parameter, otherwise it stays empty, which also keeps the IP
            // filter in ProcessRequest from running.
            string fromAction = FenroDex.GetDataValue(wsContext.QueryMap, "fromAction", string.Empty).ToLower();
            string exIP = FenroDex.GetDataValue(wsContext.QueryMap, "exIP", string.Empty);
            wsContext.ClientIP = (fromAction == "socketorder") ? (exIP) : (string.Empty);
            return wsContext;
        }
        /// <summary>
        /// 待淘汰，.net6不支援WCF
        /// </summary>
        /// <param name="url"></param>
        /// <param name="obj"></param>
        /// <param name="callback"></param>
        [Obsolete("待淘汰，.net6不支援WCF")]
        public void ProcessRequest(string url, Object obj, ProcessRequestCallback callback)
        {
            // Wraps the URL in a Kind 3 context whose callback copies the reply to the caller,
            // then processes it like any other request.
            byte[] data = new byte[0];
            DJWebServiceContext wsContext = CreateWebServiceContext(url);
            wsContext.Callback = new DJWebServiceContextCallback(
                (DJWebServiceContext context) =>
                    {
                        // The lambda reads the captured wsContext, the same object that is passed
                        // in as context when ProcessResponse invokes it.
                        byte[] buffer = wsContext.Buffer;

                        DJWCFDataStream dataStream = wsContext.DataStream;
                        // A non-empty DataStream takes precedence: it is written out to a
                        // MemoryStream, disposed, and its bytes passed to the callback; otherwise
                        // the raw Buffer is passed, and when both are empty the callback is not
                        // invoked.
                        if (dataStream != null && !dataStream.IsEmpty())
                        {
                            MemoryStream ms = new MemoryStream();
                            dataStream.WriteToTarget(ms, string.Empty);
                            data = ms.ToArray();
                            dataStream.Dispose();
                            ms.Dispose();

                            callback(obj, data, 0, data.Length);
                        }
                        else if (buffer != null && buffer.Length != 0)
                        {
                            callback(obj, buffer, 0, buffer.Length);
                        }
                    }
            );

            ProcessRequest(wsContext);
        }

        /// <summary>
        /// 待淘汰，.net6不支援WCF
        /// </summary>
        /// <param name="url"></param>
        /// <param name="stream"></param>
        /// <param name="callback"></param>
        [Obsolete("待淘汰，.net6不支援WCF")]
        public void ProcessRequest(string url, Stream stream, DJWCFService.ProcessRequestStreamCallback callback)
        {
            // Same flow as the overload above, but the reply is written directly into the caller's
            // stream.
            DJWebServiceContext wsContext = CreateWebServiceContext(url);
            wsContext.Callback = new DJWebServiceContextCallback(
                (DJWebServiceContext context) =>
                    {
                        byte[] buffer = wsContext.Buffer;

                        DJWCFDataStream dataStream = wsContext.DataStream;
                        if (dataStream != null && !dataStream.IsEmpty())
                        {
                            // The DataStream is forwarded to the target stream together with the
                            // caller's callback, then disposed.
                            dataStream.WriteToTarget(stream, string.Empty, callback);
                            dataStream.Dispose();
                        }
                        else if (buffer != null && buffer.Length != 0)
                        {
                            stream.Write(buffer, 0, buffer.Length);
                            if (callback != null)
                            {
                                // When only Buffer carries the reply, the callback is invoked
                                // three times with first argument 0, 1 and 2, and only the call
                                // with 1 carries the buffer.
                                callback(0, null, 0, 0);
                                callback(1, buffer, 0, buffer.Length);
                                callback(2, null, 0, 0);
                            }
                        }
                    }
            );

            ProcessRequest(wsContext);
        }

        /// <summary>
        /// Central dispatch: a context that already has an ErrorCode is answered at once; otherwise
        /// it passes the IP filter, resolves the pool processor from the module id and is queued
        /// there as a job or task, or answered with an error response.
        /// </summary>
        public virtual void ProcessRequest(DJWebServiceContext wsContext)
        {
            if (!String.IsNullOrEmpty(wsContext.ErrorCode))
            {
                ProcessResponse(wsContext);
            }
            else
            {
                bool passFilter = true;
                HttpListenerContext context = wsContext.Context as HttpListenerContext;
                // For HTTP contexts the filter uses the remote endpoint string, not the
                // True-Client-IP value stored in ClientIP.
                string clientIP = (context != null) ? context.Request.RemoteEndPoint.ToString() : wsContext.ClientIP;
                Hashtable queryMap = wsContext.QueryMap;

                string poolProcessorId = GetPoolProcessorId(wsContext.ModuleID);

                //外網不做這個Check模組存不存在由 CommandArtShipments 負責
                if(m_wan != 1 || string.IsNullOrEmpty(poolProcessorId))
                {
                    // The filter runs only when the context has a client address, the WCF Server
                    // is set and its CheckIP returns true.
                    if (!string.IsNullOrEmpty(clientIP) && Server != null && Server.CheckIP())
                    {
                        passFilter = Server.CheckIPValues(queryMap, clientIP);
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJWebService::ProcessRequest({0})({1})", clientIP, passFilter);
                        FenroDex.Log(sb, 10, "filter");
                    }
                }
				
                // A rejected address wins over everything else; an unknown module with an allowed
                // address falls to ProcessRequestResourceError.
                if (!passFilter)
                {
                    ProcessRequestIPFilterError(wsContext);
                }
                else if (!String.IsNullOrEmpty(poolProcessorId))
                {
                    DJWebServicePoolProcessor poolProcessor = this.PoolProcessors[poolProcessorId];

                    // Timeouts are in milliseconds and ticks are 100 ns, hence the factor 10000:
                    // e.g. BeginTick + 30000 ms gives ExpireTimeTick 300,000,000 ticks (30 s)
                    // later.
                    int waitTimeout = (wsContext.WaitTimeout == -1) ? (poolProcessor.WaitTimeout) : (wsContext.WaitTimeout);
                    wsContext.ExpireTimeTick = wsContext.BeginTick + (waitTimeout * 10000L);

                    //ppType-poolType-有設定時以url是優先
                    wsContext.PoolType = string.IsNullOrEmpty(wsContext.PoolType) ? (poolProcessor.PoolType) : (wsContext.PoolType);

                    // Stores the resolved processor id in the query map, where later processing
                    // can read it.
                    wsContext.QueryMap["processor_id"] = poolProcessor.ID;

                    //Process Content
                    DJTaskContent taskContent = new DJTaskContent();
                    // The task keeps the context's own WaitTimeout, which may still be -1, while
                    // ExpireTimeTick holds the resolved deadline.
                    taskContent.BeginTimeTick = DateTime.Now.Ticks;
                    taskContent.Obj = wsContext;
                    taskContent.WaitTimeout = wsContext.WaitTimeout;
                    taskContent.ExpireTimeTick = wsContext.ExpireTimeTick;
                    // The pool processor reports failures through this callback: mode -1 becomes a
                    // resource error and mode -2 a timeout error.
                    taskContent.CallBack = new DJTaskContentCallBack(this.ProcessTaskContentErrorResult);

                    //send content
                    if (wsContext.PoolType == "1")
                    {
                        // PoolType "1" sends a JOBCONTENT event whose Head.Kind comes from
                        // _poolThreadIndex (default 0); any other value, including empty, sends a
                        // TASKCONTENT event.
                        DJEventContent eventContent;
                        eventContent = new DJEventContent();
                        eventContent.Head.EventName = "JOBCONTENT";
                        eventContent.Head.Kind = FenroDex.GetDataValueInt(wsContext.QueryMap, "_poolThreadIndex", "0"); ;   //保留特定thread做處理的用途(static用)
                        eventContent.Obj = taskContent;
                        poolProcessor.SendJobContent(eventContent);
                    }
                    else
                    {
                        DJEventContent eventContent;
                        eventContent = new DJEventContent();
                        eventContent.Head.EventName = "TASKCONTENT";
                        eventContent.Obj = taskContent;
                        poolProcessor.SendTaskContent(eventContent);
                    }
                }
                else
                {
                    // Reached when the module maps to no pool processor.
                    ProcessRequestResourceError(wsContext);
                }
            }
        }

        /// <summary>
        /// Any mode other than -1 and -2 is ignored, and no response is sent from here.
        /// </summary>
        public void ProcessTaskContentErrorResult(int mode, DJTaskContent content)
        {
            if (mode == -1)
            {
                DJWebServiceContext wsContext = content.Obj as DJWebServiceContext;
                ProcessRequestResourceError(wsContext);
            }
            else if (mode == -2)
            {
                DJWebServiceContext wsContext = content.Obj as DJWebServiceContext;
                ProcessRequestTimeoutError(wsContext);
            }
        }
        
        /// <summary>
        /// Chooses the error code by whether the module maps to a pool processor: mapped gives
        /// ERROR_RESOURCE_NONE, unmapped gives ERROR_PROCESSOR_NONE; the module id becomes the
        /// extra message in both cases.
        /// </summary>
        public virtual void ProcessRequestResourceError(DJWebServiceContext wsContext)
        {
            string moduleID = wsContext.ModuleID;
            string poolProcessorId = GetPoolProcessorId(wsContext.ModuleID);
            if (!string.IsNullOrEmpty(poolProcessorId))
            {
                PrepareErrorMessage(wsContext, DJWebService.ERROR_RESOURCE_NONE, moduleID);
                ProcessResponse(wsContext);
            }
            else
            {
                PrepareErrorMessage(wsContext, DJWebService.ERROR_PROCESSOR_NONE, moduleID);
                ProcessResponse(wsContext);
            }
        }

        public virtual void ProcessRequestIPFilterError(DJWebServiceContext wsContext)
        {
            //沒辦法取出moduleporessor 只能取出moduleID顯示而已了
            string moduleID = FenroDex.GetDataValue(wsContext.ModuleID, string.Empty);
            // An empty module id is passed as an empty extra message, so PrepareErrorMessage uses
            // the configured extra message for the code.
            PrepareErrorMessage(wsContext, DJWebService.ERROR_IPFILTER_NONE, moduleID);

            //因error message格式內有definition實體中不能使用只能自行replace
            wsContext.ErrorMessage = wsContext.ErrorMessage.Replace("{%IP%}", wsContext.ClientIP);
            ProcessResponse(wsContext);
        }
        
        /// <summary>
        /// Called through ProcessTaskContentErrorResult with mode -2; the module id becomes the
        /// extra message.
        /// </summary>
        public virtual void ProcessRequestTimeoutError(DJWebServiceContext wsContext)
        {
            string moduleID = FenroDex.GetDataValue(wsContext.ModuleID, string.Empty);
            PrepareErrorMessage(wsContext, DJWebService.ERROR_TIMEOUT_NONE, moduleID);
            ProcessResponse(wsContext);
        }

        /// <summary>
        /// Encodes the reply, delivers it according to Kind (1 HTTP listener, 2 socket listener, 3
        /// the context's Callback), then calls FinishResponseContent; other Kind values are only
        /// encoded and finished.
        /// </summary>
        public virtual void ProcessResponse(DJWebServiceContext wsContext)
        {
            //default
            PrepareResponseContent(wsContext);

            if (wsContext.Kind == 1)
            {
                m_httpListener.ProcessResponse(wsContext);
            }
            else if (wsContext.Kind == 2)
            {
                m_socketListener.ProcessResponse(wsContext);
            }
            else if (wsContext.Kind == 3)
            {
                // An exception thrown by the Callback is logged together with the context's log
                // content and not rethrown; failure to build that log content is ignored so the
                // original exception still gets logged.
                try
                {
                    wsContext.Callback(wsContext);
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJWebService::ProcessRESPONSE Error\r\n");
                    try
                    {
                        sb.Append(DJWebServiceTemplate.GetLogContent(wsContext));
                    }
                    catch { }
                    FenroDex.LogException(sb.ToString(), ex, 10);
                }
            }

            // Runs for every Kind, including after a Callback failure.
            FinishResponseContent(wsContext);   //finalize status
        }

        /// <summary>
        /// Turns ResponseMessage into Buffer using the context's XmlEncoding, or m_xmlEncoding when
        /// the context sets none.
        /// </summary>
        public virtual void PrepareResponseContent(DJWebServiceContext wsContext)
        {
            string xmlEncoding = FenroDex.GetDataValue(wsContext.XmlEncoding, m_xmlEncoding);
            Encoding encoding = Encoding.GetEncoding(xmlEncoding);

            wsContext.Buffer = encoding.GetBytes(wsContext.ResponseMessage);
        }

        /// <summary>
        /// Fills ErrorCode, ErrorMessage and ExtraMessage on the context; extraMessage is passed
        /// through GetDataValue with the configured extra message of the code as its default.
        /// </summary>
        public void PrepareErrorMessage(DJWebServiceContext wsContext, string errorCode, string extraMessage)
        {
            wsContext.ErrorCode = errorCode;
            wsContext.ErrorMessage = GetErrorMessage(wsContext.ErrorCode);
            wsContext.ExtraMessage = FenroDex.GetDataValue(extraMessage, GetErrorExtraMessage(wsContext.ErrorCode));
        }

        /// <summary>
        /// Puts the formatted exception text into ResponseCDATA; extraMessage is not used here.
        /// </summary>
        public virtual void PrepareExceptionContent(DJWebServiceContext wsContext, Exception ex, string extraMessage = null)
        {
            wsContext.ResponseCDATA = FenroDex.FormatException(ex);
        }

        /// <summary>
        /// Empty hook called last in ProcessResponse for a subclass to finalize the context.
        /// </summary>
        public virtual void FinishResponseContent(DJWebServiceContext wsContext)
        {
        }

        /// <summary>
        /// Kind 2 and 3 parse the query from the stored Url and add the action, method "GET", the
        /// url and the client IP to the map; any other Kind reads the map from the HTTP request.
        /// </summary>
        public virtual void CreateQueryMap(DJWebServiceContext wsContext, HttpListenerContext context)
        {
            if (wsContext.Kind == 2
                || wsContext.Kind == 3)
            {
                string url = wsContext.Url;
                string clientIP = wsContext.ClientIP;

                string action = string.Empty;
                string queryStr = string.Empty;
                ParseUrl(url, ref action, ref queryStr);

                wsContext.QueryMap = FenroDex.GetUrlParameter(queryStr, false, m_inputEncoding);
                ZentaVio.IO.DJHttpListenContent.InsertQueryMap(wsContext.QueryMap, action, "GET", url, clientIP);
            }
            else
            {
                wsContext.QueryMap = ZentaVio.IO.DJHttpListenContent.GetQueryMap(context.Request, this.m_inputEncoding);
                string post64 = FenroDex.GetDataValue(wsContext.QueryMap, "query_post", string.Empty);
                // When a query_post value is present it is Base64-decoded into Post, and
                // Convert.FromBase64String throws FormatException on malformed input; without it
                // Post keeps its current value.
                wsContext.Post = !string.IsNullOrEmpty(post64)?Convert.FromBase64String(post64) : wsContext.Post;
            }
        }

        /// <summary>
        /// 處理字串規則
        /// </summary>
        /// <param name="wsContext"></param>
        public virtual void PrepareQueryMap(DJWebServiceContext wsContext)
        {
        }

        /// <summary>
        /// Empty hook; nothing in this class calls it.
        /// </summary>
        public virtual void LogContent(DJWebServiceContext wsContext)
        { 
        }

        /// <summary>
        /// Returns the configured message for the code, or an empty string when the code is not
        /// configured.
        /// </summary>
        public string GetErrorMessage(string code)
        {
            string value = string.Empty;
            DJWebServiceError webServiceError = GetErrorObject(code);
            if (webServiceError != null)
            {
                value = FenroDex.GetDataValue(webServiceError.Message, string.Empty);
            }
            return value;
        }

        public string GetErrorExtraMessage(string code)
        {
            string value = string.Empty;
            DJWebServiceError webServiceError = GetErrorObject(code);
            if (webServiceError != null)
            {
                value = FenroDex.GetDataValue(webServiceError.ExtraMessage, string.Empty);
            }
            return value;
        }

        /// <summary>
        /// Returns null for a code missing from m_errors instead of throwing.
        /// </summary>
        public DJWebServiceError GetErrorObject(string code)
        {
            DJWebServiceError webServiceError = null;
            if (m_errors.ContainsKey(code))
            {
                webServiceError = m_errors[code];
            }
            return webServiceError;
        }

        //should extends
        public virtual void LogExceptionMessage(string mesg, Exception exception, string fileName = null, int type = DJLogLevel.PRIORITY_LEVEL10, string cate = null)
        {
            // Empty arguments fall back to the log service's AllLog file and AllCate category;
            // with m_logFolder "WS" and category "order", the category becomes "WS\order".
            fileName = string.IsNullOrEmpty(fileName) ? (m_logService.AllLog) : (fileName);
            cate = string.IsNullOrEmpty(cate) ? (m_logService.AllCate) : (cate);
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));

            FenroDex.LogException(mesg, exception, type, cate, fileName);
        }

        //should extends
        public virtual void LogInfoMessage(string mesg, string fileName = null, int type = DJLogLevel.PRIORITY_LEVEL10, string cate = null)
        {
            fileName = string.IsNullOrEmpty(fileName) ? (m_logService.AllLog) : (fileName);
            cate = string.IsNullOrEmpty(cate) ? (m_logService.AllCate) : (cate);
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));

            FenroDex.Log(mesg, type, cate, fileName);
        }

        //should extends
        public virtual void LogInfoMessage(string mesg, string fileName, int type, string cate, int mode)
        {
            fileName = string.IsNullOrEmpty(fileName) ? (m_logService.AllLog) : (fileName);
            cate = string.IsNullOrEmpty(cate) ? (m_logService.AllCate) : (cate);
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));

            FenroDex.Log(mesg, type, cate, fileName, mode);
        }

        //mode = 1 為自己的TYPE 用level
        //should extends
        public virtual void LogInfoMessage(string mesg, int level, string cate, string service)
        {
            // This overload and the next pass mode 1 to FenroDex.Log together with the given
            // level.
            cate = string.IsNullOrEmpty(cate) ? (m_logService.AllCate) : (cate);
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));

            FenroDex.Log(mesg, level, cate, service, 1);
        }

        //mode = 1 為自己的TYPE 用level
        //should extends
        public virtual void LogInfoMessage(string mesg, int level, string service)
        {
            // A named service logs under category "service" into a file named after the service;
            // without one it uses AllCate and AllLog.
            string cate = !string.IsNullOrEmpty(service) ? ("service") : (m_logService.AllCate);
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));
            service = !string.IsNullOrEmpty(service) ? service : m_logService.AllLog;

            FenroDex.Log(mesg, level, cate, service, 1);
        }

        //should extends
        public virtual void LogEventMessage(string mesg, string fileName, int type, string cate)
        {
            fileName = string.IsNullOrEmpty(fileName) ? (m_logService.AllLog) : (fileName);
            cate = string.IsNullOrEmpty(cate) ? (m_logService.AllCate) : (cate);
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));

            FenroDex.LogToFile(mesg, cate, fileName, type, 10);
        }

        /// <summary>
        /// Unlike the string overload, cate and fileName are used as given, apart from the
        /// log-folder prefix.
        /// </summary>
        public virtual void LogEventMessage(byte[] buffer, string fileName, int type, string cate)
        {
            cate = string.IsNullOrEmpty(m_logFolder) ? (cate) : (string.Format("{0}\\{1}", m_logFolder, cate));
            FenroDex.LogToFile(buffer, cate, fileName, type, 10);
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public DJAsyncRequestProcessors GetAsyncRequestProcessors(string id)
        {
            DJAsyncRequestProcessors requestProcessors = null;
            if (m_requestProcessors.ContainsKey(id))
            {
                requestProcessors = m_requestProcessors[id];
            }
            return requestProcessors;
        }

        /// <summary>
        /// Appends one cost line for the request when its Performances table has an entry under its
        /// own Id; otherwise sb is left unchanged.
        /// </summary>
        public void GetPerfInfoLog(StringBuilder sb, DJAsyncRequest request)
        {
            string requestId = request.Id;
            Hashtable hashTable = request.Performances;

            if (hashTable.ContainsKey(requestId))
            {
                DJAsyncRequestPerfInfo info = hashTable[requestId] as DJAsyncRequestPerfInfo;
                if(info!=null)
                {
                    // Processor fields fall back to empty strings when the request has no
                    // Processor or Processors.
                    string processorsId = (request.Processor != null && request.Processor.Processors != null) ? (request.Processor.Processors.Id) : (string.Empty);
                    string processorIndex = request.Processor != null ? (request.Processor.Index.ToString()) : (string.Empty);
                    string processorName = request.Processor != null ? (request.Processor.Name) : (string.Empty);

                    // Tick differences divided by 10000 give milliseconds, e.g. 25,000,000 ticks
                    // give 2500.
                    long api1 = (info.APIEnd1 - info.APIBegin1) / 10000L;
                    long api2 = (info.APIEnd2 - info.APIBegin2) / 10000L;
                    long parse = (info.APIEnd3 - info.APIBegin3) / 10000L;
                    sb.AppendFormat("\r\n{0} Cost:({1}-{2}-{3}-{4})", FenroDex.GetCurrentTime(1), processorsId, processorName, processorIndex, requestId);
                    sb.AppendFormat("(All:{0})(API:{1})(Parse:{2})", request.Cost, api1, parse);
                    sb.AppendFormat("(Start:{0})", DJDateInfo.GetTimeInfo(new DateTime(info.BeginTick), 1));
                    sb.AppendFormat("(CallBack:{0})", DJDateInfo.GetTimeInfo(new DateTime(info.EndTick1), 1));
                    sb.AppendFormat("(ProcessSETRESPONSE:{0})", DJDateInfo.GetTimeInfo(new DateTime(info.EndTick2), 1));
                }
            }
        }

        /// <summary>
        /// Returns false for an id with no configured operation state.
        /// </summary>
        public bool IsStopOperation(string id)
        {
            bool value = false;
            if (m_operationStates.ContainsKey(id))
            {
                value = m_operationStates[id].IsStopOperation();
            }
            //if no table then return false
            return value;
        }

        /// <summary>
        /// 取得訊息
        /// </summary>
        /// <param name="id">模組的id</param>
        /// <param name="code">錯誤代碼</param>
        /// <returns></returns>
        public string GetMessage(string id, string code)
        {
            return GetMessage(id, code, string.Empty);
        }

        /// <summary>
        /// 取得訊息
        /// </summary>
        /// <param name="id">模組的id</param>
        /// <param name="code">錯誤代碼</param>
        /// <param name="defValue">預設值</param>
        /// <returns></returns>
        public string GetMessage(string id, string code, string defValue)
        {
            // Both parts are normalized with an empty default before the key is built, so a null
            // id and code look up the key "_".
            id = FenroDex.GetDataValue(id, string.Empty);
            code = FenroDex.GetDataValue(code, string.Empty);
            return FenroDex.GetDataValue(m_messages, id + "_" + code, defValue);
        }

        /// <summary>
        /// An empty id falls back to "1"; the XPath returns null when no DbConnectionString has the
        /// id.
        /// </summary>
        public XmlNode GetDbConnectionStringNode(string id)
        {
            XmlNode pathNode = null;
            id = string.IsNullOrEmpty(id) ? ("1") : (id);
            pathNode = Config.ConfNode.SelectSingleNode("//WebService/DbConnectionStrings/DbConnectionString[@id='" + id + "']");
            return pathNode;
        }

        /// <summary>
        /// Hands out an idle connection for the id or creates a new one; the pool only grows. The
        /// id must be configured, because an unknown id leaves stack null.
        /// </summary>
        public DJDB.IDJDBConnecttion CheckOutDBConnection(string id)
        {
            DJDB.IDJDBConnecttion value = null;

            Hashtable syncObject = m_dbConnections;
            // The Hashtable m_dbConnections is the lock shared with CheckInDBConnection, so pops,
            // pushes and growth of the monitor map are serialized.
            Monitor.Enter(syncObject);
            try
            {
                DJDB.IDJDBConnecttion dbConnection = null;

                Stack<DJDB.IDJDBConnecttion> stack = m_dbConnections[id] as Stack<DJDB.IDJDBConnecttion>;
                if (stack.Count > 0)
                {
                    dbConnection = stack.Pop();
                    value = dbConnection;
                }
                else
                {
                    XmlNode node = GetDbConnectionStringNode(id);
                    dbConnection = CreateDbConnection(node);
                    dbConnection.Init(node);
                    // The new connection's monitor key is the current count, e.g. with keys 0 to 2
                    // in use it gets key 3; it goes to the caller, not onto the idle stack.
                    int key = m_dbConnectionMonitors[id].Count;
                    m_dbConnectionMonitors[id][key] = dbConnection;
                    
                    value = dbConnection;
                }
            }
            finally
            {
                Monitor.Exit(syncObject);
            }
            return value;
        }

        /// <summary>
        /// Returns a connection to the idle stack of its ConfigId; that id must be one loaded by
        /// InitializeService for the stack to exist.
        /// </summary>
        public void CheckInDBConnection(DJDB.IDJDBConnecttion dbConnection)
        {
            Hashtable syncObject = m_dbConnections;
            Monitor.Enter(syncObject);
            try
            {
                Stack<DJDB.IDJDBConnecttion> stack = m_dbConnections[dbConnection.ConfigId] as Stack<DJDB.IDJDBConnecttion>;
                stack.Push(dbConnection);
            }
            finally
            {
                Monitor.Exit(syncObject);
            }
        }

        /// <summary>
        /// A name of the form "prefix:name" keeps only the part after the first colon, e.g.
        /// "db1:sp_Order" becomes "sp_Order"; a name with a colon but no second part becomes empty.
        /// </summary>
        private DJDB.IDJDBCommandExt CreateSqlCommand(DJDB.IDJDBConnecttion connection, string sp_name)
        {
            DJDB.IDJDBCommandExt sqlCommand = connection.CreateDbCommand() as DJDB.IDJDBCommandExt;
            if (sp_name.Contains(":"))
            {
                string[] tmpArray = FenroDex.GetStringSplitArray(sp_name, ':');
                sp_name = tmpArray.Length > 1 ? tmpArray[1] : string.Empty;
            }
            int rslt = sqlCommand.Init(connection, -1, sp_name);    //-1->取WS中connection的timeout
            return sqlCommand;
        }
        /// <summary>
        /// Commands are pooled per spName regardless of which connection created them; the
        /// connection passed in is used only when a new command is created or a popped one is
        /// rebuilt.
        /// </summary>
        public DJDB.IDJDBCommandExt CheckoutSqlCommand(DJDB.IDJDBConnecttion connection, string spName)
        {
            DJDB.IDJDBCommandExt value = null;

            // Creating the stack happens before any lock is taken; from then on each stack is
            // guarded by locking on itself.
            if (!m_sqlCommands.ContainsKey(spName))
            {
                m_sqlCommands[spName] = new Stack<ZentaVio.DB.IDJDBCommandExt>();
            }

            Stack<DJDB.IDJDBCommandExt> stack = m_sqlCommands[spName];
            Monitor.Enter(stack);
            try
            {
                // An empty stack receives one freshly created command, so the pop below always
                // succeeds.
                if (stack.Count == 0)
                {
                    DJDB.IDJDBCommandExt sqlCommand = CreateSqlCommand(connection, spName);
                    stack.Push(sqlCommand);
                }

                if (stack.Count > 0)
                {
                    DJDB.IDJDBCommandExt sqlCommand = stack.Pop();
                    //signal close 'keep alive'
                    if (sqlCommand.Status == 0)
                    {
                        // A command whose Status is 0 gets its connection built and is rebuilt
                        // against it before being handed out.
                        connection.BuildConnection();
                        sqlCommand.BuildCommand(connection);
                    }
                    value = sqlCommand;
                }
            }
            finally
            {
                Monitor.Exit(stack);
            }
            return value;
        }
        /// <summary>
        /// The command is stored only when a stack for spName already exists, which
        /// CheckoutSqlCommand creates on first use.
        /// </summary>
        public void CheckInSqlCommand(DJDB.IDJDBCommandExt sqlCommand, string spName)
        {
            if (m_sqlCommands.ContainsKey(spName))
            {
                Stack<DJDB.IDJDBCommandExt> stack = m_sqlCommands[spName];
                Monitor.Enter(stack);
                try
                {
                   stack.Push(sqlCommand);
                }
                finally
                {
                   Monitor.Exit(stack);
                }
            }
        }
        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public DJWebServicePoolProcessor GetPoolProcessor(string id)
        {
            DJWebServicePoolProcessor poolProcessor = null;
            if (m_poolProcessors.ContainsKey(id))
            {
                poolProcessor = m_poolProcessors[id];
            }
            return poolProcessor;
        }

        #region helper
        /// <summary>
        /// Splits a URL into the part after the last slash and the query string including its '?':
        /// "/ws/Order?_module=A" gives action "Order" and queryStr "?_module=A"; without '?'
        /// queryStr is empty, and without a slash action is empty.
        /// </summary>
        public void ParseUrl(string url, ref string action, ref string queryStr)
        {
            int idx1 = url.IndexOf('?');
            string tmpPath = (idx1 < 0) ? (url) : (url.Substring(0, idx1));
            queryStr = (idx1 < 0) ? (string.Empty) : (url.Substring(idx1));

            int idx2 = tmpPath.LastIndexOf('/');
            action = (idx2 < 0) ? (string.Empty) : (tmpPath.Substring(idx2 + 1));
        }
        #endregion
        #endregion
    }
    #endregion
}

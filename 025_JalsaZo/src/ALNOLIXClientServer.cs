/*
 * Runs one process-wide service that owns a shared log service, a timer service, a web service and
 * two processor tasks, and hands out named agents bound to it. The static CreateOMSClientAgent
 * builds that server on its first call from the config text it is given, then creates, starts and
 * registers one agent per call; CloseOMSClientAgent and CloseOMSClientAllAgent undo this.
 * InitializeService must run before StartService, because the start, suspend, finish and info
 * methods use the web service it creates. The static lock guards the singleton reference and the
 * agent dictionary. The remaining methods route log calls through an optional folder prefix and
 * read typed JSON values, falling back to defaults.
 */
using ZentaVio;
using ZentaVio.WebService;
using LitJson;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Security;
using System.Reflection;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace JalsaZo
{
    public class ALNOLIXClientServer : DJWCFService
    {
        /// <summary>
        /// Source of agent names through CheckoutAgentIndex; it starts at 0, so the first agent of
        /// a server is named "1", and a name is not handed out again after its agent closes.
        /// </summary>
        private int m_agentIndex = 0;

        /// <summary>
        /// Static, so every instance and every static method share it; it guards OMSServer and the
        /// Agents dictionary while they are created, closed or enumerated.
        /// </summary>
        private static object m_lockObj = new object();

        /// <summary>
        /// Created in InitializeService and null until then; StartService, SuspendService,
        /// FinishService and GetCommInfo call it without a null check.
        /// </summary>
        private ALNOLIXClientWebService m_webService = null;

        private DJLogService m_logService = null;

        /// <summary>
        /// Configured from the WebService node rather than a section of its own. It is initialized
        /// in InitializeService but only started in StartService.
        /// </summary>
        private ALNOLIXClientProcessor m_processor = null;

        /// <summary>
        /// Shares the WebService node with the processor and is exposed through DataProcessor.
        /// </summary>
        private ALNOLIXClientDataProcessor m_dataProcessor = null;

        /// <summary>
        /// Optional prefix for log categories: when it is non-empty, each logging helper turns a
        /// category such as "trade" into "&lt;folder&gt;\trade". While it is empty, categories pass
        /// through unchanged.
        /// </summary>
        private string m_logFolder = string.Empty;

        /// <summary>
        /// Keyed by AgentName. Create, close and the enumerations in GetAgents, SuspendService and
        /// GetCommInfo touch it under m_lockObj.
        /// </summary>
        private Dictionary<string, ALNOLIXClientAgent> m_agents = new Dictionary<string, ALNOLIXClientAgent>();

        /// <summary>
        /// The single shared server. It is null before the first CreateServer and again after
        /// CloseOMSClientAllAgent.
        /// </summary>
        private static ALNOLIXClientServer OMSServer = null;

        /// <summary>
        /// Written into the success log line of each agent CreateOMSClientAgent creates.
        /// </summary>
        private static string VERSION = "20240318";

        public static Encoding ENCODING = Encoding.GetEncoding(950);

        public static string XMLPREFIX = "<?xml version='1.0' encoding='Big5' ?>";

        /// <summary>
        /// Static initializers run in textual order, so ENCODING must stay declared above this
        /// field, which encodes the prefix with it; moving it below would make this initializer see
        /// a null encoding.
        /// </summary>
        public static byte[] XMLPREFIXBUFFER = ENCODING.GetBytes(XMLPREFIX);

        public string LogFolder
        {
            get { return m_logFolder; }
        }

        public ALNOLIXClientWebService WebService
        {
            get{return m_webService;}
        }

        public DJLogService LogService
        {
            get{return m_logService;}
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; code outside the lock should use GetAgents,
        /// which copies it under the lock.
        /// </summary>
        public Dictionary<string, ALNOLIXClientAgent> Agents
        {
            get { return m_agents; }
        }

        public ALNOLIXClientDataProcessor DataProcessor
        {
            get { return m_dataProcessor; }
        }

        /// <summary>
        /// The config text only counts on the first call; later calls return the existing server
        /// whatever config they pass. Building and starting happen inside the lock, so a second
        /// caller waits instead of seeing a half-built server. OMSServer is assigned only after
        /// StartService returns, so if either step throws it stays null and the next call tries
        /// again.
        /// </summary>
        private static ALNOLIXClientServer CreateServer(string config)
        {
            ALNOLIXClientServer server = null;

            lock (m_lockObj)
            {
                if (OMSServer == null)
                {
                    ALNOLIXClientServer newServer = new ALNOLIXClientServer();
                    newServer.Config.SetConfigStr(config, null);
                    newServer.InitializeService();
                    newServer.StartService();

                    OMSServer = newServer;
                }
            }

            // Read outside the lock; it is assigned inside the lock above.
            server = OMSServer;

            return server;
        }

        /// <summary>
        /// Returns null when the config is empty, when it does not parse to a ConfNode, or when any
        /// step throws. In each of those cases a note holding the config text is written under the
        /// assembly folder.
        /// </summary>
        public static ALNOLIXClientAgent CreateOMSClientAgent(string config)
        {
            ALNOLIXClientAgent agent = null;

            string strDefaultPath = string.Empty;
            config = string.IsNullOrEmpty(config) ? strDefaultPath : config;

            if (!string.IsNullOrEmpty(config))
            {
                // Parsed here only as a check; CreateServer parses the same text again into the
                // server's own config.
                DJXmlConfig xmlConfig = new DJXmlConfig();
                xmlConfig.SetConfigStr(config, null);
                if (xmlConfig.ConfNode != null)
                {
                    try
                    {
                        ALNOLIXClientServer server = CreateServer(config);
                        XmlNode node = server.Config.ConfNode;
                        // Read from the server's config, which was set by the first caller; when
                        // the server already exists, the new agent gets that config's Agent
                        // section, not the one passed to this call.
                        XmlNode agentNode = node.SelectSingleNode("//Config/Agent");

                        ALNOLIXClientAgent newAgent = new ALNOLIXClientAgent();
                        // Names come from the server's counter, so the first agent after a fresh
                        // server is "1". After CloseOMSClientAllAgent a new server starts over,
                        // and names repeat from "1".
                        newAgent.AgentName = server.CheckoutAgentIndex().ToString();
                        newAgent.Config.SetConfig(agentNode);
                        newAgent.Server = server;
                        newAgent.InitializeTask();
                        // The agent is started before it is registered, so for a short time it
                        // runs without appearing in Agents or GetAgents.
                        newAgent.StartTask(1);

                        lock (m_lockObj)
                        {
                            // Indexer assignment overwrites rather than throws on a duplicate key;
                            // the counter keeps names unique within one server.
                            server.Agents[newAgent.AgentName] = newAgent;
                        }

                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("ALNOLIXClientServer::ALNOLIXClientAgent OK {0}", VERSION);
                        // The category is "agent\" plus the name, e.g. "agent\3", which keeps each
                        // agent's lines apart from the others.
                        FenroDex.Log(mesg.ToString(), 10, "agent\\" + newAgent.AgentName, "all");
                        agent = newAgent;
                    }
                    catch (Exception exception)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("ALNOLIXClientAgent::CreateOMSClientAgent Error ");
                        // The exception is logged and swallowed; agent stays null, so the fallback
                        // note below is written as well.
                        FenroDex.LogException(mesg, exception, 10, null);
                    }
                }
            }

            // The note is written straight to a file rather than through the log service, because
            // that service may never have been created. Its path is "<assembly
            // dir>\LOG\OMS\<date>\error\config.<time>".
            if (agent == null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0} ALNOLIXClientServer::CreateOMSClientAgent Config Error ({1})", FenroDex.GetCurrentTime(1), config);

                string sAssemblyPath = Assembly.GetExecutingAssembly().Location;
                FileInfo fi = new FileInfo(sAssemblyPath);
                string sLogDir = string.Format("{0}\\LOG\\OMS\\{1}\\error", fi.Directory.FullName, FenroDex.GetCurrentDate(10));
                string sFile = string.Format("{0}\\config.{1}", sLogDir, FenroDex.GetCurrentTime(2));
                // Any failure to create the folder or write the note is ignored, so the caller
                // still receives null and not an exception.
                try
                {
                    if (Directory.Exists(sLogDir) == false)
                    {
                        Directory.CreateDirectory(sLogDir);
                    }
                    File.WriteAllText(sFile, sb.ToString());
                }
                catch (Exception)
                {
                }
            }

            return agent;
        }

        /// <summary>
        /// The whole close runs under the lock, so it cannot interleave with creation or with an
        /// enumeration; agent must be non-null. An agent whose Server is null is skipped without
        /// logging. The agent is removed only after FinishTask returns, so if FinishTask throws it
        /// stays in Agents.
        /// </summary>
        public static void CloseOMSClientAgent(ALNOLIXClientAgent agent)
        {
            lock (m_lockObj)
            {
                try
                {
                    if (agent.Server != null)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("ALNOLIXClientServer::CloseOMSClientAgent OK ({0})", agent.AgentName);
                        FenroDex.Log(mesg.ToString(), 10, "agent\\" + agent.AgentName, "all");
                        agent.FinishTask();
                        if (agent.Server.Agents.ContainsKey(agent.AgentName))
                        {
                            agent.Server.Agents.Remove(agent.AgentName);
                        }
                    }
                }
                catch (Exception exception)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("ALNOLIXClientServer::CloseOMSClientAgent Error ({0})", agent.AgentName);
                    FenroDex.LogException(mesg, exception, 10, null);
                }
            }
        }

        /// <summary>
        /// Finishes every agent and the shared services and clears OMSServer, so a later
        /// CreateOMSClientAgent builds a new server.
        /// </summary>
        public static void CloseOMSClientAllAgent()
        {
            try
            {
                // Tested outside the lock; the finish and clear that follow run inside it.
                if (OMSServer != null)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("ALNOLIXClientServer::CloseOMSClientAllAgent OK ");
                    FenroDex.Log(mesg, 10, null);
                    lock (m_lockObj)
                    {
                        // Holding the lock while finishing makes concurrent create and close calls
                        // wait until every agent and service has stopped. If FinishService throws,
                        // the next line is skipped and OMSServer remains set.
                        OMSServer.FinishService();
                        OMSServer = null;
                    }
                }
            }
            catch (Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::CloseOMSClientAllAgent ");
                FenroDex.LogException(mesg, exception, 10, null);
            }
        }


        /// <summary>
        /// Returns a snapshot copied under the lock, which is empty when no server exists. Adding
        /// or removing entries in the result does not change the registry, but the agent objects
        /// are the shared ones.
        /// </summary>
        public static Dictionary<string, ALNOLIXClientAgent> GetAgents()
        {
            Dictionary<string, ALNOLIXClientAgent> items = new Dictionary<string, ALNOLIXClientAgent>();

            lock (m_lockObj)
            {
                if (OMSServer != null)
                {
                    foreach (KeyValuePair<string, ALNOLIXClientAgent> va in OMSServer.Agents)
                    {
                        items[va.Key] = va.Value;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Interlocked.Increment gives concurrent callers distinct values without taking m_lockObj;
        /// after int.MaxValue it wraps to int.MinValue.
        /// </summary>
        public int CheckoutAgentIndex()
        {
            int index = 0;

            index = Interlocked.Increment(ref m_agentIndex);

            return index;
        }

        /// <summary>
        /// This method is used to initialize service.
        /// </summary>
        public override int InitializeService()
        {
            // Starts the timer first, then the log service, then the web service and the two
            // tasks; StartService follows the same order.
            XmlNode node = this.Config.ConfNode;

            // Sets a process-wide setting: every ServicePointManager connection in the process is
            // then limited to TLS 1.1 and 1.2.
            System.Net.ServicePointManager.SecurityProtocol =
                SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            timerService.InitializeService();

            XmlNode logNode = node.SelectSingleNode("//Config/LogService");
            string sLogDir = FenroDex.GetDataValue(logNode, "logDir", string.Empty, 0);
            // A missing or empty logDir is replaced with "<assembly dir>\LOG\OMS" in the node
            // itself. This happens before the log service reads the node, so that service sees the
            // default.
            if (string.IsNullOrEmpty(sLogDir))
            {
                string sAssemblyPath = Assembly.GetExecutingAssembly().Location;
                FileInfo fi = new FileInfo(sAssemblyPath);
                string defaultLogDir = string.Format("{0}\\LOG\\OMS", fi.Directory.FullName);
                FenroDex.SetAttribute(logNode, "logDir", defaultLogDir);
            }
            DJLogService logService = DJSingleton<DJLogService>.Instance();
            logService.Config.SetConfig(logNode);
            logService.InitializeService();
            m_logService = logService;

            // Each of these two values is read with a default and written back, so the attribute
            // is always present in the node afterwards; a missing watchProcessor becomes "1000".
            string sWatch = FenroDex.GetDataValue(logNode, "watchProcessor", "1000", 0);
            FenroDex.SetAttribute(logNode, "watchProcessor", sWatch);

            string sFinishPercent = FenroDex.GetDataValue(logNode, "watchProcessorFinishPercent", "50", 0);
            FenroDex.SetAttribute(logNode, "watchProcessorFinishPercent", sFinishPercent);

            XmlNode webNode = node.SelectSingleNode("//Config/WebService");
            m_webService = new ALNOLIXClientWebService();
            m_webService.Config.SetConfig(webNode);
            m_webService.Server = this;
            m_webService.InitializeService();

            m_processor = new ALNOLIXClientProcessor();
            m_processor.Config.SetConfig(webNode);
            m_processor.Server = this;
            m_processor.InitializeTask();

            m_dataProcessor = new ALNOLIXClientDataProcessor();
            m_dataProcessor.Config.SetConfig(webNode);
            m_dataProcessor.Server = this;
            m_dataProcessor.InitializeTask();

            // The base class is initialized last, after every member it might reach is set.
            return base.InitializeService();
        }

        /// <summary>
        /// This method is used to start service.
        /// </summary>
        public override int StartService()
        {
            // The log and timer services start before the web service and tasks, so both are
            // running when those begin.
            DJLogService logService = DJSingleton<DJLogService>.Instance();
            logService.StartService();

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            timerService.StartService();

            m_webService.StartService();

            if (m_processor != null)
            {
                m_processor.StartTask(1);
            }

            if (m_dataProcessor != null)
            {
                m_dataProcessor.StartTask(1);
            }

            return base.StartService();
        }

        /// <summary>
        /// This method is used to suspend service.
        /// </summary>
        public override int SuspendService(int value)
        {
            // Stops things in the reverse order of StartService: processors first, then agents,
            // then the web service, and the timer and log services last, so logging stays up while
            // the others suspend. value is passed to every part unchanged.
            if (m_dataProcessor != null)
            {
                m_dataProcessor.SuspendTask(value);
            }

            if (m_processor != null)
            {
                m_processor.SuspendTask(value);
            }

            // This loop and the one in GetCommInfo take the lock, so an agent added or removed
            // meanwhile cannot break the enumeration.
            lock (m_lockObj)
            {
                foreach (KeyValuePair<string, ALNOLIXClientAgent> va in m_agents)
                {
                    ALNOLIXClientAgent agent = va.Value;
                    agent.SuspendTask(value);
                }
            }

            m_webService.SuspendService(value);

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            timerService.SuspendService(value);

            DJLogService logService = DJSingleton<DJLogService>.Instance();
            logService.SuspendService(value);

            return base.SuspendService(value);
        }

        /// <summary>
        /// This method is used to finish service.
        /// </summary>
        public override int FinishService()
        {
            // Uses the same order as SuspendService. Agents are finished but stay in the
            // dictionary; CloseOMSClientAllAgent then drops the whole server object.
            if (m_dataProcessor != null)
            {
                m_dataProcessor.FinishTask();
            }

            if (m_processor != null)
            {
                m_processor.FinishTask();
            }

            foreach (KeyValuePair<string, ALNOLIXClientAgent> va in m_agents)
            {
                ALNOLIXClientAgent agent = va.Value;
                agent.FinishTask();
            }

            m_webService.FinishService();

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            timerService.FinishService();

            DJLogService logService = DJSingleton<DJLogService>.Instance();
            logService.FinishService();

            return base.FinishService();
        }

        /// <summary>
        /// This method is used to get comm information.
        /// </summary>
        /// <param name="mesg"> The instance of StringBuilder object </param> 
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // Builds one ALNOLIXClientServer element wrapping each part's section in a fixed order
            // and always returns 1. Its version attribute comes from the assembly info, not from
            // VERSION.
            mesg.AppendFormat("<ALNOLIXClientServer version='{0}' >", FenroDex.GetExecutingAssemblyInfo());

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            timerService.GetCommInfo(mesg, type);

            DJLogService logService = DJSingleton<DJLogService>.Instance();
            logService.GetCommInfo(mesg, type);

            m_webService.GetCommInfo(mesg, type);

            lock (m_lockObj)
            {
                foreach (KeyValuePair<string, ALNOLIXClientAgent> va in m_agents)
                {
                    ALNOLIXClientAgent agent = va.Value;
                    agent.GetMonitorInfo(mesg, type);
                }
            }

            if (m_processor != null)
            {
                m_processor.GetMonitorInfo(mesg, type);
            }

            if (m_dataProcessor != null)
            {
                m_dataProcessor.GetMonitorInfo(mesg, type);
            }

            base.GetCommInfo(mesg, type);

            mesg.AppendFormat("</ALNOLIXClientServer>");

            return 1;
        }

        /// <summary>
        /// An empty fileName or cate falls back to the log service's AllLog or AllCate, which needs
        /// m_logService from InitializeService. For example, with cate empty and folder "F", the
        /// category becomes "F\" followed by AllCate.
        /// </summary>
        public void LogExceptionMessage(string mesg, Exception exception, string fileName, int type, string cate)
        {
            fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

            FenroDex.LogException(mesg, exception, type, cate, fileName);
        }

        /// <summary>
        /// Uses the same defaults as LogExceptionMessage, for a plain message without an exception.
        /// </summary>
        public void LogInfoMessage(string mesg, string fileName, int type, string cate)
        {
            fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

            FenroDex.Log(mesg, type, cate, fileName);
        }

        /// <summary>
        /// Same as the previous overload, except that mode is passed through to Log.
        /// </summary>
        public void LogInfoMessage(string mesg, string fileName, int type, string cate, int mode)
        {
            fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

            FenroDex.Log(mesg, type, cate, fileName, mode);
        }

        /// <summary>
        /// Only the category gets a default here. service goes where the other overloads pass
        /// fileName, and it is passed even when empty.
        /// </summary>
        public void LogInfoMessage(string mesg, int level, string cate, string service)
        {
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

            FenroDex.Log(mesg, level, cate, service, 1);
        }

        /// <summary>
        /// The category is "service" whenever service is given, otherwise AllCate. For example,
        /// service "order" logs to category "service" and file "order", while an empty service logs
        /// to AllCate and AllLog.
        /// </summary>
        public void LogInfoMessage(string mesg, int level, string service)
        {
            string cate = !string.IsNullOrEmpty(service) ? "service" : m_logService.AllCate;
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

            service = !string.IsNullOrEmpty(service) ? service : m_logService.AllLog;

            FenroDex.Log(mesg, level, cate, service, 1);
        }

        /// <summary>
        /// Goes through LogToFile rather than Log, with the same defaults as the other helpers.
        /// </summary>
        public void LogEventMessage(string mesg, string fileName, int type, string cate)
        {
            fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

            FenroDex.LogToFile(mesg, cate, fileName, type, 10);
        }

        /// <summary>
        /// This overload gives no defaults: fileName and cate pass as given. With a folder set, a
        /// null cate becomes "&lt;folder&gt;\", because string.Format renders null as empty.
        /// </summary>
        public void LogEventMessage(byte[] buffer, string fileName, int type, string cate)
        {
            cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);
            FenroDex.LogToFile(buffer, cate, fileName, type, 10);
        }

        /// <summary>
        /// Every command, including "1000", an unknown one or a missing one, produces the same
        /// state '1' result. sb is therefore never empty and the buffer is always filled. It is
        /// encoded with DJConstant.ENCODING, not this class's ENCODING.
        /// </summary>
        public override byte[] ProcessGetRequest(System.Collections.Hashtable itemMap)
        {
            byte[] buffer = new byte[0];

            StringBuilder sb = new StringBuilder();

            string sCommand = FenroDex.GetDataValue(itemMap, "command", string.Empty, 0);
            switch (sCommand)
            {
                case "1000":
                    sb.AppendFormat("<Result state='{0}'/>", "1");
                    break;
                default:
                    sb.AppendFormat("<Result state='{0}'/>", "1");
                    break;
            }

            if (sb.Length > 0)
            {
                buffer = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + sb.ToString());
            }

            return buffer;
        }

        /// <summary>
        /// Mirrors ProcessGetRequest: every command gets the same state '1' reply, and no state is
        /// changed.
        /// </summary>
        public override byte[] ProcessSetRequest(System.Collections.Hashtable itemMap)
        {
            byte[] buffer = new byte[0];

            StringBuilder sb = new StringBuilder();

            string sCommand = FenroDex.GetDataValue(itemMap, "command", string.Empty, 0);
            switch (sCommand)
            {
                case "1000":
                    sb.AppendFormat("<Result state='{0}'/>", "1");
                    break;
                default:
                    sb.AppendFormat("<Result state='{0}'/>", "1");
                    break;
            }

            if (sb.Length > 0)
            {
                buffer = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + sb.ToString());
            }

            return buffer;
        }

        /// <summary>
        /// Passes -1 and this server's web service to the base handler, so the url is served
        /// through the same web service that InitializeService configured.
        /// </summary>
        public byte[] ProcessRequest(string url)
        {
            return base.ProcessRequest(-1, url, m_webService);
        }

        //獲得IP地址
        public string GetIP(string address)
        {
            int iIndex = address.LastIndexOf(":");
            string sValue = (iIndex < 0) ? string.Empty : address.Substring(0, iIndex);
            return sValue;
        }

        //獲得jsonData文字
        public string GetJsonDataString(JsonData jsonData, string name)
        {
            // Returns "" when jsonData or its Inst_Object is null, when the key is absent, or when
            // the value is null. Any exception is logged and also yields "".
            string sResult = string.Empty;
            try
            {
                if ((jsonData != null) && (jsonData.Inst_Object != null) && 
                    (jsonData.Inst_Object.ContainsKey(name)) && (jsonData[name] != null))
                {
                    sResult = jsonData[name].ToString();
                }
            }
            catch(Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::GetJsonDataString Error ({0})", name);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            return sResult;
        }

        //獲得jsonData整數
        public int GetJsonDataInt(JsonData jsonData, string name)
        {
            // Converts the value's string form through GetDataValueInt with fallback "0"; for
            // example, a value 12 becomes "12" and then 12. The same guards as GetJsonDataString
            // lead to 0.
            int iResult = 0;
            try
            {
                if ((jsonData != null) && (jsonData.Inst_Object != null) && 
                    (jsonData.Inst_Object.ContainsKey(name)) && (jsonData[name] != null))
                {
                    iResult = FenroDex.GetDataValueInt(jsonData[name].ToString(), "0");
                }
            }
            catch (Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::GetJsonDataInt Error ({0})", name);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            return iResult;
        }

        //獲得jsonData小數
        public double GetJsonDataDouble(JsonData jsonData, string name)
        {
            // Same guards and fallback as GetJsonDataInt, but parsed as a double, so "12.5" yields
            // 12.5.
            double value = 0.0;
            try
            {
                if ((jsonData != null) && (jsonData.Inst_Object != null) && 
                    (jsonData.Inst_Object.ContainsKey(name)) && (jsonData[name] != null))
                {
                    value = FenroDex.GetDataValueDouble(jsonData[name].ToString(), "0");
                }
            }
            catch (Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::GetJsonDataDouble Error ({0})", name);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            return value;
        }

        //獲得jsonData整數
        public long GetJsonDataLong(JsonData jsonData, string name)
        {
            // Same path as GetJsonDataInt, but parsed as a long, for values beyond int range.
            long lResult = 0;
            try
            {
                if ((jsonData != null) && (jsonData.Inst_Object != null) && 
                    (jsonData.Inst_Object.ContainsKey(name)) && (jsonData[name] != null))
                {
                    lResult = FenroDex.GetDataValueLong(jsonData[name].ToString(), "0");
                }
            }
            catch (Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::GetJsonDataLong Error ({0})", name);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            return lResult;
        }

        //獲得jsonData bool
        public bool GetJsonDataBool(JsonData jsonData, string name)
        {
            // The value is cast, not parsed. A stored value that LitJson cannot convert to bool
            // throws inside the try, is logged, and the method returns false.
            bool bResult = false;
            try
            {
                if ((jsonData != null) && (jsonData.Inst_Object != null) && 
                    (jsonData.Inst_Object.ContainsKey(name)) && (jsonData[name] != null))
                {
                    bResult = (bool)jsonData[name];
                }
            }
            catch (Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::GetJsonDataBool Error ({0})", name);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            return bResult;
        }

        //獲得jsonData物件
        public JsonData GetJsonDataJData(JsonData jsonData, string name)
        {
            // Unlike the typed getters, it does not check the value for null; it returns the
            // stored child as it is, and null when jsonData, its Inst_Object or the key is
            // missing.
            JsonData jResult = null;
            try
            {
                if ((jsonData != null) && (jsonData.Inst_Object != null) && (jsonData.Inst_Object.ContainsKey(name)))
                {
                    jResult = jsonData[name];
                }
            }
            catch (Exception exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("ALNOLIXClientServer::GetJsonDataJData Error ({0})", name);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            return jResult;
        }
    }
}

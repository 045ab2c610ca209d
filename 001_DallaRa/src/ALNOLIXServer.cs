/*
 * Runs one shared server object that is built and started the first time an agent is requested,
 * bringing up the log, timer and web services, a message processor, a data processor and, when an
 * HttpListener section is configured, a built-in agent. CreateOMSAgent then makes further agents
 * from the server's Agent config and registers them by a counter-based name. CloseOMSAgent and
 * CloseOMSAllAgent tear them down. The Initialize, Start, Suspend and Finish overrides fan out to
 * every component in a fixed order. m_lockObj guards both the singleton and the agent dictionary.
 * The remaining helpers prefix log categories with the log folder, answer GET/SET requests with a
 * fixed XML result, and read typed JSON fields, falling back to defaults when a field is absent or
 * fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Reflection;
using System.Text;
using System.Xml;
using ZentaVio;
using ZentaVio.WebService;
using LitJson;
using System.Threading;


namespace DallaRa
{
    /// <summary>
    /// ALNOLIX 伺服器
    /// </summary>
    public class ALNOLIXServer : DJWCFService
    {
		#region ========== Member ========== 

		/// <summary>
		/// Static, so one lock covers both the OMSServer singleton and the agent dictionary of
		/// whichever server is current.
		/// </summary>
		private static object m_lockObj = new object();
		/// <summary>
		/// Null until CreateServer succeeds and again after CloseOMSAllAgent; every static entry
		/// point works through this instance.
		/// </summary>
		private static ALNOLIXServer OMSServer = null;

		/// <summary>
		/// Written only into the log line for a successful agent creation.
		/// </summary>
		private static string VERSION = "20250311";
		public static System.Text.Encoding ENCODING = System.Text.Encoding.GetEncoding(950);
        public static string XMLPREFIX = "<?xml version='1.0' encoding='Big5' ?>";
		/// <summary>
		/// Static initializers run in textual order, so ENCODING must stay declared above this line
		/// or GetBytes would be called on null during type initialization.
		/// </summary>
		public static byte[] XMLPREFIXBUFFER = ENCODING.GetBytes(XMLPREFIX);

		private string m_logFolder = string.Empty;
		/// <summary>
		/// Counter for agent names; only CheckoutAgentIndex changes it, so names are "1", "2", "3"
		/// and so on in creation order.
		/// </summary>
		private int m_agentIndex = 0;
		/// <summary>
		/// Holds agents made by CreateOMSAgent, keyed by AgentName; the static methods read and
		/// change it only under m_lockObj.
		/// </summary>
		private Dictionary<string, ALNOLIXAgent> m_agents = new Dictionary<string, ALNOLIXAgent>();
        private ALNOLIXWebService m_webService = null;
		private DJLogService m_logService = null;
		private ALNOLIXProcessor m_processor = null;
		private ALNOLIXDataProcessor m_dataProcessor = null;
		/// <summary>
		/// Built-in agent, created only when the WebService/HttpListener node exists; it is kept
		/// outside m_agents, so CloseOMSAgent never removes it.
		/// </summary>
		private ALNOLIXAgent m_agent = null;

		public string LogFolder
		{
			get { return m_logFolder; }
		}

		public ALNOLIXWebService WebService
		{
			get { return m_webService; }
		}

		public DJLogService LogService
		{
			get { return m_logService; }
		}

		/// <summary>
		/// Returns the live dictionary, not a copy; iterate it under m_lockObj or use GetAgents,
		/// which copies.
		/// </summary>
		public Dictionary<string, ALNOLIXAgent> Agents
		{
			get { return m_agents; }
		}

		public ALNOLIXDataProcessor DataProcessor
		{
			get { return m_dataProcessor; }
		}


		#endregion

		#region ========== Interface ========== 

		/// <summary>
		/// Only the first call, or the first after CloseOMSAllAgent, builds, initializes and starts
		/// the server; later calls reuse it and ignore their own config. The lock keeps two callers
		/// from both starting a server.
		/// </summary>
		private static ALNOLIXServer CreateServer(string config)
		{
			lock (m_lockObj)
			{
				// 創建伺服器
				if (OMSServer == null)
				{
					ALNOLIXServer server = new ALNOLIXServer();
					// The config must be set before InitializeService, which reads its LogService,
					// WebService and Agent sections.
					server.Config.SetConfigStr(config);
					server.InitializeService();
					server.StartService();

					// Assigned only after both calls return, so if either throws, OMSServer stays
					// null and the next CreateServer call tries again from scratch.
					OMSServer = server;
				}
			}

			return OMSServer;
		}

		/// <summary>
		/// 創建 ALNOLIX Agent
		/// </summary>
		/// <returns>ALNOLIX Agent</returns>
		public static ALNOLIXAgent CreateOMSAgent(string config)
		{
			ALNOLIXAgent alnoLixAgent = null;

			string confStr = string.Empty;
			// Because confStr is empty, a null config becomes "" here, and both null and empty
			// input go straight to the error-file branch below.
			config = string.IsNullOrEmpty(config) ? confStr : config;

			if (!string.IsNullOrEmpty(config))
			{
				DJXmlConfig xmlConf = new DJXmlConfig();
				xmlConf.SetConfigStr(config);

				// If the parsed string yields no root node, no server is started and null is
				// returned.
				if (xmlConf.ConfNode != null)
				{
					try
					{
						// 創建服務
						ALNOLIXServer server = ALNOLIXServer.CreateServer(config);

						// The Agent section comes from the server's config, so after the first
						// call each new agent uses the first caller's settings, not this call's
						// config.
						XmlNode agentNode = server.Config.ConfNode.SelectSingleNode("//Config/Agent");

						ALNOLIXAgent agent = new ALNOLIXAgent();
						// With an HttpListener configured, the built-in agent already took "1", so
						// the first agent made here is named "2".
						agent.AgentName = server.CheckoutAgentIndex().ToString();
						agent.Config.SetConfig(agentNode);
						agent.Server = server;
						agent.InitializeTask();
						// The agent is started before it is registered, so it may run briefly
						// before GetAgents or SuspendService can see it.
						agent.StartTask(1);

						lock (m_lockObj)
						{
							// Registered under the lock because SuspendService, GetCommInfo and
							// GetAgents iterate m_agents while holding it.
							server.Agents[agent.AgentName] = agent;
						}

						StringBuilder mesg = new StringBuilder();
						mesg.AppendFormat("ALNOLIXServer::ALNOLIXAgent OK {0}", ALNOLIXServer.VERSION);
						FenroDex.Log(mesg.ToString(), 10, "agent\\" + agent.AgentName, "all");

						alnoLixAgent = agent;
					}
					catch (Exception exception)
					{
						StringBuilder mesg = new StringBuilder();
						mesg.AppendFormat("ALNOLIXAgent::CreateOMSAgent Error ");
						FenroDex.LogException(mesg, exception, 10, null);
					}
				}
			}

			if (alnoLixAgent == null)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("{0} ALNOLIXServer::CreateOMSAgent Config Error ({1})", FenroDex.GetCurrentTime(1), config);

				FileInfo finfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
				// Produces <assembly folder>\LOG\OMS\<date>\error, one folder per day; the file
				// name carries the time, and the file records the rejected config string.
				string logDir = string.Format("{0}\\LOG\\OMS\\{1}\\error", finfo.Directory.FullName, FenroDex.GetCurrentDate(10));
				string logFile = string.Format("{0}\\config.{1}", logDir, FenroDex.GetCurrentTime(2));

				try
				{
					if (!Directory.Exists(logDir))
					{
						Directory.CreateDirectory(logDir);
					}

					File.WriteAllText(logFile, mesg.ToString());
				}
				catch (Exception)
				{

				}
			}

			return alnoLixAgent;
		}

		/// <summary>
		/// 關閉 OMS 代理人
		/// </summary>
		/// <param name="agent">代理器</param>
		public static void CloseOMSAgent(ALNOLIXAgent agent)
		{
			// FinishTask runs inside the lock, so agent creation, suspension and monitoring wait
			// until this agent has stopped.
			lock (m_lockObj)
			{
				try
				{
					// An agent whose Server was never set is neither finished nor removed.
					if (agent.Server != null)
					{
						StringBuilder mesg = new StringBuilder();
						mesg.AppendFormat("ALNOLIXServer::CloseOMSAgent OK ({0})", agent.AgentName);
						FenroDex.Log(mesg.ToString(), 10, "agent\\" + agent.AgentName, "all");
						
						agent.FinishTask();

						// The key check lets a second close of the same agent skip the removal.
						if (agent.Server.Agents.ContainsKey(agent.AgentName))
						{
							agent.Server.Agents.Remove(agent.AgentName);
						}
					}
				}
				catch (Exception exception)
				{
					StringBuilder mesg = new StringBuilder();
					mesg.AppendFormat("ALNOLIXServer::CloseOMSAgent Error ({0})", agent.AgentName);
					FenroDex.LogException(mesg, exception, 10, null);
				}
			}
		}

		/// <summary>
		/// 關閉 OMS 代理人
		/// </summary>
		public static void CloseOMSAllAgent()
		{
			try
			{
				// This does nothing when no agent has ever been created. It stops every service
				// and agent and clears OMSServer, so CreateServer builds a new one next time.
				if (OMSServer != null)
				{
					StringBuilder mesg = new StringBuilder();
					mesg.AppendFormat("ALNOLIXServer::CloseOMSAllAgent OK ");
					FenroDex.Log(mesg, 10, null);
			
					lock (m_lockObj)
					{
						// FinishService walks m_agents without taking the lock itself, relying on
						// this caller holding m_lockObj.
						OMSServer.FinishService();
						OMSServer = null;
					}
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::CloseOMSAllAgent ");
				FenroDex.LogException(mesg, exception, 10, null);
			}
		}

		/// <summary>
		/// 取得代理器
		/// </summary>
		/// <returns>代理器列表</returns>
		public static Dictionary<string, ALNOLIXAgent> GetAgents()
		{
			// The copy lets callers iterate without the lock while agents are added or closed
			// elsewhere.
			Dictionary<string, ALNOLIXAgent> agents = new Dictionary<string, ALNOLIXAgent>();

			lock (m_lockObj)
			{
				foreach (KeyValuePair<string, ALNOLIXAgent> allKV in OMSServer.Agents)
				{
					agents[allKV.Key] = allKV.Value;
				}
			}

			return agents;
		}

		/// <summary>
		/// 取得代理器索引
		/// </summary>
		public int CheckoutAgentIndex()
		{
			// Interlocked gives concurrent CreateOMSAgent calls distinct names; the value after
			// the increment is returned, so the first call yields 1.
			return Interlocked.Increment(ref m_agentIndex);
		}

		public override int InitializeService()
		{
			// 取得配置
			XmlNode node = this.Config.ConfNode;

			// 設定 TLS 1.1, TLS 1.2
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

			// 建立 TIMER 伺服器
			DJTimerService.Instance().InitializeService();

			// 建立 LOG 服務
			XmlNode logNode = node.SelectSingleNode("//Config/LogService");
			string logServiceDir = FenroDex.GetDataValue(logNode, "logDir", string.Empty);
			// An empty logDir is replaced by <assembly folder>\LOG\OMS, written back into the node
			// so that the SetConfig call below passes the default to the log service.
			if (string.IsNullOrEmpty(logServiceDir))
			{
				FileInfo finfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
				string defaultLogDir = string.Format("{0}\\LOG\\OMS", finfo.Directory.FullName);

				FenroDex.SetAttribute(logNode, "logDir", defaultLogDir);
			}

			DJLogService djlog = DJLogService.Instance();
			djlog.Config.SetConfig(logNode);
			djlog.InitializeService();

			m_logService = djlog;

			// 設定輪巡時間和完成比例
			string watchProcessor = FenroDex.GetDataValue(logNode, "watchProcessor", "1000");
			// Reads the value and writes it back, so a missing watchProcessor becomes an explicit
			// "1000" in the node (and the percent value "50") for any later reader.
			FenroDex.SetAttribute(logNode, "watchProcessor", watchProcessor);

			string watchProcessorFinishPercent = FenroDex.GetDataValue(logNode, "watchProcessorFinishPercent", "50");
			FenroDex.SetAttribute(logNode, "watchProcessorFinishPercent", watchProcessorFinishPercent);

			// WebService 服務
			XmlNode webNode = node.SelectSingleNode("//Config/WebService");
			m_webService = new ALNOLIXWebService();
			m_webService.Config.SetConfig(webNode);
			m_webService.Server = this;
			m_webService.InitializeService();

			// 訊息處理
			m_processor = new ALNOLIXProcessor();
			// The processor and data processor are configured from the same WebService node as the
			// web service itself.
			m_processor.Config.SetConfig(webNode);
			m_processor.Server = this;
			m_processor.InitializeTask();

			// WebService 資料處理
			m_dataProcessor = new ALNOLIXDataProcessor();
			m_dataProcessor.Config.SetConfig(webNode);
			m_dataProcessor.Server = this;
			m_dataProcessor.InitializeTask();

			// 使用 HttpListener 介面
			XmlNode conf = node.SelectSingleNode("//Config/WebService/HttpListener");
			// The built-in agent is only initialized here; StartService starts it, and only if
			// this block ran.
			if (conf != null)
			{
				// 代理人服務
				XmlNode agentNode = node.SelectSingleNode("//Config/Agent");

				m_agent = new ALNOLIXAgent();
				m_agent.AgentName = this.CheckoutAgentIndex().ToString();
				m_agent.Config.SetConfig(agentNode);
				m_agent.Server = this;
				m_agent.InitializeTask();
			}

			return base.InitializeService();
		}

		/// <summary>
		/// Starts the log and timer services first, then the web service, then the worker tasks;
		/// FinishService stops them in roughly the reverse order.
		/// </summary>
		public override int StartService()
		{
			// 啟動 LOG 服務
			DJLogService.Instance().StartService();
		
			// 啟動定時服務
			DJTimerService.Instance().StartService();

			// 啟動 WebService 網路服務
			m_webService.StartService();

			// 啟動訊息處理
			if (m_processor != null)
			{
				m_processor.StartTask(1);
			}

			// 啟動 WebService 資料處理
			if (m_dataProcessor != null)
			{
				m_dataProcessor.StartTask(1);
			}

			// 啟動代理人服務
			if (m_agent != null)
			{
				m_agent.StartTask(1);
			}

			return base.StartService();
		}

		public override int SuspendService(int value)
		{
			// 暫停資料處理
			if (m_dataProcessor != null)
			{
				// Suspension runs from the workers outward to the log service, the same order
				// FinishService uses.
				m_dataProcessor.SuspendTask(value);
			}

			// 暫停訊息處理
			if (m_processor != null)
			{
				m_processor.SuspendTask(value);
			}

			// 暫停代理人服務
			lock (m_lockObj)
			{
				// Registered agents are suspended under the lock; the built-in agent is handled
				// separately because it is not in m_agents.
				foreach (KeyValuePair<string, ALNOLIXAgent> allKV in m_agents)
				{
					allKV.Value.SuspendTask(value);
				}
			}

			if (m_agent != null)
            {
				m_agent.SuspendTask(value);
			}

			// 暫停 WebService 網路服務
			m_webService.SuspendService(value);

			// 暫停定時服務
			DJTimerService.Instance().SuspendService(value);

			// 暫停 LOG 服務
			DJLogService.Instance().SuspendService(value);

			return base.SuspendService(value);
		}

		public override int FinishService()
		{
			// 關閉資料處理
			if (m_dataProcessor != null)
			{
				m_dataProcessor.FinishTask();
			}

			// 關閉訊息處理
			if (m_processor != null)
			{
				m_processor.FinishTask();
			}

			// 關閉代理人服務
			foreach (KeyValuePair<string, ALNOLIXAgent> allKV in m_agents)
			{
				allKV.Value.FinishTask();
			}

			if (m_agent != null)
			{
				m_agent.FinishTask();
			}

			// 關閉 WebService 網路服務
			m_webService.FinishService();

			// 關閉定時服務
			DJTimerService.Instance().FinishService();

			// 關閉 LOG 服務
			DJLogService.Instance().FinishService();

			return base.FinishService();
		}

		/// <summary>
		/// The output must remain well-formed XML. Each part appends its own element inside the
		/// ALNOLIXServer element, which is closed last.
		/// </summary>
		public override int GetCommInfo(StringBuilder mesg, int type)
		{
			// 取得相關執行檔訊息
			mesg.AppendFormat("<ALNOLIXServer version='{0}' >", FenroDex.GetExecutingAssemblyInfo());

			// 取得計數器 SERVICE
			DJTimerService.Instance().GetCommInfo(mesg, type);

			// 取得 LOG 服務
			DJLogService.Instance().GetCommInfo(mesg, type);

			// 取得 WebService 網路服務
			m_webService.GetCommInfo(mesg, type);

			// 取得代理人服務
			lock (m_lockObj)
			{
				// Each agent, registered or built-in, appends its own monitor element inside the
				// ALNOLIXServer element.
				foreach (KeyValuePair<string, ALNOLIXAgent> allKV in m_agents)
				{
					allKV.Value.GetMonitorInfo(mesg, type);
				}
			}

			if (m_agent != null)
			{
				m_agent.GetMonitorInfo(mesg, type);
			}

			// 取得資料訊息處理
			if (m_processor != null)
			{
				m_processor.GetMonitorInfo(mesg, type);
			}

			// 取得資料處理
			if (m_dataProcessor != null)
			{
				m_dataProcessor.GetMonitorInfo(mesg, type);
			}

			// 取得相關模組訊息
			base.GetCommInfo(mesg, type);

			// 終止訊息
			mesg.AppendFormat("</ALNOLIXServer>");

			return DJConstant.TRUE;
		}

		public void LogExceptionMessage(string mesg, Exception exception, string fileName, int type,string cate)
        {
			// An empty fileName or cate falls back to the log service's AllLog or AllCate, and a
			// non-empty m_logFolder is then prefixed; for example, cate "" with folder "x" becomes
			// "x\<AllCate>".
			fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
			cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			FenroDex.LogException(mesg, exception, type, cate, fileName);
		}

		public void LogInfoMessage(string mesg, string fileName, int type, string cate)
        {
			fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
			cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			FenroDex.Log(mesg, type, cate, fileName);
		}

		public void LogInfoMessage(string mesg, string fileName, int type, string cate,int mode)
		{
			fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
			cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			FenroDex.Log(mesg, type, cate, fileName, mode);
		}

		public void LogInfoMessage(string mesg, int level, string cate, string service)
        {
			cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			FenroDex.Log(mesg, level, cate, service, DJConstant.TRUE);
		}

		public void LogInfoMessage(string mesg, int level, string service)
        {
			// A named service logs under category "service" to a file of that name; for example,
			// "web" gives cate "service" and file "web". With no service, AllCate and AllLog are
			// used.
			string cate = !string.IsNullOrEmpty(service) ? "service" : m_logService.AllCate;
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			service = !string.IsNullOrEmpty(service) ? service : m_logService.AllLog;

			FenroDex.Log(mesg, level, cate, service, DJConstant.TRUE);
		}

		public void LogEventMessage(string mesg, string fileName, int type, string cate)
        {
			fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
			cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			FenroDex.LogToFile(mesg, cate, fileName, type, 10);
		}

		public void LogEventMessage(byte[] buffer, string fileName, int type, string cate)
        {
			// Unlike the string overload, empty fileName and cate are not replaced with the log
			// service defaults here.
			cate = string.IsNullOrEmpty(m_logFolder) ? cate : string.Format("{0}\\{1}", m_logFolder, cate);

			FenroDex.LogToFile(buffer, cate, fileName, type, 10);
		}

		public override byte[] ProcessGetRequest(Hashtable itemMap)
        {
			// 產生回應的封包
			byte[] response = new byte[0];

			// 處理 XML Message
			StringBuilder data = new StringBuilder();

			// 取得類型
			string command = FenroDex.GetDataValue(itemMap, "command", string.Empty);
			// Every command value, including an empty one, yields <Result state='1'/>.
			if (command == "1000")
            {
				data.AppendFormat("<Result state='{0}'/>", "1");
			}
			else
            {
				data.AppendFormat("<Result state='{0}'/>", "1");
			}

			// 回應資訊
			if (data.Length > 0)
            {
				// data is never empty at this point, so the response is always the XML header plus
				// the Result element, encoded with DJConstant.ENCODING.
				response = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + data.ToString());
			}

			return response;
		}

		public override byte[] ProcessSetRequest(Hashtable itemMap)
        {
			// 產生回應的封包
			byte[] response = new byte[0];

			// 處理 XML Message
			StringBuilder data = new StringBuilder();

			// 取得類型
			string command = FenroDex.GetDataValue(itemMap, "command", string.Empty);
			if (command == "1000")
            {
				data.AppendFormat("<Result state='{0}'/>", "1");
			}
			else
			{
				data.AppendFormat("<Result state='{0}'/>", "1");
			}

			// 回應資訊
			if (data.Length > 0)
			{
				// As in ProcessGetRequest, the reply is always the header plus <Result
				// state='1'/>.
				response = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + data.ToString());
			}

			return response;
		}


		public byte[] ProcessRequest(string url)
        {
			// Routes the URL through the base class's request handling, using this server's web
			// service.
			return base.ProcessRequest(-1, url, m_webService);
		}

		public string GetIP(string address)
        {
            string info = string.Empty;
			int index = address.LastIndexOf(":");
            if (index >= 0)
            {
				return address.Substring(0, index);
			}

            return string.Empty;
		}


		public string GetJsonDataString(JsonData jsonData, string name)
        {
			string value = string.Empty;

			try
			{
				// The checks short-circuit, so a null object, a non-object value, a missing key or
				// a null value all return the empty string without reaching ToString.
				if (jsonData != null && jsonData.Inst_Object != null && jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
				{
					value = jsonData[name].ToString();
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::GetJsonDataString Error ({0})", name);
				FenroDex.LogException(mesg, exception, 10, null);
			}

			return value;
		}

		public int GetJsonDataInt(JsonData jsonData, string name)
		{
			int value = 0;
			string valueStr = "0";

			try
			{
				if (jsonData != null && jsonData.Inst_Object != null && jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
				{
					// A missing key or null value returns 0 without parsing; otherwise the text
					// goes to FenroDex with "0" as the fallback.
					value = FenroDex.GetDataValueInt(jsonData[name].ToString(), valueStr);
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::GetJsonDataInt Error ({0})", name);
				FenroDex.LogException(mesg, exception, 10, null);
			}

			return value;
		}

		public double GetJsonDataDouble(JsonData jsonData, string name)
		{
			double value = 0;
			string valueStr = "0";

			try
			{
				if (jsonData != null && jsonData.Inst_Object != null && jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
				{
					// Same guards as the int reader, with a fallback of 0.
					value = FenroDex.GetDataValueDouble(jsonData[name].ToString(), valueStr);
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::GetJsonDataDouble Error ({0})", name);
				FenroDex.LogException(mesg, exception, 10, null);
			}

			return value;
		}

		public long GetJsonDataLong(JsonData jsonData, string name)
		{
			long value = 0;
			string valueStr = "0";

			try
			{
				if (jsonData != null && jsonData.Inst_Object != null && jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
				{
					// Same guards as the int reader, but returns a long.
					value = FenroDex.GetDataValueLong(jsonData[name].ToString(), valueStr);
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::GetJsonDataLong Error ({0})", name);
				FenroDex.LogException(mesg, exception, 10, null);
			}

			return value;
		}

		public bool GetJsonDataBool(JsonData jsonData, string name)
		{
			bool value = false;

			try
			{
				if (jsonData != null && jsonData.Inst_Object != null && jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
				{
					// The explicit cast throws when the stored value is not a JSON boolean, for
					// example the string "true"; the exception is logged and false is returned.
					value = (bool)jsonData[name];
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::GetJsonDataBool Error ({0})", name);
				FenroDex.LogException(mesg, exception, 10, null);
			}

			return value;
		}

		public JsonData GetJsonDataJData(JsonData jsonData, string name)
		{
			JsonData value = null;

			try
			{
				// There is no null-value check here, so a key that is present but null returns
				// that value, and a missing key returns null.
				if (jsonData != null && jsonData.Inst_Object != null && jsonData.Inst_Object.ContainsKey(name))
				{
					value = jsonData[name];
				}
			}
			catch (Exception exception)
			{
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXServer::GetJsonDataJData Error ({0})", name);
				FenroDex.LogException(mesg, exception, 10, null);
			}

			return value;
		}


		#endregion
	}
}

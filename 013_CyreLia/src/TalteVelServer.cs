using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using ZentaVio;
using ZentaVio.WebService;
using LitJson;

namespace CyreLia
{
    /// <summary>
    /// TalteVel 伺服器: logging, timers and the message table of the broker agents
    /// (config //Config/{LogService,WebService,Agent,Server}).
    /// </summary>
    public class TalteVelServer : DJWCFService
    {
        #region ========== Member ==========

        /// <summary>
        /// The lock object is static and shared by all server instances. It guards the writes to
        /// m_agents in CreateAgent.
        /// </summary>
        private static object m_lockObj = new object();

        private int m_agentIndex = 0;
        private Dictionary<string, TalteVelAgent> m_agents = new Dictionary<string, TalteVelAgent>();
        private DJWebService m_webService = null;
        private DJLogService m_logService = null;

        public DJWebService WebService
        {
            get { return m_webService; }
        }

        public DJLogService LogService
        {
            get { return m_logService; }
        }

        public Dictionary<string, TalteVelAgent> Agents
        {
            get { return m_agents; }
        }

        #endregion

        #region ========== Interface ==========

        /// <summary>
        /// 創建 TalteVel Agent from //Config/Agent; the server must be initialized and started.
        /// </summary>
        public TalteVelAgent CreateAgent()
        {
            XmlNode agentNode = Config.ConfNode.SelectSingleNode("//Config/Agent");

            TalteVelAgent agent = new TalteVelAgent();
            // Names come from an atomic counter, so concurrent calls get distinct names, starting
            // at "1".
            agent.AgentName = CheckoutAgentIndex().ToString();
            agent.Config.SetConfig(agentNode);
            agent.Server = this;
            agent.InitializeTask();
            // The agent is configured, linked to this server and started before it is registered
            // in m_agents.
            agent.StartTask(1);

            lock (m_lockObj)
            {
                m_agents[agent.AgentName] = agent;
            }

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("TalteVelServer::CreateAgent OK ({0})", agent.AgentName);
            LogInfoMessage(mesg.ToString(), "all", 10, "agent\\" + agent.AgentName);

            return agent;
        }

        public int CheckoutAgentIndex()
        {
            // Interlocked makes the increment atomic, and the first value returned is 1.
            return Interlocked.Increment(ref m_agentIndex);
        }

        public override int InitializeService()
        {
            XmlNode node = this.Config.ConfNode;

            // 設定 TLS 1.1, TLS 1.2
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            // 建立 TIMER 伺服器
            DJTimerService.Instance().InitializeService();

            // 建立 LOG 服務
            XmlNode logNode = node.SelectSingleNode("//Config/LogService");
            string logServiceDir = FenroDex.GetDataValue(logNode, "logDir", string.Empty);
            // Without a configured logDir, logs go to LOG\TalteVel beside the executing assembly.
            // The path is written back into the node so the log service reads it from its config.
            if (string.IsNullOrEmpty(logServiceDir))
            {
                FileInfo finfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                FenroDex.SetAttribute(logNode, "logDir", Path.Combine(finfo.Directory.FullName, "LOG", "TalteVel"));
            }

            DJLogService djlog = DJLogService.Instance();
            // The config must be set before InitializeService, which reads it.
            djlog.Config.SetConfig(logNode);
            djlog.InitializeService();
            m_logService = djlog;

            // WebService 訊息表
            XmlNode webNode = node.SelectSingleNode("//Config/WebService");
            m_webService = new DJWebService();
            m_webService.Config.SetConfig(webNode);
            // Server is assigned before InitializeService so the web service can reach this
            // instance during its setup.
            m_webService.Server = this;
            m_webService.InitializeService();

            return base.InitializeService();
        }

        public override int StartService()
        {
            DJLogService.Instance().StartService();
            DJTimerService.Instance().StartService();

            return base.StartService();
        }

        public override int SuspendService(int value)
        {
            foreach (KeyValuePair<string, TalteVelAgent> allKV in m_agents)
            {
                allKV.Value.SuspendTask(value);
            }

            DJTimerService.Instance().SuspendService(value);
            DJLogService.Instance().SuspendService(value);

            return base.SuspendService(value);
        }

        public override int FinishService()
        {
            // Agents are finished first, while the timer and log services they use are still
            // running.
            foreach (KeyValuePair<string, TalteVelAgent> allKV in m_agents)
            {
                allKV.Value.FinishTask();
            }

            DJTimerService.Instance().FinishService();
            DJLogService.Instance().FinishService();

            return base.FinishService();
        }

        /// <summary>
        /// A value of //Config/Server, empty when missing.
        /// </summary>
        public string GetConfigDataValue(string name)
        {
            XmlNode serverNode = Config.ConfNode.SelectSingleNode("//Config/Server");
            return FenroDex.GetDataValue(serverNode, name, string.Empty);
        }

        public void LogInfoMessage(string mesg, string fileName, int type, string cate)
        {
            // An empty file name or category falls back to the log service defaults. This needs
            // InitializeService to have set m_logService first.
            fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;

            FenroDex.Log(mesg, type, cate, fileName);
        }

        public void LogEventMessage(string mesg, string fileName, int type, string cate)
        {
            fileName = string.IsNullOrEmpty(fileName) ? m_logService.AllLog : fileName;
            cate = string.IsNullOrEmpty(cate) ? m_logService.AllCate : cate;

            FenroDex.LogToFile(mesg, cate, fileName, type, 10);
        }

        /// <summary>
        /// A FIX time "yyyyMMdd-HH:mm:ss" (UTC) as local "yyyy/MM/dd HH:mm:ss"; empty when it does not parse.
        /// </summary>
        public string GetDJTimeByFixTime(string fixTime)
        {
            DateTime time;
            // AssumeUniversal reads the FIX time as UTC and returns it converted to local time.
            // Input in any other layout gives an empty string.
            if (DateTime.TryParseExact(fixTime, "yyyyMMdd-HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal, out time))
            {
                return string.Format("{0} {1}", DJDateInfo.GetDateInfo(time, 0), DJDateInfo.GetTimeInfo(time, 0));
            }

            return string.Empty;
        }

        /// <summary>
        /// These helpers never throw. A missing key, a null value, a non-object node or a
        /// conversion error gives the default ("", 0, false or null).
        /// </summary>
        public string GetJsonDataString(JsonData jsonData, string name)
        {
            return FenroDex.GetJsonDataString(jsonData, name);
        }

        public int GetJsonDataInt(JsonData jsonData, string name)
        {
            return FenroDex.GetJsonDataInt(jsonData, name);
        }

        public double GetJsonDataDouble(JsonData jsonData, string name)
        {
            return FenroDex.GetJsonDataDouble(jsonData, name);
        }

        public long GetJsonDataLong(JsonData jsonData, string name)
        {
            return FenroDex.GetJsonDataLong(jsonData, name);
        }

        public bool GetJsonDataBool(JsonData jsonData, string name)
        {
            return FenroDex.GetJsonDataBool(jsonData, name);
        }

        public JsonData GetJsonDataJData(JsonData jsonData, string name)
        {
            return FenroDex.GetJsonData(jsonData, name);
        }

        #endregion
    }
}

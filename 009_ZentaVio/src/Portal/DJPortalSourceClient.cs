/*
 * Wraps DJPortalSource in a small lifecycle for embedding code. Init fills an XML template from
 * its arguments and initializes the service, Start starts the log service and then the portal
 * service, and Close finishes both. A lock and two flags keep the calls in order. Init works only
 * once until Close, Start works only after Init, and Close acts only after Start.
 */
namespace ZentaVio.Portal {
    using System;
    using System.Text;
    using ZentaVio;
    using ZentaVio.IO;
    using ZentaVio.NORTALIN;
    using System.Xml;

    public class DJPortalSourceClient {
        DJPortalSource m_source;
        private bool m_isInit = false;
        private bool m_isStart = false;
        private object m_lockObj = new object();
        public Int32 Init(string ip, Int32 port, string logPath, Int32 logDays, Int32 tasks, string extension, DJPortalServiceCallBack call) {
            Int32 nRet = 0;
            // The template defines one processor pool, id 00010, which is the id
            // DJPortalSourceProcessor requests. The placeholders are replaced below.
            string appXmlConn =
                "<Application>\r\n" +
                "<Config>\r\n" +
                "  <LogService logDir=\"{%LOGPATH%}\" remainDate=\"{%LOGDAYS%}\" extension=\"{%EXTENSION%}\" />\r\n" +
                "  <Processor />\r\n" +
                "  <Source localIP=\"{%IP%}\" localPort=\"{%PORT%}\" />\r\n" +
                "  <ProcessorPools task=\"{%TASKS%}\" >\r\n" +
                "      <ProcessorPool id=\"00010\" />\r\n" +
                "  </ProcessorPools>\r\n" +
                "</Config>\r\n" +
                "</Application>\r\n";

            lock(m_lockObj) {
                ip = FenroDex.GetDataValue(ip, string.Empty);
                logPath = FenroDex.GetDataValue(logPath, string.Empty);
                if(!m_isInit) {
                    // Requires a non-empty ip and log path and a port of 0 or more; otherwise
                    // nothing is set up and 0 is returned.
                    if(!string.IsNullOrEmpty(ip) && port >= 0 && !string.IsNullOrEmpty(logPath)) {
                        // Non-positive values fall back to 7 log days and 20 pool tasks.
                        logDays = logDays <= 0 ? 7 : logDays;
                        tasks = tasks <= 0 ? 20 : tasks;

                        // A path without a colon is treated as relative to the directory of the
                        // application start path. If that path is C:\svc\app.exe, "logs" becomes
                        // C:\svc\logs.
                        if(!logPath.Contains(":")) {
                            string processName = FenroDex.GetProcessName();
                            string appStartPath = FenroDex.GetAppStartPath();
                            string appDir = System.IO.Path.GetDirectoryName(appStartPath);
                            logPath = System.IO.Path.Combine(appDir, logPath);
                            logPath = System.IO.Path.GetFullPath(new Uri(logPath).LocalPath);
                        }

                        appXmlConn = appXmlConn.Replace("{%LOGPATH%}", logPath);
                        appXmlConn = appXmlConn.Replace("{%LOGDAYS%}", logDays.ToString());
                        appXmlConn = appXmlConn.Replace("{%IP%}", ip);
                        appXmlConn = appXmlConn.Replace("{%PORT%}", port.ToString());
                        appXmlConn = appXmlConn.Replace("{%TASKS%}", tasks.ToString());
                        appXmlConn = appXmlConn.Replace("{%EXTENSION%}", extension);
                        DJXmlConfig config = new DJXmlConfig();
                        config.SetConfigStr(appXmlConn, null);
                        XmlNode node = config.ConfNode;

                        m_source = new DJPortalSource();
                        m_source.PortalServiceCall = call;
                        m_source.Config.SetConfig(node);
                        m_source.InitializeService();

                        m_isInit = true;
                        nRet = 1;
                    }
                }
            }
            return nRet;
        }

        public Int32 Init(string ip, Int32 port, string logPath, Int32 logDays, Int32 tasks, DJPortalServiceCallBack call) {
            // Same as the full overload, with log extension txt.
            return this.Init(ip, port, logPath, logDays, tasks, "txt", call);
        }

        public Int32 Start() {
            Int32 nRet = 0;
            lock(m_lockObj) {
                if(m_isInit && !m_isStart) {
                    DJLogService logService = DJSingleton<DJLogService>.Instance();
                    logService.StartService();
                    m_source.StartService();
                    m_isStart = true;
                    nRet = 1;
                }
            }
            return nRet;
        }

        public Int32 Close() {
            // Returns 1 in every case. When the service was started, logging is finished before
            // the portal service, and both flags reset so Init can run again. An initialized but
            // unstarted client is left unchanged.
            Int32 nRet = 1;
            lock(m_lockObj) {
                if(m_isStart) {
                    DJLogService logService = DJSingleton<DJLogService>.Instance();
                    logService.FinishService();
                    if(m_source != null) {
                        m_source.FinishService();
                    }
                    m_isInit = false;
                    m_isStart = false;
                }
            }
            return nRet;
        }

        public void GetInfo(StringBuilder mesg) {
            // Requires a prior Init, since m_source is null until then.
            m_source.GetCommInfo(mesg, 1);
        }

    }

}

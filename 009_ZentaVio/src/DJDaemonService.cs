/*
 * Supervises external daemon processes described by Daemon XML nodes, keeping a DJDaemonProcess
 * for each one in m_processs keyed by id. Config changes and start/stop requests are posted to
 * this processor as CHANGECONFIG and RUNTASK events and applied in ProcessEvent, so process
 * changes happen on the event path rather than in the caller's thread. For each daemon it also
 * builds a local HTTP command URL and a health URL, which SendDeamonUrl and GenHealthyDaemonLog
 * call only for daemons currently in m_processs. An optional DJJournalStorageProcessor follows the
 * same start, suspend and finish calls and receives logs through SendResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Management;
namespace ZentaVio
{
    public class DJDaemonService : DJEventProcessor, IDJService
    {
        #region 欄位和屬性
        /// <summary>
        /// XPath chosen by WatchConfigFile; ConfigFileChanged uses it to pick the daemon config out
        /// of the changed file.
        /// </summary>
        string m_nodePath = string.Empty;
        /// <summary>
        /// Maps id to a URL format string whose placeholders are {0} action, {1} command, {2} and
        /// {3} parameters, filled in by SendDeamonUrl.
        /// </summary>
        Hashtable m_deamonUrls = new Hashtable();
        /// <summary>
        /// Maps id to the health-check URL that GenHealthyDaemonLog requests.
        /// </summary>
        Hashtable m_healthyUrls = new Hashtable();
        /// <summary>
        /// Created only when a Processor child node exists; every use checks for null first.
        /// </summary>
        DJJournalStorageProcessor m_processor;
        /// <summary>
        /// Running daemons by id; presence of a key is what counts as running in GetCommInfo,
        /// SendDeamonUrl and the health check.
        /// </summary>
        Dictionary<string,DJDaemonProcess> m_processs = new Dictionary<string, DJDaemonProcess>();
        public string ServiceName 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Last daemon config applied by SetDaemon, read later by GetCommInfo and ProcessRUNTASK.
        /// </summary>
        XmlNode m_daemonNode;
        #endregion
        #region IDjService 之介面實作
        /// <summary>
        /// Builds the URL tables first, then starts the configured daemons through SetDaemon, and
        /// only then initialises the event task.
        /// </summary>
        public int InitializeService()
        {
            XmlNode node = this.Config.ConfNode;
            XmlNode nodeItem = node.SelectSingleNode("Processor");
            if (nodeItem != null)
            {
                m_processor = new DJJournalStorageProcessor();
                m_processor.Config.SetConfig(nodeItem);
                m_processor.InitializeTask();
            }

            // A path starting with // searches the whole owning document, not just this node's
            // subtree.
            XmlNodeList list = node.SelectNodes("//Daemon");
            for(int i = 0;i < list.Count;i++)
            {
                nodeItem = list[i];
                string id = FenroDex.GetDataValue(nodeItem, "id", string.Empty);
                string port = FenroDex.GetDataValue(nodeItem, "port", "80");
                string sid = FenroDex.GetDataValue(nodeItem, "sid", id);
                string hurl = FenroDex.GetDataValue(nodeItem, "hurl", string.Empty);
                // Daemons without an id get no URLs and so are never probed or sent commands.
                if (string.IsNullOrEmpty(id))
                    continue;
                if (string.IsNullOrEmpty(hurl))
                    hurl = string.Format("http://127.0.0.1:" + port + "/{0}/GetMessage?_command=99", sid);
                m_healthyUrls[id] = hurl;

                // Port and sid are concatenated now, and the four placeholders are filled later
                // per request.
                string url = "http://127.0.0.1:" + port + "/" + sid + "/{0}?_command={1}&_para1={2}&_para2={3}";
                m_deamonUrls[id] = url;
                
            }
            // SetDaemon takes the whole node; it looks for Daemons/Daemon children to start.
            SetDaemon(node);
            return this.InitializeTask();
        }

        public int StartService()
        {
            if(m_processor != null)
            {
                m_processor.StartTask(1);
            }
            return this.StartTask(1);//執行狀態
        }

        public int SuspendService(int value)
        {
            if(m_processor != null)
            {
                m_processor.SuspendTask(value);
            }
            return SuspendTask(value);
        }

        /// <summary>
        /// Every daemon process is finished before the processor and this task, but m_processs is
        /// not cleared.
        /// </summary>
        public int FinishService()
        {
            foreach (KeyValuePair<string, DJDaemonProcess> item in m_processs)
            {
                item.Value.Finish();
            }
            if (m_processor != null)
            {
                m_processor.FinishTask();
            }
            return this.FinishTask();
        }

        /// <summary>
        /// Emits monitor XML: this task's info, the processor's info, then each configured daemon
        /// with a state attribute of 1 when it is running and 0 otherwise.
        /// </summary>
        public int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJDeamonService ");
            GetMonitorInfo(mesg , type);
            mesg.AppendFormat(" >");
            if (m_processor != null)
            {
                m_processor.GetMonitorInfo(mesg, type);
            }
            if (m_daemonNode != null)//有讀到設定檔
            {
                DJXmlConfig config = new DJXmlConfig();
                // The stored node's XML is parsed into a new config, so the state attributes set
                // below land on those parsed nodes.
                config.SetConfigStr(m_daemonNode.OuterXml);
                XmlNodeList list = config.ConfNode.SelectNodes("//Daemon");
                mesg.AppendFormat("<Daemons>");
                foreach (XmlNode node in list)
                {
                    string id = FenroDex.GetDataValue(node, "id", string.Empty);
                    FenroDex.SetAttribute(node, "state", m_processs.ContainsKey(id) ? "1" : "0");
                    mesg.AppendFormat(node.OuterXml);
                }
                mesg.AppendFormat("</Daemons>");
            }
            mesg.AppendFormat("</DJDeamonService>");
            return 1;
        }
        #endregion
        #region 專屬方法
        /// <summary>
        /// Splits command into executable and first argument, finds processes named after the
        /// executable without its extension, and kills those whose command line, minus its first
        /// token, matches id. With command C:\bin\gather.exe 5 and id 5, a process gather whose
        /// command line is gather.exe 5 leaves " 5", which equals id once spaces are removed, so it
        /// is killed.
        /// </summary>
        public void CheckKillProcess(string id, string command)//檢查並殺死停止的gather
        {
            string[] gittes = FenroDex.GetStringSplitArray(command, ' ');
            string application = gittes.Length > 0 ? gittes[0] : string.Empty;//路徑
            string agrument = gittes.Length > 1 ? gittes[1] : string.Empty;//參數
            agrument = agrument.Replace(" ", string.Empty);
             
            FileInfo fileInfo = new FileInfo(application);
            // For C:\bin\gather.exe the extension is stripped, giving gather, the name
            // GetProcessesByName expects.
            string processName = string.IsNullOrEmpty(fileInfo.Extension) ? fileInfo.Name : fileInfo.Name.Replace(fileInfo.Extension, string.Empty);
            Process[] processes = Process.GetProcessesByName(processName);
            
            foreach (Process process in processes)
            {
                bool bKill = false;
                string commandLine = string.Empty;
                ManagementObjectSearcher searcher = null;
                ManagementObjectCollection objects = null;
                try
                {
                    searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id);
                    objects = searcher.Get();
                    commandLine = string.Empty;
                    
                    foreach (ManagementObject moResult in objects)                    
                    {
                        commandLine = moResult["CommandLine"].ToString();
                        string[] gittes1 = FenroDex.GetStringSplitArray(commandLine, ' ');
                        string application1 = gittes1.Length > 0 ? gittes1[0] : string.Empty;//路徑
                        // Removing the executable token leaves only the arguments to compare
                        // against id.
                        commandLine = commandLine.Replace(application1, string.Empty);
                        if (!string.IsNullOrEmpty(commandLine))
                        {
                            // The id must stand as a separate space-delimited word, or be the
                            // whole argument text, so id 5 does not match an argument 15.
                            if (commandLine.Contains(" " + id + " ") || commandLine.Replace(" ", string.Empty) == id)
                            {
                                bKill = true;
                                break;
                            }
                        }
                        else if (string.IsNullOrEmpty(agrument))
                        {
                            bKill = true;
                            break;
                        }
                    }
                }
                catch (System.Exception err)
                {
                    if (agrument == string.Empty)
                        bKill = true;
                    if (objects != null)
                        objects.Dispose();
                    if (searcher != null)
                        searcher.Dispose();
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJDaemonService:CheckKillProcess ManagementObjectSearcher Error " +
                        "(id:{0})" +
                        "(command:{1})",
                        id,
                        command);
                    FenroDex.LogException(sb, err);
                }

                // Each examined process is logged, killed or not, with the command line that was
                // compared.
                try
                {
                    if (bKill)
                        process.Kill();
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJDaemonService::CheckKillProcess OK (kill:{0})(id:{1})(arguments:{2})(commandLine:{3})(command:{4})",
                        bKill,
                        id,
                        agrument,
                        commandLine,
                        command);
                    FenroDex.Log(sb);
                }
                catch (System.Exception err)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJDaemonService:CheckKillProcess ManagementObjectSearcher Error " +
                        "(id:{0})" +
                        "(command:{1})",
                        id,
                        command);
                    FenroDex.LogException(sb, err);
                }
            }
        }

        /// <summary>
        /// Reconciles m_processs with the node. Each Daemons/Daemon with state 1 is started if
        /// absent or restarted if its command changed. Then every running process whose id has no
        /// state='1' Daemon anywhere in the document is stopped. A daemon whose command is
        /// unchanged keeps running even if its other attributes changed.
        /// </summary>
        void SetDaemon(XmlNode node)
        {
            m_daemonNode = node;
            XmlNodeList list = node.SelectNodes("Daemons/Daemon");
            for (int i = 0; i < list.Count;i++ )
            {
                node = list[i];
                string id = FenroDex.GetDataValue(node, "id", string.Empty, 10);
                string state = FenroDex.GetDataValue(node, "state", string.Empty, 10);
                string command = FenroDex.GetDataValue(node, "command", string.Empty, 10);
                if(state == "1")
                {
                    if(m_processs.ContainsKey(id))
                    {
                        // A changed command finishes and removes the old process, so the next
                        // block starts a fresh one with the new config.
                        if(m_processs[id].Command != command)
                        {
                            m_processs[id].Finish();
                            m_processs.Remove(id);
                        }
                    }
                    if(!m_processs.ContainsKey(id))
                    {
                        DJDaemonProcess process = new DJDaemonProcess();
                        process.Config.SetConfigStr(node.OuterXml);
                        process.Server = this;
                        process.Init();
                        process.Start();
                        m_processs[id] = process;
                    }
                }
            }

            // Ids are collected first because removing from a Dictionary while enumerating it
            // throws.
            List<string> delIDs = new List<string>();
            foreach (KeyValuePair<string, DJDaemonProcess> item in m_processs)
            {
                DJDaemonProcess process = item.Value;
                if (m_daemonNode.SelectSingleNode("//Daemon[@state=\'1\' and @id = \'" + process.ID + "\']") == null)
                    delIDs.Add(process.ID);
            }
            foreach (string id in delIDs)
            {
                m_processs[id].Finish();
                m_processs.Remove(id);
            }
        }
        /// <summary>
        /// Watches only LastWrite on the one file; each change is handled by ConfigFileChanged,
        /// which reads the node at nodePath.
        /// </summary>
        public void WatchConfigFile(string file,string nodePath)
        {
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = Path.GetDirectoryName(file);//檔案路徑
            watcher.Filter = Path.GetFileName(file);//檔案名
            watcher.NotifyFilter = NotifyFilters.LastWrite;//物件的哪些變動需被偵測
            watcher.IncludeSubdirectories = false;//是否包含子資料夾
            watcher.EnableRaisingEvents = true;//開始監控
            watcher.Changed += new FileSystemEventHandler(this.ConfigFileChanged);
            m_nodePath = nodePath;
        }
        void ConfigFileChanged(object sender, FileSystemEventArgs e)
        {
            // The one-second pause lets a write in progress finish before the file is read. A save
            // that raises several Changed events posts the same config more than once, and
            // SetDaemon then leaves daemons with an unchanged command running.
            System.Threading.Thread.Sleep(1000);
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigFile(e.FullPath);
            if(config.ConfNode != null)
            {
                XmlNode node = config.ConfNode.SelectSingleNode(m_nodePath);
                if(node != null)
                {
                    DJEventContent content = new DJEventContent();
                    content.Head.EventName = "CHANGECONFIG";
                    content.Head.Mesg = node.OuterXml;
                    // Posting CHANGECONFIG instead of calling SetDaemon moves the change onto the
                    // event path, where RUNTASK is also handled.
                    this.SendMessage(content);
                }                
            }
            
        }
        #endregion
        #region child code
        public override int ProcessEventBefore()
        {
            return 1;
        }

        public override int ProcessEventAfter()
        {
            return 1;
        }

        /// <summary>
        /// Event names other than CHANGECONFIG and RUNTASK are ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "CHANGECONFIG":
                    ProcessCHANGECONFIG(head, itemMap);
                    break;
                case "RUNTASK":
                    ProcessRUNTASK(head, itemMap);
                    break;
            }
        }
        /// <summary>
        /// head.Mesg carries the XML of the selected node. SetDaemon also replaces m_daemonNode, so
        /// later RUNTASK lookups and GetCommInfo see the new config. The URL tables stay as built
        /// in InitializeService.
        /// </summary>
        void ProcessCHANGECONFIG(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigStr(mesg);
            SetDaemon(config.ConfNode);
            StringBuilder log = new StringBuilder();
            log.AppendFormat("DJDaemonService::ProcessCHANGECONFIG \r\n{0}\r\n", mesg);
            FenroDex.Log(log);
        }
        /// <summary>
        /// head.Type holds bit flags: 1 stops, 2 starts, 3 does both, stopping first. head.Kind is
        /// a pause in milliseconds between the two steps. With type 3 and Kind 2000 the process is
        /// finished, the thread sleeps 2 s, and a new process is built from the Daemon node with
        /// that id. Type 2 alone does not restart a running daemon. The start ignores the node's
        /// state attribute and does nothing when no such id is configured.
        /// </summary>
        void ProcessRUNTASK(DJEventHead head, Hashtable itemMap)
        {
            string id = head.Value;
            int type = head.Type;//執行類型 1狀態為 LOGSTATE_KILL , 2狀態為 LOGSTATE_START , 3狀態為 LOGSTATE_KILLSTART
            int sleep = head.Kind;//是否睡眠
            if ((type & 1) > 0)
            {
                if (m_processs.ContainsKey(id))
                {
                    DJDaemonProcess process = m_processs[id];
                    process.Finish();
                    m_processs.Remove(id);
                }
            }
            if (sleep > 0)
                System.Threading.Thread.Sleep(sleep);
            if ((type & 2) > 0)
            {
                if (!m_processs.ContainsKey(id))
                {
                    XmlNode node = m_daemonNode.SelectSingleNode("//Daemon[@id = '" + id + "']");
                    if (node != null)
                    {
                        DJDaemonProcess process = new DJDaemonProcess();
                        process.Config.SetConfigStr(node.OuterXml);
                        process.Server = this;
                        process.Init();
                        process.Start();
                        m_processs[id] = process;
                    }
                }
            }
            StringBuilder log = new StringBuilder();
            log.AppendFormat("DJDaemonService::ProcessRUNTASK ({0})({1})", id, type.ToString());
            FenroDex.Log(log);
        }

        public string GetLog(string date, string kind, string state)
        {
            string log = string.Empty;
            if (m_processor != null)
            {
                log = m_processor.GetLog(date , kind , state);
            }
            return log;
        }

        public void SendDeamonUrl(StringBuilder mesg, string action, string command, string para1, string para2)
        {
            XmlNode node = Config.ConfNode;
            mesg.Append("<Daemons>");            
            foreach (DictionaryEntry item in m_deamonUrls)
            {
                string id = item.Key as string;
                string url = item.Value as string;
                XmlNode dnode = node.SelectSingleNode("//Daemon[@id='" + id + "']");
                int millisecondsTimeout = FenroDex.GetDataValueInt(dnode , "timeout101", "10000");//101:stop 進程  
                if (m_processs.ContainsKey(id))
                {
                    // Reassigning url is safe per entry because each loop pass reads a fresh
                    // format string from the table.
                    url = string.Format(url, action, command, para1, para2);
                    dnode = FenroDex.GetHttpResponseNode(url, "GET", millisecondsTimeout);                    
                    if (dnode != null && dnode.LastChild != null && dnode.LastChild.Name != "Result")
                        mesg.Append(dnode.LastChild.OuterXml);
                }
            }
            mesg.Append("</Daemons>");
        }

        /// <summary>
        /// Daemons that are not running are not probed, so with none running the result is true.
        /// </summary>
        public bool IsHealthy()
        {
            StringBuilder log = new StringBuilder();
            GenHealthyDaemonLog(log , 0);
            return log.ToString().Contains("FAIL") ? false : true;
        }

        /// <summary>
        /// Each running daemon gets an empty mesg when the response contains a DJService element
        /// anywhere, and FAIL when there is no response or no such element. The timeout comes from
        /// timeout99, default 10000 ms.
        /// </summary>
        public void GenHealthyDaemonLog(StringBuilder sb, int type)
        {
            XmlNode node = Config.ConfNode;
            sb.AppendFormat("<DJTaskService>");
            foreach (DictionaryEntry item in m_healthyUrls)
            {
                string id = item.Key as string;
                string url = item.Value as string;
                XmlNode dnode = node.SelectSingleNode("//Daemon[@id='" + id + "']");
                int millisecondsTimeout = FenroDex.GetDataValueInt(dnode , "timeout99", "10000");
                if (m_processs.ContainsKey(id))
                {
                    string val = "FAIL";
                    dnode = FenroDex.GetHttpResponseNode(url, "GET", millisecondsTimeout);
                    if (dnode != null)
                    {
                        dnode = dnode.SelectSingleNode("//DJService");
                        if (dnode != null)
                        {
                            val = string.Empty;
                        }               
                    }                          
                    
                    sb.AppendFormat("<Daemon id=\'{0}\' mesg=\'{1}\' />", id, val);
                }
            }
            sb.AppendFormat("</DJTaskService>");            
        }

        /// <summary>
        /// Only posts a RUNTASK event and returns 1 at once, before the process is stopped or
        /// started.
        /// </summary>
        public int RunTask(string id, int state, int sleep)
        {
            int rt = 1;
            DJEventContent content = new DJEventContent();
            content.Head.Kind = sleep;
            content.Head.Type = state;
            content.Head.Value = id;
            content.Head.EventName = "RUNTASK";
            SendMessage(content);
            return rt;
        }

        /// <summary>
        /// Results are wrapped as a LOG event marked DAEMON for the processor, and dropped when
        /// there is no processor.
        /// </summary>
        public void SendResult(DJTaskResultInfo info)
        {
            if (m_processor != null)
            {
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "LOG";
                content.Head.Mesg = "DAEMON";
                content.Obj = info;
                m_processor.SendMessage(content);
            }
        }
        #endregion
    }
}

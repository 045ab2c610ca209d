/*
 * Runs configured scheduler tasks when timer events arrive. InitializeService optionally creates a
 * DJJournalStorageProcessor from the Processor node. It then registers every enabled
 * Schedulers/Scheduler node with DJTimerService and keeps each node by timer_id. Timer
 * notifications arrive through Update and are resent as messages to this processor; ProcessTIME
 * then looks up the node by the head's Value and starts a DJSchedulerTask for it. A watched config
 * file can send a CHANGECONFIG message that rebuilds the listeners from the new XML, and task
 * results travel to the journal processor as LOG events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Timers;

using System.Data.SqlClient;
using System.Data.OleDb;
using System.Xml;
using System.IO;

namespace ZentaVio
{
    public class DJSchedulerService : DJEventProcessor, IDJService, IDJObserver
    {
        // service name
        public string ServiceName { get; set; }

        // service name
        public string ObserverName { get; set; }

        /// <summary>
        /// filter observer event yourself
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        /// <returns></returns>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            // obsvever timer
            return true;
        }

        /// <summary>
        /// update observer event yourself
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        /// <returns></returns>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            // operate thread
            {
                // send to self
                DJEventContent content = new DJEventContent();
                // The observed head is wrapped and resent through SendMessage, so it reaches
                // ProcessEvent through this processor's own message handling rather than being
                // handled inside Update.
                content.Head = head;
                SendMessage(content);
            }
        }

        /// <summary>
        /// Null when the config has no Processor node, and every use checks for that.
        /// </summary>
        private DJJournalStorageProcessor m_processor;
        /// <summary>
        /// Scheduler nodes keyed by timer_id, including disabled ones; RunTask runs only ids found
        /// here. A later node with the same timer_id replaces an earlier one.
        /// </summary>
        public Dictionary<string, XmlNode> m_taskConfigDic = new Dictionary<string, XmlNode>();

        /// <summary>
        /// The journal processor and timer listeners are set up before this processor's own
        /// InitializeTask, whose result is returned.
        /// </summary>
        public int InitializeService()
        {
            // node
            XmlNode tradeSchedulerNode = Config.ConfNode;

            // processor
            {
                XmlNode journalNode = tradeSchedulerNode.SelectSingleNode("Processor");
                if (journalNode != null)
                {
                    // processor
                    m_processor = new DJJournalStorageProcessor();
                    m_processor.Config.SetConfig(journalNode);
                    m_processor.InitializeTask();
                }
            }

            // set listen
            this.SetTimeListen(tradeSchedulerNode);

            // task
            return InitializeTask();
        }

        /// <summary>
        /// Starts the journal processor before this one and returns this processor's StartTask
        /// result; SuspendService and FinishService follow the same order.
        /// </summary>
        public int StartService()
        {
            // processor
            if (m_processor != null)
            {
                m_processor.StartTask(1);
            }

            return StartTask(1);
        }

        public int SuspendService(int value)
        {
            // processor
            if (m_processor != null)
            {
                m_processor.SuspendTask(value);
            }

            return SuspendTask(value);
        }

        public int FinishService()
        {
            // processor
            if (m_processor != null)
            {
                m_processor.FinishTask();
            }

            return FinishTask();
        }

        /// <summary>
        /// Appends an element holding this processor's monitor attributes, the journal processor's
        /// monitor text and the raw XML of every scheduler node, then returns 1.
        /// </summary>
        public int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJSchedulerService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            // processor
            if (m_processor != null)
            {
                m_processor.GetMonitorInfo(mesg, type);
            }

            // config
            foreach (var item in m_taskConfigDic)
            {
                mesg.Append(item.Value.OuterXml);
            }

            mesg.AppendFormat("</DJSchedulerService>");
            return 1;
        }

        /// <summary>
        /// A null node is ignored. Every listed timer_id is first removed from the timer, then
        /// enabled ones are added again, so re-running this with the same config leaves one
        /// listener per id. The state value defaults to 1, and only the text "1" enables a node.
        /// </summary>
        private void SetTimeListen(XmlNode node)
        {
            if (node != null)
            {
                XmlNode tradeSchedulerNode = node;

                // timer observer
                XmlNodeList schedulerNodeList;
                DJTimerService timer;
                timer = DJSingleton<DJTimerService>.Instance();

                // remove all 
                schedulerNodeList = tradeSchedulerNode.SelectNodes("Schedulers/Scheduler");
                m_taskConfigDic.Clear();
                for (int j = 0; j < schedulerNodeList.Count; j++)
                {
                    node = schedulerNodeList[j];

                    // get info
                    string timerId = FenroDex.GetDataValue(node, "timer_id", string.Empty);

                    // remove listen
                    timer.RemoveTimeListen(timerId);
                }

                // add
                for (int j = 0; j < schedulerNodeList.Count; j++)
                {
                    node = schedulerNodeList[j];

                    // get info
                    string timerId = FenroDex.GetDataValue(node, "timer_id", string.Empty);
                    string state = FenroDex.GetDataValue(node, "state", "1");

                    // add listen
                    if (state == "1")
                    {
                        timer.AddTimeListen(node, this);
                    }

                    // tasks
                    m_taskConfigDic[timerId] = node;
                }
            }
        }

        private string m_nodePath = string.Empty;
        /// <summary>
        /// The watcher reports only last-write changes to that single file name in its directory.
        /// nodePath is kept so ConfigFileChanged can select the scheduler node.
        /// </summary>
        public void WatchConfigFile(string file, string nodePath)
        {
            FileSystemWatcher configWatcher = new FileSystemWatcher();
            configWatcher.Path = Path.GetDirectoryName(file);
            configWatcher.Filter = Path.GetFileName(file);
            configWatcher.NotifyFilter = NotifyFilters.LastWrite;
            configWatcher.IncludeSubdirectories = false;
            configWatcher.EnableRaisingEvents = true;
            configWatcher.Changed += new FileSystemEventHandler(ConfigFileChanged);

            // node path
            m_nodePath = nodePath;
        }

        /// <summary>
        /// Runs on the watcher's event, waits one second, then loads the file. The node at
        /// m_nodePath is sent as a CHANGECONFIG message instead of being applied here. A missing
        /// root or missing node sends nothing.
        /// </summary>
        private void ConfigFileChanged(object sender, FileSystemEventArgs e)
        {
            // get full path
            string filePath = e.FullPath;

            // load file
            System.Threading.Thread.Sleep(1000);

            // config
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigFile(filePath);

            if (config.ConfNode != null)
            {
                // send event
                XmlNode node = config.ConfNode.SelectSingleNode(m_nodePath);
                if (node != null)
                {
                    // send event
                    DJEventContent content = new DJEventContent();
                    content.Head.EventName = "CHANGECONFIG";
                    content.Head.Mesg = node.OuterXml;
                    SendMessage(content);
                }
            }
        }

        // event process
        public override int ProcessEventBefore()
        {
            return 1;
        }

        public override int ProcessEventAfter()
        {
            return 1;
        }

        /// <summary>
        /// Only TIME and CHANGECONFIG are handled; other names are ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
                case "CHANGECONFIG":
                    ProcessCHANGECONFIG(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// head.Value carries the timer_id used as the task key, and head.Mesg carries the time
        /// text, which is only logged. The log line is written whether or not RunTask found the id.
        /// </summary>
        private void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // info
            string mesg = head.Mesg;
            string token = head.Value;
            this.RunTask(token);

            // log
            StringBuilder mesg1 = new StringBuilder();
            mesg1.AppendFormat("DJSchedulerService::ProcessTIME (Token:{0})(Time:{1})", token, mesg);
            FenroDex.Log(mesg1);
        }

        /// <summary>
        /// The message body is the scheduler node's XML, and SetTimeListen replaces the listeners
        /// and task table from it.
        /// </summary>
        private void ProcessCHANGECONFIG(DJEventHead head, Hashtable itemMap)
        {
            // info
            string mesg = head.Mesg;

            // config
            {
                DJXmlConfig config = new DJXmlConfig();
                config.SetConfigStr(mesg);
                this.SetTimeListen(config.ConfNode);
            }

            // log
            {
                // log
                StringBuilder mesg1 = new StringBuilder();
                mesg1.AppendFormat("DJSchedulerService::ProcessCHANGECONFIG \r\n{0}\r\n", mesg);
                FenroDex.Log(mesg1);
            }
        }

        // external
        public string GetLog(string date, string kind, string state)
        {
            string result = string.Empty;

            if (m_processor != null)
            {
                // Returns an empty string when there is no journal processor.
                result = m_processor.GetLog(date,kind,state);
            }

            return result;
        }

        /// <summary>
        /// run task
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int RunTask(string id)
        {
            // Returns 1 after starting a new DJSchedulerTask configured from a copy of the node's
            // XML, or 0 for an unknown id. Each call creates a fresh task, so repeated timer
            // events give separate runs.
            int result = 0;

            // dictionary
            if (m_taskConfigDic.ContainsKey(id))
            {
                // task config
                XmlNode taskConfigStr = m_taskConfigDic[id];

                // task run
                DJSchedulerTask task = new DJSchedulerTask();
                task.Server = this;
                task.Config.SetConfigStr(taskConfigStr.OuterXml);
                task.Activate(1);
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// SendResult
        /// </summary>
        /// <param name="info"></param>
        public void SendResult(DJTaskResultInfo info)
        {
            // send
            if (m_processor != null)
            {
                // Without a journal processor the result is dropped; otherwise it goes as a LOG
                // event with Mesg SCHEDULER and the info object attached.
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "LOG";
                content.Head.Mesg = "SCHEDULER";
                content.Obj = info;
                m_processor.SendMessage(content);
            }
        }
    }

    /// <summary>
    /// Result record carried by SendResult; every field starts as an empty string.
    /// </summary>
    public class DJTaskResultInfo
    {
        public string Date = string.Empty;
        public string Time = string.Empty;
        public string Id = string.Empty;
        public string Command = string.Empty;
        public string Message = string.Empty;
    }
}

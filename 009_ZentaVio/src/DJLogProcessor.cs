/*
 * Turns log events into per-file write requests and spreads them over a pool of
 * DJLogStreamProcessor workers, while pruning old dated log folders. InitializeTask creates the
 * log directory, computes today's date as a yyyyMMdd integer, registers with the timer service
 * when retention is enabled, and builds one worker, each with its own buffer stream, per
 * configured 'worker' count. Each service pass clears the per-worker batches and turns every
 * queued event into a 'LOG' content whose Head.Value is the target file path. It files that
 * content under the worker chosen by hashing the path, then sends each non-empty batch as one
 * 'BATCH' message. Observer notifications forward a 'CLEAN' event to every worker, while this
 * class prunes dated folders itself at start-up and whenever IdleTask sees the date advance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Timers;

namespace ZentaVio
{
    /// <summary>
    /// Acts both as a queued task through DJEventBasicTask and as an observer; the observer side is
    /// what InitializeTask hands to the timer service.
    /// </summary>
    public class DJLogProcessor : DJEventBasicTask, IDJObserver
    {
        /// <summary>
        /// Root folder; in non-library mode each day's logs go under a yyyyMMdd folder beneath it,
        /// which CleanLog scans.
        /// </summary>
        private string m_logDir;
        private string m_subDir;
        /// <summary>
        /// Only ever moves forward, in IdleTask; it serves both as the day folder name in new paths
        /// and as the cut-off that CleanLog compares against.
        /// </summary>
        private int m_currDate; // <== yyyyMMdd
        private int m_logBatchLength = 10000;
        private string m_extension = string.Empty;
        private string m_token = string.Empty;
        /// <summary>
        /// Days a dated folder survives; a negative value turns off both the timer registration and
        /// CleanLog.
        /// </summary>
        private int m_remainDate = 7;
        /// <summary>
        /// Weekday numbers on which CleanLog may run, with Sunday = 0. They are parsed into
        /// m_cleanWeekMaps only in InitializeTask, so later changes matter only through the
        /// emptiness check in CleanLog.
        /// </summary>
        private string m_cleanWeeks = "0,1,2,3,4,5,6";
        /// <summary>
        /// One pending list per worker id, filled during a service pass, then sent, then cleared;
        /// keys 0..worker-1 double as indexes into m_streamProcessors.
        /// </summary>
        private Dictionary<int, List<object>> m_batchStreamContents = new Dictionary<int, List<object>>();
        private List<DJLogStreamProcessor> m_streamProcessors = new List<DJLogStreamProcessor>();
        private Dictionary<string, string> m_cleanWeekMaps = new Dictionary<string, string>();
        /// <summary>
        /// Scratch buffer shared by the date calculations and the error messages in CleanLog and
        /// CreateDirectory; each use clears it first, so its contents mean nothing between calls.
        /// </summary>
        private StringBuilder m_logMesg = new StringBuilder();

        private string m_processName = string.Empty;
        private string m_processPID = string.Empty;
        private int m_createFileStreamType = 0;
        /// <summary>
        /// Stays 0 until InitializeTask has built the workers; while it is 0,
        /// GetStreamPoocessorIndex returns -1.
        /// </summary>
        private int m_workerCount = 0;
        /// <summary>
        /// This value and FlushSleep are copied into each worker when it is created, so changing
        /// them afterwards does not reach existing workers.
        /// </summary>
        private int m_dirtyCount = 1000;
        private int m_flushSleep = 1000;

        public int LogBatchLength
        {
            get { return m_logBatchLength; }
            set { m_logBatchLength = value; }
        }

        public string LogDir
        {
            get { return m_logDir; }
            set { m_logDir = value; }
        }

        public string SubDir
        {
            get { return m_subDir; }
            set { m_subDir = value; }
        }

        public string Extension
        {
            get { return m_extension; }
            set { m_extension = value; }
        }

        public string Token
        {
            get { return m_token; }
            set { m_token = value; }
        }

        public int RemainDate
        {
            get { return m_remainDate; }
            set { m_remainDate = value; }
        }

        public string CleanWeeks
        {
            get { return m_cleanWeeks; }
            set { m_cleanWeeks = value; }
        }

        public int DirtyCount
        {
            get { return m_dirtyCount; }
            set { m_dirtyCount = value; }
        }

        public int FlushSleep
        {
            get { return m_flushSleep; }
            set { m_flushSleep = value; }
        }

        public int CreateFileStreamType
        {
            get { return m_createFileStreamType; }
            set { m_createFileStreamType = value; }
        }

        public string ObserverName
        {
            get;
            set;
        }

        /// <summary>
        /// Accepts every notification, so Update runs for each one.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Wraps the incoming head in a new content, renames its event to 'CLEAN' and queues it on
        /// every worker; CleanLog in this class is not called here.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            // clean log
            DJEventContent content = new DJEventContent();
            content.Head = head;
            content.Head.EventName = "CLEAN";

            foreach (DJLogStreamProcessor item in m_streamProcessors)
            {
                item.SendMessage(content);
            }
        }

        /// <summary>
        /// Order matters: m_currDate and Status are set before CleanLog, which compares folder
        /// dates against m_currDate, and each worker gets its buffer stream before its own
        /// InitializeTask. If the log directory cannot be created, no workers are built, Status
        /// becomes Limit and 0 is returned.
        /// </summary>
        public override int InitializeTask()
        {
            // 定时器设定
            XmlNode node = Config.ConfNode;
            // Timer defaults are written only when the config has no timer_id, so an explicit
            // timer setup in the config wins.
            if (m_remainDate >= 0)
            {
                string timerId = FenroDex.GetDataValue(node, "timer_id", string.Empty, 0);
                if (string.IsNullOrEmpty(timerId))
                {
                    FenroDex.SetAttribute(node, "timer_id", "DJLogService");
                    FenroDex.SetAttribute(node, "timer_peri", "0");
                    FenroDex.SetAttribute(node, "timer_delta", "1");
                    FenroDex.SetAttribute(node, "timer_time", "00:30:00");
                    FenroDex.SetAttribute(node, "timer_random", "0,0");
                }

                // 定时器
                DJTimerService service = DJSingleton<DJTimerService>.Instance();
                service.AddTimeListen(node, this);
            }

            // Duplicate weekday entries simply overwrite the same key.
            string[] splitArray = FenroDex.GetStringSplitArray(m_cleanWeeks, ',');
            for (int i = 0; i < splitArray.Length; ++i)
            {
                m_cleanWeekMaps[splitArray[i]] = splitArray[i];
            }

            m_processName = Process.GetCurrentProcess().ProcessName;
            m_processPID = Process.GetCurrentProcess().Id.ToString();

            // set
            TaskMode = 1;
            BatchLength = m_logBatchLength;

            int ret = 0;
            if (CreateDirectory(m_logDir) > 0)
            {
                FenroDex.IncrementInt(ref m_initOK, 1);
                DateTime now = FenroDex.GetNow();
                m_logMesg.Remove(0, m_logMesg.Length);
                // Year, two-digit month and two-digit day concatenate into a yyyyMMdd number that
                // grows with the calendar; Convert.ToInt32 tolerates the trailing space.
                m_logMesg.AppendFormat("{0}{1:00}{2:00} ", now.Year.ToString(), now.Month, now.Day);
                m_currDate = Convert.ToInt32(m_logMesg.ToString());

                Status = (int)DJStatus.Running;
                CleanLog();

                // 创建sub process
                int worker = FenroDex.GetDataValueInt(Config.ConfNode, "worker", "1");
                for (int i = 0; i < worker; ++i)
                {
                    DJLogStreamProcessor processor = new DJLogStreamProcessor();
                    processor.Config.SetConfig(Config.ConfNode);
                    processor.LogProcessor = this;
                    processor.LogBatchLength = m_logBatchLength;
                    processor.Id = i;
                    processor.LogDir = m_logDir;
                    processor.SubDir = m_subDir;
                    processor.ProcessName = m_processName;
                    processor.ProcessPID = m_processPID;
                    processor.DirtyCount = m_dirtyCount;
                    processor.FlushSleep = m_flushSleep;
                    processor.CreateFileStreamType = CreateFileStreamType;
                    m_streamProcessors.Add(processor);

                    // The batch list key matches the worker's Id and its position in
                    // m_streamProcessors, which DoBatchStreamContent relies on when it indexes by
                    // key.
                    m_batchStreamContents[i] = new List<object>();
                }

                foreach (DJLogStreamProcessor processor in m_streamProcessors)
                {
                    // Each worker gets its own pool and stream, so workers do not share buffers.
                    DJBufferPool bufferPool = new DJBufferPool();
                    bufferPool.Name = this.ToString();
                    bufferPool.Init(128, 2048, true);
                    DJBufferStream stream = new DJBufferStream();
                    stream.BufferPool = bufferPool;
                    stream.Init();

                    processor.BufferStream = stream;
                    processor.InitializeTask();
                }

                // Set only after every worker exists, so routing never picks an index that has not
                // been built yet.
                m_workerCount = worker;
                ret = base.InitializeTask();
            }
            else
            {
                FenroDex.IncrementInt(ref m_initFail, 1);
                Status = (int)DJStatus.Limit;
            }

            return ret;
        }

        /// <summary>
        /// Polled by the base task. When the yyyyMMdd number moves past m_currDate, for example
        /// after midnight, it stores the new date, which also switches new paths to the new day
        /// folder, and prunes old folders.
        /// </summary>
        public override int IdleTask()
        {
            DateTime now = FenroDex.GetNow();
            m_logMesg.Remove(0, m_logMesg.Length);
            m_logMesg.AppendFormat("{0}{1:00}{2:00} ", now.Year.ToString(), now.Month, now.Day);
            int currDate = Convert.ToInt32(m_logMesg.ToString());
            if (currDate > m_currDate)
            {
                m_currDate = currDate;
                CleanLog();
            }

            return base.IdleTask();
        }

        public override int StartTask(int threads)
        {
            // Workers are started before this task's own threads, so they can accept batches from
            // the first pass on.
            foreach (DJLogStreamProcessor processor in m_streamProcessors)
            {
                processor.StartTask(threads);
            }

            return base.StartTask(threads);
        }

        public override int SuspendTask(int value)
        {
            foreach (DJLogStreamProcessor processor in m_streamProcessors)
            {
                // Each worker's result is ignored; only the base result is returned.
                int ret = processor.SuspendTask(value);
            }

            return base.SuspendTask(value);
        }

        public override int FinishTask()
        {
            foreach (DJLogStreamProcessor processor in m_streamProcessors)
            {
                processor.FinishTask();
            }

            return base.FinishTask();
        }

        /// <summary>
        /// Runs at the start of every pass so that contents already sent in an earlier BATCH are
        /// not sent again.
        /// </summary>
        private void CleanBatchStreamContent()
        {
            foreach (KeyValuePair<int, List<object>> item in m_batchStreamContents)
            {
                item.Value.Clear();
            }
        }

        /// <summary>
        /// Sends at most one BATCH per worker per pass. ToArray copies the list, so the next
        /// CleanBatchStreamContent does not empty what the worker received.
        /// </summary>
        private void DoBatchStreamContent()
        {
            foreach (KeyValuePair<int, List<object>> item in m_batchStreamContents)
            {
                if (item.Value.Count > 0)
                {
                    int processId = item.Key;
                    DJEventContent content = new DJEventContent();
                    content.Head.EventName = "BATCH";
                    content.Obj = item.Value.ToArray();
                    m_streamProcessors[processId].SendMessage(content);
                }
            }
        }

        private void SetStreamBatchContent(string fileFullName, DJEventContent content)
        {
            int processId = GetStreamPoocessorIndex(fileFullName);
            m_batchStreamContents[processId].Add(content);
        }

        /// <summary>
        /// Example: with 3 workers and a hash of 7 the index is 7 % 3 = 1. The same path string
        /// maps to the same worker within one process run, so all writes to one file go through one
        /// worker.
        /// </summary>
        private int GetStreamPoocessorIndex(string fileFullName)
        {
            int processId = -1;
            if (m_workerCount > 0)
            {
                int hash = fileFullName.GetHashCode();
                hash = hash < 0 ? hash * -1 : hash;
                int modIndex = hash % m_workerCount;
                processId = modIndex;
            }

            return processId;
        }

        /// <summary>
        /// Handles the single content the base task left in m_content. On an exception the error is
        /// logged, the code from before the failure is returned, and anything already batched in
        /// that pass is dropped by the next CleanBatchStreamContent.
        /// </summary>
        public override int ServiceTask()
        {
            int ret = (int)DJErrorCode.Success;

            try
            {
                CleanBatchStreamContent();
                ret = ProcessEventContent(m_content);

                // log stream process
                DoBatchStreamContent();
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("ServiceTask Error");
                FenroDex.LogException(stringBuilder.ToString(), ex);
            }

            return ret;
        }

        /// <summary>
        /// Batch variant: every queued content is routed into the per-worker lists before any BATCH
        /// is sent, so each worker receives one message per pass. An exception on one item abandons
        /// the rest of the pass.
        /// </summary>
        public override void ServiceTasks(int count, Queue<object> contents)
        {
            int ret = 0;

            try
            {
                CleanBatchStreamContent();

                // 批量处理
                foreach (object item in contents)
                {
                    DJEventContent content = (DJEventContent)item;
                    ret = ProcessEventContent(content);
                }
            
                // log stream process
                DoBatchStreamContent();
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("ServiceTasks Error");
                FenroDex.LogException(stringBuilder.ToString(), ex);
            }
        }

        /// <summary>
        /// Contents for which GetLogContent built no path, shown by a null or empty Head.Value, are
        /// dropped silently; the return value is always Continue.
        /// </summary>
        private int ProcessEventContent(DJEventContent content)
        {
            int ret = (int)DJErrorCode.Continue;

            DJEventContent logContent = GetLogContent(content);
            string logFileFullName = logContent.Head.Value;
            if (!string.IsNullOrEmpty(logFileFullName))
            {
                SetStreamBatchContent(logFileFullName, logContent);
            }

            return ret;
        }

        /// <summary>
        /// Unbatched path that sends the LOG content straight to its worker. With no worker index
        /// (-1), the original untranslated content is queued on this task instead.
        /// </summary>
        public void SendMessageStream(DJEventContent content)
        {
            DJLogInfo logInfo = content.Obj as DJLogInfo;
            DJEventContent logContent = GetLogContent(content);
            string logFileFullName = logContent.Head.Value;
            if (!string.IsNullOrEmpty(logFileFullName))
            {
                int processId = GetStreamPoocessorIndex(logFileFullName);
                if (processId >= 0)
                {
                    m_streamProcessors[processId].SendMessage(logContent);
                }
                else
                {
                    SendMessage(content);
                }
            }
        }

        /// <summary>
        /// Builds the target path from the event head, using EventName, Mesg and Value as the base
        /// name, plus the entry's Mode and Period. It returns a LOG content with Head.Value set to
        /// that path and Obj set to the same DJLogInfo. If m_logDir, Mesg or Value is null, it
        /// returns a fresh content with nothing set here, which callers skip.
        /// </summary>
        public DJEventContent GetLogContent(DJEventContent content)
        {
            DJEventContent newContent = new DJEventContent();
            DJLogInfo logInfo = content.Obj as DJLogInfo;
            string eventName = content.Head.EventName;
            string mesg = content.Head.Mesg;
            string header = content.Head.Value;
            int type = content.Head.Type;

            // 分区域相关
            int period = logInfo.Period;
            // Splits the day into slots of period minutes and appends the slot start as _HHmm.
            // Example: period 15 at 10:37 gives total 637, and 637 / 15 * 15 = 630, which is hour
            // 10 and minute 30, so the suffix is _1030.
            if (period > 0)
            {
                DateTime time = DateTime.Now;
                int total = time.Hour * 60 + time.Minute;
                int issue = total / period * period;
                int hour = issue / 60;
                int minute = issue % 60;
                header = string.Format("{0}_{1}{2}", header, hour.ToString().PadLeft(2, '0'), minute.ToString().PadLeft(2, '0'));
            }

            // create header
            if (m_logDir != null && mesg != null && header != null)
            {
                string culture = string.Empty;
                string logFileFullName = string.Empty;

                // library mode
                if (logInfo.Mode == DJLogService.DJLIBRARYMODE)
                {
                    // 只有在消息模式下使用
                    if (m_processName.ToUpper() == "DJMESSAGESERVICE")
                    {
                        // add suffix
                        header = string.Format("{0}.DJMessage", header);
                    }

                    logFileFullName = header;
                }
                else
                {
                    // Path layout is logDir\yyyyMMdd[\subDir][\token][\eventName]\mesg\header with
                    // backslash separators; mesg is always included, even when empty.
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendFormat("{0}\\{1}", m_logDir, m_currDate.ToString());
                    if (!string.IsNullOrEmpty(m_subDir))
                    {
                        stringBuilder.AppendFormat("\\{0}", m_subDir);
                    }
                    if (!string.IsNullOrEmpty(m_token))
                    {
                        stringBuilder.AppendFormat("\\{0}", m_token);
                    }
                    if (!string.IsNullOrEmpty(eventName))
                    {
                        stringBuilder.AppendFormat("\\{0}", eventName);
                    }
                    stringBuilder.AppendFormat("\\{0}", mesg);
                    stringBuilder.AppendFormat("\\{0}", header);

                    logFileFullName = stringBuilder.ToString();
                }

                // extension
                if (!string.IsNullOrEmpty(m_extension))
                {
                    string value = logFileFullName.ToLower();
                    if (!value.EndsWith(".txt")
                        && !value.EndsWith(".zip")
                        && !value.EndsWith(".7z")
                        && !value.EndsWith(".log"))
                    {
                        logFileFullName = string.Format("{0}.{1}", logFileFullName, m_extension);
                    }
                }

                // set event content
                DJEventContent logContent = new DJEventContent();
                logContent.Head.EventName = "LOG";
                logContent.Head.Type = type;
                logContent.Head.Value = logFileFullName;
                logContent.Obj = logInfo;
                newContent = logContent;
            }

            return newContent;
        }

        private void CleanLog()
        {
            // Skipped when there is no log directory or when retention is negative.
            if (!(m_logDir == null || m_remainDate < 0))
            {
                try
                {
                    DayOfWeek dayOfWeek = DateTime.Now.DayOfWeek;
                    string dayOfWeekValue = Convert.ToInt32(dayOfWeek).ToString();
                    // DayOfWeek numbers run from Sunday = 0 to Saturday = 6; a null or empty
                    // CleanWeeks string lets cleanup run on any day.
                    if (m_cleanWeeks != null
                        && m_cleanWeeks.Length > 0
                        && !m_cleanWeekMaps.ContainsKey(dayOfWeekValue))
                    {
                        return;
                    }

                    // An exception outside the inner sub-folder try ends the whole scan, so the
                    // remaining folders wait for the next run.
                    string[] dirs = Directory.GetDirectories(m_logDir);
                    DateTime time = new DateTime();
                    StringBuilder stringBuilder = new StringBuilder();

                    foreach (string item in dirs)
                    {
                        // Only the last path segment is checked, and only folders whose name
                        // parses as an integer are treated as yyyyMMdd dates.
                        string[] path = item.Split('\\');
                        string dirName = path[path.Length - 1];
                        int value = 0;
                        if (!string.IsNullOrEmpty(dirName) && int.TryParse(dirName, out value))
                        {
                            // 获取日期
                            DJDateInfo.ConvertDate(dirName, out time);

                            // 加上参数
                            time = time.AddDays(m_remainDate);

                            // 移除
                            stringBuilder.Remove(0, stringBuilder.Length);
                            stringBuilder.AppendFormat("{0:yyyyMMdd}", time);

                            // Example: with RemainDate 7, a folder dated D is removed once D plus
                            // 7 days is earlier than today, so it survives through day D plus 7.
                            if (Convert.ToInt32(stringBuilder.ToString()) < m_currDate)
                            {
                                // With a SubDir set, only that child of the date folder is
                                // deleted, recursively, and any other children stay in place.
                                string logFileFullName = string.IsNullOrEmpty(m_subDir) ? item : string.Format("{0}\\{1}", item, SubDir);
                                if (Directory.Exists(logFileFullName))
                                {
                                    StringBuilder msg = new StringBuilder();
                                    msg.AppendFormat("DJLogProcessor::CleanLog Start ({0})", stringBuilder.ToString());
                                    FenroDex.Log("CleanLog Start,file:[" + logFileFullName + "]", 10, "log_delete");
                                    Directory.Delete(logFileFullName, true);
                                    StringBuilder msg2 = new StringBuilder();
                                    msg2.AppendFormat("DJLogProcessor::CleanLog End ({0})", stringBuilder.ToString());
                                    FenroDex.Log("CleanLog End,file:[" + logFileFullName + "]", 10, "log_delete");
                                }

                                // 判断下一级目录
                                if (!string.IsNullOrEmpty(m_subDir))
                                {
                                    string[] subDirs = Directory.GetDirectories(item);
                                    if (subDirs == null || subDirs.Length == 0)
                                    {
                                        logFileFullName = item;
                                        if (Directory.Exists(logFileFullName))
                                        {
                                            try
                                            {
                                                StringBuilder msg = new StringBuilder();
                                                msg.AppendFormat("DJLogProcessor::CleanLogSub Start ({0})", stringBuilder.ToString());
                                                FenroDex.Log("CleanLog Start,file:[" + logFileFullName + "]", 10, "log_delete");
                                                Directory.Delete(logFileFullName, true);
                                                StringBuilder msg2 = new StringBuilder();
                                                msg2.AppendFormat("DJLogProcessor::CleanLogSub End ({0})", stringBuilder.ToString());
                                                FenroDex.Log("CleanLog End,file:[" + logFileFullName + "]", 10, "log_delete");
                                            }
                                            catch (Exception ex)
                                            {
                                                m_logMesg.Remove(0, m_logMesg.Length);
                                                m_logMesg.AppendFormat("DJLogProcessor::CleanLogSub() Error {0}", ex.Message);
                                                FenroDex.LogException(m_logMesg, ex);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_logMesg.Remove(0, m_logMesg.Length);
                    m_logMesg.AppendFormat("DJLogProcessor::CleanLog() Error {0}", ex.Message);
                    FenroDex.LogException(m_logMesg, ex);
                }
            }
        }

        /// <summary>
        /// Returns Success when the directory already exists or was created, and Failed for null or
        /// when creation throws, in which case the error is logged.
        /// </summary>
        private int CreateDirectory(string directory)
        {
            int ret = (int)DJErrorCode.Failed;
            if (directory != null)
            {
                try
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    ret = (int)DJErrorCode.Success;
                }
                catch (Exception ex)
                {
                    m_logMesg.Remove(0, m_logMesg.Length);
                    m_logMesg.AppendFormat("DJLogProcessor::CreateDirectory() Error {0}", ex.Message);
                    FenroDex.LogException(m_logMesg, ex);
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes this processor's attributes, lets the base add its own into the same element,
        /// closes it, then appends one entry per worker after it.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJLogProcessor logDir='{0}' subDir='{1}' token='{2}' remainDate='{3}' ",
                m_logDir, m_subDir, m_token, m_remainDate.ToString());
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" />");

            foreach (DJLogStreamProcessor processor in m_streamProcessors)
            {
                processor.GetMonitorInfo(mesg, type);
            }

            return (int)DJErrorCode.Success;
        }
    }
}

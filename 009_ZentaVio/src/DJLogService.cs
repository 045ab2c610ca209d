/*
 * Routes log records to a file-writing processor, a message-queue processor and a socket push
 * supplier, with an optional performance processor alongside; InitializeService builds each one
 * only when its settings are present in the configuration node. StartService, SuspendService and
 * FinishService pass each lifecycle step on to whichever of these exist before calling the base
 * service, and GetCommInfo gathers their monitor output. A caller first runs GeneralLogInfo to
 * build a record's Prefix and Suffix, then DaemonLogToFile fans the record out and marks it as an
 * error by pattern match; ServiceLog performs both in that order. A separate table counts
 * exceptions by stack trace and message for XML reporting.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

using ZentaVio.IO;

namespace ZentaVio
{
    public class DJLogService : DJEventDispatchService
    {
        #region public

        /// <summary>
        /// Mode value that makes DaemonLogToFile send a record as a single entry keyed only by its
        /// Log name, skipping the category and error copies.
        /// </summary>
        public static int DJLIBRARYMODE = 100;
        public static string SERVICELOGNAME = "ServiceLog";
        /// <summary>
        /// 10 * 1024 * 1024 = 10485760 bytes.
        /// </summary>
        public static int MAXLOGSIZE = 10 * 1024 * 1024;
        public static readonly int RECORDERSIZE = 10 * 1024; //10k
        /// <summary>
        /// Bit flags tested against DJLogInfo.Type: TIME = 1, DATE = 2, ADDRESS = 4,
        /// WRITESINGLEFILE = 32, WRITEFILE = 1024, NOANY = 2048; Math.Pow of 2 gives exact whole
        /// doubles, so the int casts lose nothing.
        /// </summary>
        public static readonly int TIME = (int)Math.Pow(2, 0);
        public static readonly int DATE = (int)Math.Pow(2, 1);
        public static readonly int ADDRESS = (int)Math.Pow(2, 2);
        public static readonly int WRITESINGLEFILE = (int)Math.Pow(2, 5);
        public static readonly int WRITEFILE = (int)Math.Pow(2, 10);
        public static readonly int NOANY = (int)Math.Pow(2, 11);

        public const int YES = 1;
        public const int NO = 0;

        public delegate void LogHandler(DJLogInfo logInfo);

        public static DJLogService Instance()
        {
            return DJSingleton<DJLogService>.Instance();
        }

        #endregion

        #region private field

        /// <summary>
        /// Last backslash-separated segment of the log directory, used as the event name for queue
        /// and socket messages; it stays empty when no log directory is configured, and a trailing
        /// backslash in the directory also leaves it empty.
        /// </summary>
        private String m_eventName = String.Empty;
        /// <summary>
        /// Category and log names of the combined stream that modes 1 and 2 copy records into;
        /// InitializeService may replace them from the "allLog" setting.
        /// </summary>
        private String m_allCate = "all";
        private String m_allLog = "daemon";

        private DJLogPerformanceProcessor m_performanceProcessor;
        private DJLogProcessor m_writeProcessor;
        private DJLogMQProcessor m_mqProcessor;
        private DJSocketPushSupplier<DJSocketSupplierConnect> m_logSupplier;

        private String m_logAddress = String.Empty;
        /// <summary>
        /// Case-sensitive, so "TypeError" or "ErrorCode" count as errors but "error" does not.
        /// </summary>
        private Regex m_errorRegex = new Regex("(Error)", RegexOptions.Compiled);
        /// <summary>
        /// Built only when "errorExclude" is set; a record that matches it is no longer treated as
        /// an error.
        /// </summary>
        private Regex m_errorExcludeRegex = null;
        /// <summary>
        /// Read from the Supplier node as a short and narrowed to a byte, so 256 becomes 0; passed
        /// to FenroDex.CreateEventHead for every socket message.
        /// </summary>
        private byte m_filter;

        #endregion

        #region service function

        public DJSocketPushSupplier<DJSocketSupplierConnect> Supplier
        {
            get { return m_logSupplier; }
        }

        public String LogAddress
        {
            get { return m_logAddress; }
        }

        public String AllCate
        {
            get { return m_allCate; }
        }

        public String AllLog
        {
            get { return m_allLog; }
        }

        public String EventName
        {
            get { return m_eventName; }
        }

        public DJLogPerformanceProcessor PerformanceProcessor
        {
            get { return m_performanceProcessor; }
        }

        public DJLogProcessor WriteProcessor
        {
            get { return m_writeProcessor; }
        }

        [Obsolete("待淘汰，.net6不支援MSMQ")]
        public DJLogMQProcessor MQProcessor
        {
            get { return m_mqProcessor; }
        }

        public LogHandler Log
        {
            get;
            set;
        }

        /// <summary>
        /// Returns 1 at once when already initialized, so repeated calls do not build the
        /// processors twice.
        /// </summary>
        public override int InitializeService()
        {
            XmlAttribute attr;

            XmlNode confNode = Config.ConfNode;

            if (IsInit == 1) return 1;

            FenroDex.Log("DJLogService Init By \r\n" + FenroDex.GetStackTrace());

            // allLog
            {
                // The "allLog" value is split on commas into category and log name; the current
                // fields are passed as defaults for each part.
                String mesg = FenroDex.GetDataValue(confNode, "allLog", ",", 0);
                String[] split = mesg.Split(',');

                m_allCate = FenroDex.GetDataValue(split[0], this.m_allCate);
                m_allLog = FenroDex.GetDataValue(split[1], this.m_allLog);
            }

            // error_exclude
            {
                String error_exclude = FenroDex.GetDataValue(confNode, "errorExclude", String.Empty);
                if (!String.IsNullOrEmpty(error_exclude))
                    m_errorExcludeRegex = new Regex(error_exclude, RegexOptions.Compiled);
            }

            // watchProcessor
            {
                // These settings are written into shared DJConstant static fields, so they reach
                // code outside this service as well.
                DJConstant.WATCHPROCESSOR = FenroDex.GetDataValueInt(confNode, "watchProcessor", DJConstant.WATCHPROCESSOR.ToString());
                DJConstant.WATCHPROCESSOR_FINISH_PERCENT = FenroDex.GetDataValueInt(confNode, "watchProcessorFinishPercent", DJConstant.WATCHPROCESSOR_FINISH_PERCENT.ToString());
                DJConstant.WATCHPROCESSORTIME = FenroDex.GetDataValueInt(confNode, "watchProcessorTime", DJConstant.WATCHPROCESSORTIME.ToString());
            }

            // logAddress
            {
                // With no configured address, the address from FenroDex.GetIpAddress is used; if
                // that returns null the address stays empty and the ADDRESS flag adds an empty
                // value.
                m_logAddress = FenroDex.GetDataValue(confNode, "logAddress", m_logAddress);

                if (String.IsNullOrEmpty(m_logAddress))
                {
                    IPAddress ipAddress = FenroDex.GetIpAddress();
                    if (ipAddress != null) m_logAddress = ipAddress.ToString();
                }
            }

            // logDir
            {
                attr = confNode.Attributes["logDir"];
                if (attr != null && attr.Value != String.Empty)
                {
                    String dir = attr.Value;
                    String path = Assembly.GetExecutingAssembly().CodeBase;
                    if (path.StartsWith("file:///")) path = path.Substring(8);
                    String baseDir = Path.GetDirectoryName(path);
                    dir = dir.Replace("{%BASE%}", baseDir);
                    m_writeProcessor = new DJLogProcessor();
                    m_writeProcessor.LogDir = dir;
                    String[] eventName = m_writeProcessor.LogDir.Split('\\');
                    m_eventName = eventName[eventName.Length - 1];
                }
                else
                {
                    // Checked only when "logDir" is absent or empty; the value is joined to the
                    // application start path with a backslash.
                    attr = confNode.Attributes["relativeLogDir"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor = new DJLogProcessor();

                        String baseDir = FenroDex.GetAppStartPath();
                        m_writeProcessor.LogDir = baseDir + "\\" + attr.Value;
                        String[] eventName = m_writeProcessor.LogDir.Split('\\');
                        m_eventName = eventName[eventName.Length - 1];
                    }
                }

                // Both directory attributes missing means no write processor, so the optional
                // attributes below are skipped and DaemonLogToFile writes no files.
                if (m_writeProcessor != null)
                {
                    attr = confNode.Attributes["subDir"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor.SubDir = attr.Value;
                    }

                    attr = confNode.Attributes["extension"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor.Extension = attr.Value;
                    }

                    attr = confNode.Attributes["createFileStreamType"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text, which aborts
                        // initialization at this point.
                        m_writeProcessor.CreateFileStreamType = Convert.ToInt32(attr.Value);
                    }

                    attr = confNode.Attributes["remainDate"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor.RemainDate = Convert.ToInt32(attr.Value);
                    }

                    attr = confNode.Attributes["cleanWeeks"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor.CleanWeeks = attr.Value;
                    }

                    attr = confNode.Attributes["dirtyCount"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor.DirtyCount = Convert.ToInt32(attr.Value);
                    }

                    attr = confNode.Attributes["flushSleep"];
                    if (attr != null && attr.Value != String.Empty)
                    {
                        m_writeProcessor.FlushSleep = Convert.ToInt32(attr.Value);
                    }

                    // The whole service node is passed as the processor's configuration before
                    // InitializeTask, so the task sees every attribute read above as well as any
                    // others on that node.
                    m_writeProcessor.Config.SetConfig(Config.ConfNode);
                    m_writeProcessor.InitializeTask();
                }
            }

            // Log MQProcessor
            {
                attr = confNode.Attributes["mq"];
                if (attr != null && attr.Value != String.Empty)
                {
                    m_mqProcessor = new DJLogMQProcessor();
                    m_mqProcessor.Config.SetConfig(confNode);
                    m_mqProcessor.InitializeTask();
                }
            }

            // socketSupplier
            {
                XmlNode supplierNode = confNode.SelectSingleNode("Supplier");
                if (supplierNode != null)
                {
                    // The order here matters: a missing "sendAliveTime" is written back into the
                    // node before SetConfig, so the supplier reads DJConstant.EVENT_ALIVE_TIMEOUT
                    // as its value.
                    m_filter = (byte)FenroDex.GetDataValueShort(supplierNode, "filter", "0");

                    String data = FenroDex.GetDataValue(supplierNode, "sendAliveTime", null);
                    if (String.IsNullOrEmpty(data))
                    {
                        FenroDex.SetAttribute(supplierNode, "sendAliveTime", DJConstant.EVENT_ALIVE_TIMEOUT.ToString());
                    }

                    m_logSupplier = new DJSocketPushSupplier<DJSocketSupplierConnect>();
                    m_logSupplier.Config.SetConfig(supplierNode);
                    m_logSupplier.InitializeService();
                }
            }

            // performanceProcessor
            {
                // A timeout of 0 or below, including the "0" default, leaves the performance
                // processor unbuilt; the PerformanceProcessor child node is passed on even when
                // SelectSingleNode finds none and returns null.
                int performTimeout = FenroDex.GetDataValueInt(confNode, "performance_timeout", "0");
                if (performTimeout > 0)
                {

                    XmlNode saveNode = confNode.SelectSingleNode("PerformanceProcessor");
                    m_performanceProcessor = new DJLogPerformanceProcessor();
                    m_performanceProcessor.PerformanceClrMemory = FenroDex.GetDataValue(confNode, "performance_clrMemory", "1");
                    m_performanceProcessor.TTimeout = performTimeout;
                    m_performanceProcessor.Config.SetConfig(saveNode);
                    m_performanceProcessor.InitializeTask();
                }
            }

            return base.InitializeService();
        }

        public override int StartService()
        {
            // Returns 1 at once when already started; the processors start before the socket
            // supplier, and the base service starts last.
            if (IsStart == 1) return 1;

            if (m_mqProcessor != null) m_mqProcessor.StartTask(1);
            if (m_performanceProcessor != null) m_performanceProcessor.StartTask(1);

            if (m_writeProcessor != null) m_writeProcessor.StartTask(1);

            if (m_logSupplier != null) m_logSupplier.StartService();

            return base.StartService();
        }

        public override int SuspendService(int value)
        {
            // Unlike start and finish there is no state check here, so every call is forwarded to
            // each part that exists.
            if (m_mqProcessor != null) m_mqProcessor.SuspendTask(value);
            if (m_writeProcessor != null) m_writeProcessor.SuspendTask(value);
            if (m_performanceProcessor != null) m_performanceProcessor.SuspendTask(value);

            if (m_logSupplier != null) m_logSupplier.SuspendService(value);

            return base.SuspendService(value);
        }

        public override int FinishService()
        {
            // Once shut down, later calls return 1 without finishing any part again.
            if (Shutdown == 1) return 1;

            if (m_mqProcessor != null) m_mqProcessor.FinishTask();
            if (m_writeProcessor != null) m_writeProcessor.FinishTask();
            if (m_performanceProcessor != null) m_performanceProcessor.FinishTask();

            if (m_logSupplier != null) m_logSupplier.FinishService();

            return base.FinishService();
        }

        /// <summary>
        /// Sends one record to every configured output and always returns 1; the socket output
        /// reads Prefix and Suffix, so GeneralLogInfo should have run on the record first.
        /// </summary>
        public int DaemonLogToFile(DJLogInfo logInfo)
        {
            int result = 1;

            bool isError = m_errorRegex.Match(logInfo.Mesg).Success;

            if (isError && m_errorExcludeRegex != null)
            {
                // Only a record already marked as an error is re-checked, and a match on the
                // exclusion pattern clears the flag.
                isError = m_errorExcludeRegex.Match(logInfo.Mesg).Success ? false : isError;
            }

            if (DJConstant.CONSOLERROR == 1 && isError)
            {
                Console.WriteLine(logInfo.Mesg);
            }

            if (m_writeProcessor != null)
            {
                if (logInfo.Mode == DJLogService.DJLIBRARYMODE)
                {
                    DJEventContent content = new DJEventContent();
                    content.Head.Mesg = String.Empty;
                    content.Head.Value = logInfo.Log;
                    content.Head.Type = logInfo.Type;
                    content.Obj = logInfo;

                    m_writeProcessor.SendMessageStream(content);
                }
                else
                {
                    // Both the category and the log name must differ from the combined stream's
                    // for a copy to be made there. Example: with "all"/"daemon", a mode 1 record
                    // for category "db" and log "sql" whose message holds "Error" yields four
                    // entries: all/daemon, error/all_daemon, db/sql and error/db_sql.
                    if (logInfo.Mode == 1 && (logInfo.Cate != m_allCate && logInfo.Log != m_allLog))
                    {
                        DJEventContent m_content = new DJEventContent();
                        m_content.Head.Mesg = m_allCate;
                        m_content.Head.Value = m_allLog;
                        m_content.Head.Type = logInfo.Type;
                        m_content.Obj = logInfo;

                        m_writeProcessor.SendMessageStream(m_content);

                        if (isError)
                        {
                            DJEventContent m_errorContent = new DJEventContent();

                            m_errorContent.Head.Mesg = "error";
                            m_errorContent.Head.Value = m_allCate + "_" + m_allLog;
                            m_errorContent.Head.Type = logInfo.Type;
                            m_errorContent.Obj = logInfo;

                            m_writeProcessor.SendMessageStream(m_errorContent);

                        }
                    }

                    // Mode 2 sends only error records to the combined stream, as an
                    // error/allCate_allLog entry; the record itself still goes to its own stream
                    // below.
                    if (logInfo.Mode == 2 && (logInfo.Cate != m_allCate && logInfo.Log != m_allLog))
                    {
                        if (isError)
                        {
                            DJEventContent m_errorContent = new DJEventContent();

                            m_errorContent.Head.Mesg = "error";
                            m_errorContent.Head.Value = m_allCate + "_" + m_allLog;
                            m_errorContent.Head.Type = logInfo.Type;
                            m_errorContent.Obj = logInfo;

                            m_writeProcessor.SendMessageStream(m_errorContent);
                        }
                    }

                    // Head.Mesg and Head.Value carry the category and log name; each record
                    // outside library mode reaches its own stream whatever its mode.
                    DJEventContent content = new DJEventContent();
                    content.Head.Mesg = logInfo.Cate;
                    content.Head.Value = logInfo.Log;
                    content.Head.Type = logInfo.Type;
                    content.Obj = logInfo;

                    m_writeProcessor.SendMessageStream(content);

                    if (isError)
                    {
                        DJEventContent m_errorContent = new DJEventContent();

                        m_errorContent.Head.Mesg = "error";
                        m_errorContent.Head.Value = logInfo.Cate + "_" + logInfo.Log;
                        m_errorContent.Head.Type = logInfo.Type;
                        m_errorContent.Obj = logInfo;

                        m_writeProcessor.SendMessageStream(m_errorContent);

                    }
                }
            }

            if (m_mqProcessor != null)
            {
                // The queue message carries event name "LOG" and the service's event name, with
                // the record itself as the payload.
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "LOG";
                content.Head.Value = m_eventName;
                content.Obj = logInfo;
                m_mqProcessor.SendMessage(content);
            }

            if (m_logSupplier != null)
            {
                // Prefix and Suffix are plain string concatenation, so null parts add nothing; a
                // record whose three parts are all empty is dropped in SendLogMessage.
                string logMesg = logInfo.Prefix + logInfo.Mesg + logInfo.Suffix;

                SendLogMessage(logInfo, m_eventName, isError, logMesg);
            }

            return (result);
        }

        private void SendLogMessage(DJLogInfo logInfo, String eventName, Boolean isError, String mesg)
        {
            if (!String.IsNullOrEmpty(mesg))
            {
                DJEventContent content = new DJEventContent();

                // The head comes from CreateEventHead with the configured filter byte, and its
                // cookie marks the message as an error or not from the same flag used for the file
                // output.
                content.Head = FenroDex.CreateEventHead(1, m_filter);
                content.Head.Cookie = isError ? DJConstant.EVENT_TYPE_LOG_COOKIE_ERROR : DJConstant.EVENT_TYPE_LOG_COOKIE_NONE;

                DJSocketEventPrefixInfo prefixInfo = new DJSocketEventPrefixInfo();
                prefixInfo.Mode = (logInfo.Mode).ToString();
                prefixInfo.EventName = eventName;
                prefixInfo.Cate = logInfo.Cate;
                prefixInfo.Log = logInfo.Log;
                prefixInfo.Type = (logInfo.Type).ToString();
                prefixInfo.Data = mesg;

                // Mode, event name, category, log, type and text go into a
                // DJSocketEventPrefixInfo, and FenroDex.GetSocketEventMessage turns it into the
                // head message.
                content.Head.Mesg = FenroDex.GetSocketEventMessage(prefixInfo);

                m_logSupplier.SendMessage(content);
            }
        }

        /// <summary>
        /// Writes the record's Prefix and Suffix from its Type flags; modes other than 0 and 1
        /// change nothing. Mode 0 wraps the text in an XML element named logName with the text in
        /// CDATA, and mode 1 gives a plain-text line.
        /// </summary>
        public void GeneralLogInfo(DJLogInfo logInfo, String logName, Int32 mode)
        {
            StringBuilder tempValue = new StringBuilder();
            if (mode == 0)
            {
                Int32 type = logInfo.Type;

                Int32 level = logInfo.Level;

                tempValue.Remove(0, tempValue.Length);

                // Example for mode 0 with type 3 (TIME | DATE) and level 2: the prefix reads
                // "<ServiceLog level='2' type='3' time='HH:mm:ss.fff' date='yyyy/MM/dd'
                // ><![CDATA[" with the current values filled in, and the suffix closes the CDATA
                // and element and ends with CRLF.
                tempValue.AppendFormat("<{0} level='{1}' type='{2}'", logName, level.ToString(), type.ToString());

                DateTime now = FenroDex.GetNow();

                if ((type & TIME) != 0)
                    tempValue.AppendFormat(" time='{0:HH:mm:ss.fff}'", now);

                if ((type & DATE) != 0)
                    tempValue.AppendFormat(" date='{0:yyyy/MM/dd}'", now);

                if ((type & ADDRESS) != 0)
                    tempValue.AppendFormat(" address='{0}'", m_logAddress);

                tempValue.AppendFormat(" " + "><![CDATA[");

                logInfo.Prefix = tempValue.ToString();

                tempValue.Remove(0, tempValue.Length);
                tempValue.AppendFormat("]]></{0}>{1}", logName, "\r\n");

                logInfo.Suffix = tempValue.ToString();
            }

            if (mode == 1)
            {
                Int32 type = logInfo.Type;

                // With NOANY set, mode 1 leaves Prefix and Suffix as they were, so any values set
                // earlier remain.
                if ((type & NOANY) == 0)
                {
                    tempValue.Remove(0, tempValue.Length);

                    DateTime now = FenroDex.GetNow();

                    if ((type & DATE) > 0)
                    {
                        // Example for type 3: the prefix becomes "yyyyMMdd HH:mm:ss " with the
                        // current date and time filled in, date first and each field zero-padded,
                        // and the suffix is just CRLF.
                        tempValue.AppendFormat("{0}{1:00}{2:00} ", now.Year.ToString(), now.Month, now.Day);
                    }

                    if ((type & TIME) > 0)
                    {
                        tempValue.AppendFormat("{0:00}:{1:00}:{2:00} ", now.Hour, now.Minute, now.Second);
                    }

                    if ((type & ADDRESS) > 0)
                    {
                        tempValue.AppendFormat("{0} ", m_logAddress);
                    }

                    logInfo.Prefix = tempValue.ToString();

                    tempValue.Remove(0, tempValue.Length);
                    tempValue.AppendFormat("{0}", "\r\n");

                    logInfo.Suffix = tempValue.ToString();
                }
            }
        }

        public int ServiceLog(DJLogInfo logInfo)
        {
            GeneralLogInfo(logInfo, DJLogService.SERVICELOGNAME, 0);
            DaemonLogToFile(logInfo);
            return (1);
        }

        public int DaemonLog(DJLogInfo logInfo)
        {
            return 1;
        }

        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // Monitor output of each configured part is nested inside one DJLogService element, in
            // the order queue, writer, performance, supplier.
            mesg.AppendFormat("<DJLogService logAddress='{0}' eventName='{1}'>", m_logAddress, m_eventName);

            if (m_mqProcessor != null)
            {
                m_mqProcessor.GetMonitorInfo(mesg, type);
            }

            if (m_writeProcessor != null)
            {
                m_writeProcessor.GetMonitorInfo(mesg, type);
            }

            if (m_performanceProcessor != null)
            {
                m_performanceProcessor.GetMonitorInfo(mesg, type);
            }

            if (m_logSupplier != null)
            {
                m_logSupplier.GetCommInfo(mesg, type);
            }

            mesg.AppendFormat("</DJLogService>");

            return 1;
        }

        #endregion

        #region ExceptionCountInfo

        /// <summary>
        /// Taken when the service object is created, in local time, and reported as logInitTime.
        /// </summary>
        private String m_initTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        /// <summary>
        /// Keyed by exception stack trace; each value holds per-message counts for that trace.
        /// </summary>
        private Hashtable m_exceptionCountInfos = new Hashtable();

        /// <summary>
        /// Any exception while building the XML is logged through FenroDex.LogException and the
        /// output may be left partial; the return value is 1 either way.
        /// </summary>
        public int GetExceptionCountInfo(StringBuilder mesg)
        {
            try
            {

                mesg.AppendFormat("<DJExceptionCountInfos logInitTime='{0}' exceptionCount='{1}' >", m_initTime, m_exceptionCountInfos.Count);
                // Hashtable enumeration order is unspecified, so entries do not come out in
                // insertion order.
                foreach (DictionaryEntry entry in m_exceptionCountInfos)
                {
                    DJExceptionCountInfo info = entry.Value as DJExceptionCountInfo;
                    info.GetExceptionCountInfo(mesg);
                }

                mesg.Append("</DJExceptionCountInfos >");

            }
            catch (Exception ex)
            {
                StringBuilder exMesg = new StringBuilder();
                exMesg.Append("DJLogService::GetExceptionCountInfo");
                FenroDex.LogException(exMesg, ex);
            }

            return 1;
        }

        public void SetExceptionCountInfo(Exception ex)
        {
            // An exception with no stack trace, such as one that was created but never thrown, is
            // not counted.
            if (!String.IsNullOrEmpty(ex.StackTrace))
            {
                if (m_exceptionCountInfos.ContainsKey(ex.StackTrace))
                {
                    DJExceptionCountInfo info = m_exceptionCountInfos[ex.StackTrace] as DJExceptionCountInfo;
                    info.UpdateInfo(ex);
                }
                else
                {
                    DJExceptionCountInfo info = new DJExceptionCountInfo();
                    info.UpdateInfo(ex);

                    m_exceptionCountInfos[ex.StackTrace] = info;
                }
            }
        }


        /// <summary>
        /// Counts of one stack trace's exceptions, grouped by message text.
        /// </summary>
        private class DJExceptionCountInfo
        {
            private class ErrorCountInfo
            {
                public String Message { get; set; }

                public DateTime ExceptionTime_First { get; set; }

                public DateTime ExceptionTime_Last { get; set; }

                public int Count { get; set; }
            };

            private String m_stackTrace;
            private Hashtable m_errorCounts = new Hashtable();

            public void UpdateInfo(Exception ex)
            {
                // The first non-empty stack trace is kept; later calls do not replace it.
                m_stackTrace = String.IsNullOrEmpty(m_stackTrace) ? ex.StackTrace : m_stackTrace;

                if (m_errorCounts.ContainsKey(ex.Message))
                {
                    ErrorCountInfo errorCountInfo = m_errorCounts[ex.Message] as ErrorCountInfo;
                    errorCountInfo.ExceptionTime_Last = DateTime.Now;
                    errorCountInfo.Count += 1;
                }
                else
                {
                    // At most 100 distinct messages are kept per trace; a new message beyond that
                    // is ignored, while messages already stored keep counting.
                    if (m_errorCounts.Count < 100)
                    {
                        ErrorCountInfo errorCountInfo = new ErrorCountInfo();
                        errorCountInfo.Message = ex.Message;
                        errorCountInfo.ExceptionTime_First = DateTime.Now;
                        errorCountInfo.ExceptionTime_Last = errorCountInfo.ExceptionTime_First;
                        errorCountInfo.Count = 1;
                        m_errorCounts[errorCountInfo.Message] = errorCountInfo;
                    }
                }
            }

            public void GetExceptionCountInfo(StringBuilder mesg)
            {
                mesg.AppendFormat("<DJExceptionCountInfo errorInfoCount='{0}' >", m_errorCounts.Count);
                // Stack trace and messages are XML-encoded so they cannot break the surrounding
                // markup; times use the yyyyMMdd-HHmmss.fff pattern.
                mesg.AppendFormat("<StackTrace>{0}</StackTrace>", FenroDex.XmlEncode(m_stackTrace));

                for (IDictionaryEnumerator iter = (IDictionaryEnumerator)m_errorCounts.GetEnumerator(); iter.MoveNext(); )
                {
                    ErrorCountInfo errorCountInfo = iter.Value as ErrorCountInfo;
                    mesg.AppendFormat("<ErrorInfo message='{0}' count='{1}' exceptionTime_first='{2}' exceptionTime_last='{3}'  />",
                                      FenroDex.XmlEncode(errorCountInfo.Message), errorCountInfo.Count,
                                      errorCountInfo.ExceptionTime_First.ToString("yyyyMMdd-HHmmss.fff"),
                                      errorCountInfo.ExceptionTime_Last.ToString("yyyyMMdd-HHmmss.fff"));
                }
                mesg.Append("</DJExceptionCountInfo>");
            }
        };
        #endregion

        public virtual void LogExceptionToOther(Exception ex, string errType, Dictionary<string, string> details)
        {
            
        }
    };
}

/*
 * Forwards log events to up to three MSMQ queues: one for messages matching an error pattern, one
 * for an alert pattern, and one for slow entries whose level is 100 or more. InitializeTask reads
 * the settings, builds the two patterns and opens each queue only when both its name and its
 * enabling setting are present. ProcessEvent routes LOG events to ProcessLOG, which tests each
 * message against every opened queue and sends a copy to each queue that matches. Per-queue
 * counters rise on each match and are reported by GetMonitorInfo. Observer notifications enter
 * through Update.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Management;
using DJEncryption;
using System.Messaging;

namespace ZentaVio
{
    [Obsolete("待淘汰，.net6不支援MSMQ")]
    public class DJLogMQProcessor : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Mode settings come from mq_error, mq_slow and mq_alert, each defaulting to 1. For error
        /// and alert, 1 selects the Error pattern and 2 the Exception pattern. For slow, only 1
        /// enables the queue.
        /// </summary>
        private int m_error = 0;
        private int m_slow = 0;
        private int m_alert = 0;

        /// <summary>
        /// These patterns decide whether a log message goes to the error or alert queue. Each stays
        /// null when no filter is configured and the mode is neither 1 nor 2, and that keeps its
        /// queue closed.
        /// </summary>
        private Regex m_errorRegex = null;
        private Regex m_alertRegex = null;

        /// <summary>
        /// These are the shared fallback patterns. They search for the word anywhere in the message
        /// and are case-sensitive, so Error matches "NullError" but not "error".
        /// </summary>
        private Regex m_filterRegex1 =
            new Regex(@"(Error)", RegexOptions.Compiled);

        private Regex m_filterRegex2 =
            new Regex(@"(Exception)", RegexOptions.Compiled);

        /// <summary>
        /// Each counter holds the number of messages that met its queue's condition. It is raised
        /// before Send, so a send that throws is still counted.
        /// </summary>
        private int m_errorCount = 0;
        private int m_slowCount = 0;
        private int m_alertCount = 0;

        /// <summary>
        /// These are optional labels for outgoing messages. When a label is empty, ProcessLOG uses
        /// the event head's Value instead.
        /// </summary>
        private string m_mqErrorLabel = string.Empty;
        private string m_mqSlowLabel = string.Empty;
        private string m_mqAlertLabel = string.Empty;

        /// <summary>
        /// These are the queue paths. Error and slow fall back to the mq base name plus a suffix.
        /// Alert has no fallback and opens only when mq_alert_name is set.
        /// </summary>
        private string m_mqErrorName = string.Empty;
        private string m_mqSlowName = string.Empty;
        private string m_mqAlertName = string.Empty;

        private string m_errorFilter = string.Empty;
        private string m_alertFilter = string.Empty;

        /// <summary>
        /// A queue is null when it is disabled or when opening failed. ProcessLOG skips any null
        /// queue.
        /// </summary>
        private MessageQueue m_mqError = null;
        private MessageQueue m_mqSlow = null;
        private MessageQueue m_mqAlert = null;

        #region IDJObserver 成員
        public string ObserverName { get; set; }
        /// <summary>
        /// Accepts every event, so each notification reaches Update.
        /// </summary>
        public bool Filter(DJEventHead head, System.Collections.Hashtable itemMap)
        {
            return true;
        }
        /// <summary>
        /// Converts the observed event to content and hands it to SendMessage.
        /// </summary>
        public void Update(DJEventHead head, System.Collections.Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            SendMessage(content);
        }
        #endregion

        /// <summary>
        /// Reads the settings, picks the patterns, derives the queue names and opens the queues.
        /// Returns the result of base.InitializeTask() when every open succeeds, and 0 when opening
        /// any queue throws.
        /// </summary>
        public override int InitializeTask()
        {
            int ret = 0;
            int success = 1;
            XmlNode node = Config.ConfNode;

            m_slow = FenroDex.GetDataValueInt(node, "mq_slow", "1");
            m_error = FenroDex.GetDataValueInt(node, "mq_error", "1");
            m_alert = FenroDex.GetDataValueInt(node, "mq_alert", "1");

            m_errorFilter = FenroDex.GetDataValue(node, "mq_error_filter", string.Empty, 0);
            m_alertFilter = FenroDex.GetDataValue(node, "mq_alert_filter", string.Empty, 0);
 
            // A configured filter overrides the numeric mode. It is wrapped in a group, so a
            // filter of Timeout|Deadlock becomes (Timeout|Deadlock) and matches either word.
            if (!string.IsNullOrEmpty(m_errorFilter))
            {
                m_errorRegex = new Regex("(" + m_errorFilter + ")", RegexOptions.Compiled);
            }
            else if (m_error == 1)
            {
                m_errorRegex = m_filterRegex1;
            }
            else if (m_error == 2)
            {
                m_errorRegex = m_filterRegex2;
            }

            if (!string.IsNullOrEmpty(m_alertFilter))
            {
                m_alertRegex = new Regex("(" + m_alertFilter + ")", RegexOptions.Compiled);
            }
            else if (m_alert == 1)
            {
                m_alertRegex = m_filterRegex1;
            }
            else if (m_alert == 2)
            {
                m_alertRegex = m_filterRegex2;
            }

            // This is the base queue name. With mq set to a path P and no explicit names, the
            // error queue becomes PError and the slow queue PSlow.
            string name = FenroDex.GetDataValue(node, "mq", string.Empty, 0);

            m_mqErrorName = FenroDex.GetDataValue(node, "mq_error_name", string.Empty, 0);
            m_mqSlowName  = FenroDex.GetDataValue(node, "mq_slow_name",  string.Empty, 0);
            m_mqAlertName = FenroDex.GetDataValue(node, "mq_alert_name", string.Empty, 0);

            m_mqErrorLabel = FenroDex.GetDataValue(node, "mq_error_label", string.Empty, 0);
            m_mqSlowLabel = FenroDex.GetDataValue(node, "mq_slow_label", string.Empty, 0);
            m_mqAlertLabel = FenroDex.GetDataValue(node, "mq_alert_label", string.Empty, 0);
 
            if (string.IsNullOrEmpty(m_mqErrorName) && !string.IsNullOrEmpty(name))
            {
                m_mqErrorName = string.Format("{0}Error", name);
            }

            if (string.IsNullOrEmpty(m_mqSlowName) && !string.IsNullOrEmpty(name))
            {
                m_mqSlowName = string.Format("{0}Slow", name);
            }

            // Each queue opens only when it has a name and its condition holds: a non-null pattern
            // for error and alert, or mode 1 for slow. Any existing queue is closed first, so a
            // repeated call does not leave the earlier handle open.
            try
            {
                if (!string.IsNullOrEmpty(m_mqErrorName))
                {
                    if (m_errorRegex != null)
                    {
                        if (m_mqError != null)
                        {
                            m_mqError.Close();
                            m_mqError = null;
                        }

                        m_mqError = new MessageQueue(m_mqErrorName);
                    }
                }

                if (!string.IsNullOrEmpty(m_mqSlowName))
                {
                    if (m_slow == 1)
                    {
                        if (m_mqSlow != null)
                        {
                            m_mqSlow.Close();
                            m_mqSlow = null;
                        }

                        m_mqSlow = new MessageQueue(m_mqSlowName);
                    }
                }

                if (!string.IsNullOrEmpty(m_mqAlertName))
                {
                    if (m_alertRegex != null)
                    {
                        if (m_mqAlert != null)
                        {
                            m_mqAlert.Close();
                            m_mqAlert = null;
                        }

                        m_mqAlert = new MessageQueue(m_mqAlertName);
                    }
                }
            }
            catch (Exception)
            {
                // If anything in the block throws, every queue opened so far is closed and nulled.
                // The processor then sends nothing, and base initialization is skipped.
                if (m_mqError != null)
                {
                    m_mqError.Close();
                    m_mqError = null;
                }

                if (m_mqSlow != null)
                {
                    m_mqSlow.Close();
                    m_mqSlow = null;
                }

                if (m_mqAlert != null)
                {
                    m_mqAlert.Close();
                    m_mqAlert = null;
                }

                success = 0;
            }

            // The base task is initialized only when every queue opened. Otherwise 0 is returned.
            ret = (success > 0) ? base.InitializeTask() : 0;
            return ret;
        }

        public override int FinishTask()
        {
            return base.FinishTask();
        }

        /// <summary>
        /// Writes this processor's attributes into an opening tag that is still open, then lets the
        /// base class append its own attributes before closing it. The order matters because the
        /// base output must land inside the opening tag.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJLogMQProcessor ");
            mesg.AppendFormat(" mq_error_name='{0}' mq_error='{1}' mq_error_count='{2}' mq_error_filter='{3}' ", m_mqErrorName, m_error, m_errorCount, m_errorFilter);
            mesg.AppendFormat(" mq_slow_name='{0}'  mq_slow='{1}'  mq_slow_count='{2}' ", m_mqSlowName, m_slow, m_slowCount);
            mesg.AppendFormat(" mq_alert_name='{0}' mq_alert='{1}' mq_alert_count='{2}' mq_alert_filter='{3}' ", m_mqAlertName, m_alert, m_alertCount, m_alertFilter);

            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(">");
            mesg.AppendFormat("</DJLogMQProcessor>");
            return 1;
        }

        /// <summary>
        /// Starts measurement slot 0 before each event, and ProcessEventAfter stops it, so event
        /// handling is timed.
        /// </summary>
        public override int ProcessEventBefore()
        {
            Measure.Start(0);
            return 1;
        }

        public override int ProcessEventAfter()
        {
            Measure.Stop(0);
            return 1;
        }

        /// <summary>
        /// Dispatches by event name. LOG goes to the queues, while GETOBJECTINFO and TIME go to
        /// their handlers. Any other name is ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, System.Collections.Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            string key = content.Head.EventName;

            switch (key)
            {
                case "LOG":
                    ProcessLOG(content);
                    break;

                case "GETOBJECTINFO":
                    ProcessGETOBJECTINFO(content.Head, FenroDex.GetDJEventItemMap(content));
                    break;

                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// Builds one body shared by all three queues: the log message, a newline, "MachineName: "
        /// with the host name, and a trailing newline. For message "Error X" on host H, the body is
        /// "Error X", newline, "MachineName: H", newline. A single entry can be sent to all three
        /// queues.
        /// </summary>
        private void ProcessLOG(DJEventContent content)
        {
            string key = content.Head.Value;
            DJLogInfo logInfo = content.Obj as DJLogInfo;

            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrEmpty(logInfo.Mesg))
            {
                builder.Append(logInfo.Mesg);
            }

            builder.AppendFormat("{0}MachineName: {1}{2}", Environment.NewLine, Environment.MachineName, Environment.NewLine);

            try
            {
                if (m_errorRegex != null)
                {
                    if (m_mqError != null)
                    {
                        // The pattern is tested against the raw message, not the body, so the
                        // appended machine name never causes a match.
                        Match match = m_errorRegex.Match(logInfo.Mesg);

                        if (match.Success)
                        {
                            m_errorCount++;

                            Message msg = new Message();
                            // Each message uses the ActiveX formatter and requests journaling. The
                            // label falls back to the head Value when no label is configured.
                            msg.Formatter = new ActiveXMessageFormatter();
                            msg.UseJournalQueue = true;
                            msg.Label = string.IsNullOrEmpty(m_mqErrorLabel) ? key : m_mqErrorLabel;
                            msg.Body = builder.ToString();

                            m_mqError.Send(msg);
                        }
                    }
                }

                if (m_alertRegex != null)
                {
                    if (m_mqAlert != null)
                    {
                        Match match = m_alertRegex.Match(logInfo.Mesg);

                        if (match.Success)
                        {
                            m_alertCount++;

                            Message msg = new Message();
                            msg.Formatter = new ActiveXMessageFormatter();
                            msg.UseJournalQueue = true;
                            msg.Label = string.IsNullOrEmpty(m_mqAlertLabel) ? key : m_mqAlertLabel;
                            msg.Body = builder.ToString();

                            m_mqAlert.Send(msg);
                        }
                    }
                }

                // Slow entries are chosen by level, not by text. A level of 100 or more qualifies,
                // so 99 is skipped and 100 is sent.
                if (m_slow == 1)
                {
                    if (m_mqSlow != null)
                    {
                        if (logInfo.Level >= 100)
                        {
                            m_slowCount++;

                            Message msg = new Message();
                            msg.Formatter = new ActiveXMessageFormatter();
                            msg.UseJournalQueue = true;
                            msg.Label = string.IsNullOrEmpty(m_mqSlowLabel) ? key : m_mqSlowLabel;
                            msg.Body = builder.ToString();

                            m_mqSlow.Send(msg);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failed send sets Status to 0 and skips the remaining queues, because the sends
                // run in the order error, alert, slow.
                Status = 0;
            }
        }
    }
}

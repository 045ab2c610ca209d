/*
 * Writes event payloads as fixed-size records to a remote data queue through the cwbCO and cwbDQ
 * calls of DJIBMDataQueueAPI. InitializeTask reads its XML settings and releases earlier handles
 * through Clean. It then creates the native handles in dependency order: error handle, attribute
 * and data objects bound to a shared record buffer, and a system object with credentials. After
 * that it connects and opens the queue, stopping at the first failing call. ProcessEvent passes
 * MESSAGE events to ProcessMESSAGE, which copies each payload into the shared buffer and writes
 * it, so a successful InitializeTask must come before any write. FinishService calls Clean to
 * release the handles, and GenLog and ReportError collect per-call status text that callers then
 * send to the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace ZentaVio.Business
{
    /// <summary>
    /// Implements IDJService by forwarding the service calls to the task methods inherited from
    /// DJEventAgendaProcessor.
    /// </summary>
    public class DJIBMDataQueueAPISupplier : DJEventAgendaProcessor, IDJService
    {
        #region Fields

        /// <summary>
        /// Number of bytes sent per queue record; every payload is truncated or zero-padded to this
        /// length.
        /// </summary>
        private int m_recordSize = 512;
        /// <summary>
        /// Read from configuration and only echoed back by GetCommInfo.
        /// </summary>
        private string m_dqType = string.Empty;
        private string m_sysName = string.Empty;
        private string m_userName = string.Empty;
        private string m_password = string.Empty;
        private string m_libName = string.Empty;
        private string m_queueName = string.Empty;
        private string m_ssl = string.Empty;
        private string m_promptMode = string.Empty;
        /// <summary>
        /// Queue description, and with m_queueOrder and m_queueLength below, values read after the
        /// queue is opened; they are kept only for GetCommInfo and stay empty or 0 when a read
        /// fails.
        /// </summary>
        private string m_queueDesc = string.Empty;
        /// <summary>
        /// Shared record buffer, allocated at 524288 bytes and registered with the data object
        /// through cwbDQ_SetDataAddr; ProcessMESSAGE fills its first m_recordSize bytes before each
        /// write, so it must stay the same array while m_dataHandle exists.
        /// </summary>
        private byte[] m_recordBuffer;
        /// <summary>
        /// 0 turns on data conversion on the data object; any other value leaves it off.
        /// </summary>
        private int m_mode = 0;
        private int m_id = 0;
        private UInt16 m_queueOrder = 0;
        private UInt64 m_queueLength = 0;
        /// <summary>
        /// Native handles, where IntPtr.Zero means not created. InitializeTask creates only handles
        /// that are still zero, and Clean releases only non-zero ones and resets them, so both can
        /// run more than once.
        /// </summary>
        private IntPtr m_sysHandle = IntPtr.Zero;
        private IntPtr m_queueHandle = IntPtr.Zero;
        private IntPtr m_errHandle = IntPtr.Zero;
        private IntPtr m_queueAttrHandle = IntPtr.Zero;
        private IntPtr m_dataHandle = IntPtr.Zero;

        #endregion Fields

        #region Properties

        DJEventProcessor m_processor;
        public DJEventProcessor Processor
        {
            get { return m_processor; }
            set { m_processor = value; }
        }

        /// <summary>
        /// 服务名
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 初始化服务
        /// </summary>
        /// <returns></returns>
        public virtual int InitializeService()
        {
            // Returns 1 when the queue was opened and 0 otherwise, as InitializeTask does.
            return InitializeTask();
        }

        /// <summary>
        /// 初始化处理
        /// </summary>
        /// <returns></returns>
        public override int InitializeTask()
        {
            // Stays 0 unless every native step succeeds.
            int ret = 0;
            // Each step below runs only while retApi is CWB_OK, so the first failing call skips
            // all later ones and its code decides the outcome.
            UInt32 retApi = DJIBMDataQueueAPI.CWB_OK;
            StringBuilder sbMesg = new StringBuilder();
            try
            {
                // Releases any handles left from an earlier initialization, so a re-initialization
                // rebuilds them with the new settings.
                Clean();

                XmlNode node = this.Config.ConfNode;

                m_dqType = FenroDex.GetDataValue(node, "dqType", string.Empty, 0);
                m_mode = FenroDex.GetDataValueInt(node, "mode", "0");
                // The current field value is the default, so the previous setting (512 on first
                // use) applies when recordSize is absent.
                m_recordSize = FenroDex.GetDataValueInt(node, "recordSize", m_recordSize.ToString());
                m_id = FenroDex.GetDataValueInt(node, "id", "0");

                m_sysName = FenroDex.GetDataValue(node, "sysName", string.Empty, 0);
                m_userName = FenroDex.GetDataValue(node, "userName", string.Empty, 0);
                m_password = FenroDex.GetDataValue(node, "password", string.Empty, 0);
                m_libName = FenroDex.GetDataValue(node, "libName", string.Empty, 0);
                m_queueName = FenroDex.GetDataValue(node, "queueName", string.Empty, 0);
                m_ssl = FenroDex.GetDataValue(node, "ssl", string.Empty, 0);
                m_promptMode = FenroDex.GetDataValue(node, "promptMode", string.Empty, 0);


                // The error handle is created first because Connect, OpenEx, Write and Disconnect
                // all receive it, and ReportError reads the collected messages from it.
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_errHandle == IntPtr.Zero)
                {
                    retApi = DJIBMDataQueueAPI.cwbSV_CreateErrHandle(ref m_errHandle);
                    GenLog(sbMesg, false, retApi, "InitializeTask() Err Handle");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_queueAttrHandle == IntPtr.Zero)
                {
                    // Its result is not tracked in retApi; a zero handle only skips the attribute
                    // reads further down.
                    m_queueAttrHandle = DJIBMDataQueueAPI.cwbDQ_CreateAttr();
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_dataHandle == IntPtr.Zero)
                {
                    // The data object reads record bytes from this array with m_recordSize as the
                    // length, so a write later only fills the array and calls cwbDQ_Write.
                    m_recordBuffer = new byte[524288];
                    m_dataHandle = DJIBMDataQueueAPI.cwbDQ_CreateData();
                    retApi = DJIBMDataQueueAPI.cwbDQ_SetDataAddr(m_dataHandle, m_recordBuffer, (UInt64)m_recordSize);
                    GenLog(sbMesg, false, retApi, "InitializeTask() Set Data Addr");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_dataHandle != IntPtr.Zero)
                {
                    if (m_mode == 0)
                    {
                        retApi = DJIBMDataQueueAPI.cwbDQ_SetConvert(m_dataHandle, DJIBMDataQueueAPI.CWB_TRUE);
                        GenLog(sbMesg, false, retApi, "InitializeTask() Set Convert");
                    }
                }
                // The system object carries the target name and the optional user, password,
                // secure-sockets and prompt-mode settings below, and each optional setting is
                // applied only when its configuration value is non-empty.
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_sysHandle == IntPtr.Zero)
                {
                    retApi = DJIBMDataQueueAPI.cwbCO_CreateSystem(m_sysName, ref m_sysHandle);
                    GenLog(sbMesg, false, retApi, "InitializeTask() System Handle");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && !string.IsNullOrEmpty(m_userName))
                {
                    retApi = DJIBMDataQueueAPI.cwbCO_SetUserIDEx(m_sysHandle, m_userName);
                    GenLog(sbMesg, false, retApi, "InitializeTask() Set User Id");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && !string.IsNullOrEmpty(m_password))
                {
                    retApi = DJIBMDataQueueAPI.cwbCO_SetPassword(m_sysHandle, m_password);
                    GenLog(sbMesg, false, retApi, "InitializeTask() Set Password");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && !string.IsNullOrEmpty(m_ssl))
                {
                    retApi = DJIBMDataQueueAPI.cwbCO_UseSecureSockets(m_sysHandle, (UInt64)FenroDex.GetDataValueInt(m_ssl, "0"));
                    GenLog(sbMesg, false, retApi, "InitializeTask() Set SSL");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && !string.IsNullOrEmpty(m_promptMode))
                {
                    retApi = DJIBMDataQueueAPI.cwbCO_SetPromptMode(m_sysHandle, (UInt64)FenroDex.GetDataValueInt(m_promptMode, "0"));
                    GenLog(sbMesg, false, retApi, "InitializeTask() PromptMode");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK)
                {
                    // Connects the data queue service whenever earlier steps succeeded, even when
                    // m_sysHandle already existed.
                    retApi = DJIBMDataQueueAPI.cwbCO_Connect(m_sysHandle, DJIBMDataQueueAPI.CWBCO_SERVICE_DATAQUEUES, m_errHandle);
                    GenLog(sbMesg, false, retApi, "InitializeTask() Connect");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_queueHandle == IntPtr.Zero)
                {
                    // Opens the queue named by queueName in library libName; the resulting handle
                    // is the target of every cwbDQ_Write.
                    retApi = DJIBMDataQueueAPI.cwbDQ_OpenEx(m_sysHandle, m_queueName, m_libName, ref m_queueHandle, m_errHandle);
                    GenLog(sbMesg, false, retApi, "InitializeTask() OPen Queue");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK && m_queueAttrHandle != IntPtr.Zero)
                {
                    // Each of the three reads overwrites retApi, so only the last one, the maximum
                    // record length, decides whether the task counts as initialized; failed reads
                    // store empty text or 0.
                    StringBuilder desc = new StringBuilder(128);
                    retApi = DJIBMDataQueueAPI.cwbDQ_GetDesc(m_queueAttrHandle, desc);
                    m_queueDesc = (retApi == DJIBMDataQueueAPI.CWB_OK) ? desc.ToString() : string.Empty;
                    GenLog(sbMesg, false, retApi, "InitializeTask() Queue Desc");
                    UInt16 queueOrder = 0;
                    retApi = DJIBMDataQueueAPI.cwbDQ_GetOrder(m_queueAttrHandle, ref queueOrder);
                    m_queueOrder = (retApi == DJIBMDataQueueAPI.CWB_OK) ? queueOrder : (ushort)0;
                    GenLog(sbMesg, false, retApi, "InitializeTask() Queue Order");
                    UInt64 queueLength = 0;
                    retApi = DJIBMDataQueueAPI.cwbDQ_GetMaxRecLen(m_queueAttrHandle, ref queueLength);
                    m_queueLength = (UInt64)((retApi == DJIBMDataQueueAPI.CWB_OK) ? queueLength : 0);
                    GenLog(sbMesg, false, retApi, "InitializeTask() Queue Length");
                }
                if (retApi == DJIBMDataQueueAPI.CWB_OK)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJIBMDataQueueWriterAPI::InitializeTask() OK");
                    FenroDex.Log(mesg, 10);
                    // The base task is initialized only after the queue is ready, and only then
                    // does the method return 1.
                    base.InitializeTask();
                    ret = 1;
                }
                else
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJIBMDataQueueWriterAPI::InitializeTask() Error");
                    FenroDex.Log(mesg, 10);
                }
            }
            catch (Exception e)
            {
                // Handles are only forgotten here, not released, and the method returns 0.
                m_queueHandle = IntPtr.Zero;
                m_queueAttrHandle = IntPtr.Zero;
                m_sysHandle = IntPtr.Zero;
                m_errHandle = IntPtr.Zero;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJIBMDataQueueWriterAPI::InitializeTask() Error");
                FenroDex.LogException(mesg, e, 10);
            }
            // The step log built by GenLog is written whether initialization succeeded, failed or
            // threw.
            FenroDex.Log(sbMesg, 10);

            return ret;
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        public virtual int StartService()
        {
            // Starts the task with argument 1 and returns what StartTask returns.
            return StartTask(1);
        }

        /// <summary>
        /// 暂停服务
        /// </summary>
        public virtual int SuspendService(int value)
        {
            return SuspendTask(value);
        }

        /// <summary>
        /// 完成服务
        /// </summary>
        public virtual int FinishService()
        {
            // Native handles are released before the base task is finished, and the method returns
            // 1 whatever either step does.
            Clean();
            FinishTask();
            return 1;
        }

        /// <summary>
        /// 获得通讯信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            // Appends one self-closing XML-style element, with the base monitor attributes from
            // GetMonitorInfo right after the element name.
            mesg.AppendFormat("<DJIBMDataQueueWriterAPI ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" dqType='{0}' ", m_dqType);
            mesg.AppendFormat(" mode='{0}' ", m_mode);
            mesg.AppendFormat(" recordSize='{0}' ", m_recordSize);
            mesg.AppendFormat(" id='{0}' ", m_id);

            mesg.AppendFormat(" sysName='{0}' ", m_sysName);
            mesg.AppendFormat(" userName='{0}' ", m_userName);
            // The password is shown as six asterisks when set and as an empty value otherwise.
            mesg.AppendFormat(" password='{0}' ", string.IsNullOrEmpty(m_password) ? string.Empty : "******");
            mesg.AppendFormat(" libName='{0}' ", m_libName);
            mesg.AppendFormat(" queueName='{0}' ", m_queueName);
            mesg.AppendFormat(" ssl='{0}' ", m_ssl);
            mesg.AppendFormat(" promptMode='{0}' ", m_promptMode);

            // These three values come from the reads at the end of InitializeTask.
            mesg.AppendFormat(" queueDesc='{0}' ", m_queueDesc);
            mesg.AppendFormat(" queueOrder='{0}' ", m_queueOrder);
            mesg.AppendFormat(" queuelength='{0}' ", m_queueLength);
            mesg.AppendFormat(" />");

            return 1;
        }

        #endregion Properties

        #region EventProcessor

        /// <summary>
        /// 监听事件
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            switch (head.EventName)
            {
                // A MESSAGE event whose write did not return 1 sets Status to 0, and a successful
                // one leaves Status unchanged; payload types other than NORMAL and BINARY also
                // return 0, so they reset Status too.
                case DJEventName.MESSAGE:
                    {
                        int ret = ProcessMESSAGE(head, itemMap);
                        if (ret == 0)
                        {
                            Status = 0;
                        }
                    }
                    break;
                case DJEventName.TIME:
                    {
                        ProcessTIME(head, itemMap);
                    }
                    break;
                case DJEventName.CHANGERUNNING:
                    {
                        ProcessCHANGERUNNING(head, itemMap);
                    }
                    break;
                // Events other than MESSAGE, TIME and CHANGERUNNING are ignored.
                default:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// 处理信息
        /// </summary>
        public int ProcessMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            // Returns 1 only when cwbDQ_Write reports CWB_OK, and 0 for a failed write, an
            // unhandled payload type or an exception.
            int ret = 0;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            UInt32 retApi = DJIBMDataQueueAPI.CWB_OK;
            StringBuilder sbMesg = new StringBuilder();
            try
            {
                string dqType = string.Empty;
                switch (content.Head.Type)
                {
                    case DJEventType.NORMAL:
                        {
                            string mesg = content.Head.Mesg;
                            byte[] buffer = DJIBMDataQueueAPI.ENCODING.GetBytes(mesg);
                            // With m_recordSize 512, a message encoding to 600 bytes gives len 512
                            // and the last 88 bytes are dropped, while one encoding to 100 bytes
                            // gives len 100 and bytes 100 to 511 stay zero.
                            int len = Math.Min(buffer.Length, m_recordSize);
                            // The buffer is reused by every write, so clearing it removes the tail
                            // of a previous, longer record.
                            Array.Clear(m_recordBuffer, 0, m_recordSize);
                            Array.Copy(buffer, m_recordBuffer, len);
                            // No buffer is passed, because the data object set up in
                            // InitializeTask reads the record straight from m_recordBuffer.
                            retApi = DJIBMDataQueueAPI.cwbDQ_Write(m_queueHandle, m_dataHandle, DJIBMDataQueueAPI.CWB_TRUE, m_errHandle);
                            GenLog(sbMesg, true, retApi, "ProcessMESSAGE() Write");
                            if (retApi == DJIBMDataQueueAPI.CWB_OK)
                            {
                                ret = 1;
                            }
                            // LogSend receives the truncated text bytes whether or not the write
                            // succeeded.
                            buffer = new byte[len];
                            Array.Copy(m_recordBuffer, 0, buffer, 0, len);
                            LogSend(buffer);
                        }
                        break;
                    case DJEventType.BINARY:
                        {
                            // The payload is taken from content.Obj as a byte array and follows
                            // the same truncate-and-pad rule as text.
                            byte[] buffer = content.Obj as byte[];
                            int len = Math.Min(buffer.Length, m_recordSize);
                            Array.Clear(m_recordBuffer, 0, m_recordSize);
                            Array.Copy(buffer, m_recordBuffer, len);
                            retApi = DJIBMDataQueueAPI.cwbDQ_Write(m_queueHandle, m_dataHandle, DJIBMDataQueueAPI.CWB_TRUE, m_errHandle);
                            GenLog(sbMesg, true, retApi, "ProcessMESSAGE() Write");
                            if (retApi == DJIBMDataQueueAPI.CWB_OK)
                            {
                                ret = 1;
                            }
                            // For binary messages the whole record, padding included, is
                            // logged.
                            buffer = new byte[m_recordSize];
                            Array.Copy(m_recordBuffer, 0, buffer, 0, m_recordSize);
                            LogSend(buffer);

                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJIBMDataQueueWriterAPI::ProcessMESSAGE() Error {0}", e.Message);
                FenroDex.LogException(mesg, e, 10);
            }

            // GenLog is called with onlyError true here, so only failures add text and successful
            // writes leave no log entry.
            if (sbMesg.Length > 0)
            {
                FenroDex.Log(sbMesg, 10);
            }

            return ret;
        }

        /// <summary>
        /// Releases handles in reverse order of creation: data object, queue, attributes, then the
        /// system connection, with the error handle last because Disconnect still reports into it.
        /// </summary>
        private void Clean()
        {
            StringBuilder sbMesg = new StringBuilder();
            try
            {
                UInt32 retApi = DJIBMDataQueueAPI.CWB_OK;
                if (m_dataHandle != IntPtr.Zero)
                {
                    retApi = DJIBMDataQueueAPI.cwbDQ_DeleteData(m_dataHandle);
                    GenLog(sbMesg, false, retApi, "Clean() Delete Data");
                    m_dataHandle = IntPtr.Zero;
                }
                if (m_queueHandle != IntPtr.Zero)
                {
                    retApi = DJIBMDataQueueAPI.cwbDQ_Close(m_queueHandle);
                    GenLog(sbMesg, false, retApi, "Clean() Queue Close");
                    m_queueHandle = IntPtr.Zero;
                }
                if (m_queueAttrHandle != IntPtr.Zero)
                {
                    retApi = DJIBMDataQueueAPI.cwbDQ_DeleteAttr(m_queueAttrHandle);
                    GenLog(sbMesg, false, retApi, "Clean() Delete Attribute");
                    m_queueAttrHandle = IntPtr.Zero;
                }
                if (m_sysHandle != IntPtr.Zero)
                {
                    UInt64 iIsConnected = 0;
                    DJIBMDataQueueAPI.cwbCO_IsConnected(m_sysHandle, DJIBMDataQueueAPI.CWBCO_SERVICE_DATAQUEUES, ref iIsConnected);
                    // Disconnect is tried only when the data queue service reports as connected,
                    // so a system object that was never connected is simply deleted.
                    if (iIsConnected != 0)
                    {
                        retApi = DJIBMDataQueueAPI.cwbCO_Disconnect(m_sysHandle, DJIBMDataQueueAPI.CWBCO_SERVICE_DATAQUEUES, m_errHandle);
                        GenLog(sbMesg, false, retApi, "Clean() Disconnect");
                    }
                    DJIBMDataQueueAPI.cwbCO_DeleteSystem(m_sysHandle);
                    GenLog(sbMesg, false, retApi, "Clean() Delete System");
                    m_sysHandle = IntPtr.Zero;
                }
                if (m_errHandle != IntPtr.Zero)
                {
                    retApi = DJIBMDataQueueAPI.cwbSV_DeleteErrHandle(m_errHandle);
                    GenLog(sbMesg, false, retApi, "Clean() Err Handle");
                    m_errHandle = IntPtr.Zero;
                }
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJIBMDataQueueWriterAPI::Clean() OK");
                FenroDex.Log(mesg, 10);
            }
            catch (Exception e)
            {
                // After an exception every handle is set to zero, so a later InitializeTask
                // creates new ones.
                m_dataHandle = IntPtr.Zero;
                m_queueHandle = IntPtr.Zero;
                m_queueAttrHandle = IntPtr.Zero;
                m_sysHandle = IntPtr.Zero;
                m_errHandle = IntPtr.Zero;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJIBMDataQueueWriterAPI::Clean() Error");
                FenroDex.LogException(mesg, e, 10);
            }
            FenroDex.Log(sbMesg, 10);
        }

        /// <summary>
        /// 获得日志
        /// </summary>
        public void GenLog(StringBuilder sb, bool onlyError, UInt32 result, string api)
        {
            // With onlyError true a CWB_OK result adds nothing, and with false it adds an OK line;
            // any other result adds an Error line with the numeric code.
            if (result == DJIBMDataQueueAPI.CWB_OK)
            {
                if (!onlyError)
                {
                    sb.AppendFormat("DJIBMDataQueueWriterAPI::{0} OK \r\n", api, result);
                }
            }
            else
            {
                sb.AppendFormat("DJIBMDataQueueWriterAPI::{0} Error ({1}) \r\n", api, result);
                // For codes other than DQERR_EXCEPTION, the messages held by the error handle are
                // appended as well.
                if (result != DJIBMDataQueueAPI.DQERR_EXCEPTION)
                {
                    ReportError(sb);
                }
            }
        }

        public void ReportError(StringBuilder sb)
        {
            // Error texts are indexed from 1 to the count inclusive; with a count of 3 the loop
            // fetches indexes 1, 2 and 3 and appends one line each.
            UInt64 iErrCount = 0;
            DJIBMDataQueueAPI.cwbSV_GetErrCount(m_errHandle, ref iErrCount);
            if (iErrCount != 0)
            {
                int errMsgLen = 1024;   // cwbSV_GetErrText has restriction of 1024 bytes synchronous error.
                StringBuilder errMsgBuf = new StringBuilder(errMsgLen);
                for (UInt64 i = 1; i <= iErrCount; ++i)
                {
                    UInt64 retLen = 0;
                    // The same builder is reused, so it is emptied before each fetch.
                    errMsgBuf.Remove(0, errMsgBuf.Length);
                    DJIBMDataQueueAPI.cwbSV_GetErrTextIndexed(m_errHandle, i, errMsgBuf, (UInt64)errMsgLen, ref retLen);
                    sb.AppendFormat("{0}\r\n", errMsgBuf.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a log line as bytes: the current time and a space, then the record bytes, then a
        /// line break. The array is sized for the time text plus m_recordSize plus 2, so a shorter
        /// record leaves zero bytes at the end. With a 20-byte time text, m_recordSize 512 and a
        /// 100-byte record, bytes 0 to 19 hold the time and 20 to 119 the record, followed by the
        /// line break, and the rest stay zero.
        /// </summary>
        public byte[] GetSendLog(byte[] buffer)
        {
            byte[] ret = new byte[0];
            string sTime = string.Format("{0} ", FenroDex.GetCurrentTime(0));
            byte[] sTimeBuffer = DJIBMDataQueueAPI.ENCODING.GetBytes(sTime);
            byte[] sBuffer = new byte[sTimeBuffer.Length + m_recordSize + 2];
            int offset = 0;
            int len = 0;
            len = sTimeBuffer.Length;
            Array.Copy(sTimeBuffer, 0, sBuffer, offset, len);
            offset += len;
            sTimeBuffer = buffer;
            len = buffer.Length;
            Array.Copy(sTimeBuffer, 0, sBuffer, offset, len);
            offset += len;
            sTimeBuffer = DJIBMDataQueueAPI.ENCODING.GetBytes("\r\n");
            len = sTimeBuffer.Length;
            Array.Copy(sTimeBuffer, 0, sBuffer, offset, len);
            offset += len;

            ret = sBuffer;

            return ret;
        }

        /// <summary>
        /// Empty hook called after every record write with the record bytes, whatever the write
        /// result; derived classes can override it.
        /// </summary>
        public virtual void LogSend(byte[] buffer)
        {

        }
        #endregion EventProcessor
    }
}

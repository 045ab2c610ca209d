/*
 * Reads records from an IBM i data queue through the native cwb client calls and forwards each one
 * as a MESSAGE event to the event processor. InitializeTask reads connection settings from the
 * configuration node and releases earlier handles through Clean. It then creates the error,
 * attribute, system, queue and data handles in that order, each step gated on the one before it.
 * Each ServiceTask call runs one ExecuteJob: a timed read into the buffer registered with the data
 * handle, after which m_recordSize bytes are copied out and sent on. The handle fields are state
 * shared by these methods, and FinishService releases them through Clean.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;
using System.Collections;

namespace ZentaVio.Business
{
    public class DJIBMDataQueueAPISource : DJEventAgendaSource, IDJService
    {
        #region VAR
        /// <summary>
        /// Read timeout handed to cwbDQ_Read on every read; the configuration key receiveTimeout
        /// replaces this default of 10.
        /// </summary>
        private int m_receiveTimeout = 10;
        /// <summary>
        /// Number of bytes registered with the data handle and copied out of every read, whatever
        /// the real message length; the configuration key recordSize replaces this default of 512.
        /// </summary>
        private int m_recordSize = 512;

        private String m_dqType = String.Empty;
        private String m_sysName = String.Empty;
        private String m_userName = String.Empty;
        private String m_password = String.Empty;
        private String m_libName = String.Empty;
        private String m_queueName = String.Empty;
        private String m_ssl = String.Empty;
        private String m_promptMode = String.Empty;

        /// <summary>
        /// Mode 0 turns on conversion in the data handle and sends events with Kind 1 and the raw
        /// bytes. Any other value leaves conversion off and sends Kind 2 with the bytes passed
        /// through EBCDIC_2_ASCII.
        /// </summary>
        private int m_mode;
        private int m_id;
        private ushort m_queueOrder;
        private UInt64 m_queueLength;
        private String m_queueDesc = String.Empty;
        /// <summary>
        /// Receive area passed to cwbDQ_SetDataAddr; ExecuteJob reads each record's bytes from here
        /// after cwbDQ_Read.
        /// </summary>
        private byte[] m_recordBuffer;
        /// <summary>
        /// Native handles, zero when not held. InitializeTask only creates a handle whose field is
        /// still zero, and Clean frees each non-zero one and sets it back to zero.
        /// </summary>
        IntPtr m_sysHandle = IntPtr.Zero;
        IntPtr m_queueHandle = IntPtr.Zero;
        IntPtr m_errHandle = IntPtr.Zero;
        IntPtr m_queueAttrHandle = IntPtr.Zero;
        IntPtr m_dataHandle = IntPtr.Zero;
        #endregion

        #region EVENT
        /// <summary>
        /// Receives every event that ExecuteJob builds. If it is not set, the first successful read
        /// throws inside ExecuteJob, is logged there, and that call returns 0.
        /// </summary>
        private DJEventProcessor m_processor;
        public DJEventProcessor Processor
        {
            get { return m_processor; }
            set { m_processor = value; }
        }
        #endregion

        /********************** Service Config *************************/
        public String ServiceName { get; set; }

        #region Service
        public virtual int InitializeService()
        {
            return this.InitializeTask();
        }
        /// <summary>
        /// Returns 1 only when every gated step ends in CWB_OK, and in that case calls
        /// base.InitializeTask as well; otherwise it returns 0. The log text gathered in sb is
        /// written at the end in every case.
        /// </summary>
        public override int InitializeTask()
        {
            Int32 returnCode = 0;
            UInt32 result = DJIBMDataQueueAPI.CWB_OK;
            StringBuilder sb = new StringBuilder();
            try
            {
                // Frees handles left from a previous run, so a repeated initialize starts from a
                // fresh connection and does not reuse stale handles.
                Clean();

                XmlNode conf = Config.ConfNode;
                m_dqType = FenroDex.GetDataValue(conf, "dqType", String.Empty);
                // Numeric settings are parsed with string defaults, so a missing key gives mode 0,
                // id 0, and the current record size and timeout.
                m_mode = FenroDex.GetDataValueInt(conf, "mode", "0");
                m_recordSize = FenroDex.GetDataValueInt(conf, "recordSize", m_recordSize.ToString());
                m_receiveTimeout = FenroDex.GetDataValueInt(conf, "receiveTimeout", m_receiveTimeout.ToString());
                m_id = FenroDex.GetDataValueInt(conf, "id", "0");

                m_sysName = FenroDex.GetDataValue(conf, "sysName", String.Empty);
                m_userName = FenroDex.GetDataValue(conf, "userName", String.Empty);
                m_password = FenroDex.GetDataValue(conf, "password", String.Empty);
                m_libName = FenroDex.GetDataValue(conf, "libName", String.Empty);
                m_queueName = FenroDex.GetDataValue(conf, "queueName", String.Empty);
                m_ssl = FenroDex.GetDataValue(conf, "ssl", String.Empty);
                m_promptMode = FenroDex.GetDataValue(conf, "promptMode", String.Empty);

                // Each step runs only while result is still CWB_OK, so the first failure skips
                // everything after it. The failure is logged and returnCode stays 0.
                if (result == DJIBMDataQueueAPI.CWB_OK && m_errHandle == IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbSV_CreateErrHandle(ref m_errHandle);
                    GenLog(sb, false, result, "InitializeTask() Err Handle");
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && m_queueAttrHandle == IntPtr.Zero)
                {
                    m_queueAttrHandle = DJIBMDataQueueAPI.cwbDQ_CreateAttr();
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && m_sysHandle == IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbCO_CreateSystem(m_sysName, ref m_sysHandle);
                    GenLog(sb, false, result, "InitializeTask() System Handle");
                }

                // User ID, password, SSL and prompt mode are only applied when their setting is
                // non-empty. The SSL and prompt values are parsed as integers, with "0" if parsing
                // gives nothing.
                if (result == DJIBMDataQueueAPI.CWB_OK && !String.IsNullOrEmpty(m_userName))
                {
                    result = DJIBMDataQueueAPI.cwbCO_SetUserIDEx(m_sysHandle, m_userName);
                    GenLog(sb, false, result, "InitializeTask() Set User Id");
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && !String.IsNullOrEmpty(m_password))
                {
                    result = DJIBMDataQueueAPI.cwbCO_SetPassword(m_sysHandle, m_password);
                    GenLog(sb, false, result, "InitializeTask() Set Password");
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && !String.IsNullOrEmpty(m_ssl))
                {
                    result = DJIBMDataQueueAPI.cwbCO_UseSecureSockets(m_sysHandle, (ulong)FenroDex.GetDataValueInt(m_ssl, "0"));
                    GenLog(sb, false, result, "InitializeTask() Set SSL");

                }
                if (result == DJIBMDataQueueAPI.CWB_OK && !String.IsNullOrEmpty(m_promptMode))
                {
                    result = DJIBMDataQueueAPI.cwbCO_SetPromptMode(m_sysHandle, (ulong)FenroDex.GetDataValueInt(m_promptMode, "0"));
                    GenLog(sb, false, result, "InitializeTask() PromptMode");
                }

                if (result == DJIBMDataQueueAPI.CWB_OK)
                {
                    // Connects only the data queue service; Clean checks and disconnects that same
                    // service.
                    result = DJIBMDataQueueAPI.cwbCO_Connect(m_sysHandle, DJIBMDataQueueAPI.CWBCO_SERVICE_DATAQUEUES, m_errHandle);
                    GenLog(sb, false, result, "InitializeTask() Connect");
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && m_queueHandle == IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbDQ_OpenEx(m_sysHandle, m_queueName, m_libName, ref m_queueHandle, m_errHandle);
                    GenLog(sb, false, result, "InitializeTask() OPen Queue");
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && m_dataHandle == IntPtr.Zero)
                {
                    // The buffer is 512 * 1024 = 524288 bytes, but only the first m_recordSize
                    // bytes are given to the data handle. With the default 512, that is the first
                    // 512 bytes.
                    m_recordBuffer = new byte[512 * 1024];
                    m_dataHandle = DJIBMDataQueueAPI.cwbDQ_CreateData();
                    result = DJIBMDataQueueAPI.cwbDQ_SetDataAddr(m_dataHandle, m_recordBuffer, (ulong)m_recordSize);
                    GenLog(sb, false, result, "InitializeTask() Set Data Addr");
                }
                if (result == DJIBMDataQueueAPI.CWB_OK && m_dataHandle != IntPtr.Zero)
                {
                    // Conversion is turned on only for mode 0; other modes get unconverted bytes
                    // and translate them in ExecuteJob.
                    if (m_mode == 0)
                    {
                        result = DJIBMDataQueueAPI.cwbDQ_SetConvert(m_dataHandle, DJIBMDataQueueAPI.CWB_TRUE);
                        GenLog(sb, false, result, "InitializeTask() Set Convert");
                    }
                }
                // Each of these three queries overwrites result, and the status of one query does
                // not gate the next. Only the last query, GetMaxRecLen, decides whether the block
                // counts as success. When a query fails, its field is set to an empty string or
                // zero.
                if (result == DJIBMDataQueueAPI.CWB_OK && m_queueAttrHandle != IntPtr.Zero)
                {
                    StringBuilder queueDesc = new StringBuilder(128);
                    result = DJIBMDataQueueAPI.cwbDQ_GetDesc(m_queueAttrHandle, queueDesc);
                    m_queueDesc = result == DJIBMDataQueueAPI.CWB_OK ? queueDesc.ToString() : String.Empty;
                    GenLog(sb, false, result, "InitializeTask() Queue Desc");

                    ushort queueOrder = 0;
                    result = DJIBMDataQueueAPI.cwbDQ_GetOrder(m_queueAttrHandle, ref queueOrder);
                    m_queueOrder = result == DJIBMDataQueueAPI.CWB_OK ? queueOrder : (UInt16)0;
                    GenLog(sb, false, result, "InitializeTask() Queue Order");

                    UInt64 queueLength = 0;
                    result = DJIBMDataQueueAPI.cwbDQ_GetMaxRecLen(m_queueAttrHandle, ref queueLength);
                    m_queueLength = (ulong)(result == DJIBMDataQueueAPI.CWB_OK ? queueLength : 0);
                    GenLog(sb, false, result, "InitializeTask() Queue Length");

                }

                if (result == DJIBMDataQueueAPI.CWB_OK)
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendFormat("DJIBMDataQueueReaderAPI::InitializeTask() OK");
                    FenroDex.Log(msg, 10, null);
                    base.InitializeTask();
                    returnCode = 1;
                }
                else
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendFormat("DJIBMDataQueueAPISource::InitializeTask() Error");
                    FenroDex.Log(msg, 10, null);
                }
            }
            catch (Exception ex)
            {
                // Zeroing these fields makes the next InitializeTask's IntPtr.Zero checks create
                // new handles instead of skipping those steps.
                m_queueHandle = IntPtr.Zero;
                m_queueAttrHandle = IntPtr.Zero;
                m_sysHandle = IntPtr.Zero;
                m_errHandle = IntPtr.Zero;

                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJIBMDataQueueAPISource::InitializeTask() Error");
                FenroDex.LogException(msg, ex, 10, null);
            }
            FenroDex.Log(sb, 10, null);
            return returnCode;
        }

        public virtual int StartService()
        {
            return StartTask(1);
        }
        public virtual int SuspendService(int value)
        {

            return this.SuspendTask(value);
        }
        /// <summary>
        /// Frees the native handles before the base task finishes, and returns 1 whatever happens.
        /// </summary>
        public virtual int FinishService()
        {
            Clean();
            this.FinishTask();
            return 1;
        }
        /// <summary>
        /// Appends one XML-style element holding the base monitor info, the settings and the queue
        /// attributes read in InitializeTask. When a password is set, it is shown only as
        /// asterisks.
        /// </summary>
        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJIBMDataQueueAPISource ");
            this.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" dqType='{0}' ", m_dqType);
            mesg.AppendFormat(" mode='{0}' ", m_mode);
            mesg.AppendFormat(" recordSize='{0}' ", m_recordSize);
            mesg.AppendFormat(" id='{0}' ", m_id);

            mesg.AppendFormat(" sysName='{0}' ", m_sysName);
            mesg.AppendFormat(" userName='{0}' ", m_userName);
            mesg.AppendFormat(" password='{0}' ", String.IsNullOrEmpty(m_password) ? String.Empty : "********");
            mesg.AppendFormat(" libName='{0}' ", m_libName);
            mesg.AppendFormat(" queueName='{0}' ", m_queueName);
            mesg.AppendFormat(" ssl='{0}' ", m_ssl);
            mesg.AppendFormat(" promptMode='{0}' ", m_promptMode);

            mesg.AppendFormat(" queueDesc='{0}' ", m_queueDesc);
            mesg.AppendFormat(" queueOrder='{0}' ", m_queueOrder);
            mesg.AppendFormat(" queuelength='{0}' ", m_queueLength);

            mesg.AppendFormat(" />");
            return 1;
        }
        #endregion

        #region DATAPROCESS
        /// <summary>
        /// Always returns 1. When a read ends neither in data nor in a timeout, it waits one second
        /// and sets Status to 0 before the next call.
        /// </summary>
        public override int ServiceTask()
        {
            int returnCode = 1;
            int result = this.ExecuteJob();
            if (result == 0)
            {
                Thread.Sleep(1000);
                Status = 0;
            }
            return returnCode;
        }

        /// <summary>
        /// Returns 1 when a record arrives or the read times out, and returns 0 when the read fails
        /// or an exception is thrown.
        /// </summary>
        public virtual int ExecuteJob()
        {
            int returnCode = 0;
            UInt32 result = 0;
            StringBuilder sb = new StringBuilder();
            try
            {
                // Zeroes the registered part of the buffer, so a shorter record does not keep
                // bytes left from the previous read.
                Array.Clear(m_recordBuffer, 0, m_recordSize);
                result = DJIBMDataQueueAPI.cwbDQ_Read(m_queueHandle, m_dataHandle, m_receiveTimeout, m_errHandle);
                // The true flag logs only failures, and GenLog counts a timeout as success, so an
                // idle queue writes nothing here.
                GenLog(sb, true, result, "ExecuteJob() Read");
                if (sb.Length > 0)
                {
                    FenroDex.Log(sb, 10, null);
                }
                if (result == DJIBMDataQueueAPI.CWB_OK)
                {
                    // The copy is always m_recordSize bytes long. Each event gets its own array,
                    // so the next read does not change bytes already handed to the processor.
                    byte[] receiveBuffer = new byte[m_recordSize];
                    Array.Copy(m_recordBuffer, 0, receiveBuffer, 0, m_recordSize);
                    LogReceive(receiveBuffer);
                    // Mesg is decoded from the bytes as they were read in both branches. Only Obj
                    // differs between the modes.
                    String mesg = DJIBMDataQueueAPI.ENCODING.GetString(receiveBuffer);
                    if (m_mode == 0)
                    {
                        DJEventContent eventContent;
                        eventContent = new DJEventContent();
                        eventContent.Head.EventName = "MESSAGE";
                        eventContent.Head.Kind = 1;
                        eventContent.Head.Mesg = mesg;
                        eventContent.Obj = receiveBuffer;
                        m_processor.SendMessage(eventContent);
                    }
                    else
                    {
                        // In non-zero modes, Obj holds the EBCDIC_2_ASCII result instead of the
                        // raw record.
                        receiveBuffer = DJIBMDataQueueAPI.EBCDIC_2_ASCII(receiveBuffer);

                        DJEventContent eventContent;
                        eventContent = new DJEventContent();
                        eventContent.Head.EventName = "MESSAGE";
                        eventContent.Head.Kind = 2;
                        eventContent.Head.Mesg = mesg;
                        eventContent.Obj = receiveBuffer;
                        m_processor.SendMessage(eventContent);
                    }
                    returnCode = 1;
                }
                else if (result == DJIBMDataQueueAPI.CWBDQ_TIMED_OUT)
                {
                    returnCode = 1;
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJIBMDataQueueAPISource::ExecuteJob() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }
            return returnCode;

        }
        public virtual int SendMessage(DJEventContent content)
        {
            return 1;
        }
        #endregion

        #region PUBLIC FUNCTION

        /// <summary>
        /// Releases in a fixed order: data, queue, attributes, system, then the error handle. The
        /// error handle goes last because cwbCO_Disconnect still uses it. Each field is zeroed
        /// after its release so a second call does nothing.
        /// </summary>
        private void Clean()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                UInt32 result = 0;
                if (m_dataHandle != IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbDQ_DeleteData(m_dataHandle);
                    GenLog(sb, false, result, "Clean() Delete Data");
                    m_dataHandle = IntPtr.Zero;
                }
                if (m_queueHandle != IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbDQ_Close(m_queueHandle);
                    GenLog(sb, false, result, "Clean() Queue Close");
                    m_queueHandle = IntPtr.Zero;
                }
                if (m_queueAttrHandle != IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbDQ_DeleteAttr(m_queueAttrHandle);
                    GenLog(sb, false, result, "Clean() Delete Attribute");
                    m_queueAttrHandle = IntPtr.Zero;
                }
                if (m_sysHandle != IntPtr.Zero)
                {
                    // Disconnects only when the data queue service reports itself connected, then
                    // deletes the system handle either way.
                    UInt64 isConnected = 0;
                    DJIBMDataQueueAPI.cwbCO_IsConnected(m_sysHandle, DJIBMDataQueueAPI.CWBCO_SERVICE_DATAQUEUES, ref isConnected);
                    if (isConnected != 0)
                    {
                        result = DJIBMDataQueueAPI.cwbCO_Disconnect(m_sysHandle, DJIBMDataQueueAPI.CWBCO_SERVICE_DATAQUEUES, m_errHandle);
                        GenLog(sb, false, result, "Clean() Disconnect");
                    }
                    DJIBMDataQueueAPI.cwbCO_DeleteSystem(m_sysHandle);
                    GenLog(sb, false, result, "Clean() Delete System");
                    m_sysHandle = IntPtr.Zero;
                }
                if (m_errHandle != IntPtr.Zero)
                {
                    result = DJIBMDataQueueAPI.cwbSV_DeleteErrHandle(m_errHandle);
                    GenLog(sb, false, result, "Clean() Err Handle");
                    m_errHandle = IntPtr.Zero;
                }
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJIBMDataQueueAPISource::Clean() OK");
                FenroDex.Log(msg, 10, null);
            }
            catch (Exception ex)
            {
                m_dataHandle = IntPtr.Zero;
                m_queueHandle = IntPtr.Zero;
                m_queueAttrHandle = IntPtr.Zero;
                m_sysHandle = IntPtr.Zero;
                m_errHandle = IntPtr.Zero;
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJIBMDataQueueAPISource::Clean() Error");
                FenroDex.LogException(msg, ex, 10, null);
            }
            FenroDex.Log(sb, 10, null);
        }
        /// <summary>
        /// Both CWB_OK and CWBDQ_TIMED_OUT count as success. A success adds a line only when
        /// onlyError is false. Any other code adds an error line with the code, followed by the
        /// error handle's messages unless the code is DQERR_EXCEPTION.
        /// </summary>
        public void GenLog(StringBuilder sb, Boolean onlyError, UInt32 result, String api)
        {
            if (result == DJIBMDataQueueAPI.CWB_OK || result == DJIBMDataQueueAPI.CWBDQ_TIMED_OUT)
            {
                if (!onlyError)
                {
                    sb.AppendFormat("DJIBMDataQueueAPISource::{0} OK \r\n", api, result);
                }
            }
            else
            {
                sb.AppendFormat("DJIBMDataQueueAPISource::{0} Error ({1}) \r\n", api, result);
                if (result != DJIBMDataQueueAPI.DQERR_EXCEPTION)
                {
                    ReportError(sb);
                }
            }
        }
        /// <summary>
        /// Adds one line per message held by m_errHandle, with indexes starting at 1. For example,
        /// an error count of 2 fetches indexes 1 and 2 and adds two lines.
        /// </summary>
        public void ReportError(StringBuilder sb)
        {
            UInt64 errCount = 0;
            DJIBMDataQueueAPI.cwbSV_GetErrCount(m_errHandle, ref errCount);

            if (errCount != 0)
            {
                int messageLength = 1024;
                StringBuilder error = new StringBuilder(messageLength);
                for (UInt64 i = 1; i <= errCount; i++)
                {
                    UInt64 length = 0;
                    // Empties the reused text buffer before each indexed fetch; its capacity of
                    // 1024 is passed as the largest length to write.
                    error.Remove(0, error.Length);
                    DJIBMDataQueueAPI.cwbSV_GetErrTextIndexed(m_errHandle, i, error, (UInt64)messageLength, ref length);
                    sb.AppendFormat("{0}\r\n", error.ToString());
                }
            }
        }

        /// <summary>
        /// Builds one log record: the current time and a space, then the buffer bytes, then CR LF.
        /// The array is sized as time bytes + m_recordSize + 2. For example, a 20-byte time prefix
        /// with a record size of 512 gives 534 bytes.
        /// </summary>
        public Byte[] GetReceiveLog(Byte[] buffer)
        {
            Byte[] result = new Byte[0];
            String eventTime = String.Format("{0} ", FenroDex.GetCurrentTime(0));
            Byte[] timeByte = DJIBMDataQueueAPI.ENCODING.GetBytes(eventTime);
            Byte[] newArray = new Byte[timeByte.Length + m_recordSize + 2];

            int offset = 0;
            int length = 0;
            length = timeByte.Length;
            Array.Copy(timeByte, 0, newArray, offset, length);
            offset = offset + length;

            timeByte = buffer;
            length = buffer.Length;
            Array.Copy(timeByte, 0, newArray, offset, length);
            offset = offset + length;

            timeByte = DJIBMDataQueueAPI.ENCODING.GetBytes("\r\n");
            length = timeByte.Length;
            Array.Copy(timeByte, 0, newArray, offset, length);
            offset = offset + length;
            result = newArray;
            return result;
        }

        /// <summary>
        /// Called by ExecuteJob with each received record copy before it is decoded. It does
        /// nothing here.
        /// </summary>
        public virtual void LogReceive(Byte[] buffer)
        {
        }

        #endregion
    }

}

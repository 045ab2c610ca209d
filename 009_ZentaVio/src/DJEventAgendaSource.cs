/*
 * Defines a source task driven by a DJAgenda, plus a service wrapper around it. The agenda calls
 * ProcessTIME and ProcessCHANGERUNNING directly. ProcessCHANGERUNNING resumes the task for mode 1
 * and suspends it for any other mode. DJEventAgendaSourceService reads serviceName, taskName and
 * timeout from the config node, then maps each IDJService call onto the matching task method.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Management;
namespace ZentaVio
{
    public class DJEventAgendaSource:DJSourceBasicTask
    {
        #region 欄位和屬性

        DJAgenda m_agenda = new DJAgenda();
        public DJAgenda Agenda
        {
            get { return m_agenda; }
            set { m_agenda = value; }
        }

        string m_nodePath = string.Empty;

        #endregion
        #region 預先定義好的規範動作
        /// <summary>
        /// Callbacks are set before the agenda is configured and initialised, and the base task is
        /// initialised last.
        /// </summary>
        public override int InitializeTask()
        {
            m_agenda.CallbackChangeRunning = new DJAgendaCallback(ProcessCHANGERUNNING);
            m_agenda.CallbackTime = new DJAgendaCallback(ProcessTIME);
            m_agenda.Config.SetConfig(Config.ConfNode);
            m_agenda.InitializeService();
            return base.InitializeTask();
        }

        /// <summary>
        /// The agenda's info is written before the base monitor info.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            m_agenda.GetCommInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
            return 1;
        }


        public virtual void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {

        }

        /// <summary>
        /// Mode 1 resumes the task with SuspendTask(0); any other mode suspends it with
        /// SuspendTask(1).
        /// </summary>
        public virtual void ProcessCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            int type = head.Type;
            int kind = head.Mode;
            int suspend = kind == 1 ? 0 : 1;//開始 :停止
            SuspendTask(suspend);
        }
        /// <summary>
        /// Passes the node both to the agenda's Config and to the agenda's SetConfig.
        /// </summary>
        public virtual void AgendaSetConfig(XmlNode node)
        {
            m_agenda.Config.SetConfig(node);
            m_agenda.SetConfig(node);
        }

        #endregion
    }


    public class DJEventAgendaSourceService:DJEventAgendaSource,IDJService
    {
        #region 欄位和屬性

        string m_serviceName;
        public string ServiceName
        {
            get { return m_serviceName; }
            set { m_serviceName = value; }
        }

        #endregion
        #region IDjService 之介面實作

        /// <summary>
        /// Settings are read before InitializeTask so the task starts with them. A missing timeout
        /// keeps the current TTimeout, and non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public virtual int InitializeService()
        {
            XmlNode node = Config.ConfNode;
            ServiceName = FenroDex.GetDataValue(node, "serviceName", string.Empty);
            TaskName = FenroDex.GetDataValue(node, "taskName", string.Empty);
            TTimeout = Convert.ToInt32(FenroDex.GetDataValue(node, "timeout", TTimeout.ToString()));
            return InitializeTask();
        }

        public virtual int StartService()
        {            
            return this.StartTask(1); 
        }

        public virtual int SuspendService(int value)
        {
            return SuspendTask(value);
        }

        public virtual int FinishService()
        {
            return FinishTask();
        }

        /// <summary>
        /// Returns the agenda's info followed by the base monitor info, through the GetMonitorInfo
        /// override.
        /// </summary>
        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            return GetMonitorInfo(mesg, type);
        }
        #endregion
    }
}

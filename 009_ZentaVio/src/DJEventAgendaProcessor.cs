/*
 * Event processor driven by a DJAgenda schedule. The agenda's running-change and time callbacks
 * are turned into event content and posted to this processor with SendMessage, so subclasses
 * handle them as ordinary events. Scheduled stop and start reach ProcessCHANGERUNNING, which
 * suspends or resumes the task. CheckCanProcess lets handlers skip work while suspended unless an
 * event is urgent.
 */
using System;
using System.Text;
using System.Collections;
namespace ZentaVio
{
    public abstract class DJEventAgendaProcessor : DJEventProcessor
    {
        #region 欄位和屬性

        DJAgenda m_agenda = new DJAgenda();
        public DJAgenda Agenda
        {
            get { return m_agenda; }
            set { m_agenda = value; }
        }
        #endregion
                
        #region 預先定義好的規範動作
        public override int InitializeTask()
        {
            // Unlike DJEventAgendaService, these callbacks post events instead of calling the
            // handlers, so the handling runs on this processor's event path.
            m_agenda.CallbackChangeRunning = new DJAgendaCallback
                (
                    (DJEventHead head, Hashtable itemMap) =>
                    {
                        DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                        this.SendMessage(content);
                    }
                );
            m_agenda.CallbackTime = new DJAgendaCallback
                (
                    (DJEventHead head, Hashtable itemMap) =>
                    {
                        DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                        this.SendMessage(content);
                    }
                );
            m_agenda.Config.SetConfig(this.Config.ConfNode);
            m_agenda.InitializeService();
            return base.InitializeTask();
        }

        public virtual void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {

        }

        /// <summary>
        /// Mode 1 sets Suspend to 0 (running); any other mode sets it to 1 (stopped).
        /// </summary>
        public virtual void ProcessCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            int type = head.Type;
            int kind = head.Mode;
            int suspend = kind == 1 ? 0 : 1;//開始 :停止
            SuspendTask(suspend);
        }
        /// <summary>
        /// The agenda's info is written before the base monitor info.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            m_agenda.GetCommInfo(mesg , type);
            base.GetMonitorInfo(mesg, type);
            return 1;
        }
        /// <summary>
        /// True when the task is not suspended or head.Urgent is 1. When refusing with doLog set,
        /// the current Suspend value is logged.
        /// </summary>
        public bool CheckCanProcess(DJEventHead head, Hashtable itemMap, bool doLog)
        {
            bool flag = false;
            if (this.Suspend == 0 || head.Urgent == 1) //執行 or 急件
            {
                flag = true;
            }
            else
            {
                if (doLog)
                {
                    StringBuilder log = new StringBuilder();
                    log.AppendFormat("DJEventAgendaProcessor::CheckCanProcess Error ({0})", this.Suspend.ToString());
                    FenroDex.Log(log);
                }
            }
            return flag;
        }
        #endregion
    }
}

/*
 * Service base that keeps its own suspend flag and wires a DJAgenda schedule straight to virtual
 * handlers. Time events go to ProcessTIME, and running changes go to ProcessCHANGERUNNING, which
 * sets Suspend to 0 for mode 1 and to 1 otherwise.
 */
using System;
using System.Collections;
namespace ZentaVio
{
    public abstract class DJEventAgendaService : DJService
    {
        #region 欄位和屬性
        DJAgenda m_agenda = new DJAgenda();
        private int m_suspend;

        /// <summary>
        /// 記錄服務是否正停止或暫停中
        /// </summary>
        public int Suspend
        {
            get { return m_suspend; }
            set { m_suspend = value; }
        }
        public DJAgenda Agenda
        {
            get { return m_agenda; }
            set { m_agenda = value; }
        }
        #endregion
        #region 一般服務固定的動作

        /// <summary>
        /// The agenda is initialised before its callbacks are assigned here, the reverse of the
        /// order in DJEventAgendaProcessor.
        /// </summary>
        public override int InitializeService()//服務初始化
        {
            m_agenda.Config.SetConfig(this.Config.ConfNode);
            m_agenda.InitializeService();
            m_agenda.CallbackChangeRunning = new DJAgendaCallback(this.ProcessCHANGERUNNING);
            m_agenda.CallbackTime = new DJAgendaCallback(this.ProcessTIME);
            return 1;
        }
        /// <summary>
        /// Only records the value; subclasses must check Suspend themselves for it to have any
        /// effect.
        /// </summary>
        public override int SuspendService(int value)//服務暫停
        {
            m_suspend = value;
            return 1;
        }

        public virtual void ProcessTIME(DJEventHead head, Hashtable itemMap)
        { }

        public virtual void ProcessCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            int type = head.Type;
            int kind = head.Mode;
            int suspend = kind == 1 ? 0 : 1;//開始 :停止
            SuspendService(suspend);
        }
        #endregion
    }
}

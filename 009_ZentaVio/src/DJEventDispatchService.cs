using System;
using System.Text;

namespace ZentaVio
{
    /// <summary>
    /// Base of the services that are set up once and shared (DJLogService): the config node given by
    /// DJServicesManager.CreateService, and the IsInit / IsStart / Shutdown flags the derived
    /// service reads to make a second initialize, start or finish a no-op. Each virtual method sets
    /// its flag when the derived service calls it at the end of its own work.
    /// </summary>
    public class DJEventDispatchService : IDJService
    {
        private string m_serviceName;
        private DJXmlConfig m_config = new DJXmlConfig();
        private int m_isInit = 0;
        private int m_isStart = 0;
        private int m_shutdown = 0;
        private int m_suspend = 0;

        public string ServiceName
        {
            get { return m_serviceName; }
            set { m_serviceName = value; }
        }

        public DJXmlConfig Config
        {
            get { return m_config; }
        }

        public int IsInit
        {
            get { return m_isInit; }
        }

        public int IsStart
        {
            get { return m_isStart; }
        }

        public int Shutdown
        {
            get { return m_shutdown; }
        }

        public int Suspend
        {
            get { return m_suspend; }
        }

        public virtual int InitializeService()
        {
            m_isInit = 1;
            return 1;
        }

        public virtual int StartService()
        {
            m_isStart = 1;
            m_shutdown = 0;
            return 1;
        }

        public virtual int SuspendService(int value)
        {
            m_suspend = value;
            return value;
        }

        public virtual int FinishService()
        {
            m_shutdown = 1;
            m_isStart = 0;
            return 1;
        }

        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" isInit='{0}' isStart='{1}' shutdown='{2}' suspend='{3}'", m_isInit, m_isStart, m_shutdown, m_suspend);
            return 1;
        }
    }
}

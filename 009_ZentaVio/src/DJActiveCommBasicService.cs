/*
 * Exposes the active communication task as a service: InitializeService loads serviceName,
 * taskName and timeout from the configuration node and then runs InitializeTask, and the start,
 * suspend, finish and info calls forward to the matching task methods.
 */
using System;
using System.Text;
using System.Xml;

namespace ZentaVio
{
    public class DJActiveCommBasicService : DJActiveCommBasicTask, IDJService
    {
        private DJXmlConfig m_config = new DJXmlConfig();

        public String ServiceName {
            get { return m_serviceName; }
            set { m_serviceName = value; }
        }
        private string m_serviceName;

        public virtual Int32 InitializeService()
        {
            XmlNode node = Config.ConfNode;
            ServiceName = FenroDex.GetDataValue(node, "serviceName", string.Empty);
            TaskName = FenroDex.GetDataValue(node, "taskName", string.Empty);
            // A missing timeout key falls back to the current TTimeout, so the default of 1000
            // stays; a non-numeric value makes Convert.ToInt32 throw.
            TTimeout = Convert.ToInt32(FenroDex.GetDataValue(node, "timeout", TTimeout.ToString()));
            return InitializeTask();
        }

        public virtual Int32 StartService()
        {
            // Starts a single worker thread.
            return StartTask(1);
        }

        public virtual Int32 SuspendService(Int32 value)
        {
            return SuspendTask(value);
        }

        public virtual Int32 FinishService()
        {
            return FinishTask();
        }

        public virtual Int32 GetCommInfo(StringBuilder mesg, Int32 type)
        {
            return GetMonitorInfo(mesg, type);
        }
    }
}

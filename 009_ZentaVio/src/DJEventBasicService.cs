/*
 * Adapts DJEventBasicTask to IDJService. InitializeService reads serviceName, taskName and timeout
 * from the config node before calling InitializeTask. The other service calls forward one-to-one
 * to StartTask(1), SuspendTask, FinishTask and GetMonitorInfo.
 */
using System;
using System.Text;
using System.Xml;
namespace ZentaVio
{
    public class DJEventBasicService:DJEventBasicTask,IDJService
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


        public virtual int InitializeService()
        {
            XmlNode node = Config.ConfNode;
            ServiceName = FenroDex.GetDataValue(node, "serviceName", string.Empty);
            TaskName = FenroDex.GetDataValue(node, "taskName", string.Empty);
            // A missing timeout keeps the current TTimeout, and non-numeric text makes
            // Convert.ToInt32 throw.
            TTimeout = Convert.ToInt32(FenroDex.GetDataValue(node, "timeout", TTimeout.ToString()));
            return InitializeTask();
        }

        public virtual int StartService()
        {
            return StartTask(1);
        }

        public virtual int SuspendService(int value)
        {
            return SuspendTask(value);
        }

        public virtual int FinishService()
        {
            return FinishTask();
        }

        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            return GetMonitorInfo(mesg, type);
        }

        #endregion
    }
}

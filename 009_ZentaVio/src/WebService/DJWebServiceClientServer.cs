/*
 * Combines the shared DJLogService singleton with one DJWebServiceClientConnectManager under a
 * single config. InitializeService configures the log service from the LogService node and the
 * manager from the ConnnectManager node. StartService starts logging before the manager, while
 * Suspend and Finish stop the manager first and logging last. Request, status and local-address
 * calls are passed to the manager.
 */
using System.Text;
using System.Net.Sockets;
using System.Xml;

namespace ZentaVio.WebService
{
    public class DJWebServiceClientServer : DJService
    {
        /// <summary>
        /// InitializeService replaces this instance, so calls made before initialization reach an
        /// unconfigured manager.
        /// </summary>
        private DJWebServiceClientConnectManager m_connnectManager = new DJWebServiceClientConnectManager();

        public override int InitializeService()
        {
            XmlNode confNode = Config.ConfNode;

            XmlNode node = confNode.SelectSingleNode("LogService");
            // The log service is a process-wide singleton, so the start, suspend and finish calls
            // here act on the same instance any other user of DJSingleton<DJLogService> sees.
            DJLogService service = DJSingleton<DJLogService>.Instance();
            service.Config.SetConfig(node);
            service.InitializeService();    

            node = confNode.SelectSingleNode("ConnnectManager");
            m_connnectManager = new DJWebServiceClientConnectManager();
            m_connnectManager.Config.SetConfig(node);
            m_connnectManager.InitializeService();

            return 1;
        }
        public override int StartService()
        {
            DJLogService service = DJSingleton<DJLogService>.Instance();
            service.StartService();

            m_connnectManager.StartService();
            return 1;
        }
        public override int SuspendService(int value)
        {
            m_connnectManager.SuspendService(value);
            DJLogService service = DJSingleton<DJLogService>.Instance();
            service.SuspendService(value);            
            return 1;
        }
        public override int FinishService()
        {
            m_connnectManager.FinishService();

            DJLogService service = DJSingleton<DJLogService>.Instance();
            service.FinishService();
            return 1;
        }
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJWebServiceClientServer>");
            m_connnectManager.GetCommInfo(mesg, type);

            DJLogService service = DJSingleton<DJLogService>.Instance();
            service.GetCommInfo(mesg, type);
            mesg.AppendFormat("</DJWebServiceClientServer>");
            return 1;
        }

        public int GetResponseSync(string request, StringBuilder responseSB)
        {
            return m_connnectManager.GetResponseSync(request, responseSB);
        }

        public int GetConnectStatus()
        {
            return m_connnectManager.GetConnectStatus();
        }

        public string GetConnectLocalIP()
        {
            return m_connnectManager.GetConnectLocalIP();
        }


    }
}

/*
 * Wraps a DJWebServiceClientServer behind a singleton-style entry point. Initialize parses an
 * "ip,port" string, builds an XML config with a LogService node and a ConnnectManager node
 * carrying those values, then initializes and starts the service. GetResponseSync forwards a
 * request through that service and logs its duration and response, and FinishService stops it.
 * Initialize must succeed before either of the other two methods is called, since both use the
 * service it creates.
 */
using System;
using System.Text;

namespace ZentaVio.WebService
{
    public class DJWebServiceClient : IDJSingleton
    {
        /// <summary>
        /// The first GetResponseSync call sets this to false, so the connection wait below runs
        /// once per instance.
        /// </summary>
        private bool m_firstGet = true;

        private DJWebServiceClientServer m_service = null;
        private string m_remoteIP = "";
        private string m_remotePort = "";
        public string LogFolder = "webServiceClient";

        public DJWebServiceClientServer Service
        {
            get { return m_service; }
        }

        public int Initialize(string config)
        {
            int error = 0;

            // Example: "hostA,8080" gives IP "hostA" and port "8080". "hostA" alone leaves the
            // port empty, so no service is created and 0 is returned.
            string[] strList = config.Split(',');
            m_remoteIP = strList.Length > 0 ? strList[0] : string.Empty;
            m_remotePort = strList.Length > 1 ? strList[1] : string.Empty;

            if (!string.IsNullOrEmpty(m_remoteIP) && !string.IsNullOrEmpty(m_remotePort))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("<Config>");
                sb.AppendFormat("<LogService/>");
                sb.AppendFormat("<ConnnectManager remoteIP=\"{0}\" remotePort=\"{1}\" />", m_remoteIP, m_remotePort);
                sb.AppendFormat("</Config>");

                // Reached only when both parts are present. The method then returns 1; otherwise
                // it returns 0 with m_service still null.
                m_service = new DJWebServiceClientServer();
                m_service.Config.SetConfigStr(sb.ToString(), null);
                m_service.InitializeService();
                m_service.StartService();

                string log = string.Format("{0} {1}:{2} DJWebServiceClient Initialize\r\n", FenroDex.GetCurrentTime(), m_remoteIP, m_remotePort);
                FenroDex.LogToFile(log, LogFolder, "note");

                error = 1;
            }

            return error;
        }

        public int FinishService()
        {
            string log = string.Format("{0} {1}:{2} DJWebServiceClient FinishService\r\n", FenroDex.GetCurrentTime(), m_remoteIP, m_remotePort);
            FenroDex.LogToFile(log, LogFolder, "note");
            return m_service.FinishService();
        }

        public int GetResponseSync(string request, StringBuilder responseSB)
            {
            int error = 0;

            if (m_firstGet)
            {
                int status = -1;
                m_firstGet = false;

                // Polls the connect status up to 100 times, sleeping 1 ms each time, and then
                // continues whether or not status 1 was reached.
                int count = 100;
                while ((status = m_service.GetConnectStatus()) != 1 && count > 0)
                {
                    System.Threading.Thread.Sleep(1);
                    count--;
                }

                string log = string.Format("{0} {1}:{2} FirstGet ConnectStatus:[{3}] ConnectLocalPort:[{4}]\r\n", FenroDex.GetCurrentTime(), m_remoteIP, m_remotePort, status, m_service.GetConnectLocalIP());
                FenroDex.LogToFile(log, LogFolder, "note");
            }

            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            error = m_service.GetResponseSync(request, responseSB);

            watch.Stop();

            // Only the logged copy has "Error" lowercased; responseSB keeps the text the service
            // returned.
            string html = responseSB.ToString().Replace("Error", "error");
            string log2 = string.Format("{0} {1}:{2} Dur:[{3}] Request:[{4}] Response:[{5}]\r\n", FenroDex.GetCurrentTime(), m_remoteIP, m_remotePort, watch.ElapsedMilliseconds, request, html);
            FenroDex.LogToFile(log2, LogFolder, "request");            

            return error;
        }


    }
}

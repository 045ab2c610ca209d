/*
 * Tests the web service stack over real sockets. Each test picks a free loopback port, builds an
 * XML config with one processor that serves the module id "status", and starts the service behind
 * either an HttpListener prefix or a plain socket listener. Replies are built by
 * DJWebServiceTemplate through TemplateWebService, and the tests read them back with
 * HttpWebRequest or DJWebServiceClient. Other tests check the IP filters directly with
 * IPv4-mapped, IPv6 and end point strings, plus the operation-stop flag and DJBaseServer's
 * getMessage reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ZentaVio;
using ZentaVio.WebService;
using Xunit;

namespace Program.Tests.ZentaVio
{
    /// <summary>
    /// The host's web service (as 001 and 025 plug it in): replies are built by DJWebServiceTemplate.
    /// </summary>
    public class TemplateWebService : DJWebService
    {
        /// <summary>
        /// Hands the service itself and the request context to the template, which fills in the
        /// reply.
        /// </summary>
        public override void PrepareResponseContent(DJWebServiceContext wsContext)
        {
            DJWebServiceTemplate.PrepareResponseContent(this, wsContext);
        }

        /// <summary>
        /// Passes the exception and the extra message on to the template to build the error reply.
        /// </summary>
        public override void PrepareExceptionContent(DJWebServiceContext wsContext, Exception ex, string extraMessage)
        {
            DJWebServiceTemplate.PrepareExceptionContent(this, wsContext, ex, extraMessage);
        }
    }

    public class DJWebServiceHttpTests
    {
        internal static int FreePort()
        {
            // Binding to port 0 lets the system choose a free port. It is read from the local end
            // point and the listener is stopped, so the caller can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// One processor with a single module whose id is "status", served by an HttpListener on a
        /// loopback prefix, so every request path starts with /ws/.
        /// </summary>
        private static string Config(int port)
        {
            return "<Config><WebService encoding='utf-8'>" +
                   "<Processors task='1' taskMax='2' waitTimeout='5000'>" +
                   "<Processor id='1'><Modules>" +
                   "<Module id='status' assembly='ZentaVio' type='ZentaVio.WebService.DJWebServiceModuleBase' />" +
                   "</Modules></Processor></Processors>" +
                   "<HttpListener receiveTask='1' sendTask='1'><Prefixes>" +
                   "<Prefixe value='http://127.0.0.1:" + port + "/ws/' />" +
                   "</Prefixes></HttpListener>" +
                   "</WebService></Config>";
        }

        private static string SocketConfig(int port)
        {
            return "<Config><WebService encoding='utf-8'>" +
                   "<Processors task='1' taskMax='2' waitTimeout='5000'>" +
                   "<Processor id='1'><Modules>" +
                   "<Module id='status' assembly='ZentaVio' type='ZentaVio.WebService.DJWebServiceModuleBase' />" +
                   "</Modules></Processor></Processors>" +
                   "<SocketListener task='1' localIP='127.0.0.1' localPort='" + port + "' />" +
                   "</WebService></Config>";
        }

        private static DJWebService StartWebService(string config)
        {
            // A DJWCFService is configured and initialized with the same XML and set as Server
            // before the web service initializes; the test expects 1 from that initialization.
            DJWCFService server = new DJWCFService();
            server.Config.SetConfigStr(config);
            server.InitializeService();

            DJWebService webService = new TemplateWebService();
            webService.Server = server;
            webService.Config.SetConfigStr(config);
            Assert.Equal(1, webService.InitializeService());
            webService.StartService();
            return webService;
        }

        private static string Get(string url)
        {
            // HttpWebRequest.GetResponse throws a WebException on an error status, so any body
            // this helper returns came with a success status.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 10000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void HttpListenerWebServiceAnswersStatusRequest()
        {
            int port = FreePort();
            DJWebService webService = StartWebService(Config(port));
            try
            {
                string body = Get("http://127.0.0.1:" + port + "/ws/getMessage?_module=status&_command=800");
                Assert.Contains("<DJService clientIP='127.0.0.1:", body);

                // a module nothing serves is answered with the processor-none error
                string unknown = Get("http://127.0.0.1:" + port + "/ws/getMessage?_module=nothing");
                Assert.Contains("<Error", unknown);
                Assert.Contains(DJWebService.ERROR_PROCESSOR_NONE, unknown);
            }
            finally
            {
                webService.FinishService();
            }
        }
    
        [Fact]
        public void IPFilterJudgesTheConnectionNotTheClientIPHeader()
        {
            int port = FreePort();
            // The filter block is placed inside Config just before its end. Its only listed
            // address is 10.1.2.3.
            DJWebService webService = StartWebService(Config(port).Replace("</Config>", "<IPFilters><IPFilter id='0' private='0'><IP value='10.1.2.3' /></IPFilter></IPFilters></Config>"));
            try
            {
                // the request comes from this machine, which the filter always lets in, whatever client a header names
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/ws/getMessage?_module=status&_command=800");
                request.Headers["True-Client-IP"] = "10.1.2.4";
                request.Timeout = 10000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    Assert.Contains("<DJService clientIP='", reader.ReadToEnd());
                }
            }
            finally
            {
                webService.FinishService();
            }
        }

        [Fact]
        public void SocketListenerAnswersWebServiceClient()
        {
            int port = FreePort();
            DJWebService webService = StartWebService(SocketConfig(port));
            try
            {
                DJWebServiceClient client = new DJWebServiceClient();
                // Initialize takes "ip,port" as one string and returns 1 on success.
                Assert.Equal(1, client.Initialize("127.0.0.1," + port));
                StringBuilder response = new StringBuilder();
                // GetResponseSync is expected to return 1 and append the reply body to the
                // builder.
                Assert.Equal(1, client.GetResponseSync("/ws/getMessage?_module=status&_command=800", response));
                Assert.Contains("<DJService clientIP='127.0.0.1:", response.ToString());
                client.FinishService();
            }
            finally
            {
                webService.FinishService();
            }
        }

        [Fact]
        public void SocketRequestToClosedPortReportsNoResponse()
        {
            int port = FreePort();
            DJWebServiceClientServer client = new DJWebServiceClientServer();
            // The client sets up the process's one log service; it gets a folder as the agents' configs give it.
            client.Config.SetConfigStr("<Config><LogService logDir='" + Path.Combine(Path.GetTempPath(), "zentaviotests") + "'/><ConnnectManager remoteIP='127.0.0.1' remotePort='" + port + "' queryTimeout='1000' /></Config>");
            client.InitializeService();
            client.StartService();
            try
            {
                StringBuilder response = new StringBuilder();
                // The test expects -3 when no reply comes, with nothing appended to the builder
                // and the connect status not reported as 1.
                Assert.Equal(-3, client.GetResponseSync("/ws/getMessage?_module=status", response));
                Assert.Equal(0, response.Length);
                Assert.NotEqual(1, client.GetConnectStatus());
            }
            finally
            {
                client.FinishService();
            }
        }
    
        [Fact]
        public void JsonExceptionReplyIsValidJson()
        {
            int port = FreePort();
            DJWebService webService = StartWebService(Config(port));
            try
            {
                DJWebServiceContext wsContext = new DJWebServiceContext();
                // The JSON content type makes the template build a JSON reply. The exception
                // content is prepared first and then turned into ResponseMessage.
                wsContext.ContentType = "application/json";
                wsContext.XmlEncoding = "utf-8";
                DJWebServiceTemplate.PrepareExceptionContent(webService, wsContext, new InvalidOperationException("Order 1 failed"), "Order 1");
                DJWebServiceTemplate.PrepareResponseContent(webService, wsContext);

                // JsonMapper.ToObject throws on text that is not valid JSON, so parsing alone
                // checks the reply is well formed.
                LitJson.JsonData reply = LitJson.JsonMapper.ToObject(wsContext.ResponseMessage);
                // The test expects the error code under Result.Error.@Code and the exception
                // message under Result.CDATA.
                Assert.Equal(DJWebServiceTemplate.ERROR_PARSE_CODE, reply["Result"]["Error"]["@Code"].ToString());
                Assert.Contains("Order 1 failed", reply["Result"]["CDATA"].ToString());
            }
            finally
            {
                webService.FinishService();
            }
        }

        [Fact]
        public void OperationStateWithoutStopWindowKeepsRunning()
        {
            DJWebServiceOperationStateProcessor processor = new DJWebServiceOperationStateProcessor();
            // With no stop window configured, the Stop flag alone is expected to decide
            // IsStopOperation.
            processor.Stop = DJDefine.OFF;
            Assert.False(processor.IsStopOperation());
            processor.Stop = DJDefine.ON;
            Assert.True(processor.IsStopOperation());
        }

        [Fact]
        public void BaseIPFilterChecksIPv6Callers()
        {
            System.Xml.XmlDocument config = new System.Xml.XmlDocument();
            config.LoadXml("<Config><IPFilters><IPFilter id='-1'><IP value='10.1.2.3' /></IPFilter><IPFilter id='0' private='0'><IP value='10.1.2.4' /></IPFilter></IPFilters></Config>");
            DJBaseIPFilter filter = new DJBaseIPFilter();
            filter.Init(config);

            // a dual-stack listener reports IPv4 callers as IPv4-mapped addresses
            Assert.True(filter.CheckIPValues(new System.Collections.Hashtable(), "::ffff:10.1.2.4"));
            Assert.False(filter.CheckIPValues(new System.Collections.Hashtable(), "::ffff:10.1.2.3"));
            // an IPv6 caller is not on the allowed list
            Assert.False(filter.CheckIPValues(new System.Collections.Hashtable(), "2001:db8::1"));
            // The IPv6 loopback address is expected to be let in even though no list names it.
            Assert.True(filter.CheckIPValues(new System.Collections.Hashtable(), "::1"));
        }

        [Fact]
        public void ServiceIPFilterChecksIPv6Callers()
        {
            System.Xml.XmlDocument config = new System.Xml.XmlDocument();
            config.LoadXml("<Config><IPFilters><IPFilter id='-1'><IP value='10.1.2.3' /></IPFilter><IPFilter id='0' private='0'><IP value='10.1.2.4' /></IPFilter></IPFilters></Config>");
            DJWCFService server = new DJWCFService();
            // SetIPFilters is given the Config element itself, not the document.
            server.SetIPFilters(config.DocumentElement);

            // the web service passes the caller's end point, as a dual-stack listener reports it
            Assert.True(server.CheckIPValues(new System.Collections.Hashtable(), "[::ffff:10.1.2.4]:5678"));
            Assert.False(server.CheckIPValues(new System.Collections.Hashtable(), "[::ffff:10.1.2.3]:5678"));
            Assert.False(server.CheckIPValues(new System.Collections.Hashtable(), "[2001:db8::1]:5678"));
            Assert.True(server.CheckIPValues(new System.Collections.Hashtable(), "10.1.2.4:5678"));
        }

        [Fact]
        public void BaseServerAnswersGetMessage()
        {
            int port = FreePort();
            string url = "http://127.0.0.1:" + port + "/svc/";
            // DJBaseServer serves the one URL given by the Server element's url attribute.
            DJBaseServer server = new DJBaseServer();
            server.Config.SetConfigStr("<Config><Server url='" + url + "' /></Config>");
            Assert.Equal(1, server.InitializeService());
            server.StartService();
            try
            {
                string body = Get(url + "getMessage?_command=100");
                // The test expects _command=100 to list the server's configured URLs.
                Assert.Contains("<DJBaseServer><Urls><Url url='" + url + "'/></Urls></DJBaseServer>", body);

                // a path the server does not serve is closed with an empty reply
                Assert.Equal(string.Empty, Get(url + "other?_command=100"));
            }
            finally
            {
                server.FinishService();
            }
        }
    }
}

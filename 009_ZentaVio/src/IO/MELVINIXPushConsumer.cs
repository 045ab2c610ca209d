/*
 * Wraps an asynchronous listener server as a service. InitializeService reads the listening
 * settings, such as localIP, localPort and maxConnection, creates a new
 * MELVINIXAsyncListenerServer with them and initialises its task. Start, suspend and finish each
 * forward to the matching listener task call, and SendMessage hands one content to the listener's
 * SendMessageAll. InitializeService must run first, because the other methods use the
 * ListenerServer it creates. Every service method returns 1 whatever the listener returned.
 */
using System.Text;
using System.Xml;



namespace ZentaVio.IO
{
    // MELVINIXPushConsumer
    public class MELVINIXPushConsumer<T, U, V> : DJService
        where T : MELVINIXAsyncResourceManager, new() where U : MELVINIXAsyncChannel, new() where V : MELVINIXAsyncChannel, new()
    {
        // Member
        public MELVINIXAsyncListenerServer<T, U, V> ListenerServer { get; set; }
        public DJEventProcessor Processor { get; set; }
        public object Token { get; set; }

        // InitializeService
        public override int InitializeService()
        {
            XmlNode confNode = Config.ConfNode;
            // appNode is the same node as confNode, and every setting below is read from it.
            XmlNode appNode = confNode;
            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.HttpChunked = FenroDex.GetDataValue(appNode, "httpChunked", null, 0);
            connConfig.LocalIP = FenroDex.GetDataValue(appNode, "localIP", null, 0);
            connConfig.LocalPort = System.Convert.ToInt32(FenroDex.GetDataValue(appNode, "localPort", 0.ToString(), 0));
            connConfig.ReceiveBufferSize = System.Convert.ToInt32(FenroDex.GetDataValue(appNode, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString(), 0));
            connConfig.SendBufferSize = System.Convert.ToInt32(FenroDex.GetDataValue(appNode, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString(), 0));
            connConfig.ReceiveTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(appNode, "receiveTimeout", DJConstant.IO_RECEIVE_TIMEOUT.ToString(), 0));
            connConfig.SendTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(appNode, "sendTimeout", DJConstant.IO_SEND_TIMEOUT.ToString(), 0));
            connConfig.MaxConnection = System.Convert.ToInt32(FenroDex.GetDataValue(appNode, "maxConnection", DJConstant.IO_MAXCONNECTION.ToString(), 0));
            connConfig.Token = Token;

            // Each call builds a fresh listener; any earlier one is not finished here.
            ListenerServer = new MELVINIXAsyncListenerServer<T, U, V>();
            ListenerServer.ConnConfig = connConfig;
            ListenerServer.Config.SetConfig(Config.ConfNode);
            // The processor is set on the listener's container, not on the listener itself.
            ListenerServer.Container.Processor = Processor;
            ListenerServer.Token = Token;
            ListenerServer.InitializeTask();

            return 1;
        }

        // StartService
        public override int StartService()
        {
            ListenerServer.StartTask(1);

            return 1;
        }

        // SuspendService
        public override int SuspendService(int value)
        {
            ListenerServer.SuspendTask(value);

            return 1;
        }

        // FinishService
        public override int FinishService()
        {
            ListenerServer.FinishTask();

            return 1;
        }

        public void SendMessage(DJEventContent content)
        {
            ListenerServer.SendMessageAll(content);
        }

        // GetCommInfo
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<MELVINIXPushConsumer>");
            ListenerServer.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("</MELVINIXPushConsumer>");

            return 1;
        }
    }
}

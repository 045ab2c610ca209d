/*
 * Runs a single channel as a pulling task. InitializeTask reads connection settings, creates the
 * resource manager of type T once, replaces any earlier Client of type U with a newly attached
 * one, and calls its Init and then Start. Only a positive Start result goes on to the base
 * initialisation, and the final value becomes Status. ServiceTask then calls Client.ReceiveMessage
 * in a loop until a call returns 0 or less, which sets Status to 0. FinishTask, and a suspend with
 * value 1, close the client, and GetMonitorInfo nests the client's details inside the task's own.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;


using ZentaVio.IO;

namespace ZentaVio.IO
{
    // MELVINIXPullConsumer
    public class MELVINIXPullConsumer<T, U> : DJEventAgendaSourceService
        where T : MELVINIXResourceManager, new() where U : MELVINIXChannel, new()
    {
        private T m_resourceManager = null;

        public U Client { get; set; }
        public DJEventProcessor Processor { get; set; }
        public object Token { get; set; }

        // InitializeTask
        public override int InitializeTask()
        {
            int retValue = 0;

            XmlNode confNode = Config.ConfNode;

            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.HttpChunked = FenroDex.GetDataValue(confNode, "httpChunked", null, 0);
            connConfig.RemoteIP = FenroDex.GetDataValue(confNode, "remoteIP", string.Empty, 0);
            // A missing port gives 0. A value that is not a number makes Convert.ToInt32 throw.
            connConfig.RemotePort = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "remotePort", 0.ToString(), 0));
            connConfig.ReceiveBufferSize = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString(), 0));
            connConfig.SendBufferSize = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString(), 0));
            // The receive timeout defaults to -1 here, while the push types default to
            // IO_RECEIVE_TIMEOUT.
            connConfig.ReceiveTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "receiveTimeout", (-1).ToString(), 0));
            connConfig.SendTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "sendTimeout", DJConstant.IO_SEND_TIMEOUT.ToString(), 0));
            connConfig.Token = Token;

            // The manager and its single-buffer pools are made on the first call only, and later
            // re-initialisations reuse them.
            if (m_resourceManager == null)
            {
                m_resourceManager = new T();
                m_resourceManager.SendBufferPool = new DJBufferSingle();
                m_resourceManager.ReceiveBufferPool = new DJBufferSingle();
                m_resourceManager.Init(1, 0, 0, connConfig.SendBufferSize, connConfig.ReceiveBufferSize, 1);
            }

            // On re-initialisation the old client is closed and detached before its replacement is
            // attached.
            if (Client != null)
            {
                Client.Close();
                m_resourceManager.DetachResource(Client);
            }

            Client = new U();
            Client.Processor = Processor;
            // The client gets the same configuration node, from which its Init reads the alive
            // intervals.
            Client.Config.SetConfig(Config.ConfNode);
            Client.ConnConfig = connConfig;
            m_resourceManager.AttachResource(Client);

            Client.Init();

            // Status ends up as the base initialisation result after a positive Start, or as
            // Start's own result otherwise.
            retValue = Client.Start();
            if (retValue > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXPullConsumer::InitializeTask OK ");
                FenroDex.Log(sb, 10);
                retValue = base.InitializeTask();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXPullConsumer::InitializeTask Error {0}", retValue.ToString());
                FenroDex.Log(sb, 10);
            }

            Status = retValue;

            return retValue;
        }

        public override int FinishTask()
        {
            int retValue = base.FinishTask();

            if (Client != null)
            {
                Client.Close();
            }

            return retValue;
        }

        public override int SuspendTask(int value)
        {
            int retValue = base.SuspendTask(value);

            // Only value 1 closes the client; other values go to the base suspend alone.
            if (value == 1)
            {
                if (Client != null)
                {
                    Client.Close();
                }
            }
            return retValue;
        }

        public override int ServiceTask()
        {
            // The loop runs until Status is 0. The method itself always returns 1, so a failure
            // shows only in Status and the log.
            while (Status != 0)
            {
                int retValue = Client.ReceiveMessage();
                if (retValue <= 0)
                {
                    Status = 0;
                    StringBuilder sb = new StringBuilder();
                    sb.Remove(0, sb.Length);
                    sb.AppendFormat("MELVINIXPullConsumer::ServiceTask Error ({0})", retValue.ToString());
                    Client.GenerateLogMessage(sb);
                    FenroDex.Log(sb.ToString(), 10);
                    break;
                }
            }

            return 1;
        }

        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<MELVINIXPullConsumer ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            mesg.AppendFormat("<DJSocketConnect ");
            Client.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" />");

            mesg.AppendFormat("</MELVINIXPullConsumer>");

            return 1;
        }
    }
}

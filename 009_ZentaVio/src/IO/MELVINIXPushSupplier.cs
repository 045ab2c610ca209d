/*
 * Sends processed events out through one channel Client and pairs it with a
 * MELVINIXPushSupplierSource task that is given the same client. InitializeService reads
 * serviceName, taskName and timeout, creates and initialises the receive source, and then calls
 * InitializeTask. InitializeTask builds the client and must come after the source exists, because
 * it sets the source's Client. Start and suspend act on the source first and on this processor
 * second. ProcessEvent handles control events itself and passes others through CheckCanProcess and
 * the client's Filter to SendMessage; ProcessEventAfter reports the outcome kept in m_result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;


namespace ZentaVio.IO
{
    // MELVINIXPushSupplier
    public class MELVINIXPushSupplier<T, U> : DJEventAgendaProcessor, IDJService 
        where T : MELVINIXResourceManager, new() where U : MELVINIXChannel, new()
    {
        private T m_resourceManager;
        // Receive source
        private MELVINIXPushSupplierSource m_receiveSource = null;

        public U        Client    { get; set; }
        public DJEventProcessor Processor { get; set; }
        public object Token { get; set; }

        private string m_serviceName = string.Empty;
        public string ServiceName
        {
            get
            {
                return m_serviceName;
            }

            set
            {
                m_serviceName = value;
            }
        }

        // IDJService
        public virtual int InitializeService()
        {
            XmlNode confNode = Config.ConfNode;

            ServiceName = FenroDex.GetDataValue(confNode, "serviceName", string.Empty, 0);
            TaskName = FenroDex.GetDataValue(confNode, "taskName", string.Empty, 0);
            TTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "timeout", TTimeout.ToString(), 0));

            // Create receive source
            m_receiveSource = new MELVINIXPushSupplierSource();
            m_receiveSource.Config.SetConfig(confNode);
            m_receiveSource.Supplier = this;
            m_receiveSource.InitializeTask();

            return InitializeTask();
        }

        public virtual int StartService()
        {
            // The receive source is started before this processor.
            m_receiveSource.StartTask(1);
            StartTask(1);

            return 1;
        }

        public virtual int SuspendService(int value)
        {
            m_receiveSource.SuspendTask(value);
            SuspendTask(value);

            return 1;
        }
        public virtual int FinishService()
        {
            // The source is finished first. The result returned is this processor's FinishTask,
            // which closes the client before the base finish.
            m_receiveSource.FinishTask();
            return FinishTask();
        }

        // IDJTask
        public override int FinishTask()
        {
            if (Client != null)
            {
                Client.Close();
            }

            return base.FinishTask();
        }

        public override int SuspendTask(int value)
        {
            // Closes the client for any suspend value, whereas the pull consumer closes it only
            // for value 1.
            if (Client != null)
            {
                Client.Close();
            }

            return base.SuspendTask(value);
        }

        // IDJTransaction
        public override int InitializeTask()
        {
            int retValue = 0;

            XmlNode confNode = Config.ConfNode;

            // Sets TTimeout to 1000. Because InitializeService calls this method afterwards, this
            // replaces the value read there from "timeout".
            TTimeout = 1000;

            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.HttpChunked = FenroDex.GetDataValue(confNode, "httpChunked", string.Empty, 0);

            connConfig.RemoteIP = FenroDex.GetDataValue(confNode, "remoteIP", string.Empty, 0);
            connConfig.RemotePort = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "remotePort", 0.ToString(), 0));
            connConfig.ReceiveBufferSize = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString(), 0));
            connConfig.SendBufferSize = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString(), 0));
            connConfig.ReceiveTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "receiveTimeout", DJConstant.IO_RECEIVE_TIMEOUT.ToString(), 0));
            connConfig.SendTimeout = System.Convert.ToInt32(FenroDex.GetDataValue(confNode, "sendTimeout", DJConstant.IO_SEND_TIMEOUT.ToString(), 0));
            connConfig.Token = Token;

            // The manager is created on the first call only, and re-initialisation reuses it.
            if (m_resourceManager == null)
            {
                m_resourceManager = new T();
                m_resourceManager.SendBufferPool = new DJBufferSingle();
                m_resourceManager.ReceiveBufferPool = new DJBufferSingle();
                m_resourceManager.Init(1, 0, 0, connConfig.SendBufferSize, connConfig.ReceiveBufferSize, 1);
            }

            if (Client != null)
            {
                Client.Close();
                m_resourceManager.DetachResource(Client);
            }

            Client = new U();
            Client.Owner = this;
            Client.Processor = Processor;
            Client.Config.SetConfig(Config.ConfNode);
            Client.ConnConfig = connConfig;
            m_resourceManager.AttachResource(Client);

            Client.Init();

            retValue = Client.Start();
            // The source gets the new client, and SuspendTask(0) is applied to it, whether or not
            // Start succeeded.
            m_receiveSource.Client = Client;
            m_receiveSource.SuspendTask(0);

            if (retValue > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXPushSupplier::InitializeService OK ");
                Client.GenerateLogMessage(sb);
                FenroDex.Log(sb, 10);

                retValue = base.InitializeTask();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXPushSupplier::InitializeService Error {0}", retValue.ToString());
                Client.GenerateLogMessage(sb);
                FenroDex.Log(sb, 10);
            }

            // Status is the base initialisation result when Start succeeded, or Start's own result
            // otherwise.
            Status = retValue;

            return retValue;
        }

        public override int IdleTask()
        {
            int retValue = 1;
            // An alive check of 0 or less sets Status to 0 and is logged, but IdleTask still
            // returns 1.
            int checkValue = Client.CheckSendAlive();
            if (checkValue <= 0)
            {
                Status = 0;
                StringBuilder sb = new StringBuilder();
                sb.Remove(0, sb.Length);
                sb.AppendFormat("MELVINIXPushSupplier::IdleTask Error ({0})", checkValue.ToString());
                Client.GenerateLogMessage(sb);
                FenroDex.Log(sb, 10);
            }

            return retValue;
        }

        /// <summary>
        /// Outcome of the current event: ProcessEventBefore resets it to 1, ProcessEvent lowers it
        /// when a send fails, and ProcessEventAfter returns it.
        /// </summary>
        private int m_result = 0;
        public override int ProcessEventBefore()
        {
            m_result = 1;
            // Measure slot 0 times each event between ProcessEventBefore and ProcessEventAfter.
            Measure.Start(0);
            return 1;
        }

        public override int ProcessEventAfter()
        {
            Measure.Stop(0);

            return m_result;
        }

        // IDJTransaction
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // RECEIVEERROR, TIME and CHANGERUNNING are handled here and never reach the filter or
            // the client.
            switch (FenroDex.GetDataValue(head.EventName, string.Empty, 0))
            {
                case "RECEIVEERROR":
                    // A receive-side error stops this processor by setting Status to 0, but leaves
                    // m_result at 1.
                    Status = 0;
                    StringBuilder sb = new StringBuilder();
                    sb.Remove(0, sb.Length);
                    sb.AppendFormat("MELVINIXPushSupplier::ProcessEvent Receive Source Error ");
                    Client.GenerateLogMessage(sb);
                    FenroDex.Log(sb, 10);
                    return;
                case "TIME":
                    ProcessTIME(head, itemMap);
                    return;
                case "CHANGERUNNING":
                    ProcessCHANGERUNNING(head, itemMap);
                    return;
            }

            // An event is sent only if CheckCanProcess passes and Filter returns a positive value.
            // The channel's default Filter returns OK.
            if (CheckCanProcess(head, itemMap, true))
            {
                // 필터확인
                if (Client.Filter(head, itemMap) > 0)
                {
                    // 메세지발송
                    int checkValue = Client.SendMessage(head, itemMap);
                    if (checkValue <= 0)
                    {
                        // A failure value above SUPPLIER_NOREDO gives 0, and one at or below it
                        // gives -1. Either way Status becomes 0.
                        m_result = checkValue > DJConstant.SUPPLIER_NOREDO ? 0 : -1;
                        Status = 0;
                        StringBuilder sb = new StringBuilder();
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("MELVINIXPushSupplier::ProcessEvent Error ({0})", checkValue.ToString());
                        Client.GenerateLogMessage(sb);
                        FenroDex.Log(sb, 10);
                    }
                }
            }
        }

        // IDJComm
        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<MELVINIXPushSupplier ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            // The source's monitor output goes between the processor's opening tag and the channel
            // element.
            m_receiveSource.GetMonitorInfo(mesg, type);

            mesg.AppendFormat("<MELVINIXChannel ");
            Client.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" />");

            mesg.AppendFormat("</MELVINIXPushSupplier>");

            return 1;
        }
    }
}

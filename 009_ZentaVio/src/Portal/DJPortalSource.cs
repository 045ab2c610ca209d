/*
 * Hosts the portal service from an XML configuration. It sets up the shared log service and one
 * event processor that receives decoded packets from peers. It also builds a set of content-pool
 * processors keyed by id and, when a Source node exists, the socket listener whose peers are
 * DJPortalPeer instances. The listener's token points back to this service, so peers can reach
 * Processor, and the processor can reach the pools and SendToPeer. InitializeService must run
 * before StartService. Starting brings the processors up before the listener, while suspend and
 * finish stop the listener first.
 */
namespace ZentaVio.Portal {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Timers;
    using ZentaVio;
    using ZentaVio.IO;
    using ZentaVio.NORTALIN;
    using System.Xml;

    public class DJPortalSource: DJService {
        private MELVINIXAsyncListenerServer<DJSocketAsyncResourceManager, DJSocketAsyncAccept<DJPortalPeer>, DJPortalPeer> m_source;
        private DJPortalSourceProcessor m_processor;
        /// <summary>
        /// Content-pool processors keyed by the pool's id attribute; a later pool with the same id
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, DJPortalContentPoolProcessor> m_processors = new Dictionary<string, DJPortalContentPoolProcessor>();

        public DJPortalSourceProcessor Processor {
            get { return m_processor; }
            set { m_processor = value; }
        }

        /// <summary>
        /// Callback that turns a command, parameter, ip and timeout into a response string;
        /// DJPortalSourceProcessor.ExecuteOrder invokes it.
        /// </summary>
        public DJPortalServiceCallBack PortalServiceCall { get; set; }


        #region(override);

        public override int InitializeService() {
            XmlNode node = Config.ConfNode;

            // The log service is configured first so the processor initialization below can
            // already log.
            XmlNode nodeTemp = node.SelectSingleNode("//Config/LogService");
            DJLogService logService = DJSingleton<DJLogService>.Instance();
            logService.Config.SetConfig(nodeTemp);
            logService.InitializeService();

            nodeTemp = node.SelectSingleNode("Processor");
            m_processor = new DJPortalSourceProcessor();
            m_processor.Config.SetConfig(nodeTemp);
            m_processor.Server = this;
            m_processor.InitializeTask();

            nodeTemp = node.SelectSingleNode("//Config/ProcessorPools");
            // Shared pool defaults: task falls back to 1 and waitTimeout to empty when
            // ProcessorPools omits them.
            int commonTask = FenroDex.GetDataValueInt(nodeTemp, "task", "1");
            string commonWaitTimeout = FenroDex.GetDataValue(nodeTemp, "waitTimeout", string.Empty);
            XmlNodeList nodes = node.SelectNodes("//Config/ProcessorPools/ProcessorPool");
            for(int i = 0; i < nodes.Count; i++) {
                nodeTemp = nodes[i];
                // Each pool inherits any missing task or waitTimeout attribute from ProcessorPools
                // before reading its config. With ProcessorPools task="20" and a pool without
                // task, that pool gets task="20".
                FenroDex.SetAttribute(nodeTemp, "task", FenroDex.GetDataValue(nodeTemp, "task", commonTask.ToString()));
                FenroDex.SetAttribute(nodeTemp, "waitTimeout", FenroDex.GetDataValue(nodeTemp, "waitTimeout", commonWaitTimeout));
                DJPortalContentPoolProcessor processor = new DJPortalContentPoolProcessor();
                processor.Config.SetConfig(nodeTemp);
                processor.InitializeTask();
                string id = FenroDex.GetDataValue(nodeTemp, "id", string.Empty);
                m_processors[id] = processor;
            }

            nodeTemp = node.SelectSingleNode("//Config/Source");
            // Without a Source node no listener is created. The null checks below then make start,
            // suspend, finish, monitoring and SendToPeer skip it.
            if(nodeTemp != null) {
                MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
                connConfig.HttpChunked = FenroDex.GetDataValue(nodeTemp, "httpChunked", null);
                connConfig.LocalIP = FenroDex.GetDataValue(nodeTemp, "localIP", null);
                // A missing localPort becomes 0.
                connConfig.LocalPort = Convert.ToInt32(FenroDex.GetDataValue(nodeTemp, "localPort", "0"));
                connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(nodeTemp, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());
                connConfig.SendBufferSize = FenroDex.GetDataValueInt(nodeTemp, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
                connConfig.ReceiveTimeout = FenroDex.GetDataValueInt(nodeTemp, "receiveTimeout", DJConstant.IO_RECEIVE_TIMEOUT.ToString());
                connConfig.SendTimeout = FenroDex.GetDataValueInt(nodeTemp, "sendTimeout", DJConstant.IO_SEND_TIMEOUT.ToString());
                connConfig.MaxConnection = DJPortalSupplier.MAXCONNECT;
                // This token lets each DJPortalPeer find this service in its Init.
                connConfig.Token = this;
                m_source = new MELVINIXAsyncListenerServer<DJSocketAsyncResourceManager, DJSocketAsyncAccept<DJPortalPeer>, DJPortalPeer>();
                m_source.ConnConfig = connConfig;
                m_source.Config.SetConfig(nodeTemp);
                m_source.Token = this;
                m_source.InitializeTask();
            }
            return 1;
        }

        /// <summary>
        /// Processors start before the listener, so they are running by the time peers can connect.
        /// </summary>
        public override int StartService() {
            m_processor.StartTask(1);
            foreach(KeyValuePair<string, DJPortalContentPoolProcessor> kvp in m_processors) {
                kvp.Value.StartTask(1);
            }
            if(m_source != null) {
                m_source.StartTask(1);
            }
            return 1;
        }

        /// <summary>
        /// Suspend and finish go in reverse order: listener, then pools, then the main processor.
        /// </summary>
        public override int SuspendService(Int32 value) {
            if(m_source != null) {
                m_source.SuspendTask(value);
            }
            foreach(KeyValuePair<string, DJPortalContentPoolProcessor> kvp in m_processors) {
                kvp.Value.SuspendTask(value);
            }
            m_processor.SuspendTask(value);

            return 1;
        }

        public override int FinishService() {
            if(m_source != null) {
                m_source.FinishTask();
            }
            foreach(KeyValuePair<string, DJPortalContentPoolProcessor> kvp in m_processors) {
                kvp.Value.FinishTask();
            }
            m_processor.FinishTask();

            return 1;
        }

        /// <summary>
        /// Appends an XML-like fragment: the service element with assembly info, the pool monitors
        /// inside ContentPoolProcessors, then the main processor and the listener.
        /// </summary>
        public override int GetCommInfo(StringBuilder mesg, int type) {
            mesg.AppendFormat("<DJPortalSource version='{0}'>", FenroDex.GetExecutingAssemblyInfo());

            mesg.AppendFormat("<ContentPoolProcessors>");
            foreach(KeyValuePair<string, DJPortalContentPoolProcessor> kvp in m_processors) {
                kvp.Value.GetMonitorInfoSafe(mesg, type);
            }
            mesg.AppendFormat("</ContentPoolProcessors>");

            m_processor.GetMonitorInfo(mesg, type);
            if(m_source != null) {
                m_source.GetMonitorInfo(mesg, type);
            }

            mesg.AppendFormat("</DJPortalSource>");
            return 1;
        }
        #endregion

        /// <summary>
        /// Returns null when no pool matches the id after it is passed through
        /// FenroDex.GetDataValue.
        /// </summary>
        public DJPortalContentPoolProcessor GetContentPoolProcessor(string id) {
            DJPortalContentPoolProcessor processor = null;
            string id2 = id;
            id2 = FenroDex.GetDataValue(id2, "0", 0);
            if(m_processors.ContainsKey(id2)) {
                processor = m_processors[id2];
            }
            return processor;
        }

        public void SendToPeer(string serial, DJEventContent content) {
            if(m_source != null) {
                m_source.SendMessageBySerial(serial, content);
            }
        }

        public void SendToPeer(string serial, PortalInfo portalInfo) {
            // Wraps the PortalInfo into a PORTALINFO packet with the same framing peers use, then
            // sends it to the peer with the given serial.
            byte[] buffer = DJPortalPeer.CreateSendBuffer(Packet.PORTALINFO, portalInfo.GenByte().Buffer);
            DJEventContent content = new DJEventContent();
            content.Obj = buffer;
            SendToPeer(serial, content);
        }

    }

}

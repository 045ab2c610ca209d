/*
 * Relays routing messages between a TCP listener (m_source), which accepts inbound peers, and a
 * connect server (m_supplier), which holds outbound connections to configured suppliers.
 * InitializeTask builds the packet metadata, the local address set and both servers from the
 * "Source" and "Suppliers" config nodes. StartTask then starts both servers ahead of the base
 * task, and FinishTask stops them in the same order. ProcessEvent dispatches by event name:
 * ROUTINGSEND encodes a routing object to binary and sends it to a supplier, and ROUTINGRECEIVE
 * decodes raw bytes and hands the result to a downstream processor chosen by TPath2.
 * Forward-direction traffic records route fields in m_pathInfos, which the close events prune and
 * GetMonitorInfo reports.
 */
namespace ZentaVio.IO
{
    using ZentaVio.NORTALIN;
    using DJEncryption;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Xml;

    public class DJMessageRoutingProcessor : DJEventAgendaProcessor
    {
        /// <summary>
        /// Listener side; each accepted socket becomes a DJMessageRoutingPeer through
        /// DJSocketAsyncAccept&lt;T&gt;.
        /// </summary>
        private MELVINIXAsyncListenerServer<DJSocketAsyncResourceManager, DJSocketAsyncAccept<DJMessageRoutingPeer>, DJMessageRoutingPeer> m_source = new MELVINIXAsyncListenerServer<DJSocketAsyncResourceManager, DJSocketAsyncAccept<DJMessageRoutingPeer>, DJMessageRoutingPeer>();
        /// <summary>
        /// Outbound side, holding one channel per accepted Supplier entry; ProcessROUTINGSEND looks
        /// peers up here by key.
        /// </summary>
        private MELVINIXAsyncConnectServer<DJSocketAsyncResourceManager, DJMessageRoutingConnect> m_supplier = new MELVINIXAsyncConnectServer<DJSocketAsyncResourceManager, DJMessageRoutingConnect>();
        /// <summary>
        /// Downstream processors keyed by the TPath2 value of incoming messages; the Processors
        /// property can replace the whole dictionary.
        /// </summary>
        private Dictionary<string, DJEventProcessor> m_processors = new Dictionary<string, DJEventProcessor>();
        /// <summary>
        /// Maps a Forward or Back id string to a DJMessageRoutingPathInfo; a later message with the
        /// same id overwrites the entry.
        /// </summary>
        private Hashtable m_pathInfos = new Hashtable();
        /// <summary>
        /// Addresses treated as this machine, used in InitializeTask to skip suppliers that point
        /// back at this process.
        /// </summary>
        private Dictionary<string, string> m_localIPs = new Dictionary<string, string>();
        /// <summary>
        /// Scratch stream reused by the send and receive handlers; every use sets its length to
        /// zero first, so nothing survives from one use to the next.
        /// </summary>
        private MemoryStream m_stream = new MemoryStream();
        private string m_name = string.Empty;

        /// <summary>
        /// Builds the routing schema as an XML string that wraps the single packet definition from
        /// DJXQMPacketObject.CreateMetadata, parses it with DJXmlConfig and converts the root node
        /// into metadata. The comma-separated list names the fields of the "Routing" packet that
        /// encoding and decoding in this class go through.
        /// </summary>
        public DJXQMPacketMetadata CreateMetaData()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<PacketMetadata>", new object[0]);
            builder.AppendFormat("{0}", DJXQMPacketObject.CreateMetadata("0", "1", "pt,cmd,param,data,mesg,logId,forward,back,path,tpath1,tpath2,tpath3,spath1,spath2,spath3,dire,token,contextKey", "Routing"));
            builder.AppendFormat("</PacketMetadata>", new object[0]);
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigStr(builder.ToString(), null);
            XmlNode confNode = config.ConfNode;
            return DJXQMPacketMetadata.CreateMetadata(confNode);
        }

        public Dictionary<string, string> CreateLocalIPs()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string str = IPAddress.Loopback.ToString();
            dictionary[str] = str;
            str = IPAddress.IPv6Loopback.ToString();
            dictionary[str] = str;
            str = "::1";
            dictionary[str] = str;
            str = "0.0.0.0";
            dictionary[str] = str;
            IPAddress[] addressList = Dns.GetHostEntry(Environment.MachineName).AddressList;
            for (int i = 0; i < addressList.Length; i++)
            {
                str = addressList[i].ToString();
                dictionary[str] = str;
            }
            return dictionary;
        }

        /// <summary>
        /// Copies the arguments into a new routing object; Param becomes the LitJson JSON of
        /// parameterObj, or empty when it is null. Only the first three entries of each path array
        /// are used, and missing ones become empty: targetPaths {"A","B"} gives TPath1 "A", TPath2
        /// "B", TPath3 "". Both arrays must be non-null because their Length is read. Dire is not
        /// set here.
        /// </summary>
        public static DJRoutingObjectRouting CreateSendRoutingObject(string cmd, object parameterObj, byte[] data, string logId, string forward, string back, string path, string[] targetPaths, string[] sourcePaths, string mesg, string token, string contextKey)
        {
            DJRoutingObjectRouting routing = new DJRoutingObjectRouting();
            routing.Cmd = FenroDex.GetDataValue(cmd, string.Empty, 0);
            routing.Param = (parameterObj != null) ? LitJson.JsonMapper.ToJson(parameterObj) : string.Empty;
            routing.Data = data;
            routing.Mesg = mesg;
            routing.LogId = logId;
            routing.Forward = forward;
            routing.Back = back;
            routing.Path = path;
            routing.TPath1 = (targetPaths.Length > 0) ? FenroDex.GetDataValue(targetPaths[0], string.Empty, 0) : string.Empty;
            routing.TPath2 = (targetPaths.Length > 1) ? FenroDex.GetDataValue(targetPaths[1], string.Empty, 0) : string.Empty;
            routing.TPath3 = (targetPaths.Length > 2) ? FenroDex.GetDataValue(targetPaths[2], string.Empty, 0) : string.Empty;
            routing.SPath1 = (sourcePaths.Length > 0) ? FenroDex.GetDataValue(sourcePaths[0], string.Empty, 0) : string.Empty;
            routing.SPath2 = (sourcePaths.Length > 1) ? FenroDex.GetDataValue(sourcePaths[1], string.Empty, 0) : string.Empty;
            routing.SPath3 = (sourcePaths.Length > 2) ? FenroDex.GetDataValue(sourcePaths[2], string.Empty, 0) : string.Empty;
            routing.Token = token;
            routing.ContextKey = contextKey;
            return routing;
        }

        /// <summary>
        /// Stops the listener, then the supplier connections, then the base task.
        /// </summary>
        public override int FinishTask()
        {
            this.m_source.FinishTask();
            this.m_supplier.FinishTask();
            return base.FinishTask();
        }

        /// <summary>
        /// Returns null when the id has no recorded path.
        /// </summary>
        public DJMessageRoutingPathInfo GetRoutingPathInfo(string id)
        {
            DJMessageRoutingPathInfo info = null;
            if (this.m_pathInfos.ContainsKey(id))
            {
                info = this.m_pathInfos[id] as DJMessageRoutingPathInfo;
            }
            return info;
        }

        /// <summary>
        /// Appends an XML-like fragment: base attributes inside the opening tag, then both servers'
        /// monitor output, then one PathInfo element per tracked id. It returns 1 in every case.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJMessageRoutingProcessor ", new object[0]);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >", new object[0]);
            this.m_source.GetMonitorInfo(mesg, type);
            this.m_supplier.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("<PathInfos>", new object[0]);
            foreach (DictionaryEntry entry in this.m_pathInfos)
            {
                string key = entry.Key as string;
                DJMessageRoutingPathInfo info = entry.Value as DJMessageRoutingPathInfo;
                mesg.AppendFormat("<PathInfo ", new object[0]);
                mesg.AppendFormat(" key='{0}' ", key);
                mesg.AppendFormat(" path='{0}' ", info.Path);
                mesg.AppendFormat(" tPath1='{0}' ", info.TPath1);
                mesg.AppendFormat(" tPath2='{0}' ", info.TPath2);
                mesg.AppendFormat(" tPath3='{0}' ", info.TPath3);
                mesg.AppendFormat(" sPath1='{0}' ", info.SPath1);
                mesg.AppendFormat(" sPath2='{0}' ", info.SPath2);
                mesg.AppendFormat(" sPath3='{0}' ", info.SPath3);
                mesg.AppendFormat(" logId='{0}' ", info.LogId);
                mesg.AppendFormat(" />", new object[0]);
            }
            mesg.AppendFormat("</PathInfos>", new object[0]);
            mesg.AppendFormat("</DJMessageRoutingProcessor>", new object[0]);
            return 1;
        }

        public bool IsRoutingPathInfo(string id)
        {
            return this.m_pathInfos.ContainsKey(id);
        }

        public override int ProcessEventAfter()
        {
            // Stops measurement slot 0, the counterpart of ProcessEventBefore.
            Measure.Stop(0);
            return 1;
        }

        public override int ProcessEventBefore()
        {
            Measure.Start(0);
            return 1;
        }

        /// <summary>
        /// Routes the event to its handler by name; any name not listed is ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            switch (eventName)
            {
                case "ROUTINGSEND":
                    this.ProcessROUTINGSEND(head, itemMap);
                    return;

                case "ROUTINGRECEIVE":
                    this.ProcessROUTINGRECEIVE(head, itemMap);
                    return;

                case "ROUTINGCLOSE":
                    this.ProcessROUTINGCLOSE(head, itemMap);
                    return;

                case "ROUTINGCLOSEPATH":
                    this.ProcessROUTINGCLOSEPATH(head, itemMap);
                    return;

                case "ROUTINGSUPPLIERCLOSE":
                    this.ProcessROUTINGSUPPLIERCLOSE(head, itemMap);
                    return;

                case "GETOBJECTINFO":
                    this.ProcessGETOBJECTINFO(head, itemMap);
                    return;
            }
        }

        /// <summary>
        /// Drops the single path entry whose id is the event head value; an unknown id changes
        /// nothing.
        /// </summary>
        private void ProcessROUTINGCLOSE(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            string key = content.Head.Value;
            if (this.m_pathInfos.ContainsKey(key))
            {
                this.m_pathInfos.Remove(key);
            }
        }

        /// <summary>
        /// Removes every path entry whose Path matches the head value. The keys are gathered first
        /// and removed afterwards, because a Hashtable cannot be changed while it is being
        /// enumerated.
        /// </summary>
        private void ProcessROUTINGCLOSEPATH(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            string path = content.Head.Value;
            List<string> list = new List<string>();
            foreach (DictionaryEntry entry in this.m_pathInfos)
            {
                string item = entry.Key as string;
                if ((entry.Value as DJMessageRoutingPathInfo).Path == path)
                {
                    list.Add(item);
                }
            }
            foreach (string key in list)
            {
                this.m_pathInfos.Remove(key);
            }
        }

        /// <summary>
        /// Decodes a binary routing packet received from a peer, logs it, and forwards the decoded
        /// routing object to a processor.
        /// </summary>
        private void ProcessROUTINGRECEIVE(DJEventHead head, Hashtable itemMap)
        {
            ZentaVio.NORTALIN.DJXQMPacketMessage message2 = null;
            ZentaVio.NORTALIN.DJXQMPacketMessage packetMessage = null;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            byte[] bytes = content.Obj as byte[];
            DJBuffer buf = new DJBuffer(bytes);
            // The result string is not checked; if decoding fails, the message is null and the
            // packet is logged and dropped.
            string packetResult = ZentaVio.NORTALIN.DJXQMPacketMessage.GetPacketMessage(this.Metadata, buf, ref message2, ref packetMessage);
            if (message2 == null)
            {
                StringBuilder errMesg = new StringBuilder();
                errMesg.AppendFormat("DJMessageRoutingProcessor::ProcessROUTINGRECEIVE Error({0})", packetResult);
                FenroDex.Log(errMesg, 10, null);
                return;
            }
            ZentaVio.NORTALIN.DJXQMPacketValue packetValue = message2.Value;
            DJRoutingObjectRouting routing = new DJRoutingObjectRouting();
            routing.SetPacketValue(packetValue);
            // Re-encodes the decoded message as JSON into the cleared stream, so the bytes from
            // ToArray hold only this message.
            this.m_stream.SetLength(0L);
            ZentaVio.NORTALIN.DJXQMPacketJson.SetPacketMessage(this.m_stream, message2);
            bytes = this.m_stream.ToArray();
            // Logs only when LogId is set. The header is "SPath1:SPath2" padded to 25 characters,
            // for example "A:B" plus 22 spaces; the packet name is padded to 20, and "R" marks a
            // received message.
            if (!string.IsNullOrEmpty(routing.LogId))
            {
                string head1 = (routing.SPath1 + ":" + routing.SPath2).PadRight(0x19, ' ');
                string logId = routing.LogId;
                string message = ZentaVio.NORTALIN.DJXQMPacketJson.ENCODING.GetString(bytes);
                string packetName = message2.PacketName.PadRight(20, ' ');
                message = string.Format("{0} {1} R ({2}){3}{4}", new object[] { FenroDex.GetCurrentTime(0), head1, packetName, message, "\r\n" });
                FenroDex.LogToFile(message, "routing", logId, DJLogService.NOANY);
            }
            // TPath2 picks the registered processor; without a match the default Processor is
            // used.
            string key = routing.TPath2;
            DJEventProcessor local2 = null;
            if (this.m_processors.ContainsKey(key))
            {
                local2 = this.m_processors[key];
            }
            else
            {
                local2 = this.Processor;
            }
            if (local2 != null)
            {
                // For a forward message with a Back id, stores a copy of its route fields under
                // that id.
                if ((routing.Dire == "FORWARD") && !string.IsNullOrEmpty(routing.Back))
                {
                    DJMessageRoutingPathInfo info = new DJMessageRoutingPathInfo();
                    info.Path = routing.Path;
                    info.TPath1 = routing.TPath1;
                    info.TPath2 = routing.TPath2;
                    info.TPath3 = routing.TPath3;
                    info.SPath1 = routing.SPath1;
                    info.SPath2 = routing.SPath2;
                    info.SPath3 = routing.SPath3;
                    info.LogId = routing.LogId;
                    this.m_pathInfos[routing.Back] = info;
                }
                // The forwarded event carries the decoded routing object, not the raw bytes.
                DJEventContent content2 = new DJEventContent();
                content2.Head.EventName = "ROUTINGRECEIVE";
                content2.Obj = routing;
                local2.SendMessage(content2);
            }
            else
            {
                // With neither a matching nor a default processor, the TPath2 key is logged and
                // the message is dropped.
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMessageRoutingProcessor::ProcessROUTINGRECEIVE Error({0})", key);
                FenroDex.Log(mesg, 10, null);
            }
        }

        /// <summary>
        /// Encodes an outgoing routing object as a binary packet and sends it through the supplier
        /// connection chosen by key.
        /// </summary>
        private void ProcessROUTINGSEND(DJEventHead head, Hashtable itemMap)
        {
            ZentaVio.NORTALIN.DJXQMPacketValue packetValue;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            DJRoutingObjectRouting routing = content.Obj as DJRoutingObjectRouting;
            // A configured SupplierKey overrides the per-message TPath1 as the connection key.
            string supplierKey = !string.IsNullOrEmpty(this.SupplierKey) ? this.SupplierKey : routing.TPath1;
            if (this.m_supplier.GetPeerByKey(supplierKey) != null)
            {
                // A forward send with a Forward id records its route fields under that id. This
                // happens only when a supplier peer exists, so failed sends leave no entry.
                if ((routing.Dire == "FORWARD") && !string.IsNullOrEmpty(routing.Forward))
                {
                    DJMessageRoutingPathInfo info = new DJMessageRoutingPathInfo();
                    info.Path = routing.Path;
                    info.TPath1 = routing.TPath1;
                    info.TPath2 = routing.TPath2;
                    info.TPath3 = routing.TPath3;
                    info.SPath1 = routing.SPath1;
                    info.SPath2 = routing.SPath2;
                    info.SPath3 = routing.SPath3;
                    info.LogId = routing.LogId;
                    this.m_pathInfos[routing.Forward] = info;
                }
                // Builds a version "3" message numbered 0, names it from the metadata, and writes
                // it to the cleared stream in binary. The bytes are copied out before the stream
                // is reused.
                packetValue = routing.GetPacketValue();
                ZentaVio.NORTALIN.DJXQMPacketMessage packetMessage = new ZentaVio.NORTALIN.DJXQMPacketMessage();
                packetMessage.No = 0;
                packetMessage.Version = "3";
                packetMessage.Value = packetValue;
                packetMessage.PacketName = ZentaVio.NORTALIN.DJXQMPacketMessage.GetPacketName(packetMessage, this.Metadata);
                this.m_stream.SetLength(0L);
                ZentaVio.NORTALIN.DJXQMPacketBinary.SetPacketMessage(this.m_stream, packetMessage);
                byte[] buffer = this.m_stream.ToArray();
                DJEventContent content2 = new DJEventContent();
                content2.Obj = buffer;
                this.m_supplier.SendMessageByKey(supplierKey, content2);
                // The stream is cleared again and the same message is written as JSON, which only
                // the log line below uses.
                this.m_stream.SetLength(0L);
                ZentaVio.NORTALIN.DJXQMPacketMessage.GetPacketValue(this.Metadata, ref packetValue);
                ZentaVio.NORTALIN.DJXQMPacketJson.SetPacketMessage(this.m_stream, packetMessage);
                buffer = this.m_stream.ToArray();
                if (!string.IsNullOrEmpty(routing.LogId))
                {
                    // The send log uses "TPath1:TPath2" padded to 25 characters as its header, and
                    // "S" marks a sent message.
                    string head1 = (routing.TPath1 + ":" + routing.TPath2).PadRight(0x19, ' ');
                    string logId = routing.LogId;
                    string message = ZentaVio.NORTALIN.DJXQMPacketJson.ENCODING.GetString(buffer);
                    string packetName = packetMessage.PacketName.PadRight(20, ' ');
                    message = string.Format("{0} {1} S ({2}){3}{4}", new object[] { FenroDex.GetCurrentTime(0), head1, packetName, message, "\r\n" });
                    FenroDex.LogToFile(message, "routing", logId, DJLogService.NOANY);
                }
            }
            else
            {
                // No connected peer for the key: the key is logged and the message is dropped.
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("DJMessageRoutingProcessor::ProcessROUTINGSEND Error(KEY:{0})", supplierKey);
                FenroDex.Log(builder, 10, null);
            }
        }

        /// <summary>
        /// Passes the same close event to every registered processor and then to the default
        /// Processor, when each exists.
        /// </summary>
        private void ProcessROUTINGSUPPLIERCLOSE(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent arg = FenroDex.GetDJEventContent(head, itemMap);
            if (this.Processors != null)
            {
                foreach (KeyValuePair<string, DJEventProcessor> pair in this.Processors)
                {
                    DJEventProcessor processor = pair.Value;
                    processor.SendMessage(arg);
                }
            }
            if (this.Processor != null)
            {
                this.Processor.SendMessage(arg);
            }
        }

        public override int StartTask(int threads)
        {
            // The listener and the supplier each get one thread; the threads argument applies only
            // to the base task.
            this.m_source.StartTask(1);
            this.m_supplier.StartTask(1);
            return base.StartTask(threads);
        }

        public override int InitializeTask()
        {
            XmlNode confNode = base.Config.ConfNode;
            // Metadata and the local address set are created first; the supplier filter below
            // depends on m_localIPs.
            this.Metadata = this.CreateMetaData();
            this.m_localIPs = this.CreateLocalIPs();
            int localPort = 0;
            XmlNode node2 = confNode.SelectSingleNode("Source");
            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.HttpChunked = FenroDex.GetDataValue(node2, "httpChunked", null, 0);
            // localIP is read from the root config node, not from the Source node.
            connConfig.LocalIP = FenroDex.GetDataValue(confNode, "localIP", null, 0);
            connConfig.LocalPort = Convert.ToInt32(FenroDex.GetDataValue(node2, "localPort", "0", 0));
            connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(node2, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());
            connConfig.SendBufferSize = FenroDex.GetDataValueInt(node2, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
            connConfig.ReceiveTimeout = FenroDex.GetDataValueInt(node2, "receiveTimeout", DJConstant.IO_RECEIVE_TIMEOUT.ToString());
            connConfig.SendTimeout = FenroDex.GetDataValueInt(node2, "sendTimeout", DJConstant.IO_SEND_TIMEOUT.ToString());
            // Unless configured, the listener allows up to 100000 connections.
            connConfig.MaxConnection = FenroDex.GetDataValueInt(node2, "maxConnection", "100000");
            // The processor is passed as the token, and the accept side reads it back as the
            // ListenServer it sends events to.
            connConfig.Token = this;
            this.m_source.ConnConfig = connConfig;
            this.m_source.Config.SetConfig(node2);
            this.m_source.Token = this;
            this.m_source.InitializeTask();
            // The listening port is kept so loopback suppliers on this same port can be recognised
            // below.
            localPort = connConfig.LocalPort;
            XmlNode node3 = confNode.SelectSingleNode("Suppliers");
            connConfig = new MELVINIXConnConfig();
            connConfig.MaxConnection = FenroDex.GetDataValueInt(node3, "maxConnection", DJConstant.IO_MAXCONNECTION.ToString());
            connConfig.SendBufferSize = FenroDex.GetDataValueInt(node3, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
            connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(node3, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());
            this.m_supplier.ConnConfig = connConfig;
            this.m_supplier.Config.SetConfig(node3);
            this.m_supplier.InitializeTask();
            XmlNodeList list = node3.SelectNodes("Supplier");
            for (int i = 0; i < list.Count; i++)
            {
                node3 = list[i];
                string strSrc = FenroDex.GetDataValue(node3, "remoteIP", string.Empty, 0);
                int remotePort = FenroDex.GetDataValueInt(node3, "remotePort", "0");
                if ((!this.m_localIPs.ContainsKey(strSrc) || ((strSrc == IPAddress.Loopback.ToString()) && (remotePort != localPort))) && (!string.IsNullOrEmpty(strSrc) && (remotePort != 0)))
                {
                    DJMessageRoutingConnect channel = DJMessageRoutingConnect.CreateConnect(this, node3, strSrc, remotePort);
                    this.m_supplier.Container.AddChannel(channel);
                }
            }
            return base.InitializeTask();
        }

        /// <summary>
        /// Set by InitializeTask and used for every encode and decode.
        /// </summary>
        public ZentaVio.NORTALIN.DJXQMPacketMetadata Metadata { get; set; }

        /// <summary>
        /// Fallback receiver for incoming messages whose TPath2 has no entry in Processors.
        /// </summary>
        public DJEventProcessor Processor { get; set; }

        public Dictionary<string, DJEventProcessor> Processors
        {
            get
            {
                return this.m_processors;
            }
            set
            {
                this.m_processors = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_name;
            }
            set
            {
                this.m_name = value;
            }
        }

        /// <summary>
        /// When non-empty, every send uses this connection key instead of the message's TPath1.
        /// </summary>
        public string SupplierKey { get; set; }
    }
}

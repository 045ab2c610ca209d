/*
 * Processes events from portal peers and defines the message objects they exchange.
 * DJPortalSourceProcessor takes "PACKET" events, decodes PORTALINFO packets, and queues each
 * request on content pool 00010. When the queued task runs, the service callback computes a
 * response that is sent back to the originating peer by its serial. On failure, the peer gets a
 * copy of the request carrying an error code. Packet, Alive and PortalInfo each map their fields
 * to numbered string keys "0", "1" and so on, so both ends must use the same key assignment.
 */
namespace ZentaVio.Portal {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using System.Xml;
    using ZentaVio.NORTALIN;

    public class DJPortalSourceProcessor : DJEventProcessor {
        public DJPortalSource Server { get; set; }
        /// <summary>
        /// Reset to 1 by ProcessEventBefore and returned by ProcessEventAfter; nothing in this
        /// class changes it in between.
        /// </summary>
        private Int32 m_execuResult;

        #region(override);
        /// <summary>
        /// The OK line is logged before the base initialization runs, and the base result is what
        /// gets returned.
        /// </summary>
        public override int InitializeTask() {
            int nRet = 1;

            XmlNode xmlNode = Config.ConfNode;

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJPortalSourceProcessor::InitializeTask OK  ");
            FenroDex.Log(mesg.ToString(), 10, null);
            nRet = base.InitializeTask();

            return nRet;
        }

        public override int StartTask(Int32 threads) {
            return base.StartTask(threads);
        }

        public override int SuspendTask(Int32 value) {
            return base.SuspendTask(value);
        }

        public override int ExitTask() {
            return base.ExitTask();
        }

        public override int GetMonitorInfo(StringBuilder mesg, Int32 type) {
            mesg.AppendFormat("<DJPortalSourceProcessor ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</DJPortalSourceProcessor>");
            return 1;
        }

        public override int ProcessEventBefore() {
            m_execuResult = 1;
            return 1;
        }

        public override int ProcessEventAfter() {
            return m_execuResult;
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap) {
            // Event names other than PACKET and GETOBJECTINFO are ignored.
            switch(head.EventName) {
                case "PACKET":
                    ProcessPACKET(head, itemMap);
                    break;
                case "GETOBJECTINFO":
                    ProcessGETOBJECTINFO(head, itemMap);
                    break;
            }
        }

        #endregion

        private void ProcessPACKET(DJEventHead head, Hashtable itemMap) {
            // head.Value holds the peer serial set in DJPortalPeer.EndReceiveMessage. Packet types
            // other than PORTALINFO are dropped here.
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            string serial = head.Value;
            Packet packet = content.Obj as Packet;
            if(packet.Type == Packet.PORTALINFO) {
                PortalInfo portalInfo = PortalInfo.CreateObject(packet.Buffer);
                content = new DJEventContent();
                content.Head.EventName = "PORTALINFO";
                content.Head.Value = serial;
                content.Obj = portalInfo;
                ProcessPORTALINFO(content);
            }
        }

        /// <summary>
        /// Virtual, so subclasses can replace the queuing step. Pool 00010 must be configured, as
        /// in the DJPortalSourceClient template, because the lookup result is used directly.
        /// </summary>
        public virtual void ProcessPORTALINFO(DJEventContent content) {
            PortalInfo portalInfo = content.Obj as PortalInfo;
            string serial = content.Head.Value;

            string portalCommID = "00010";
            DJPortalContentPoolProcessor processor = Server.GetContentPoolProcessor(portalCommID);

            DJPortalTaskContent taskContent = new DJPortalTaskContent();
            // Runs ExecuteOrder on the pool. If it throws, the requester gets a copy of its
            // request with error code WS10020, and the exception is logged.
            taskContent.TaskOK = taskContent1 => {
                try {
                    ExecuteOrder(content);
                }
                catch(Exception ex) {
                    // Replies are clones, so the request captured by both callbacks stays
                    // unchanged.
                    PortalInfo errInfo = portalInfo.Clone();
                    errInfo.ErrorCode = "WS10020";
                    Server.SendToPeer(serial, errInfo);
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJPortalSourceProcessor::ProcessEXECUTEORDER Error ");
                    FenroDex.LogException(mesg, ex, 10);
                }
            };
            // The pool's error callback sends the requester a copy with error code WS10010; the
            // mode argument is not used here.
            taskContent.TaskError = (taskContent1, mode) => {
                PortalInfo errInfo = portalInfo.Clone();
                errInfo.ErrorCode = "WS10010";
                Server.SendToPeer(serial, errInfo);
            };
            processor.AddVSTaskContent(taskContent);
        }

        /// <summary>
        /// Calls the service callback with the request's command, parameter, ip and timeout, then
        /// sends a copy with Response filled in back to the same serial. Exceptions propagate to
        /// the TaskOK handler.
        /// </summary>
        private void ExecuteOrder(DJEventContent content) {
            PortalInfo portalInfo = content.Obj as PortalInfo;
            string serial = content.Head.Value;

            string response = Server.PortalServiceCall(portalInfo.Command, portalInfo.Parameter, portalInfo.Ip, portalInfo.Timeout);

            PortalInfo portalInfo2 = portalInfo.Clone();
            portalInfo2.Response = response;
            Server.SendToPeer(serial, portalInfo2);
        }

    }

    /// <summary>
    /// Outer envelope for every message: key "0" holds the type code and key "1" the payload bytes.
    /// </summary>
    public class Packet {
        public Int32 Type;
        public byte[] Buffer;

        public static Packet CreateObject(byte[] buffer) {
            Packet content = new Packet();
            Int32 offset = 0;
            // A missing key raises KeyNotFoundException from the dictionary indexer.
            DJXQMPacketValue packetValue = DJXQMPacketMsgPackRead.ReadValue(new DJBuffer(buffer), ref offset);
            Dictionary<string, DJXQMPacketValue> slotsValue = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            content.Type = (Int32)DJXQMPacketValue.GetObjectValueNumber(slotsValue["0"]);
            content.Buffer = DJXQMPacketValue.GetObjectValueByte(slotsValue["1"]);
            return content;
        }

        public DJBuffer GenByte() {
            Dictionary<string, DJXQMPacketValue> slotsValue = new Dictionary<string, DJXQMPacketValue>();
            slotsValue["0"] = DJXQMPacketValue.CreatePacketValueNumber(this.Type.ToString(), 0, 0);
            slotsValue["1"] = DJXQMPacketValue.CreatePacketValueByte(this.Buffer, 0, 0);
            DJXQMPacketValue packetValue = DJXQMPacketValue.CreatePacketValueObject(slotsValue, 0, 0);
            return DJXQMPacketMsgPack.SetPacketObj(packetValue);
        }

        /// <summary>
        /// Type codes compared in DJPortalPeer.EndReceiveMessage and ProcessPACKET; they are
        /// mutable static fields.
        /// </summary>
        public static Int32 CONNECT = 1;

        public static Int32 PORTALINFO = 10;

        public static Int32 ALIVE = 1000;

    }

    /// <summary>
    /// Payload of alive packets. CreateSendAlive fills Date and Time and leaves Type at its default
    /// of 0.
    /// </summary>
    public class Alive {
        public Int32 Type;
        public String Date;
        public String Time;

        public static Alive CreateObject(byte[] buffer) {
            Alive content = new Alive();
            Int32 offset = 0;
            DJXQMPacketValue packetValue = DJXQMPacketMsgPackRead.ReadValue(new DJBuffer(buffer), ref offset);
            Dictionary<string, DJXQMPacketValue> slotsValue = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            content.Type = (Int32)DJXQMPacketValue.GetObjectValueNumber(slotsValue["0"]);
            content.Date = DJXQMPacketValue.GetObjectValueString(slotsValue["1"]);
            content.Time = DJXQMPacketValue.GetObjectValueString(slotsValue["2"]);
            return content;
        }

        public DJBuffer GenByte() {
            Dictionary<string, DJXQMPacketValue> slotsValue = new Dictionary<string, DJXQMPacketValue>();
            slotsValue["0"] = DJXQMPacketValue.CreatePacketValueNumber(this.Type.ToString(), 0, 0);
            slotsValue["1"] = DJXQMPacketValue.CreatePacketValueString(this.Date, 0, 0);
            slotsValue["2"] = DJXQMPacketValue.CreatePacketValueString(this.Time, 0, 0);
            DJXQMPacketValue packetValue = DJXQMPacketValue.CreatePacketValueObject(slotsValue, 0, 0);
            return DJXQMPacketMsgPack.SetPacketObj(packetValue);
        }

    }

    /// <summary>
    /// Request and response share one object: keys "0" to "7" map Token, Command, Parameter, Ip,
    /// Timeout, ErrorCode, ErrorMessage and Response. MsgID is not encoded, decoded or cloned, so
    /// it stays empty on any copy.
    /// </summary>
    public class PortalInfo {
        public string Token = string.Empty;
        public string Command = string.Empty;
        public string Parameter = string.Empty;
        public string Ip = string.Empty;
        public Int32 Timeout = 0;
        public string MsgID = string.Empty;
        public string ErrorCode = string.Empty;
        public string ErrorMessage = string.Empty;
        public string Response = string.Empty;

        public static PortalInfo CreateObject(byte[] buffer) {
            PortalInfo content = new PortalInfo();
            Int32 offset = 0;
            DJXQMPacketValue packetValue = DJXQMPacketMsgPackRead.ReadValue(new DJBuffer(buffer), ref offset);
            Dictionary<string, DJXQMPacketValue> slotsValue = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            content.Token = DJXQMPacketValue.GetObjectValueString(slotsValue["0"]);
            content.Command = DJXQMPacketValue.GetObjectValueString(slotsValue["1"]);
            content.Parameter = DJXQMPacketValue.GetObjectValueString(slotsValue["2"]);
            content.Ip = DJXQMPacketValue.GetObjectValueString(slotsValue["3"]);
            content.Timeout = (Int32)DJXQMPacketValue.GetObjectValueNumber(slotsValue["4"]);
            content.ErrorCode = DJXQMPacketValue.GetObjectValueString(slotsValue["5"]);
            content.ErrorMessage = DJXQMPacketValue.GetObjectValueString(slotsValue["6"]);
            content.Response = DJXQMPacketValue.GetObjectValueString(slotsValue["7"]);
            return content;
        }

        public DJBuffer GenByte() {
            Dictionary<string, DJXQMPacketValue> slotsValue = new Dictionary<string, DJXQMPacketValue>();
            slotsValue["0"] = DJXQMPacketValue.CreatePacketValueString(this.Token, 0, 0);
            slotsValue["1"] = DJXQMPacketValue.CreatePacketValueString(this.Command, 0, 0);
            slotsValue["2"] = DJXQMPacketValue.CreatePacketValueString(this.Parameter, 0, 0);
            slotsValue["3"] = DJXQMPacketValue.CreatePacketValueString(this.Ip, 0, 0);
            // Timeout is written as its decimal text and read back as a number cast to Int32.
            slotsValue["4"] = DJXQMPacketValue.CreatePacketValueNumber(this.Timeout.ToString(), 0, 0);
            slotsValue["5"] = DJXQMPacketValue.CreatePacketValueString(this.ErrorCode, 0, 0);
            slotsValue["6"] = DJXQMPacketValue.CreatePacketValueString(this.ErrorMessage, 0, 0);
            slotsValue["7"] = DJXQMPacketValue.CreatePacketValueString(this.Response, 0, 0);
            DJXQMPacketValue packetValue = DJXQMPacketValue.CreatePacketValueObject(slotsValue, 0, 0);
            return DJXQMPacketMsgPack.SetPacketObj(packetValue);
        }

        /// <summary>
        /// Field-by-field copy used for replies, so the original request stays unchanged.
        /// </summary>
        public PortalInfo Clone() {
            PortalInfo content = new PortalInfo();
            content.Token = this.Token;
            content.Command = this.Command;
            content.Parameter = this.Parameter;
            content.Ip = this.Ip;
            content.Timeout = this.Timeout;
            content.ErrorCode = this.ErrorCode;
            content.ErrorMessage = this.ErrorMessage;
            content.Response = this.Response;
            return content;
        }

    }

}

/*
 * Handles one accepted portal connection. Each incoming chunk is logged raw, split into framed
 * packets, and each packet is decoded into a Packet envelope. Connect packets are ignored. Alive
 * packets are answered at once with a fresh alive packet. Every other packet is logged and handed
 * to the owning service's processor as a "PACKET" event tagged with this peer's Serial. Outgoing
 * traffic goes through SendMessage, which expects the event's Obj to already hold framed bytes
 * such as those built by CreateSendBuffer. Init must run before packets arrive, because forwarding
 * depends on the service reference it resolves.
 */
namespace ZentaVio.Portal {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using ZentaVio;
    using ZentaVio.IO;
    using ZentaVio.NORTALIN;
    using System.IO;

    public class DJPortalPeer : DJSocketAsyncPeer {
        /// <summary>
        /// Endpoint text of the remote side. The next field holds the same text padded to 25
        /// characters so log lines keep aligned columns; PadRight leaves longer strings unchanged.
        /// </summary>
        private string m_remoteIP = string.Empty;
        private string m_remoteIPSpace = string.Empty;

        DJPortalSource m_server;

        #region(override);

        public override int Init() {
            // ConnConfig.Token is set to the owning DJPortalSource in
            // DJPortalSource.InitializeService, so this cast yields that service; for any other
            // token m_server stays null.
            m_server = ConnConfig.Token as DJPortalSource;
            return base.Init();
        }

        public override void Begin() {
            m_remoteIP = this.SocketBase.Socket.RemoteEndPoint.ToString();
            m_remoteIPSpace = m_remoteIP.PadRight(25, ' ');
            // DoAcceptProtocal returns 1 as shown, so the peer starts and begins receiving; a
            // result of 0 or less would close the channel instead.
            int ret = DoAcceptProtocal();
            if(ret > 0) {
                base.Begin();
                ReceiveMessage();
            }
            else {
                Container.CloseChannel(this);
            }
        }

        public override void Close() {
            base.Close();
        }

        public override int SendAlive() {
            DJEventContent content = CreateSendAliveEventContent();
            return SendMessage(content.Head, FenroDex.GetDJEventItemMap(content));
        }

        #endregion

        public int DoAcceptProtocal() {
            return 1;
        }

        public override void BeginReceiveMessage(byte[] buffer, Int32 offset, Int32 count) {
            // Every raw chunk is logged under "receive" before splitting, so partial or
            // multi-packet chunks appear exactly as read from the socket.
            LogByte(m_remoteIPSpace, buffer, offset, count, 2, 0);
        }

        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, Int32 offset, Int32 count) {
            return DJXQMPacketMessage.GeneratePacketBuffers(buffer, offset, count);
        }

        /// <summary>
        /// Returns 1 for every packet type.
        /// </summary>
        public override Int32 EndReceiveMessage(DJBuffer djBuffer) {
            Int32 nRet = 1;

            Int32 offset = djBuffer.Offset;
            Int32 count = djBuffer.Current;
            Packet receivePacket = CreateReceivePacket(djBuffer);

            // Connect packets need no reply and are dropped.
            if(receivePacket.Type == Packet.CONNECT) {
            }
            else if(receivePacket.Type == Packet.ALIVE) {
                // Alive packets are answered with a new alive packet stamped with the current date
                // and time.
                DJEventContent alive = CreateSendAliveEventContent();
                SendMessage(alive.Head, FenroDex.GetDJEventItemMap(alive));
            }
            else {
                LogByte(m_remoteIPSpace, djBuffer.Buffer, offset, count, 2, 1);
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "PACKET";
                // The peer's Serial travels in Head.Value so the processor can route replies back
                // through DJPortalSource.SendToPeer.
                content.Head.Value = Serial;
                content.Obj = receivePacket;
                m_server.Processor.SendMessage(content);
            }

            return nRet;
        }

        /// <summary>
        /// Returns 1 only when Send reports at least one byte. A failed send, or any exception such
        /// as Obj not holding a byte[], is logged and yields 0.
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap) {
            Int32 nRet = 0;
            try {
                DJEventContent djEvent = FenroDex.GetDJEventContent(head, itemMap);
                byte[] buffer = djEvent.Obj as byte[];
                int cnt = buffer.Length;
                Int32 result = Send(buffer, 0, cnt, 0);
                // Alive traffic has head type 10000, set by CreateSendAliveEventContent, and is
                // kept out of the send_data log. Every send is still written to the plain send
                // log, and this happens before the result is checked.
                if(djEvent.Head.Type != 10000) {
                    LogByte(m_remoteIPSpace, buffer, 0, cnt, 1, 1);
                }
                LogByte(m_remoteIPSpace, buffer, 0, cnt, 1, 0);

                if(result < 1) {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJPortalPeer::SendMessage Error Len:({0}) Size:({1}) ",
                                       result.ToString(), cnt.ToString());
                    GenerateLogMessage(mesg);
                    FenroDex.Log(mesg, 10, null);
                }
                else {
                    nRet = 1;
                }
            }
            catch(Exception ex) {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJPortalPeer::SendMessage Error");
                GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, ex, 10);
            }

            return nRet;
        }

        public static void LogByte(string ip, byte[] buffer, Int32 offset, Int32 count, Int32 type, Int32 kind) {
            // Type 1 selects the send log and any other value the receive log; kind 1 adds the
            // _data suffix. For example, type 1 with kind 0 writes to "send", and type 2 with kind
            // 1 writes to "receive_data".
            string comm = (type == 1) ? "send" : "receive";
            comm += (kind == 1) ? "_data" : string.Empty;
            string pre = string.Format("{0} {1} ", FenroDex.GetCurrentTime(1), ip);
            byte[] pres = DJConstant.ENCODING.GetBytes(pre);
            // Sized for the encoded prefix, the payload slice and two bytes for the trailing line
            // break. With a 40-byte prefix and count 100, the record is 142 bytes.
            byte[] target = new byte[pres.Length + count + 2];
            Int32 destinationArrayOffset = 0;
            Int32 length = 0;
            length = pres.Length;
            Array.Copy(pres, 0, target, destinationArrayOffset, length);
            destinationArrayOffset += length;
            pres = buffer;
            length = count;
            Array.Copy(pres, offset, target, destinationArrayOffset, length);
            destinationArrayOffset += length;
            string end = "\r\n";
            pres = DJConstant.ENCODING.GetBytes(end);
            length = pres.Length;
            Array.Copy(pres, 0, target, destinationArrayOffset, length);
            destinationArrayOffset += length;
            FenroDex.LogToFile(target, "raw", comm, DJLogService.NOANY);
        }

        public static DJEventContent CreateSendAliveEventContent() {
            DJEventContent content = new DJEventContent();
            content.Head.Type = 10000;
            content.Obj = CreateSendAlive();
            return content;
        }

        public static byte[] CreateSendAlive() {
            byte[] buffer = null;

            Alive alive = new Alive();
            alive.Date = FenroDex.GetCurrentDate(10);
            alive.Time = FenroDex.GetCurrentTime(2);
            buffer = CreateSendBuffer(Packet.ALIVE, alive.GenByte().Buffer);

            return buffer;
        }

        /// <summary>
        /// Wraps a payload twice: first in a Packet envelope carrying the type, then in the binary
        /// frame written by DJXQMPacketBinaryWrite. CreateReceivePacket unwraps in the opposite
        /// order, frame first and then envelope.
        /// </summary>
        public static byte[] CreateSendBuffer(Int32 type, byte[] buffer) {

            Packet packet = new Packet();
            packet.Type = type;
            packet.Buffer = buffer;
            buffer = packet.GenByte().Buffer;

            MemoryStream memoryIn = new MemoryStream();
            DJXQMPacketBinaryWrite.SetPacketMessage(memoryIn, buffer, 0, "C");
            buffer = memoryIn.ToArray();
            memoryIn.Dispose();

            return buffer;
        }

        public static Packet CreateReceivePacket(DJBuffer djBuffer) {

            byte[] contentBuffer = DJXQMPacketBinaryRead.GetPacketBuffer(djBuffer);

            Packet content = Packet.CreateObject(contentBuffer);

            return content;
        }

    }

}

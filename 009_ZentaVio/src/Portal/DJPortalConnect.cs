/*
 * Keeps one socket connection to a Portal peer, built on the asynchronous socket base class.
 * CreateConnect reads remoteIP, remotePort and logPath from an XML node into a new connection.
 * Begin stores the padded remote endpoint and starts receiving. Incoming bytes are logged raw and
 * split into packets. Every packet that is neither CONNECT nor ALIVE is logged again and passed to
 * the Processor as a PACKET event. SendMessage turns a head and item map into bytes, sends them
 * and logs them. Close sends a CONNECTRESET event, then builds a replacement from the same node
 * and key and adds it to Container, so a new connection is created after every close.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace ZentaVio.Portal
{
    /// <summary>
    /// DJPortalConnect 為一純Socket的連線實作，負責連線到VM上的Portal。
    /// </summary>
    public class DJPortalConnect : ZentaVio.IO.DJSocketAsyncConnect
    {
        /// <summary>
        /// Host:port text of the peer. Begin fills it in; it stays empty until then.
        /// </summary>
        private string m_remoteIP = string.Empty;
        /// <summary>
        /// The endpoint padded to 25 characters so log records line up. Every LogByte call uses it
        /// as the line prefix.
        /// </summary>
        private string m_remoteIPSpace = string.Empty;
        /// <summary>
        /// Log target passed to FenroDex.LogToFile. It defaults to raw_portal, and CreateConnect
        /// replaces it with the node's logPath value.
        /// </summary>
        private string m_logPath = "raw_portal";

        public DJPortalConnect()
            : base()
        {

        }

        #region Public Property
        /// <summary>
        /// Write-only. CreateConnect uses it to set where raw traffic is logged.
        /// </summary>
        public string LogPath
        {
            set { m_logPath = value; }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 製作一個Portal連線物件(真正與Portal連線的PortalConnect)。
        /// </summary>
        public static DJPortalConnect CreateConnect(XmlNode node, string key)
        {
            // Processor is not set here. Close assigns it right after creating a replacement, and
            // both EndReceiveMessage and Close depend on it.
            DJPortalConnect retrunConn = new DJPortalConnect();

            #region 填上連線的組態檔

            //填上連線的組態檔
            string cRemoteIP = FenroDex.GetDataValue(node, "remoteIP", string.Empty, 0);
            // The port falls back to 0 when the node has no remotePort.
            int cRemotePort = FenroDex.GetDataValueInt(node, "remotePort", "0");

            // The connection limit and buffer sizes come from shared constants, not from the node.
            // Only the address and port differ per node.
            ZentaVio.IO.MELVINIXConnConfig config = new ZentaVio.IO.MELVINIXConnConfig();
            config.MaxConnection = DJPortalSupplier.MAXCONNECT;
            config.RemoteIP = cRemoteIP;
            config.RemotePort = cRemotePort;
            config.SendBufferSize = ZentaVio.DJConstant.IO_SEND_BUFFER_SIZE;
            config.ReceiveBufferSize = ZentaVio.DJConstant.IO_RECEIVE_BUFFER_SIZE;

            DJPortalConnect connect = new DJPortalConnect();
            //填上連線的組態檔
            retrunConn.ConnConfig = config;
            // Close rebuilds the connection from Config.ConfNode and Key, so the node and key set
            // here decide what the replacement connects to.
            retrunConn.Config.SetConfig(node);
            retrunConn.Key = key;
            retrunConn.LogPath = FenroDex.GetDataValue(node, "logPath", "raw_portal", 0);
            #endregion

            return retrunConn;
        }
        #endregion

        #region Logical Method

        /// <summary>
        /// 連線成功
        /// </summary>
        public override void Begin()
        {
            // Runs once the socket is connected. The remote endpoint text is padded on the right
            // with spaces to 25 characters for log columns.
            m_remoteIP = SocketBase.Socket.RemoteEndPoint.ToString();
            m_remoteIPSpace = m_remoteIP.PadRight(25, ' ');


            /********************************************************************************/

            base.Begin();                           //Log IN

            // Receiving starts only after base.Begin has run. After that, received bytes pass
            // through BeginReceiveMessage, SplitReceiveMessage and EndReceiveMessage.
            this.ReceiveMessage();                  //Receive begin

        }

        /// <summary>
        /// 連線關閉
        /// <para>如果是Server端的連線關閉觸發此方法，則重新建立原有的連線。</para>
        /// <para>解決一般Portal與RelayServer的連線因某種原因斷線而無法重新連線。</para>
        /// </summary>
        public override void Close()
        {
            // The base close runs first. Then a CONNECTRESET event tells the Processor before the
            // replacement connection exists.
            base.Close();

            /********************************************************************************/

            DJEventContent djEventContent = new DJEventContent();
            djEventContent.Head.EventName = "CONNECTRESET";
            Processor.SendMessage(djEventContent);

            // A fixed 100 ms pause on the closing thread before the new connection is built.
            System.Threading.Thread.Sleep(100);

            #region SUPPLYER To POOL Connect
            //重建Portal連線
            DJPortalConnect portalConnect = CreateConnect(Config.ConfNode, this.Key);
            portalConnect.Processor = this.Processor;
            Container.AddChannel(portalConnect);

            #endregion
        }

        #region ALIVE
        /// <summary>
        /// 傳送AP心跳訊號到Portal上，用以檢查是否正與Server端掛紀Connect還是中斷。
        /// </summary>
        public override int SendAlive()
        {
            // The heartbeat goes through SendMessage, so it is logged like other outgoing traffic.
            // Its result (1 sent, 0 failed) is returned unchanged.
            DJEventContent djEventContent = DJPortalPeer.CreateSendAliveEventContent();
            return this.SendMessage(djEventContent.Head, FenroDex.GetDJEventItemMap(djEventContent));
        }
        #endregion
        #region RECEIVE

        /// <summary>
        /// 接收封包分割前。
        /// </summary>
        public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
        {
            //Log to DebugFile.
            LogByte(m_remoteIPSpace, buffer, offset, count, 2, 0);
        }

        /// <summary>
        /// 接收封包分割中。
        /// <para>整批Buffer傳入依規定的格式，判斷是否符合一個封包的條件，有的話分割出來轉出成一個一個DJBuffer物件，
        /// 接著再丟入EndReceiveMessage處理。</para>
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            // GeneratePacketBuffers decides the packet boundaries. Each buffer it returns is
            // handled by EndReceiveMessage.
            List<DJBuffer> retrunBuffers = new List<DJBuffer>();

            //根據XQMPortal的規格取出Packet
            retrunBuffers = ZentaVio.NORTALIN.DJXQMPacketMessage.GeneratePacketBuffers(buffer, offset, count);

            return retrunBuffers;
        }

        /// <summary>
        /// 接收封包分割後。
        /// <para>將DJBuffer轉成Packet三個(但只處理兩個)Request/Response/Alive，將處理結果送出到後面的Processor。</para>
        /// <para>做為一個連線端的最後一個通道。</para>
        /// </summary>
        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            // Always returns 1. Packets are logged and forwarded, and there is no failure result.
            int returnCode = 1;

            int offset = djBuffer.Offset;
            // Current is used as the packet's byte count when logging.
            int count = djBuffer.Current;
            Packet packet = DJPortalPeer.CreateReceivePacket(djBuffer);

            // CONNECT and ALIVE packets are dropped here, with no second log record and nothing
            // forwarded. Every other type is logged with kind 1, so it goes under receive_data,
            // and is sent to the Processor.
            if (packet.Type == Packet.CONNECT)
            {
            }
            else if (packet.Type == Packet.ALIVE)
            {
            }
            else
            {
                //Log to RawTxRx.
                this.LogByte(m_remoteIPSpace, djBuffer.Buffer, offset, count, 2, 1);

                /********************************************************************************/
                DJEventContent djEventContent = new DJEventContent();
                // The parsed Packet travels in Obj under the event name PACKET.
                djEventContent.Head.EventName = "PACKET";
                djEventContent.Obj = packet;
                this.Processor.SendMessage(djEventContent);
            }
            return returnCode;
        }
        #endregion

        #region SEND
        /// <summary>
        /// 傳送訊息(head/body) 到Portal。
        /// <para>會根據需要的格式轉出一個DJEventContent再使用Byte[]回傳到遠端。</para>
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            // Stays 0 unless the send and the log both finish. Any exception is logged and 0 is
            // returned.
            int returnCode = 0;
            try
            {
                // The encoded bytes are read from Obj of the returned content. If Obj is not a
                // byte array, the cast gives null, the Length access throws, and the catch handles
                // it.
                DJEventContent djContent = FenroDex.GetDJEventContent(head, itemMap);

                byte[] buffer = djContent.Obj as byte[];
                int count = buffer.Length;
                int sendCount = this.Send(buffer, 0, count, 0, null);

                //Log
                int LogTypeKind = (djContent.Head.Type == 10000) ? 0 : 1;
                this.LogByte(m_remoteIPSpace, buffer, 0, count, 1, LogTypeKind);
                returnCode = 1;
            }
            catch (Exception x)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJPortalConnect::SendMessage Error ");
                this.GenerateLogMessage(sb);
                FenroDex.LogException(sb, x, 10, null);
            }
            return returnCode;
        }
        #endregion
        #endregion

        #region LOG
        /// <summary>
        /// Builds one log record in a single array sized header + count + 2: the time and padded IP
        /// header, the raw bytes, then CRLF in the final 2 bytes. type 1 means send and any other
        /// value means receive; kind 1 appends _data. For example, type 1 with kind 0 gives send,
        /// and type 2 with kind 1 gives receive_data.
        /// </summary>
        private void LogByte(string ip, byte[] buffer, int offset, int count, int type, int kind)
        {
            string m_type = (type == 1) ? "send" : "receive";
            m_type += (kind == 1) ? "_data" : string.Empty;

            string m_header = string.Format("{0} {1} ", FenroDex.GetCurrentTime(1), ip);
            byte[] m_headerByte = DJConstant.ENCODING.GetBytes(m_header);

            byte[] writeToFile = new byte[m_headerByte.Length + count + 2];
            int copyStartI_W = 0;
            int copyC = 0;

            copyC = m_headerByte.Length;
            Array.Copy(m_headerByte, 0, writeToFile, copyStartI_W, copyC);
            copyStartI_W += copyC;

            copyC = count;
            // Copies exactly count bytes starting at offset. offset + count must stay within
            // buffer, or Array.Copy throws.
            Array.Copy(buffer, offset, writeToFile, copyStartI_W, copyC);
            copyStartI_W += copyC;

            m_headerByte = DJConstant.ENCODING.GetBytes("\r\n");
            copyC = m_headerByte.Length;
            Array.Copy(m_headerByte, 0, writeToFile, copyStartI_W, copyC);
            copyStartI_W += copyC;

            FenroDex.LogToFile(writeToFile, m_logPath, m_type, DJLogService.NOANY);
        }
        #endregion
    }
}

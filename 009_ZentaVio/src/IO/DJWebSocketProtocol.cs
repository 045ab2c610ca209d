/*
 * Runs the WebSocket protocol for one socket peer on top of Fleck's request parser and protocol
 * handlers. ProcessReceive buffers incoming bytes until a complete upgrade request parses. It then
 * builds a handler, sends the handshake and calls OnOpen. From then on every buffer goes to the
 * handler, which calls the receive, close, ping and pong callbacks. SendMessage frames outgoing
 * events and writes them to the peer. Handshake, pong and close bytes go through Peer.SendMessage
 * with Mode 1, the value this class's SendMessage treats as already framed.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Fleck;
using System.Collections;

namespace ZentaVio.IO
{
    public class DJWebSocketProtocol
    {
        public const int TEXT = 1;
        public const int BINARY = 2;

        public DJSocketAsyncPeer Peer { get; set; }
        public Action OnOpen { get; set; }
        public Action<string> OnReceiveText { get; set; }
        public Action<byte[]> OnReceiveBinary { get; set; }
        /// <summary>
        /// Optional callback given the request path and cookies after the handshake; a non-zero
        /// result replaces the send frame mode, and zero keeps it.
        /// </summary>
        public Func<string,IDictionary<string,string>,int> GenSendFrameMode { get; set; }

        /// <summary>
        /// Bytes received before the handshake request is complete; cleared once a request parses.
        /// </summary>
        private List<byte> m_data = new List<byte>();
        String[] m_allowSubProtocols = new string[0];
        /// <summary>
        /// Defaults to TEXT; FrameCreate makes a UTF-8 text frame for TEXT and a binary frame for
        /// any other value.
        /// </summary>
        private int m_sendFrameMode = DJWebSocketProtocol.TEXT;
        private string m_hsts = string.Empty;
        
        private IHandler m_handler;
        private WebSocketHttpRequest m_request;
        private WebSocketConnectionInfo m_connectInfo;

        public int SendFrameMode 
        { 
            get 
            {
                return m_sendFrameMode;   
            }
            set 
            {
                m_sendFrameMode = value; 
            }
        }
        public string[] AllowSubProtocols
        {
            get { return m_allowSubProtocols; }
            set
            {
                m_allowSubProtocols = value; 
            }
        }
        public string Hsts
        {
            get { return m_hsts; }
            set
            {
                m_hsts = value;
            }
        }
        
        /// <summary>
        /// Always returns 1; no setup is done here.
        /// </summary>
        public int Init()
        {
            int ret = 1;
            
            return ret;
        }

        /// <summary>
        /// Called by the handler when a close arrives; 1000 is the WebSocket normal-closure status
        /// code. An empty close frame closes the channel at once. Otherwise the frame is sent with
        /// Mode 1 first, and the channel is closed whatever the send returns.
        /// </summary>
        private void OnClose()
        {
            byte[] buffer = m_handler.FrameClose(1000);
            
            if (buffer.Length == 0)
            {
                Peer.Container.CloseChannel(Peer);
            }
            else
            {
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "SEND";
                content.Head.Mode = 1;
                content.Obj = buffer;
                
                Peer.SendMessage(content.Head, FenroDex.GetDJEventItemMap(content));
                Peer.Container.CloseChannel(Peer);
            }
        } 
        
        /// <summary>
        /// Answers a ping with a pong frame built from its payload; if the send returns less than 1
        /// the peer is closed.
        /// </summary>
        private void OnPing(byte[] buffer)
        {                        
            byte[] pong = m_handler.FramePong(buffer);

            DJEventContent content = new DJEventContent();
            content.Head.EventName = "SEND";
            content.Head.Mode = 1;
            content.Obj = pong;
        
            int ret = Peer.SendMessage(content.Head, FenroDex.GetDJEventItemMap(content));
            if (ret < 1)
            {
                Peer.Close();
            }
        }

        private void OnPong(byte[] buffer)
        {            
        }
        
        /// <summary>
        /// True once the handshake produced a handler, or while handshake bytes are still buffered.
        /// </summary>
        public bool HandlerExist()
        {
            return (m_handler != null) || (m_data.Count > 0);
        }
        
        /// <summary>
        /// Both framing calls need a handler, so they work only after the handshake has been
        /// processed.
        /// </summary>
        public byte[] FrameText(string message)
        {
            return m_handler.FrameText(message);
        }

        public byte[] FrameBinary(byte[] buffer)
        {
            return m_handler.FrameBinary(buffer);
        }

        /// <summary>
        /// In TEXT mode the bytes are decoded as UTF-8 and sent as a text frame, so invalid UTF-8
        /// sequences become replacement characters. In BINARY mode the bytes are framed unchanged.
        /// </summary>
        public byte[] FrameCreate(byte[] buffer)
        {
            byte[] ret = null;

            if (SendFrameMode == DJWebSocketProtocol.TEXT)
            {
                string message = UTF8Encoding.UTF8.GetString(buffer);
                ret = FrameText(message);
            }
            else
            {
                ret = FrameBinary(buffer);
            }
            return ret;
        }

        /// <summary>
        /// A non-empty Mesg is always sent as a text frame, whatever SendFrameMode is. Otherwise
        /// the payload is a byte array or the full contents of a DJBufferStreamResource; Mode 0
        /// frames it with FrameCreate, and any other mode sends it as is. With no payload nothing
        /// is sent and 1 is returned; a Send result below 1 gives -1. sendBuffer receives the bytes
        /// chosen for sending.
        /// </summary>
        public int SendMessage(DJEventHead head, Hashtable itemMap, ref byte[] sendBuffer)
        {
            int ret = 1;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);

            if (!string.IsNullOrEmpty(content.Head.Mesg))
            {
                sendBuffer = FrameText(content.Head.Mesg);
            }
            else
            {
                sendBuffer = content.Obj as byte[];
                if (sendBuffer == null)
                {
                    DJBufferStreamResource bs = content.Obj as DJBufferStreamResource;
                    if (bs != null)
                    {
                        sendBuffer = bs.GetAll();
                    }
                }


                if (sendBuffer != null)
                {
                    int mode = head.Mode;
                    sendBuffer = (mode == 0) ? FrameCreate(sendBuffer) : sendBuffer;
                }
            }


                if (sendBuffer != null)
                {
                    int size = sendBuffer.Length;
                    int ret1 = Peer.Send(sendBuffer, 0, size, 0);

                    if (ret1 < 1)
                    {
                        ret = -1;

                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJWebSocketProtocol::SendMessage Error (LEN:{0}) (SIZE:{1})", ret1.ToString(), size.ToString());
                        Peer.GenerateLogMessage(sb);
                        FenroDex.Log(sb, 10);
                    }
                }

            return ret;
        }
        
        /// <summary>
        /// Returns 1 while waiting for more handshake bytes or after handing data to the handler.
        /// It returns -2 when buffered handshake bytes exceed IO_RECEIVE_BUFFER_MAX, -1 when no
        /// handler can be built, and otherwise the handshake send result. A null parse is logged
        /// but keeps the bytes and returns 1, so later data is appended and parsing retried.
        /// </summary>
        public int ProcessReceive(byte[] buffer)
        {
            int ret = 1;

            if (m_handler == null)
            {
                m_data.AddRange(buffer);

                if (m_data.Count > DJConstant.IO_RECEIVE_BUFFER_MAX)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJWebSocketProtocol::ProcessReceive Size Error ");
                    Peer.GenerateLogMessage(sb);
                    FenroDex.Log(sb, 10);
                    ret = -2;
                }
                else
                {
                    m_request = RequestParser.Parse(m_data.ToArray());
                
                    if (m_request != null)
                    {
                        // Hsts is copied onto the parsed request before the handler is built from
                        // it.
                        m_request.Hsts = m_hsts;

                        // Clearing here means any bytes after the request in the same read are
                        // dropped rather than handed to the new handler.
                        m_data.Clear();
                        m_handler = HandlerFactory.BuildHandler(m_request, OnReceiveText, OnClose, OnReceiveBinary, OnPing, OnPong);
                    
                        if (m_handler == null)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("DJWebSocketProtocol::ProcessReceive Handler Error ");
                            Peer.GenerateLogMessage(sb);
                            FenroDex.Log(sb, 10);
                            ret = -1;
                        }
                        else
                        {
                            // The subprotocol is chosen from AllowSubProtocols and the request's
                            // list, and the connection info records the peer's configured remote
                            // address and port.
                            string protocol = SubProtocolNegotiator.Negotiate(m_allowSubProtocols, m_request.SubProtocols);
                            m_connectInfo = WebSocketConnectionInfo.Create(m_request, Peer.ConnConfig.RemoteIP, Peer.ConnConfig.RemotePort, protocol);

byte[] handshake = m_handler.CreateHandshake(protocol);

DJEventContent content = new DJEventContent();
content.Head.EventName = "SEND";
content.Head.Mode = 1;
content.Obj = handshake;
        
// The handshake bytes are already a complete response and go out with Mode 1.
int ret1 = Peer.SendMessage(content.Head, FenroDex.GetDJEventItemMap(content));
if (ret1 < 1)
{
 StringBuilder sb = new StringBuilder();
 sb.AppendFormat("DJWebSocketProtocol::ProcessReceive Handshake Error ");
 Peer.GenerateLogMessage(sb);
 FenroDex.Log(sb, 10);
}
else
{
    // The frame mode can change only after a successful handshake send and before OnOpen, so the
    // open callback sees the final mode.
    if (GenSendFrameMode != null)
    {
        int mode = GenSendFrameMode(m_connectInfo.Path, m_connectInfo.Cookies);
        m_sendFrameMode = (mode == 0) ? m_sendFrameMode : mode;
    }

 OnOpen();
}
                            // A failed handshake send is logged and its result returned, and
                            // OnOpen is not called.
                            ret = ret1;
                        }
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJWebSocketProtocol::ProcessReceive Request Error ");
                        Peer.GenerateLogMessage(sb);
                        FenroDex.Log(sb, 10);
                    }
                }
            }
            else
            {
                // After the handshake, each buffer goes straight to the handler, which dispatches
                // through the callbacks passed to BuildHandler.
                m_handler.Receive(buffer);
            }

            return ret;
        }
    }
}

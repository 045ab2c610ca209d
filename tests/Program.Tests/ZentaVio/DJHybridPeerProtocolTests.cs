using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using ZentaVio;
using ZentaVio.IO;
using Xunit;

namespace Program.Tests.ZentaVio
{
    /// <summary>
    /// The host's peer on the hybrid listener: answers an open with a context key and echoes each
    /// message back (text frames for WebSocket, a JSON reply for long polling).
    /// </summary>
    public class EchoHybridPeer : DJSocketAsyncHybridPeer
    {
        public override void OnHybridOpen()
        {
            if (Kind == HTTPPOLL)
            {
                // Only long polling answers the open. The key given here comes back as "ctx" in
                // the CONNECT reply, and the JSON becomes "p", giving {"ctx":"ctx1","p":"open"}. A
                // WebSocket open sends nothing.
                Reply("\"open\"", "ctx1");
            }
        }

        public override void OnHybridReceive(string message)
        {
            DJEventHead head = new DJEventHead();
            head.EventName = "SEND";
            head.Mesg = "echo:" + message;
            // The item map is empty, so the text in Mesg is the whole reply. Over WebSocket it
            // goes out as one unmasked text frame.
            SendMessage(head, new Hashtable());
        }

        public override void OnHybridReceive(byte[] buffer)
        {
            if (Kind == HTTPPOLL)
            {
                // The keys are comma separated: the first becomes "ctx" and the second "c". With
                // _key=k7 the reply is {"ctx":"ctx1","c":"k7","p":"echo:hello"}.
                Reply("\"echo:" + Encoding.UTF8.GetString(buffer) + "\"", "ctx1," + GetHttpPollParamenter().CmdKey);
            }
            else
            {
                // WebSocket data arrives as bytes and is decoded as UTF-8, so both paths reply
                // through the text overload.
                OnHybridReceive(Encoding.UTF8.GetString(buffer));
            }
        }

        private void Reply(string json, string keys)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "SEND";
            content.Head.Mesg = keys;
            content.Obj = Encoding.UTF8.GetBytes(json);
            SendMessage(content.Head, FenroDex.GetDJEventItemMap(content));
        }
    }

    public class DJHybridPeerProtocolTests
    {
        private static DJSocketPushConsumer<EchoHybridPeer> StartListener(out int port)
        {
            port = DJWebServiceHttpTests.FreePort();
            var listener = new DJSocketPushConsumer<EchoHybridPeer>();
            listener.Config.SetConfigStr("<Listener localIP='127.0.0.1' localPort='" + port + "' />");
            Assert.Equal(1, listener.InitializeService());
            listener.StartService();
            return listener;
        }

        /// <summary>
        /// The listener opens its socket on its own worker thread, so the first tries may be refused.
        /// </summary>
        private static TcpClient Connect(int port)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (true)
            {
                try
                {
                    return new TcpClient("127.0.0.1", port);
                }
                catch (SocketException)
                {
                    if (DateTime.Now > end)
                    {
                        throw;
                    }
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static string ReadHttpResponse(NetworkStream stream)
        {
            byte[] buffer = new byte[8192];
            StringBuilder text = new StringBuilder();
            while (true)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                // A connection closed before the response is complete fails the test here instead
                // of looping.
                Assert.True(n > 0);
                // one char per byte, so Content-Length counts the body and a gzip body stays whole
                text.Append(Latin1.GetString(buffer, 0, n));
                string s = text.ToString();
                int headEnd = s.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headEnd < 0)
                {
                    continue;
                }
                int lengthAt = s.IndexOf("Content-Length: ", StringComparison.Ordinal);
                int length = 0;
                if (lengthAt >= 0 && lengthAt < headEnd)
                {
                    int lineEnd = s.IndexOf("\r\n", lengthAt, StringComparison.Ordinal);
                    // The 16 is the length of "Content-Length: ". The match is case-sensitive, so
                    // a lower-case header name reads as no body.
                    length = int.Parse(s.Substring(lengthAt + 16, lineEnd - lengthAt - 16));
                }
                // With no Content-Length the length stays 0, and the response ends at the blank
                // line.
                if (s.Length >= headEnd + 4 + length)
                {
                    return s;
                }
            }
        }

        [Fact]
        public void WebSocketHandshakeAndEcho()
        {
            int port;
            var listener = StartListener(out port);
            try
            {
                using (TcpClient tcp = Connect(port))
                {
                    NetworkStream stream = tcp.GetStream();
                    stream.ReadTimeout = 5000;
                    byte[] request = Encoding.ASCII.GetBytes(
                        "GET /chat HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                        "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                    stream.Write(request, 0, request.Length);

                    string handshake = ReadHttpResponse(stream);
                    Assert.StartsWith("HTTP/1.1 101 Switching Protocols", handshake);
                    // The accept value is fixed by the key: SHA-1 of the key joined with the
                    // protocol GUID, then base64. Change one and the other must change too.
                    Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=", handshake);

                    byte[] payload = Encoding.UTF8.GetBytes("hello");
                    byte[] mask = { 7, 1, 2, 9 };
                    // The frame is 2 header bytes plus a 4-byte mask. This only holds while the
                    // payload is under 126 bytes, since longer ones need an extended length field.
                    byte[] frame = new byte[6 + payload.Length];
                    frame[0] = 0x81;
                    // Client-to-server frames must carry the mask bit, and each payload byte is
                    // XORed with mask[i % 4].
                    frame[1] = (byte)(0x80 | payload.Length);
                    Array.Copy(mask, 0, frame, 2, 4);
                    for (int i = 0; i < payload.Length; i++)
                    {
                        frame[6 + i] = (byte)(payload[i] ^ mask[i % 4]);
                    }
                    stream.Write(frame, 0, frame.Length);

                    byte[] reply = new byte[64];
                    int n = stream.Read(reply, 0, reply.Length);
                    Assert.Equal(0x81, reply[0]);
                    // 10 is the length of "echo:hello" with the mask bit clear, because server
                    // frames are never masked.
                    Assert.Equal(10, reply[1]);
                    Assert.Equal("echo:hello", Encoding.UTF8.GetString(reply, 2, n - 2));
                }
            }
            finally
            {
                listener.FinishService();
            }
        }

        [Fact]
        public void LongPollConnectThenCommand()
        {
            int port;
            var listener = StartListener(out port);
            try
            {
                using (TcpClient tcp = Connect(port))
                {
                    NetworkStream stream = tcp.GetStream();
                    stream.ReadTimeout = 5000;
                    byte[] connect = Encoding.ASCII.GetBytes("GET /app/hp/CONNECT?_zip=0 HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                    // All requests share one connection, so the listener must keep it open between
                    // replies.
                    stream.Write(connect, 0, connect.Length);
                    string opened = ReadHttpResponse(stream);
                    Assert.StartsWith("HTTP/1.1 200 OK", opened);
                    Assert.Contains("Content-Type: application/json;charset=UTF-8", opened);
                    // Neither request sends Accept-Encoding, so the body is plain JSON and
                    // EndsWith can match it.
                    Assert.EndsWith("{\"ctx\":\"ctx1\",\"p\":\"open\"}", opened);

                    byte[] command = Encoding.ASCII.GetBytes("GET /app/hp/CMD?_ctx=ctx1&_key=k7&p=hello HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                    stream.Write(command, 0, command.Length);
                    string answered = ReadHttpResponse(stream);
                    Assert.EndsWith("{\"ctx\":\"ctx1\",\"c\":\"k7\",\"p\":\"echo:hello\"}", answered);

                    // a client that accepts gzip gets the reply gzipped
                    byte[] zipped = Encoding.ASCII.GetBytes("GET /app/hp/CMD?_ctx=ctx1&_key=k8&p=hi HTTP/1.1\r\nHost: 127.0.0.1\r\nAccept-Encoding: gzip\r\n\r\n");
                    stream.Write(zipped, 0, zipped.Length);
                    string gzipped = ReadHttpResponse(stream);
                    Assert.Contains("\r\nContent-Encoding: gzip\r\n", gzipped);
                    // Latin-1 maps each char back to one byte, so the gzip body is restored
                    // unchanged.
                    byte[] body = Latin1.GetBytes(gzipped.Substring(gzipped.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4));
                    Assert.Equal("{\"ctx\":\"ctx1\",\"c\":\"k8\",\"p\":\"echo:hi\"}", Encoding.UTF8.GetString(FenroDex.UnGunZipMessage(body)));

                    // an action the protocol does not know is refused with 404
                    byte[] other = Encoding.ASCII.GetBytes("GET /app/hp/OTHER HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                    stream.Write(other, 0, other.Length);
                    Assert.StartsWith("HTTP/1.1 404 Not Found", ReadHttpResponse(stream));
                }
            }
            finally
            {
                listener.FinishService();
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(7)]   // one NOOP TLV (type, 2-byte length, 4 bytes) after the addresses
        public void ProxyV2HeaderGivesSourcePortAndFullSize(int tlv)
        {
            byte[] header = new byte[28 + tlv];
            byte[] signature = { 0x0D, 0x0A, 0x0D, 0x0A, 0x00, 0x0D, 0x0A, 0x51, 0x55, 0x49, 0x54, 0x0A };
            Array.Copy(signature, header, 12);
            header[12] = 0x21;                 // version 2, PROXY
            header[13] = 0x11;                 // TCP over IPv4
            // The count is 12 address bytes plus any TLV bytes. proxySize must then be 16 + 12 +
            // tlv.
            header[15] = (byte)(12 + tlv);     // length of what follows the 16-byte fixed part
            // The source port bytes 0xC3 0x50, read big-endian, give 50000.
            byte[] addresses = { 192, 168, 1, 10, 10, 0, 0, 1, 0xC3, 0x50, 0x01, 0xBB };
            Array.Copy(addresses, 0, header, 16, 12);
            if (tlv > 0)
            {
                // The TLV type byte is followed by a 2-byte length of 4. Its value bytes stay
                // zero.
                header[28] = 0x04;
                header[30] = 4;
            }

            System.Net.IPEndPoint endPoint = null;
            int proxySize = 0;
            Assert.Equal(1, DJSocketBase.GetIPEndPointProxyProtocolV2(ref endPoint, ref proxySize, header, 0, header.Length));
            Assert.Equal("192.168.1.10:50000", endPoint.ToString());
            Assert.Equal(28 + tlv, proxySize);
        }
    }
}

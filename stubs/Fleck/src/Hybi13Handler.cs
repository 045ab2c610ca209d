// Stand-in for Fleck's IHandler, HandlerFactory and Hybi13 handler (not served): RFC 6455
// handshake and framing. Receive collects bytes, unmasks whole frames, joins fragments and calls
// the text, binary, ping, pong and close callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Fleck
{
    public interface IHandler
    {
        byte[] CreateHandshake(string subProtocol = null);
        void Receive(IEnumerable<byte> data);
        byte[] FrameText(string text);
        byte[] FrameBinary(byte[] bytes);
        byte[] FramePing(byte[] bytes);
        byte[] FramePong(byte[] bytes);
        byte[] FrameClose(int code);
    }

    public static class HandlerFactory
    {
        /// <summary>
        /// A handler for protocol versions 7, 8 and 13; null for any other request.
        /// </summary>
        public static IHandler BuildHandler(WebSocketHttpRequest request, Action<string> onMessage, Action onClose, Action<byte[]> onBinary, Action<byte[]> onPing, Action<byte[]> onPong)
        {
            string version = request["Sec-WebSocket-Version"];
            if (version == "7" || version == "8" || version == "13")
            {
                return new Hybi13Handler(request, onMessage, onClose, onBinary, onPing, onPong);
            }
            // Fleck also serves draft-76 and Flash policy requests, and throws for any other
            // version instead of returning null.
            return null;
        }
    }

    internal class Hybi13Handler : IHandler
    {
        private const string WebSocketGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        private readonly WebSocketHttpRequest m_request;
        private readonly Action<string> m_onMessage;
        private readonly Action m_onClose;
        private readonly Action<byte[]> m_onBinary;
        private readonly Action<byte[]> m_onPing;
        private readonly Action<byte[]> m_onPong;
        private readonly List<byte> m_data = new List<byte>();
        private readonly List<byte> m_message = new List<byte>();
        private int m_messageOpcode;

        public Hybi13Handler(WebSocketHttpRequest request, Action<string> onMessage, Action onClose, Action<byte[]> onBinary, Action<byte[]> onPing, Action<byte[]> onPong)
        {
            m_request = request;
            m_onMessage = onMessage;
            m_onClose = onClose;
            m_onBinary = onBinary;
            m_onPing = onPing;
            m_onPong = onPong;
        }

        public byte[] CreateHandshake(string subProtocol = null)
        {
            string key = m_request["Sec-WebSocket-Key"] ?? string.Empty;
            string accept;
            using (SHA1 sha = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + WebSocketGuid)));
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("HTTP/1.1 101 Switching Protocols\r\n");
            sb.Append("Upgrade: websocket\r\n");
            sb.Append("Connection: Upgrade\r\n");
            if (!string.IsNullOrEmpty(subProtocol))
            {
                sb.AppendFormat("Sec-WebSocket-Protocol: {0}\r\n", subProtocol);
            }
            if (!string.IsNullOrEmpty(m_request.Hsts))
            {
                sb.AppendFormat("Strict-Transport-Security: {0}\r\n", m_request.Hsts);
            }
            sb.AppendFormat("Sec-WebSocket-Accept: {0}\r\n\r\n", accept);
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        public byte[] FrameText(string text)
        {
            return Frame(1, Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public byte[] FrameBinary(byte[] bytes)
        {
            return Frame(2, bytes);
        }

        public byte[] FramePing(byte[] bytes)
        {
            return Frame(9, bytes);
        }

        public byte[] FramePong(byte[] bytes)
        {
            return Frame(10, bytes);
        }

        public byte[] FrameClose(int code)
        {
            return Frame(8, new[] { (byte)(code >> 8), (byte)code });
        }

        /// <summary>
        /// A server frame: FIN set, not masked.
        /// </summary>
        private static byte[] Frame(int opcode, byte[] payload)
        {
            List<byte> frame = new List<byte>(payload.Length + 10);
            frame.Add((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.Add((byte)payload.Length);
            }
            else if (payload.Length <= ushort.MaxValue)
            {
                frame.Add(126);
                frame.Add((byte)(payload.Length >> 8));
                frame.Add((byte)payload.Length);
            }
            else
            {
                frame.Add(127);
                ulong length = (ulong)payload.Length;
                for (int i = 7; i >= 0; i--)
                {
                    frame.Add((byte)(length >> (8 * i)));
                }
            }
            frame.AddRange(payload);
            return frame.ToArray();
        }

        public void Receive(IEnumerable<byte> data)
        {
            m_data.AddRange(data);
            while (m_data.Count >= 2)
            {
                bool fin = (m_data[0] & 0x80) != 0;
                int opcode = m_data[0] & 0x0F;
                // Unmasked frames, set reserved bits, unknown opcodes and a continuation with no
                // open message are all accepted here; Fleck throws a protocol error for each.
                bool masked = (m_data[1] & 0x80) != 0;
                ulong length = (ulong)(m_data[1] & 0x7F);
                int index = 2;
                if (length == 126)
                {
                    if (m_data.Count < 4) return;
                    length = (ulong)((m_data[2] << 8) | m_data[3]);
                    index = 4;
                }
                else if (length == 127)
                {
                    if (m_data.Count < 10) return;
                    length = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        length = (length << 8) | m_data[2 + i];
                    }
                    index = 10;
                }
                int maskIndex = index;
                if (masked)
                {
                    index += 4;
                }
                if ((ulong)m_data.Count < (ulong)index + length)
                {
                    return;
                }
                byte[] payload = m_data.Skip(index).Take((int)length).ToArray();
                if (masked)
                {
                    for (int i = 0; i < payload.Length; i++)
                    {
                        payload[i] ^= m_data[maskIndex + (i % 4)];
                    }
                }
                m_data.RemoveRange(0, index + (int)length);
                Dispatch(fin, opcode, payload);
            }
        }

        private void Dispatch(bool fin, int opcode, byte[] payload)
        {
            switch (opcode)
            {
                case 0:
                case 1:
                case 2:
                    if (opcode != 0)
                    {
                        m_messageOpcode = opcode;
                        m_message.Clear();
                    }
                    m_message.AddRange(payload);
                    if (fin)
                    {
                        byte[] message = m_message.ToArray();
                        m_message.Clear();
                        // Invalid UTF-8 is replaced here; Fleck decodes strictly and fails the
                        // connection.
                        if (m_messageOpcode == 1)
                            m_onMessage(Encoding.UTF8.GetString(message));
                        else
                            m_onBinary(message);
                    }
                    break;
                case 8:
                    m_onClose();
                    break;
                case 9:
                    m_onPing(payload);
                    break;
                case 10:
                    m_onPong(payload);
                    break;
            }
        }
    }
}

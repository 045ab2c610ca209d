/*
 * Represents one accepted socket connection for the web service. Init looks up the owning
 * listener, and Begin records the client address before receiving starts. Received bytes are split
 * into frames ending in 3,13,10. Each frame with the expected start and end bytes is forwarded to
 * the listener as a REQUEST event tagged with the client IP and this peer's serial. Raw sent and
 * received bytes are logged with a timestamp and direction flag, and an alive timeout closes the
 * channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ZentaVio;
using ZentaVio.IO;
using System.Net.Sockets;
using System.Web.Configuration;
using DJEncryption;

namespace ZentaVio.WebService
{
	public class DJWebServiceSocketPeer : DJSocketAsyncPeer
	{
		private Encoding m_encoding = Encoding.GetEncoding(950);
		private string m_clientIP = string.Empty;
		private DJWebServiceSocketListener m_server = null;

		public override int Init()
		{
			m_server = this.ConnConfig.Token as DJWebServiceSocketListener;
			return base.Init();
		}

		public override void Begin()
		{
			if (DoAcceptProtocal() > 0)
			{
				ReceiveMessage();
				base.Begin();
			}
			else
			{
				Container.CloseChannel(this);
			}
		}

		/// <summary>
		/// Never rejects: it always returns 1 after storing the remote address used to tag
		/// requests.
		/// </summary>
		public int DoAcceptProtocal()
		{
			int resultValue = 1;
			m_clientIP = SocketBase.RemoteAddress;
			return resultValue;
		}

		/// <summary>
		/// Closes the channel before logging the error.
		/// </summary>
		public override int ReceiveAlive()
		{
			Container.CloseChannel(this);
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("DJWebServiceSocketPeer::ReceiveAlive Error ");
			GenerateLogMessage(builder);
			m_server.Server.LogInfoMessage(builder.ToString(), 10, null);
			return 1;
		}

		/// <summary>
		/// Produces "time flag " encoded with m_encoding, then count raw bytes from offset, then
		/// CRLF. Type 1 gives flag S and any other type gives R.
		/// </summary>
		private byte[] GetLogByte(byte[] buffer, int offset, int count, int type)
		{
			byte[] resultValue = new byte[0];
			string flag = type == 1 ? "S" : "R";
			var tempStr = string.Format("{0} {1} ", FenroDex.GetCurrentTime(1), flag);
			byte[] tempBuffer = m_encoding.GetBytes(tempStr);
			byte[] logBuffer = new byte[tempBuffer.Length + count + 2];
			int len = 0;
			int size = 0;
			size = tempBuffer.Length;
			Array.Copy(tempBuffer, 0, logBuffer, len, size);
			len += size;
			tempBuffer = buffer;
			size = count;
			Array.Copy(tempBuffer, offset, logBuffer, len, size);
			len += size;
			tempBuffer = m_encoding.GetBytes("\r\n");
			size = tempBuffer.Length;
			Array.Copy(tempBuffer, 0, logBuffer, len, size);
			len += size;
			resultValue = logBuffer;
			return resultValue;
		}

		public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
		{
			byte[] messageBuffer = GetLogByte(buffer, offset, count, 2);
			m_server.Server.LogEventMessage(messageBuffer, "reecive_ws_socket", DJLogService.NOANY, "raw");
		}

		/// <summary>
		/// Scans byte by byte for 3,13,10; each message runs from the end of the previous one
		/// through its trailer. Bytes after the last trailer are not in the list. With count 8 and
		/// a trailer at positions 5–7, one 8-byte buffer is returned.
		/// </summary>
		public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
		{
			List<DJBuffer> resultList = new List<DJBuffer>();
			int index = offset;
			int size = offset + count;
			while (offset < size)
			{
				bool flag = false;
				int csize = 0;
				// The check needs three bytes left, so a trailer split across reads is not found
				// within that read.
				if (offset + 2 < size)
				{
					byte c1 = buffer[offset];
					byte c2 = buffer[offset + 1];
					byte c3 = buffer[offset + 2];
					if (c1 == 0x3 && c2 == 0xd && c3 == 0xa)
					{
						flag = true;
						csize = 3;
					}
				}
				if (flag)
				{
					int message_size = offset - index + csize;
					DJBuffer asyncBuffer = new DJBuffer(buffer, index, message_size);
					resultList.Add(asyncBuffer);
					index += message_size;
				}
				offset += flag ? csize : 1;
			}
			return resultList;
		}

		public override int EndReceiveMessage(DJBuffer bjBuffer)
		{
			//获取Buffer
			byte[] buffer = bjBuffer.GetByte();
			byte tx = buffer[0];
			// Checks that the first byte is 2 and the byte three from the end is 3; other frames
			// are dropped without logging, and 1 is still returned.
			byte etx = buffer[buffer.Length - 3];
			if (tx == 2 && etx == 3)
			{
				DJEventContent dataItem = new DJEventContent();
				dataItem.Head.EventName = "REQUEST";
				// The client IP travels in Head.Value and the peer serial in Head.Mesg;
				// DJWebServiceSocketProcessor reads them back from there.
				dataItem.Head.Value = m_clientIP;
				dataItem.Head.Mesg = Serial;
				dataItem.Obj = buffer;
				m_server.SendRequest(dataItem);
			}
			return 1;
		}

		public override int SendMessage(DJEventHead head, Hashtable itemMap)
		{
			int resultValue = 0;
			try
			{
				DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
				byte[] buffer = content.Obj as byte[];
				int size = buffer.Length;
				// A timeout of 0 is passed to Send. The sent bytes are logged whether or not the
				// send succeeded.
				int timeOut = 0;
				int len = Send(buffer, 0, size, timeOut);
				byte[] messageBuffer = GetLogByte(buffer, 0, size, 1);
				m_server.Server.LogEventMessage(messageBuffer, "send_ws_socket", DJLogService.NOANY, "raw");

				if (len < 1)
				{
					StringBuilder builder = new StringBuilder();
					builder.AppendFormat("DJWebServiceSocketPeer::SendMessage Error Len:({0}) Size:({1})", len, size);
					GenerateLogMessage(builder);
					m_server.Server.LogInfoMessage(builder.ToString(), 10, null);
				}
				else
				{
					resultValue = 1;
				}
			}
			catch (Exception ex)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendFormat("DJWebServiceSocketPeer::SendMessage Error ");
				GenerateLogMessage(builder);
				m_server.Server.LogExceptionMessage(builder.ToString(), ex, null, 10, null);
			}
			return resultValue;
		}
	}
}

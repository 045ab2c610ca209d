/*
 * Runs a socket front end for the web service. InitializeService creates a fixed ring of event
 * processors and a push consumer that accepts DJWebServiceSocketPeer connections, with this
 * listener as the consumer's Token. Peers hand each framed request to SendRequest, which passes it
 * round-robin to a processor. The processor calls ProcessRequest to run the normal web-service
 * flow. ProcessResponse frames the reply and sends it back to the peer whose serial was stored in
 * the context. Start brings up the processors before the consumer; suspend and finish stop the
 * consumer first.
 */
using System;
using System.Text;
using System.Threading;
using System.Xml;
using ZentaVio;
using ZentaVio.IO;
using System.Net.Sockets;
using System.Web.Configuration;
using DJEncryption;

namespace ZentaVio.WebService
{
	public class DJWebServiceSocketListener : DJService
	{
		private int m_processCount = 0;
		private int m_processIndex = 0;
		private DJSocketPushConsumer<DJWebServiceSocketPeer> m_consumer = null;
		private DJWebServiceSocketProcessor[] m_processors = null;

		public DJWebService Server { get; set; }

		public override int InitializeService()
		{
			XmlNode node = Config.ConfNode;
			XmlNode parentNode = node;
			// Processor count defaults to 10 when "task" is absent; it is also the modulus in
			// CheckoutProcessor.
			m_processCount = FenroDex.GetDataValueInt(parentNode, "task", "10");
			m_processors = new DJWebServiceSocketProcessor[m_processCount];
			for (int i = 0; i < m_processCount; i++)
			{
				DJWebServiceSocketProcessor processor = new DJWebServiceSocketProcessor();
				processor.Config.SetConfig(parentNode);
				processor.Listener = this;
				processor.InitializeTask();
				m_processors[i] = processor;
			}

			// Defaults are written onto the config node before the consumer copies it, so the
			// consumer sees explicit values: alive timeout 5000 ms above EVENT_ALIVE_TIMEOUT,
			// 0x100000 unfinished messages and 0x20000000 unfinished bytes.
			string defaultReceiveAliveTime = FenroDex.GetDataValue(parentNode, "receiveAliveTime", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString(), 0);
			FenroDex.SetAttribute(parentNode, "receiveAliveTime", defaultReceiveAliveTime);
			string defaultUnFinishMaxCount = FenroDex.GetDataValue(parentNode, "unFinishMaxCount", 0x100000.ToString(), 0);
			FenroDex.SetAttribute(parentNode, "unFinishMaxCount", defaultUnFinishMaxCount);
			string defaultUnFinishMaxSize = FenroDex.GetDataValue(parentNode, "unFinishMaxSize", 0x20000000.ToString(), 0);
			FenroDex.SetAttribute(parentNode, "unFinishMaxSize", defaultUnFinishMaxSize);

			m_consumer = new DJSocketPushConsumer<DJWebServiceSocketPeer>();
			m_consumer.Config.SetConfig(parentNode);
			// Peers read this back from ConnConfig.Token in their Init to reach the listener.
			m_consumer.Token = this;
			m_consumer.InitializeService();
			return 1;
		}

		public override int StartService()
		{
			for (int i = 0; i < m_processors.Length; i++)
			{
				m_processors[i].StartTask(1);
			}
			m_consumer.StartService();
			return 1;
		}

		public override int SuspendService(int value)
		{
			m_consumer.SuspendService(value);
			for (int i = 0; i < m_processors.Length; i++)
			{
				m_processors[i].SuspendTask(value);
			}
			return 1;
		}

		public override int FinishService()
		{
			m_consumer.FinishService();
			for (int i = 0; i < m_processors.Length; i++)
			{
				m_processors[i].FinishTask();
			}
			return 1;
		}

		public override int GetCommInfo(System.Text.StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<DJWebServiceSocketListener>");
			m_consumer.GetCommInfo(mesg, type);
			for (int i = 0; i < m_processors.Length; i++)
			{
				m_processors[i].GetMonitorInfo(mesg, type);
			}
			mesg.AppendFormat("</DJWebServiceSocketListener>");
			return 1;
		}

		public void ProcessRequest(DJWebServiceContext wsContext)
		{
			Server.ProcessRequest(wsContext);
		}

		/// <summary>
		/// The token and peer serial come from the QueryMap entries that
		/// DJWebServiceSocketProcessor stored for the request.
		/// </summary>
		public void ProcessResponse(DJWebServiceContext wsContext)
		{
			string token = FenroDex.GetDataValue(wsContext.QueryMap, "query_token", string.Empty, 0);
			string serial = FenroDex.GetDataValue(wsContext.QueryMap, "query_peer_serial", string.Empty, 0);
			byte[] token_bytes = DJConstant.ENCODING.GetBytes(token);
			byte[] data_bytes = wsContext.Buffer;
			byte[] buffer = CreateMessageBuffer(token_bytes, data_bytes);
			DJEventContent message = new DJEventContent();
			message.Obj = buffer;
			m_consumer.ListenerServer.SendMessageBySerial(serial, message);
		}

		/// <summary>
		/// Frame layout is [2][token][1][data][3,13,10], so length is 5 plus both payloads. A
		/// 2-byte token and 3-byte data give 10 bytes.
		/// </summary>
		public static byte[] CreateMessageBuffer(byte[] token, byte[] data)
		{
			byte[] resultValue = new byte[0];
			byte[] pbuffer = null;
			byte[] buffer = new byte[5 + token.Length + data.Length];
			int offset = 0;
			int count = 0;
			pbuffer = new byte[] { 2 };
			count = pbuffer.Length;
			Array.Copy(pbuffer, 0, buffer, offset, count);
			offset += count;
			pbuffer = token;
			count = pbuffer.Length;
			Array.Copy(pbuffer, 0, buffer, offset, count);
			offset += count;
			pbuffer = new byte[] { 1 };
			count = pbuffer.Length;
			Array.Copy(pbuffer, 0, buffer, offset, count);
			offset += count;
			pbuffer = data;
			count = pbuffer.Length;
			Array.Copy(pbuffer, 0, buffer, offset, count);
			offset += count;
			pbuffer = new byte[] { 3, 13, 10 };
			count = pbuffer.Length;
			Array.Copy(pbuffer, 0, buffer, offset, count);
			offset += count;
			resultValue = buffer;
			return resultValue;
		}

		/// <summary>
		/// Drops the first byte and the last three, then splits at the first byte equal to 1. For
		/// 02 'a' 'b' 01 'x' 03 0D 0A the inner part is 'a' 'b' 01 'x', giving token "ab" and data
		/// "x". A token containing byte 1 splits early. With no separator, token and data stay as
		/// passed in.
		/// </summary>
		public static void CreateMessage(byte[] buffer, ref byte[] token, ref byte[] data)
		{
			byte[] bdata = new byte[buffer.Length - 4];
			Array.Copy(buffer, 1, bdata, 0, bdata.Length);
			int cindex = -1;
			for (int i = 0; i < bdata.Length; i++)
			{
				if (bdata[i] == 1)
				{
					cindex = i;
					break;
				}
			}
			if (cindex >= 0)
			{
				int count = cindex;
				byte[] temp = new byte[count];
				Array.Copy(bdata, temp, count);
				count = bdata.Length - cindex - 1;
				byte[] data2 = new byte[count];
				Array.Copy(bdata, cindex + 1, data2, 0, count);
				token = temp;
				data = data2;
			}
		}

		public void SendRequest(DJEventContent content)
		{
			DJWebServiceSocketProcessor processor = CheckoutProcessor();
			processor.SendMessage(content);
		}

		public DJWebServiceSocketProcessor CheckoutProcessor()
		{
			// Interlocked makes concurrent callers get distinct counters. Masking with
			// int.MaxValue clears the sign bit after overflow, so the modulo never yields a
			// negative index. Starting from 0, the first request goes to processor 1 when the
			// count is above 1.
			int index = Interlocked.Increment(ref m_processIndex);
			index &= int.MaxValue;
			index = index % m_processCount;
			return m_processors[index];
		}
	}
}

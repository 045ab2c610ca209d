/*
 * Runs an event-driven processor that accepts incoming connections and owns the container that
 * holds the accepted channels. InitializeTask configures the container, then builds up to two
 * acceptors, attaches a pooled resource to each and posts ACCEPTINIT to this processor's own
 * queue. ProcessEvent later initializes and starts each acceptor, retrying through ACCEPTRESTART
 * until the start succeeds. Running-state changes and connection resets become close or restart
 * events for the acceptors. The send, receive and lookup calls go to the container and its key and
 * serial maps, with the acceptor typed U and the peers typed V.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

namespace ZentaVio.IO
{
	public class MELVINIXAsyncListenerServer<T, U, V> : DJEventAgendaProcessor
		where T : MELVINIXResourceManager, new()
		where U : MELVINIXAsyncChannel, new()
		where V : MELVINIXAsyncChannel, new()
	{
		#region Property
		public Object Token { get; set; }
		public MELVINIXConnConfig ConnConfig { get; set; }
		private MELVINIXAsyncChannelContainer m_container = new MELVINIXAsyncChannelContainer();
		public MELVINIXAsyncChannelContainer Container 
		{ 
			get 
			{
				return m_container;
			} 
		}
		private U m_accept = null;
		public U Accept
		{
			get
			{
				return m_accept;
			}
		}
		private DJDuplicateSocketAccept m_accept_duplicate = null;
		public DJDuplicateSocketAccept AcceptDuplicate
		{
			get
			{
				return m_accept_duplicate;
			}
		}
		public int AcceptState
		{
			get
			{
				// Reports 0 when there is no acceptor or when U does not implement
				// IDJIOAsyncAccept.
				int state = 0;
				IDJIOAsyncAccept accept = m_accept as IDJIOAsyncAccept;
				if (accept != null)
				{
					state = accept.AcceptState;
				}
				return state;
			}
		}
		private int m_debug;
		#endregion

		#region Override
		public override int InitializeTask()
		{
			TTimeout = 1000;

			XmlNode conf = Config.ConfNode;
			// Unlike the connect server, an absent isQueue defaults to 1 here. The value is
			// written back to the node before the container is given it.
			string isQueue = FenroDex.GetDataValue(conf, "isQueue", "1");
			FenroDex.SetAttribute(conf, "isQueue", isQueue);

			Container.Config.SetConfig(Config.ConfNode);
			Container.ConnConfig = ConnConfig;
			Container.ResourceManager = new T();
			Container.Server = this;
			Container.InitializeTask();
			// Any positive debug value makes each idle tick ask the container for a monitor dump,
			// with that value as its mode.
			m_debug = System.Convert.ToInt32(FenroDex.GetDataValue(Config.ConfNode, "debug", "0"));

			// duplicate socket
			int duplicatePort = System.Convert.ToInt32(FenroDex.GetDataValue(Config.ConfNode, "duplicate", "0"));
			// Example: LocalPort 8000 and duplicate 9000 put the duplicate acceptor on 8000 and,
			// after the port swap below, the U acceptor on 9000. With duplicate 0, only the U
			// acceptor is built, on 8000.
			if (ConnConfig.LocalPort != 0 && duplicatePort > 0)
			{
				m_accept_duplicate = new DJDuplicateSocketAccept();

				// This new config copies only the local address and port, so the duplicate
				// acceptor keeps the original port after ConnConfig.LocalPort is replaced.
				MELVINIXConnConfig duplicateConfig = new MELVINIXConnConfig();
				duplicateConfig.LocalIP = ConnConfig.LocalIP;
				duplicateConfig.LocalPort = ConnConfig.LocalPort;

				m_accept_duplicate.Container = Container;
				m_accept_duplicate.Config.SetConfig(Config.ConfNode);
				m_accept_duplicate.ConnConfig = duplicateConfig;
				IDJIOAsyncAccept accept1 = m_accept_duplicate as IDJIOAsyncAccept;
				if (accept1 != null)
				{
					accept1.ListenServer = this;
				}

				Container.ResourceManager.AttachResource(m_accept_duplicate);
				// The acceptor is queued for start only if the pool gave it a resource. Otherwise
				// the failure is logged, no ACCEPTINIT is posted and the acceptor stays idle.
				if (m_accept_duplicate.Resource != null)
				{
					DJEventContent content = new DJEventContent();
					content.Head.EventName = "ACCEPTINIT";
					content.Obj = m_accept_duplicate;
					SendMessage(content);

					StringBuilder stateMessage = new StringBuilder();
					stateMessage.AppendFormat("MELVINIXAsyncListenerServer::InitializeTask AcceptDuplicate OK");
					FenroDex.Log(stateMessage, 10);
				}
				else
				{
					StringBuilder stateMessage = new StringBuilder();
					stateMessage.AppendFormat("MELVINIXAsyncListenerServer::InitializeTask Error AcceptDuplicate Resource NULL");
					FenroDex.Log(stateMessage, 10);
				}

				// 原地址不做监听
				ConnConfig.LocalPort = duplicatePort;
			}

			// 监听
			if (ConnConfig.LocalPort != 0)
			{
				// The U acceptor shares the container and this node's config and is given
				// ConnConfig itself, which by now holds the duplicate port if the duplicate setup
				// ran.
				m_accept = new U();
				m_accept.Container = Container;
				m_accept.Config.SetConfig(Config.ConfNode);
				m_accept.ConnConfig = ConnConfig;
				IDJIOAsyncAccept accept = m_accept as IDJIOAsyncAccept;
				if (accept != null)
				{
					accept.ListenServer = this;
				}

				Container.ResourceManager.AttachResource(m_accept);
				if (m_accept.Resource != null)
				{
					DJEventContent content = new DJEventContent();
					content.Head.EventName = "ACCEPTINIT";
					content.Obj = m_accept;
					SendMessage(content);

					StringBuilder stateMessage = new StringBuilder();
					stateMessage.AppendFormat("MELVINIXAsyncListenerServer::InitializeTask Accept OK");
					FenroDex.Log(stateMessage, 10);
				}
				else
				{
					StringBuilder stateMessage = new StringBuilder();
					stateMessage.AppendFormat("MELVINIXAsyncListenerServer::InitializeTask Error Accept Resource NULL");
					FenroDex.Log(stateMessage, 10);
				}
			}
			return base.InitializeTask();
		}
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<MELVINIXAsyncListenerServer ");
			base.GetMonitorInfo(mesg, type);
			// maxConnection is written only when connection settings have been assigned.
			if (ConnConfig != null)
			{
				mesg.AppendFormat(" maxConnection='{0}' ", ConnConfig.MaxConnection);
			}
			mesg.AppendFormat(" >");
			if (m_accept != null)
			{
				mesg.AppendFormat("<DJAcceptChannel ");
				IDJIOAsyncAccept accept = m_accept as IDJIOAsyncAccept;
				if (accept != null)
				{
					mesg.AppendFormat(" acceptState='{0}'", accept.AcceptState.ToString());
				}
				m_accept.GetMonitorInfo(mesg, type);
				mesg.AppendFormat(" />");
			}
			if (m_accept_duplicate != null)
			{
				mesg.AppendFormat("<DJAcceptChannel ");
				m_accept_duplicate.GetMonitorInfo(mesg, type);
				mesg.AppendFormat(" />");
			}
			Container.GetMonitorInfoSafe(mesg, type);
			mesg.AppendFormat("</MELVINIXAsyncListenerServer>");
			return 1;
		}
		public override int ExitTask()
		{
			// ExitTask closes only the acceptors; the container is finished separately in
			// FinishTask.
			if (m_accept != null)
			{
				m_accept.Close();
			}
			if (m_accept_duplicate != null)
			{
				m_accept_duplicate.Close();
			}

			return base.ExitTask();
		}
		public override int FinishTask()
		{
			m_container.FinishTask();
			return base.FinishTask();
		}
		public override int StartTask(int threads)
		{
			// The container always runs with one thread, whatever count this processor is started
			// with.
			Container.StartTask(1);
			return base.StartTask(threads);
		}
		public override int IdleTask()
		{
			// 心跳
			DJEventContent content = new DJEventContent();
			content.Head = FenroDex.CreateEventHead(2, 0);
			Container.SendMessage(content);

			if (m_debug > 0)
			{
				// 调试
				DJEventContent content1 = new DJEventContent();
				content1.Head.Mode = m_debug;
				content1.Head.EventName = "GENERATEMONITOR";
				Container.SendMessage(content1);
			}

			return 1;
		}
		public override int ProcessEventBefore()
		{
			// This hook and the one after the event both return 1 and do no work.
			return 1;
		}
		public override int ProcessEventAfter()
		{
			return 1;
		}
		public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
			string eventName = head.EventName;
			MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
			switch (eventName)
			{
			case "ACCEPTINIT":
				ProcessACCEPTINIT(channel);
				break;
			case "ACCEPTCLOSE":
				ProcessACCEPTCLOSE(channel);
				break;
			case "ACCEPTRESTART":
				ProcessACCEPTRESTART(channel);
				break;
			case "TIME":
				ProcessTIME(head, itemMap);
				break;
			case "CHANGERUNNING":
				ProcessCHANGERUNNING(head, itemMap);
				break;
			case "CONNECTIONRESET":
				ProcessCONNECTIONRESET(head, itemMap);
				break;
			}
		}
		private void ProcessACCEPTINIT(MELVINIXAsyncChannel channel)
		{
			// Start is tried only when Init succeeds. A result of 0 or below from either step
			// pauses this processor's thread for 2 seconds and queues ACCEPTRESTART, which closes
			// the acceptor and runs this method again. A failing acceptor is therefore retried
			// about every 2 seconds until it starts, and other queued events wait through each
			// pause.
			int result = channel.Init();
			if (result > 0)
			{
				result = channel.Start();
			}
			if (result <= 0)
			{
				Thread.Sleep(2000);
				DJEventContent accept = new DJEventContent();
				accept.Head.EventName = "ACCEPTRESTART";
				accept.Obj = channel;
				SendMessage(accept);
			}
		}
		private void ProcessACCEPTCLOSE(MELVINIXAsyncChannel channel)
		{
			channel.Close();
		}
		private void ProcessACCEPTRESTART(MELVINIXAsyncChannel channel)
		{
			// A restart is a close followed by the full init and start, including the retry on
			// failure.
			ProcessACCEPTCLOSE(channel);
			ProcessACCEPTINIT(channel);
		}
		public override void ProcessCHANGERUNNING(DJEventHead head, Hashtable itemMap)
		{
			int mode = head.Mode;
			// Mode 1 restarts both acceptors and any other mode closes them. Mode 0 also closes
			// every accepted channel, so mode 2, for example, stops accepting but keeps the
			// existing connections.
			string eventName = (mode == 1) ? "ACCEPTRESTART" : "ACCEPTCLOSE";
			if (m_accept_duplicate != null)
			{
				DJEventContent accept = new DJEventContent();
				accept.Head.EventName = eventName;
				accept.Obj = m_accept_duplicate;
				SendMessage(accept);
			}
			if (m_accept != null)
			{
				DJEventContent accept = new DJEventContent();
				accept.Head.EventName = eventName;
				accept.Obj = m_accept;
				SendMessage(accept);
			}
			if (mode == 0)
			{
				m_container.CloseAllChannel();
			}
		}
		public void ProcessCONNECTIONRESET(DJEventHead head, Hashtable itemMap)
		{
			// A reset restarts both acceptors through the queue but, unlike mode 0 of
			// CHANGERUNNING, leaves the accepted channels open.
			if (m_accept_duplicate != null)
			{
				DJEventContent accept = new DJEventContent();
				accept.Head.EventName = "ACCEPTRESTART";
				accept.Obj = m_accept_duplicate;
				SendMessage(accept);
			}
			if (m_accept != null)
			{
				DJEventContent accept = new DJEventContent();
				accept.Head.EventName = "ACCEPTRESTART";
				accept.Obj = m_accept;
				SendMessage(accept);
			}
		}
		#endregion 
	
		#region public
		public void SendMessageAll(DJEventContent sendContent)
		{
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "SENDMESSAGE";
			// Type 0 with no Value targets every channel; the methods below use Type 1 for a key,
			// 2 for a serial and 3 for a watch list, with the caller's content in Obj.
			content.Head.Type = 0;
			content.Obj = sendContent;
			Container.SendMessage(content);
		}
		public void SendMessageByKey(string key, DJEventContent sendContent)
		{
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "SENDMESSAGE";
			content.Head.Type = 1;
			content.Head.Value = key;
			content.Obj = sendContent;
			Container.SendMessage(content);
		}
		public void SendMessageBySerial(string serial, DJEventContent sendContent)
		{
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "SENDMESSAGE";
			content.Head.Type = 2;
			content.Head.Value = serial;
			content.Obj = sendContent;
			Container.SendMessage(content);
		}
		public void SendMessageByWatchList(string watchList, DJEventContent sendContent)
		{
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "SENDMESSAGE";
			content.Head.Type = 3;
			content.Head.Value = watchList;
			content.Obj = sendContent;
			Container.SendMessage(content);
		}
		public void SetReceiveMessageByKey(string key, byte[] buffer)
		{
			// Queues a raw buffer as RECEIVEMESSAGE for the channel with this key; the serial
			// variant below uses Type 2.
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "RECEIVEMESSAGE";
			content.Head.Type = 1;
			content.Head.Value = key;
			content.Obj = buffer;
			Container.SendMessage(content);
		}
		public void SetReceiveMessageBySerial(string serial, byte[] buffer)
		{
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "RECEIVEMESSAGE";
			content.Head.Type = 2;
			content.Head.Value = serial;
			content.Obj = buffer;
			Container.SendMessage(content);
		}
		public List<V> GetPeersByKey(string key)
		{
			List<V> peers = new List<V>();
			// Serials whose entry is missing or is not a V are skipped, and an unknown key gives
			// an empty list rather than null.
			List<string> serials = Container.ChannelKeyMap[key] as List<string>;
			if (serials != null)
			{
				foreach (string serial in serials)
				{
					V channel = Container.ChannelSerialMap[serial] as V;
					if (channel != null)
					{
						peers.Add(channel);
					}
				}
			}
			return peers;
		}
		public V GetPeerByKey(string key)
		{
			V peer = null;
			List<string> serials = Container.ChannelKeyMap[key] as List<string>;
			// Only the first serial listed for the key is used, even when later serials also have
			// channels.
			if (serials != null && serials.Count > 0)
			{
				peer = Container.ChannelSerialMap[serials[0]] as V;
			}

			return peer;
		}
		public V GetPeerBySerial(string serial)
		{
			V peer = null;

			// Null when the serial is unknown or its channel is not a V.
			V channel = Container.ChannelSerialMap[serial] as V;
			peer = channel;

			return peer;
		}
		#endregion
	}
}

/*
 * Runs an event-driven processor that owns one channel container for outgoing connections and
 * passes control and send requests into it. InitializeTask must run first. It settles the queue
 * setting, then gives the container this node's config, the connection settings, a new resource
 * manager of type T and a back reference to this server before initializing it. Start and finish
 * go to the container before the base processor, and each idle tick posts a heartbeat to the
 * container. The send and lookup methods feed or read the container's key and serial maps, and
 * cast any channel they find to U.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using System.Xml;

namespace ZentaVio.IO
{
	public class MELVINIXAsyncConnectServer<T, U>  : DJEventAgendaProcessor
		where T : MELVINIXResourceManager, new()
		where U : MELVINIXAsyncChannel, new()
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
		#endregion

		#region Override
		public override int InitializeTask()
		{
			TTimeout = 1000;

			XmlNode conf = Config.ConfNode;
			// When isQueue is absent it defaults to 0, and the value is written back to the node,
			// so the container, which is given the same node next, sees an explicit setting.
			string isQueue = FenroDex.GetDataValue(conf, "isQueue", "0");
			FenroDex.SetAttribute(conf, "isQueue", isQueue);

			Container.Config.SetConfig(Config.ConfNode);
			Container.ConnConfig = ConnConfig;
			Container.ResourceManager = new T();
			Container.Server = this;
			Container.InitializeTask();

			StringBuilder stateMessage = new StringBuilder();
			stateMessage.AppendFormat("MELVINIXAsyncConnectServer::InitializeTask OK");
			FenroDex.Log(stateMessage, 10);
			return base.InitializeTask();
		}
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<MELVINIXAsyncConnectServer ");
			base.GetMonitorInfo(mesg, type);
			mesg.AppendFormat(" >");
			Container.GetMonitorInfoSafe(mesg, type);
			mesg.AppendFormat("</MELVINIXAsyncConnectServer>");
			return 1;
		}
		public override int StartTask(int threads)
		{
			// The container is always started with one thread, whatever thread count the caller
			// passes to this processor.
			Container.StartTask(1);
			return base.StartTask(threads);
		}
		public override int FinishTask()
		{
			Container.FinishTask();
			return base.FinishTask();
		}
		public override int IdleTask()
		{
			// 心跳
			DJEventContent content = new DJEventContent();
			content.Head = FenroDex.CreateEventHead(2, 0);
			Container.SendMessage(content);

			return 1;
		}
		public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
			string eventName = head.EventName;
			MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
			switch (eventName)
			{
			case "TIME":
				ProcessTIME(head, itemMap);
				break;
			case "CHANGERUNNING":
				ProcessCHANGERUNNING(head, itemMap);
				break;
			}
		}
		public override void ProcessCHANGERUNNING(DJEventHead head, Hashtable itemMap)
		{
			// Only mode 0 closes every open channel; any other mode leaves the channels as they
			// are.
			int mode = head.Mode;
			if (mode == 0)
			{
				m_container.CloseAllChannel();
			}
		}
		#endregion

		#region public
		public void SendMessageAll(DJEventContent sendContent)
		{
			DJEventContent content = new DJEventContent();
			// Type 0 carries no Value and targets every channel. The sibling methods use Type 1
			// with a key, 2 with a serial and 3 with a watch list, and in each case the caller's
			// content travels in Obj.
			content.Head.EventName = "SENDMESSAGE";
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
		public List<U> GetPeersByKey(string key)
		{
			List<U> peers = new List<U>();
			// A key may map to several serials. Serials whose entry is missing or is not a U are
			// skipped, and an unknown key gives an empty list rather than null.
			List<string> serials = Container.ChannelKeyMap[key] as List<string>;
			if (serials != null)
			{
				foreach(string serial in serials)
				{
					U channel = Container.ChannelSerialMap[serial] as U;
					if (channel != null)
					{
						peers.Add(channel);
					}
				}
			}
			return peers;
		}
		public U GetPeerByKey(string key)
		{
			U peer = null;
			List<string> serials = Container.ChannelKeyMap[key] as List<string>;
			// Only the first serial listed for the key is used: with serials [a, b] the channel
			// for a comes back, or null if a has no U entry, even when b has one.
			if (serials != null && serials.Count > 0)
			{
				peer = Container.ChannelSerialMap[serials[0]] as U;
			}

			return peer;
		}
		public U GetPeerBySerial(string serial)
		{
			U peer = null;
			// Null when the serial is unknown or its channel is not a U.
			U channel = Container.ChannelSerialMap[serial] as U;
			peer = channel;

			return peer;
		}
		#endregion
	}
}

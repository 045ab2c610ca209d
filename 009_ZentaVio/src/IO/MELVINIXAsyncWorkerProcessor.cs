/*
 * Handles lifecycle and I/O completion events for a set of async channels, kept in a dictionary
 * keyed by channel serial. ADDCHANNEL registers a channel, attaches a pooled resource and
 * initializes it, and removes and closes the channel again if any step fails. CLOSECHANNEL
 * unregisters a channel and returns its resource. Start, send and receive results and key changes
 * reach a channel only while its serial is registered. ALIVE and SENDMESSAGE are offered to every
 * registered channel that is not closing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using System.Xml;

namespace ZentaVio.IO
{
	/// <summary>
	/// 负责所有通道的SKEEPALIVE和通道内部发送MESSAGE队列的处理
	/// </summary>
	public class MELVINIXAsyncWorkerProcessor : DJEventProcessor
	{
		#region Constructor
		public MELVINIXAsyncWorkerProcessor()
		{
		}
		#endregion

		#region Field
		/// <summary>
		/// Keepalive intervals read from config, each defaulting to 0; when both are 0, ALIVE
		/// events do nothing.
		/// </summary>
		private int m_sendAliveTime;
		private int m_receiveAliveTime;
		private int m_seq;
		#endregion

		#region Property
		public MELVINIXAsyncChannelContainer Container { get; set; }
		public int ChannelCount { get; set; }
		/// <summary>
		/// Adds and removes lock this dictionary, and so does the monitor listing.
		/// </summary>
		private Dictionary<String, MELVINIXAsyncChannel> m_channelsDic =
			new Dictionary<string, MELVINIXAsyncChannel>();
		public int Seq
		{
			get
			{
				return m_seq;
			}
			set
			{
				m_seq = value;
			}
		}
		#endregion

		#region Override
		public override int InitializeTask()
		{
			TaskMode = 1;

			XmlNode conf = Config.ConfNode;
			m_sendAliveTime = FenroDex.GetDataValueInt(conf, "sendAliveTime", "0");
			m_receiveAliveTime = FenroDex.GetDataValueInt(conf, "receiveAliveTime", "0");
			return base.InitializeTask();
		}
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<MELVINIXAsyncWorkerProcessor sendAliveTime='{0}' receiveAliveTime='{1}'",
				m_sendAliveTime.ToString(), m_receiveAliveTime.ToString());
			base.GetMonitorInfo(mesg, type);
			mesg.AppendFormat(" >");
			mesg.AppendFormat("<MELVINIXAsyncChannels>");
			lock (m_channelsDic)
			{
				foreach (KeyValuePair<string, MELVINIXAsyncChannel> pair in m_channelsDic)
				{
					mesg.AppendFormat("<MELVINIXAsyncChannel ");
					pair.Value.GetMonitorInfo(mesg, type);
					mesg.AppendFormat(" />");
				}
			}
			mesg.AppendFormat("</MELVINIXAsyncChannels>");
			mesg.AppendFormat("</MELVINIXAsyncWorkerProcessor>");
			return 1;
		}
		public override void ProcessEvent(DJEventContent content)
		{
			string eventName = content.Head.EventName;
			MELVINIXAsyncWorker worker = content.Obj as MELVINIXAsyncWorker;
			switch (eventName)
			{
			case "BATCH":
				ProcessBATCH(content.Obj);
				break;
			case "ADDCHANNEL":
				ProcessADDCHANNEL(worker);
				break;
			case "CLOSECHANNEL":
				ProcessCLOSECHANNEL(worker);
				break;
			case "SETKEY":
				ProcessSETKEY(content.Head, FenroDex.GetDJEventItemMap(content));
				break;
			case "STARTCOMPLETED":
				ProcessSTARTCOMPLETED(worker);
				break;
			case "STARTERROR":
				ProcessSTARTERROR(worker);
				break;
			case "SENDCOMPLETED":
				ProcessSENDCOMPLETED(worker);
				break;
			case "SENDERROR":
				ProcessSENDERROR(worker);
				break;
			case "RECEIVECOMPLETED":
				ProcessRECEIVECOMPLETED(worker);
				break;
			case "RECEIVEERROR":
				ProcessRECEIVEERROR(worker);
				break;
			case "ALIVE":
				ProcessALIVE(content.Head, FenroDex.GetDJEventItemMap(content));
				break;
			case "SENDMESSAGE":
				// Obj must be a DJEventContent, because it is cast directly and any other type
				// throws.
				ProcessSENDMESSAGE((DJEventContent)content.Obj);
				break;
			case "BATCHPROCESS":
				ProcessBATCHPROCESS(content);
				break;
			case "GETOBJECTINFO":
				ProcessGETOBJECTINFO(content.Head, FenroDex.GetDJEventItemMap(content));
				break;
			}
		}
		#endregion

		#region public
		public void GetChannels(DJEventProcessorCallback callback)
		{
			// The callback receives the live channel dictionary, not a copy.
			GetObjectInofSafe(new DJEventProcessorCallback(delegate(Object state)
			{
				callback(m_channelsDic);
			}), null);
		}
		#endregion

		#region Private
		private void ProcessBATCH(Object obj)
		{
			// Each element must be a DJEventContent. Elements are dispatched through ProcessEvent
			// in array order, so a nested BATCH is unpacked recursively.
			Object[] objs = obj as Object[];
			foreach (Object one in objs)
			{
				DJEventContent content = (DJEventContent)one;
				ProcessEvent(content);
			}
		}
		private void ProcessADDCHANNEL(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			// Channels with an empty serial are ignored. A serial that is already registered keeps
			// its first channel, and the new one is neither attached nor initialized.
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (!m_channelsDic.ContainsKey(channel.Serial))
				{
					lock (m_channelsDic)
					{
						// Registration comes before the resource attach, so each failure path
						// below must remove it again.
						m_channelsDic.Add(channel.Serial, channel);
					}

					Container.ResourceManager.AttachResource(channel);
					// Init runs only when a resource was attached. A missing resource or an Init
					// result of 0 or below leads to the Error 2 path. A ProcessADDCHANNEL result
					// below 1 leads to Error 1. Both paths unregister the channel and close it
					// through its container.
					if (channel.Resource != null && channel.Init() > 0)
					{
						if (channel.ProcessADDCHANNEL() < 1)
						{
							lock (m_channelsDic)
							{
								m_channelsDic.Remove(channel.Serial);
							}
							channel.Container.CloseChannel(channel);

							StringBuilder stateMessage = new StringBuilder();
							stateMessage.AppendFormat("MELVINIXAsyncWorkerProcessor::ProcessADDCHANNEL Error 1");
							channel.GenerateLogMessage(stateMessage);
							FenroDex.Log(stateMessage, 10);
						}
					}
					else
					{
						lock (m_channelsDic)
						{
							m_channelsDic.Remove(channel.Serial);
						}
						channel.Container.CloseChannel(channel);

						StringBuilder stateMessage = new StringBuilder();
						stateMessage.AppendFormat("MELVINIXAsyncWorkerProcessor::ProcessADDCHANNEL Error 2");
						channel.GenerateLogMessage(stateMessage);
						FenroDex.Log(stateMessage, 10);
					}
				}
			}
		}
		private void ProcessCLOSECHANNEL(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			// Unregistering is skipped for an empty or unknown serial. The channel's close
			// handling and the resource detach still run in every case.
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					lock (m_channelsDic)
					{
						m_channelsDic.Remove(channel.Serial);
					}
				}
			}

			channel.ProcessCLOSECHANNEL();
			Container.ResourceManager.DetachResource(channel);
		}
		private void ProcessSETKEY(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
			MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
			string key = head.Value;
			// The key comes from the head's Value and is applied only to a registered channel.
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					channel.Key = key;
				}
			}
		}
		private void ProcessSTARTCOMPLETED(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					channel.ProcessSTARTCOMPLETED();
				}
			}
		}
		private void ProcessSTARTERROR(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					channel.ProcessSTARTERROR();
				}
			}
		}
		private void ProcessSENDCOMPLETED(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					channel.ProcessSENDCOMPLETED(worker.Transferred, worker.Token);
				}
			}
		}
		private void ProcessSENDERROR(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					channel.ProcessSENDERROR(worker.Transferred, worker.Token);
				}
			}
		}
		private void ProcessRECEIVECOMPLETED(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					// Data arriving for a closing channel is dropped. Otherwise the channel gets
					// the pooled buffer's array, its offset and the number of bytes transferred.
					if (!channel.IsClosing)
					{
						DJBuffer buf = worker.Buffer;
						channel.ProcessRECEIVECOMPLETED(buf.Buffer, buf.Offset, worker.Transferred);
					}
				}
			}
		}
		private void ProcessRECEIVEERROR(MELVINIXAsyncWorker worker)
		{
			MELVINIXAsyncChannel channel = worker.Channel;
			if (!String.IsNullOrEmpty(channel.Serial))
			{
				if (m_channelsDic.ContainsKey(channel.Serial))
				{
					channel.ProcessRECEIVEERROR(worker.Transferred);
				}
			}
		}
		private void ProcessALIVE(DJEventHead head, Hashtable itemMap)
		{
			// Keepalive processing for all non-closing channels is enabled when either interval is
			// positive.
			if (m_sendAliveTime > 0 || m_receiveAliveTime > 0)
			{
				foreach (KeyValuePair<String, MELVINIXAsyncChannel> pair in m_channelsDic)
				{
					if (!pair.Value.IsClosing)
					{
						pair.Value.ProcessALIVE();
					}
				}
			}
		}
		private void ProcessSENDMESSAGE(DJEventContent content)
		{
			DJBufferStreamResource bufferObj = content.Obj as DJBufferStreamResource;
			Hashtable itemMap = FenroDex.GetDJEventItemMap(content);
			DJEventHead head = content.Head;

			// Every non-closing channel is handed the same head and item map; no filtering by key
			// or serial happens here.
			foreach (KeyValuePair<String, MELVINIXAsyncChannel> pair in m_channelsDic)
			{
				if (!pair.Value.IsClosing)
				{
					pair.Value.ProcessSENDMESSAGE(head, itemMap);
				}
			}
			// A pooled stream buffer is checked in once, after every channel has been offered the
			// message.
			if (bufferObj != null)
			{
				bufferObj.CheckInResource();
			}
		}
		#endregion
	}

}

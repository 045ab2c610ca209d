/*
 * Runs the worker side for socket requests: each instance is an event processor fed by
 * DJWebServiceSocketListener.SendRequest. For a REQUEST event it unpacks the framed buffer into
 * token and data and builds a web-service context from the data and client IP. It stores the token
 * and peer serial in the context's QueryMap so the listener can route the reply, then hands the
 * context to the listener. Event processing is timed through Measure slot 0.
 */
using System.Collections;
using System.Text;
using ZentaVio;
using DJEncryption;

namespace ZentaVio.WebService
{
	public class DJWebServiceSocketProcessor : DJEventProcessor
	{
		public DJWebServiceSocketListener Listener { get; set; }

		public override int InitializeTask()
		{
			return base.InitializeTask();
		}

		public override int FinishTask()
		{
			return base.FinishTask();
		}

		public override int ProcessEventBefore()
		{
			Measure.Start(0);
			return 1;
		}

		public override int ProcessEventAfter()
		{
			Measure.Stop(0);
			return 1;
		}

		public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
		{
			string eventName = head.EventName;
			switch (eventName)
			{
				case "REQUEST":
					ProcessREQUEST(head, itemMap);
					break;
			}
		}

		private void ProcessREQUEST(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent item = FenroDex.GetDJEventContent(head, itemMap);
			string clientIP = item.Head.Value;
			string peerSerial = item.Head.Mesg;
			byte[] buffer = item.Obj as byte[];
			byte[] token_bytes = null;
			byte[] data_bytes = null;
			DJWebServiceSocketListener.CreateMessage(buffer, ref token_bytes, ref data_bytes);
			// A frame with no 1 separator leaves both arrays null, and the whole buffer is logged
			// as text. An empty data string is skipped without logging.
			if (token_bytes != null && data_bytes != null)
			{
				string token = DJConstant.ENCODING.GetString(token_bytes);
				string data = DJConstant.ENCODING.GetString(data_bytes);
				if (!string.IsNullOrEmpty(data))
				{
					//使用DJWebService流程处理网页请求 
					DJWebServiceContext wsContext = Listener.Server.CreateWebServiceContext(data, clientIP);
					// ProcessResponse reads these two keys to frame the reply and find the target
					// peer.
					wsContext.QueryMap["query_token"] = token;
					wsContext.QueryMap["query_peer_serial"] = peerSerial;
					Listener.ProcessRequest(wsContext);
				}
			}
			else
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendFormat("DJWebServiceSocketProcessor::ProcessREQUEST Error ({0})", clientIP);
				builder.AppendFormat("\r\n({0})", DJConstant.ENCODING.GetString(buffer));
				Listener.Server.LogInfoMessage(builder.ToString(), 10, null);
			}
		}

		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<DJWebServiceSocketProcessor ");
			base.GetMonitorInfo(mesg, type);
			mesg.AppendFormat(" />");
			return 1;
		}
	}
}

/*
 * Turns timer tokens into events for every agent. InitializeTask registers this processor for each
 * configured Times/Time node, and Update queues incoming events for ProcessEvent. ProcessTIME
 * splits a token "section_args" and sends each agent returned by ALNOLIXServer.GetAgents an event
 * named section with args as its value. Other events, apart from GETOBJECTINFO, are ignored.
 */
using ZentaVio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DallaRa
{
	public class ALNOLIXProcessor : DJEventAgendaProcessor, IDJObserver
	{
		public String ObserverName { get; set; }

		public ALNOLIXServer Server { get; set; }

		public bool Filter(DJEventHead head, Hashtable itemMap)
		{
			return true;
		}

		public void Update(DJEventHead head, Hashtable itemMap)
		{
			#region ======事件处理======
			DJEventContent content = new DJEventContent();

			content.Head = head;

			SendMessage(content);
			#endregion
		}
		#region ======任务相关======
		public override int InitializeTask()
		{
			int ret = 0;

			int allowed = 1;

			XmlNode confNode = null;

			/// 载入配置
			XmlNode node = Config.ConfNode;

			XmlNodeList nodeList = node.SelectNodes("Times/Time");
			for (int i = 0; i < nodeList.Count; i++)
			{
				confNode = nodeList[i];
				// Passing this as the listener routes each timer firing back through Update as a
				// TIME event.
				DJSingleton<DJTimerService>.Instance().AddTimeListen(confNode, this);
			}

			if (allowed == 1)
			{
				ret = base.InitializeTask();
			}

			return ret;
		}
		#endregion

		#region ======EventAgendaProcessor::虚函数======
		public override int ProcessEventBefore()
		{
			Measure.Start((int)DJMEASURE.ProcessEvent);

			return 1;
		}

		public override int ProcessEventAfter()
		{
			Measure.Stop((int)DJMEASURE.ProcessEvent);

			return 1;
		}

		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<{0} ", "ALNOLIXProcessor");
			GetOtherMonitorInfo(mesg, type);
			base.GetMonitorInfo(mesg, type);

			mesg.AppendFormat(" >");

			mesg.AppendFormat("</{0}>", "ALNOLIXProcessor");
			return 1;
		}

		public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
		{

		}
		#endregion

		#region ======事件处理======
		public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
		{
			String eventName = head.EventName;

			switch (eventName)
			{
				#region ======事件处理======
				case "TIME":
					{
						ProcessTIME(head, itemMap);

						break;
					}
				case "GETOBJECTINFO":
					{
						ProcessGETOBJECTINFO(head, itemMap);

						break;
					}
				#endregion
				default:
					{
						break;
					}
			}
		}
		/// <summary>
		/// For example, token "CLEAN_T" sends every agent an event named "CLEAN" with Value "T".
		/// Only the first two parts are used; a token without "_" gives an empty Value.
		/// </summary>
		public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
		{
			/// 处理时间事件
			String token = head.Value;

			String[] sp = FenroDex.GetStringSplitArray(token, '_');
			String section = sp.Length > 0 ? sp[0] : string.Empty;
			String args = sp.Length > 1 ? sp[1] : string.Empty;

			foreach (KeyValuePair<String, ALNOLIXAgent> kvp in ALNOLIXServer.GetAgents())
			{
				ALNOLIXAgent agent = kvp.Value;
				DJEventContent newContent = new DJEventContent();
				newContent.Head.EventName = section;
				newContent.Head.Value = args;
				agent.SendMessage(newContent);
			}

			StringBuilder Mesg = new StringBuilder();

			Mesg.AppendFormat("ALNOLIXProcessor::ProcessTIME OK (Token:{0})", token);
			FenroDex.Log(Mesg.ToString());
		}
		#endregion
	}
}

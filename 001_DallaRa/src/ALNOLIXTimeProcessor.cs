/*
 * Keeps a date and a time value taken from incoming NOW messages, and logs TIME tokens for an
 * owning agent. InitializeTask registers this object with the timer service once for each
 * configured Times/Time node. When notified, Update forwards the event head through SendMessage,
 * and ProcessEvent dispatches it by event name. Agent must be set before events or timer callbacks
 * arrive, because logging and TimeElapsed go through it.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;
using System.Threading;
using ZentaVio;

namespace DallaRa
{
	public class ALNOLIXTimeProcessor : DJEventAgendaProcessor, IDJObserver
	{
		//property
		private string m_dateValue = string.Empty;
		public string DateValue { get { return m_dateValue; } }
		
		private string m_timeValue = string.Empty;
		public string TimeValue { get { return m_timeValue; } }

		public ALNOLIXAgent Agent { get; set; }

		/// <summary>
		/// 触发的时间间隔(ms)
		/// </summary>
		private int m_timeElapsed = 1000;
		/// <summary>
		/// Created in InitializeTask with due time Timeout.Infinite and a 1000 ms period, so it
		/// raises no callback until its due time is changed.
		/// </summary>
		private Timer m_time;
		
		//implement IDJObserver
		public string ObserverName { get; set; }
		public bool Filter(DJEventHead head, Hashtable itemMap) { return true; }
		/// <summary>
		/// Filter accepts every event, and only the head is packed into the content, so the item
		/// map is not carried into SendMessage.
		/// </summary>
		public void Update(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent content = new DJEventContent();
			content.Head = head;
			SendMessage(content);
		}
		
		//override base.InitializeTask()
		public override int InitializeTask()
		{
			int ret = 0;
			int biz_ret = 1;
			XmlNode node = null;
			//config Times
			XmlNodeList nodeList = Config.ConfNode.SelectNodes("Times/Time");
			for (int i = 0; i < nodeList.Count; i++)
			{
				node = nodeList[i];
				// Each Time node becomes one listen registration with this object as the observer;
				// an empty node list registers nothing.
				DJTimerService.Instance().AddTimeListen(node,this);
			}
			
			TimerCallback timeCB = new TimerCallback(this.TimeElapsed);
			m_time = new Timer(timeCB, this, Timeout.Infinite, m_timeElapsed);
			
			if (biz_ret == 1)
			{
				ret = base.InitializeTask();
			}

			return ret;
		}

		/// <summary>
		/// Runs as the timer callback on a thread-pool thread and needs Agent to be non-null.
		/// </summary>
		public void TimeElapsed(Object obj)
		{
			Agent.QueryNow();
		}

		//Override base.ProcessEventBefore
		public override int ProcessEventBefore() {
			// Start and Stop both use index 0, so these two overrides must stay paired around one
			// event.
			Measure.Start(0);
			return 1;
		}

		//Override base.ProcessEventAfter
		public override int ProcessEventAfter() {
			Measure.Stop(0);
			return 1;
		}

		//Override base.GetMonitorInfo
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			// Attributes from this class, GetOtherMonitorInfo and the base are all written before
			// the closing ' >', so overrides must append attributes only.
			mesg.AppendFormat("<ALNOLIXTimeProcessor ");
			mesg.AppendFormat(" dateValue='{0}' ", m_dateValue);
			mesg.AppendFormat(" timeValue='{0}' ", m_timeValue);
			GetOtherMonitorInfo(mesg, type);
			base.GetMonitorInfo(mesg, type);
			mesg.AppendFormat(" >");
			mesg.AppendFormat("</ALNOLIXTimeProcessor>");
			return 1;
		}
		
		//method GetOtherMonitorInfo
		public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
		{
		}
		
		//Override base.ProcessEvent
		public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
		{
			string eventName = head.EventName;
			// Events other than NOW, TIME and GETOBJECTINFO are ignored.
			switch(eventName)
			{
				case "NOW":
					ProcessNOW(head, itemMap);
					break;
				case "TIME":
					ProcessTIME(head, itemMap);
					break;
				case "GETOBJECTINFO":
					base.ProcessGETOBJECTINFO(head, itemMap);
					break;
				default:
					break;
			}
		}
		
		public void ProcessNOW(DJEventHead head, Hashtable itemMap)
		{
			string strNow = head.Mesg;
			DJXmlConfig config = new DJXmlConfig();
			config.SetConfigStr(strNow, null);
			// If the message does not parse or has no non-empty Time element, the stored date and
			// time stay unchanged, yet the OK line is still logged.
			if (config.ConfNode != null) {
				XmlNode timeNode = config.ConfNode.SelectSingleNode("//Time");
				if (timeNode != null && !string.IsNullOrEmpty(timeNode.InnerText)) {
					CreateDateTime(timeNode.InnerText);
				} //if
			} //if
			
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("ALNOLIXTimeProcessor::ProcessNOW OK (Date:{0})(Time:{1})(data:{2}",this.m_dateValue,this.m_timeValue,strNow);
			
			Agent.Server.LogInfoMessage(builder.ToString(),"all",10,"agent\\"+ Agent.AgentName);
		}
		
		private void CreateDateTime(string now) {
			now = string.IsNullOrEmpty(now) ?
			string.Format("{0}-{1}",FenroDex.GetCurrentDate(10),FenroDex.GetCurrentTime(2)) : now;
				
			// The first '-' separated piece is the date and the second is the time: for 'A-B' the
			// date comes from 'A' and the time from 'B'. Input without '-' gives only a date, and
			// the time is then taken from the current clock.
			string[] dts = FenroDex.GetStringSplitArray(now,'-');
			string dateStr = (dts.Length > 0) ? dts[0] : string.Empty;
			string timeStr = (dts.Length > 1) ? dts[1] : string.Empty;
			
			dateStr = string.IsNullOrEmpty(dateStr) ?FenroDex.GetCurrentDate(10) : DJDateInfo.GetDateInfo(dateStr,10);
			timeStr = string.IsNullOrEmpty(timeStr) ?FenroDex.GetCurrentTime(1) : DJDateInfo.GetTimeInfo(timeStr,1);
			
			this.m_dateValue = dateStr;
			this.m_timeValue = timeStr;
		}
		
		public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
		{
			string timeValue = head.Value;
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("ALNOLIXTimeProcessor::ProcessTIME OK (Token:{0})",timeValue);
			Agent.Server.LogInfoMessage(builder.ToString(),"all",10,"agent\\"+ Agent.AgentName);
		}
		
	}//end ALNOLIXTimeProcessor
}

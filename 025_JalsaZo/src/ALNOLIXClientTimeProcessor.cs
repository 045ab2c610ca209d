/*
 * Keeps a current date and time value for an agent and reacts to timer events. InitializeTask
 * gives the shared DJTimerService one listen registration per configured Times/Time node, with
 * this processor as the listener. It also creates a stopped thread timer whose callback asks the
 * Agent to query. Events passed to Update are wrapped and handed to SendMessage, and ProcessEvent
 * routes NOW, TIME and GETOBJECTINFO by event name. The XML in a NOW event updates the stored date
 * and time, which GetMonitorInfo reports.
 */
using ZentaVio;
using System;
using System.Text;
using System.Threading;
using System.Collections;
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXClientTimeProcessor : ZentaVio.DJEventAgendaProcessor, ZentaVio.IDJObserver
	{
		/// <summary>
		/// Created stopped in InitializeTask; m_timeElapsed is its repeat period in milliseconds
		/// once it is started.
		/// </summary>
		private System.Threading.Timer m_time = null;
		private System.String m_dateValue = System.String.Empty;
		private System.String m_timeValue = System.String.Empty;
		private System.Int32 m_timeElapsed = 1000;

		//================================================================
		public string DateValue { get { return m_dateValue; } }
		public string TimeValue { get { return m_timeValue; } }

		public ALNOLIXClientAgent Agent { get; set; }

		//================================================================
		public ALNOLIXClientTimeProcessor()
		{
		}

		// IDJObserver
		#region 
		public string ObserverName { get; set; }
		/// <summary>
		/// Accepts every event, so Update receives every notification delivered to this observer.
		/// </summary>
		public bool Filter(DJEventHead head, Hashtable itemMap)
        {
			return true;
        }
		public void Update(ZentaVio.DJEventHead head, Hashtable itemMap)
		{
			// Only the head is carried forward; itemMap is not attached to the content.
			DJEventContent s = new DJEventContent();
			s.Head = head;
			SendMessage(s);
		}
		#endregion
		//================================================================
		public override System.Int32 InitializeTask()
		{
			System.Int32 z = (int)DJErrorCode.Failed;
			System.Int32 status = (int)DJErrorCode.Success;
			System.Xml.XmlNode node = null;
			System.Xml.XmlNode config = Config.ConfNode;
			System.Xml.XmlNodeList nodes = config.SelectNodes("Times/Time");
			for (int i = 0; i < nodes.Count; i++)
			{
				node = nodes[i];
				// The same singleton gets one registration per Time node, each with this processor
				// as listener.
				DJTimerService server = (DJTimerService)DJSingleton<DJTimerService>.Instance();
				server.AddTimeListen(node, this);
			}

			TimerCallback timerCallback = new System.Threading.TimerCallback(TimeElapsed);
			// A due time of Timeout.Infinite leaves the timer stopped, so TimeElapsed does not run
			// until the timer is changed to a finite due time; m_timeElapsed (1000 ms) only sets
			// the repeat period.
			m_time = new System.Threading.Timer(timerCallback, this, Timeout.Infinite, m_timeElapsed);

			if (status == (int)DJErrorCode.Success)
			{
				z = base.InitializeTask();
			}
			return z;
		}

		/// <summary>
		/// Runs on a thread-pool thread; Agent must be assigned before the timer starts, or this
		/// throws NullReferenceException.
		/// </summary>
		public void TimeElapsed(object obj)
		{
			Agent.QueryNow();
		}

		/// <summary>
		/// Paired with ProcessEventAfter, which stops the same TASK_PROCESS measurement.
		/// </summary>
		public override System.Int32 ProcessEventBefore()
		{
			Measure.Start((int)DJMeasureCode.TASK_PROCESS);
			return (int)DJErrorCode.Success;
		}
		public override System.Int32 ProcessEventAfter()
		{
			Measure.Stop((int)DJMeasureCode.TASK_PROCESS);
			return (int)DJErrorCode.Success;
		}

		public override System.Int32 GetMonitorInfo(System.Text.StringBuilder mesg, System.Int32 type)
		{
			mesg.AppendFormat("<ALNOLIXClientTimeProcessor ");
			mesg.AppendFormat(" dateValue='{0}' ", m_dateValue);
			mesg.AppendFormat(" timeValue='{0}' ", m_timeValue);

			// Subclass and base attributes must be appended before " >" so that they land inside
			// the opening tag.
			GetOtherMonitorInfo(mesg, type);
			base.GetMonitorInfo(mesg, type);
			mesg.AppendFormat(" >");

			mesg.AppendFormat("</ALNOLIXClientTimeProcessor>");
			return (int)DJErrorCode.Success;
		}
		public virtual void GetOtherMonitorInfo(System.Text.StringBuilder mesg, System.Int32 type)
		{
		}

		public override void ProcessEvent(ZentaVio.DJEventHead head, Hashtable itemMap)
		{
			String eventName = head.EventName;
			// Event names other than these three are ignored.
			switch (eventName)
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
			}
		}

		public void ProcessNOW(ZentaVio.DJEventHead head, Hashtable itemMap)
		{
			System.String data = head.Mesg;

			DJXmlConfig config = new DJXmlConfig();
			config.SetConfigStr(data, null);
			if (config.ConfNode != null)
			{
				// "//Time" selects the first Time element anywhere in the message. If there is
				// none, or it has no text, the previous date and time stay unchanged, yet the log
				// below still reports OK.
				XmlNode timeNode = config.ConfNode.SelectSingleNode("//Time");
				if (timeNode != null && !System.String.IsNullOrEmpty(timeNode.InnerText))
				{
					CreateDateTime(timeNode.InnerText);
				}
			}

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXClientTimeProcessor::ProcessNOW OK (Date:{0})(Time:{1})(data:{2}", m_dateValue, m_timeValue, data);
			Agent.Server.LogInfoMessage(mesg.ToString(), "all", (int)DJLogInfoFilter.TASK, "agent\\" + Agent.AgentName);
		}

		private void CreateDateTime(System.String now)
		{
			// An empty input is replaced by the current date and time joined with '-', matching
			// the layout parsed below.
			now = System.String.IsNullOrEmpty(now) ? 
				String.Format("{0}-{1}", FenroDex.GetCurrentDate((int)DJDateTimeFormat.YYYYMMDD1), FenroDex.GetCurrentTime((int)DJDateTimeFormat.HHMISS)) : now;
			// Splitting "D-T" gives D as the date part and T as the time part. Only the first two
			// segments are read, and a missing or empty part falls back to the current date or
			// time.
			String[] dateSection = FenroDex.GetStringSplitArray(now, '-');
			string dateText = dateSection.Length > 0 ? dateSection[0] : string.Empty;
			string timeText = dateSection.Length > 1 ? dateSection[1] : string.Empty;

			dateText = string.IsNullOrEmpty(dateText) ? FenroDex.GetCurrentDate((int)DJDateTimeFormat.YYYYMMDD1) : DJDateInfo.GetDateInfo(dateText, (int)DJDateTimeFormat.YYYYMMDD1);
			// The fallback above builds the time with HHMISS, but the stored value is reformatted
			// to HHMI.
			timeText = string.IsNullOrEmpty(timeText) ? FenroDex.GetCurrentTime((int)DJDateTimeFormat.HHMI) : DJDateInfo.GetTimeInfo(timeText, (int)DJDateTimeFormat.HHMI);

			m_dateValue = dateText;
			m_timeValue = timeText;
		}

		/// <summary>
		/// Only logs the event's value token; no state is changed.
		/// </summary>
		public override void ProcessTIME(ZentaVio.DJEventHead head, Hashtable itemMap)
		{
			Int32 kind = head.Kind;
			System.String mesg = head.Mesg;
			System.String value = head.Value;

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("ALNOLIXClientTimeProcessor::ProcessTIME OK (Token:{0})", value);
			Agent.Server.LogInfoMessage(sb.ToString(), "all", (int)DJLogInfoFilter.TASK, "agent\\" + Agent.AgentName);
		}
	}
}

/*
 * Writes log and alert entries to the Windows event log under a configurable source name,
 * registering that source first when it does not exist. The static Report overloads do the
 * writing. The instance side, used through the log sink interfaces, takes its source name, event
 * ID and error-only filter from Init and passes entries on. It swallows every exception so that
 * logging failures never reach the caller.
 */
using System.Collections.Specialized;
using System.Diagnostics;

namespace BrideVo.Log
{
	public class EventLogger : ILogSink, ILogSink2
	{
		private const string DEFAULT_APPNAME = "DJLibrary.EventLogger";
		private const int DEFAULT_EVENTID = 6666;

		private string m_strAppName = DEFAULT_APPNAME;
		private int m_nEventID = DEFAULT_EVENTID;
		private bool m_fErrorOnly = true;

		public EventLogger()
		{
		}

		public static void Report(LogEntry entry)
		{
			Report(entry, DEFAULT_APPNAME, DEFAULT_EVENTID);
		}

		public static void Report(LogEntry entry, string AppName, int nEventID)
		{
			CreateEventSource(AppName);

			string strMessage = Format(entry);
			EventLogEntryType logType;
			// Levels at or above LEVEL_ERROR become Error events; all others are Information.
			if (entry.Level >= LogEntry.LEVEL_ERROR)
				logType = EventLogEntryType.Error;
			else
				logType = EventLogEntryType.Information;

			EventLog.WriteEntry(AppName, strMessage, logType, nEventID);
		}

		public static void Report(AlertEntry entry, string AppName, int nEventID)
		{
			CreateEventSource(AppName);

			string strMessage = entry.ToString();

			// Alerts are always written as Error events.
			EventLog.WriteEntry(AppName, strMessage, EventLogEntryType.Error, nEventID);
		}  

		public static void CreateEventSource(string AppName)
		{
			try
			{
				if (!EventLog.SourceExists(AppName))
				{
					// With an empty log name EventLog registers the source under the Application
					// log; any failure here is ignored and WriteEntry is attempted anyway.
					EventLog.CreateEventSource(AppName, "");
				}          
			}
			catch
			{
			}
		}

		private static string Format(LogEntry entry)
		{
			return entry.ToString();
		}

		//////////////////////////////////////////////////////////////////////////

		public void Report(LogEntry entry, NameValueCollection setting)
		{
			try
			{
				if (m_fErrorOnly && entry.Level < LogEntry.LEVEL_ERROR)
					return;

				Report(entry, m_strAppName , m_nEventID);
			}
			catch
			{
			}
		}

		public void Init(NameValueCollection setting)
		{
			try
			{
				if (setting == null)
					return;

				m_strAppName = setting["ApplicationName"];
				if (m_strAppName == null || m_strAppName == "") m_strAppName = DEFAULT_APPNAME;

				try
				{
					// A missing or non-numeric EventID makes int.Parse throw, which falls back to
					// the default ID.
					m_nEventID = int.Parse(setting["EventID"]);
				}
				catch
				{
					m_nEventID = DEFAULT_EVENTID;
				}

				string strErrorOnly = setting["ErrorOnly"];
				// Only "1" enables the filter, so once Init runs with settings that lack
				// ErrorOnly, entries of all levels are reported, unlike the default of true.
				m_fErrorOnly = (strErrorOnly != null && strErrorOnly == "1") ? true : false;
			}
			catch
			{
			}
		}

		public void Fini()
		{
		}

        public void LogEncrypt(bool NeedEncrypt)
        {
        }
    }
}

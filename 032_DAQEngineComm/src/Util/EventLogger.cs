/*
 * Writes log and alert entries to the Windows event log under a configurable source name and event
 * ID. The static Report methods create the source when it is missing and write directly. The
 * instance methods act as a log sink: Init reads the settings, and Report filters entries before
 * passing them on.
 */
using System;
using System.Diagnostics;
using System.Collections.Specialized;

namespace DAQEngineComm.Util
{
    public class EventLogger : ILogSink,ILogSink2
    {
        const string   DEFAULT_APPNAME  = "PeldeRia.EventLogger";
        const int		DEFAULT_EVENTID = 6666;

        string m_strAppName = DEFAULT_APPNAME;
        int    m_nEventID = DEFAULT_EVENTID;
        /// <summary>
        /// True until Init runs with non-null settings. After that it stays on only when ErrorOnly
        /// is "1".
        /// </summary>
        bool   m_fErrorOnly = true;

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
            string strLogMsg = Format(entry);
            // LEVEL_ERROR and LEVEL_FATAL become Error entries; everything else is written as
            // Information.
            EventLogEntryType entryType = entry.Level >= LogEntry.LEVEL_ERROR ? EventLogEntryType.Error : EventLogEntryType.Information;
            EventLog.WriteEntry(AppName, strLogMsg, entryType, nEventID);
        }

        public static void Report(AlertEntry entry, string AppName, int nEventID)
        {
            CreateEventSource(AppName);
            string strLogMsg = entry.ToString();
            // Alerts are always written as Error entries.
            EventLog.WriteEntry(AppName, strLogMsg, EventLogEntryType.Error, nEventID);
        }

        public static void CreateEventSource(string AppName)
        {
            // Failures while checking or creating the source are ignored, and WriteEntry runs
            // anyway.
            try
            {
                if (!EventLog.SourceExists(AppName))
                    EventLog.CreateEventSource(AppName, "");
            }
            catch
            {
            }
        }

        #region ILogSink Members

        static string Format(LogEntry entry)
        {
            return entry.ToString();
        }

        public void Report(LogEntry entry, System.Collections.Specialized.NameValueCollection setting)
        {
            try
            {
                // Any exception from the write is swallowed, so a failing write does not reach the
                // caller.
                if (!m_fErrorOnly || entry.Level >= LogEntry.LEVEL_ERROR)
                    Report(entry, m_strAppName, m_nEventID);
            }
            catch
            {
            }
        }

        public void Init(System.Collections.Specialized.NameValueCollection setting)
        {
            try
            {
                if (setting == null)return;

                m_strAppName = setting["ApplicationName"];
                if (m_strAppName == null || m_strAppName == "")
                    m_strAppName = DEFAULT_APPNAME;

                try
                {
                    // A missing or non-numeric EventID falls back to the default.
                    m_nEventID = Int32.Parse(setting["EventID"])  ;
                }
                catch
                {
                    m_nEventID = DEFAULT_EVENTID;
                }

                string strErrorOnly = setting["ErrorOnly"];
                // Any value other than "1", including a missing key, turns the error-only filter
                // off.
                m_fErrorOnly = (strErrorOnly!=null && strErrorOnly == "1");
            }
            catch
		    {
		    }
        }

        public void Fini()
        {
        }
        #endregion
    }
}

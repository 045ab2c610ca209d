/*
 * Writes log entries to files in two ways. Static helpers append one line per call. The configured
 * sink hands lines to a BkLogFile. Init must run before instance Report writes anything: it reads
 * the Path and Flush settings and creates the BkLogFile. Fini disposes it, and LogEncrypt
 * recreates it with encryption on or off.
 */
using System;
using System.Collections.Specialized;

namespace BrideVo.Log
{
	public class FileLogger : ILogSink ,ILogSink2
	{
		/// <summary>
		/// Serializes static writes across all threads and instances.
		/// </summary>
		private static object s_lock = new object();
		protected BkLogFile m_bkLogFile = null;
		protected string m_strFileName = "";
		protected int m_flush = 60;  //60 second

		public FileLogger() {}

		public static void Report(LogEntry entry, string strFileName)
		{
			// Each ${DATE} token becomes today's date as yyyyMMdd, giving one file per day. Lines
			// carry second-resolution time and are always passed with encryption on.
			strFileName = strFileName.Replace("${DATE}", DateTime.Today.ToString("yyyyMMdd"));

			lock (s_lock)
			{
				LogWriter.WriteWithTime(strFileName, false, Format(entry),true);
			}
		}
		public static void Log(string strMsg, string strFileName)
		{
			strFileName = strFileName.Replace("${DATE}", DateTime.Today.ToString("yyyyMMdd"));

			lock (s_lock)
			{
				LogWriter.WriteWithTime(strFileName, false, strMsg, true);
			}
		}

		private static string Format(LogEntry entry)
		{
			// Exception entries are already multi-line reports and get no level tag. Other entries
			// get a five-character level label such as [ERR  ].
			if(entry.Except == null)
				return System.String.Format("[{0}] {1}", FormatLevel(entry.Level), entry.ToString());
			else
				return entry.ToString();
		}

		private static string FormatLevel(int Level)
		{
			switch(Level)
			{
				case LogEntry.LEVEL_INFO:  return "INFO ";
				case LogEntry.LEVEL_ERROR: return "ERR  ";
				case LogEntry.LEVEL_FATAL: return "FATAL";
				default: return "*****";
			}
		}
		#region ILogSink 成員
		public void Report(LogEntry entry, System.Collections.Specialized.NameValueCollection setting)
		{
			try
			{
				// Without a Path setting Init creates no BkLogFile and entries are dropped. Write
				// errors are swallowed so this sink never throws into Logger.
				if (m_bkLogFile != null)
					m_bkLogFile.WriteWithTime(Format(entry));				
			}
			catch
			{}
		}
		#endregion

		#region ILogSink2 成員
		public void Init(NameValueCollection setting)
		{
			m_strFileName = setting["Path"];
			if(m_strFileName == null || m_strFileName == "")
			{
				m_strFileName = "";
				return;
			}

			// A Flush value that fails to parse keeps 60, and a missing or empty one sets 10. The
			// value is passed on to BkLogFile.
			string strFlush = setting["Flush"];
			if(strFlush != null && strFlush != "")
			{
				try{m_flush = Int32.Parse(strFlush);}catch{}
			}
			else
				m_flush = 10;

			m_bkLogFile = new BkLogFile(m_strFileName, m_flush);
		}

		public void Fini()
		{
			if (m_bkLogFile != null)
			{
				try
				{
					m_bkLogFile.Dispose();
				}
				catch
				{}
				finally
				{
					m_bkLogFile = null;
				}
			}
		}
		#endregion


		public void LogEncrypt( bool NeedEncrypt )
		{
			if( true == NeedEncrypt )
			{
				// Encrypted output goes to a separate file named after the configured path with
				// .enc appended.
				m_strFileName = m_strFileName + ".enc";
			}
			m_bkLogFile = new BkLogFile(m_strFileName, m_flush, true, NeedEncrypt );
		}
	}
}

/*
 * A static logging front end that sends each entry to two groups of sinks under one lock. Custom
 * sinks added by InstallSink get every entry with no settings. Configured sinks come from the
 * Logger section of the application configuration at type initialization, or from SetConfig, and
 * get only entries at or above their level. When no configured list exists, error and fatal
 * entries go to EventLogger instead. Every Log method swallows its own errors and those of each
 * sink, and LogAlert follows the same path for sinks that implement ILogAlert.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Specialized;
namespace BrideVo.Log
{
    public class Logger
	{
		/// <summary>
		/// Guards dispatch of entries and alerts, and the changes made by InstallSink, ClearSink
		/// and Fini.
		/// </summary>
		protected static object  m_objLock = new Object();
		protected static ArrayList m_customSinkList = new ArrayList();
		/// <summary>
		/// Null when the configuration has no Logger section, when it cannot be read, or when it is
		/// not an ArrayList. A null list selects the event-log fallback in DoReport.
		/// </summary>
		protected static ArrayList m_arrSinkList = LoadPluginSink();

		/// <summary>
		/// Remembered so that SetConfig can apply it to newly built sinks.
		/// </summary>
		protected static bool m_logEncrypt = false;
		private const string LOGGER_CONFIG_SECTION = "Logger";

		/// <summary>
		/// 安裝日誌接收器
		/// </summary>
		/// <param name="sink">日誌接收器</param>
		public static void InstallSink(ILogSink sink)
		{
			lock (m_objLock)
			{
				m_customSinkList.Add(sink);
			}
		}

		/// <summary>
		/// 清除日誌接收器
		/// </summary>
		/// <param name="sink">日誌接收器</param>
		public static void ClearSink(ILogSink sink)
		{
			lock (m_objLock)
			{
				// A null sink clears every custom sink.
				if (sink != null)	m_customSinkList.Remove(sink);
				else				m_customSinkList.Clear();
			}

		}

		/// <summary>
		/// 停止日誌服務
		/// </summary>
		public static void Fini()
		{
			lock (m_objLock)
			{
				// Afterwards the list is empty rather than null. Entries then reach only custom
				// sinks, and the event-log fallback is no longer used.
				if (m_arrSinkList != null)
				{
					foreach(LoggerSink sink in m_arrSinkList)
					{
						sink.Dispose();
					}
					m_arrSinkList.Clear();
				}
			}
		}
		
		/// <summary>
		/// 設置日誌組件配置信息，格式詳見配置文件Config節描述
		/// </summary>
		/// <param name="strConfigData">格式化後的日誌組件配置信息</param>
		public static void SetConfig(string strConfigData)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strConfigData);

			// Takes the first Logger element anywhere in the document; malformed XML throws from
			// LoadXml. The new list replaces the previous one, and the stored encryption flag is
			// applied to it.
			XmlNode node = doc.SelectSingleNode("//Logger");
			if (node == null)
			{
				throw new Exception("Missing <Logger> node");
			}

			LoggerSectionHandler handle = new LoggerSectionHandler();
			m_arrSinkList = (ArrayList) handle.Create(null, null, node);
			if (m_logEncrypt)
				SetLogEncrypt(true);
		}

		/// <summary>
		/// The flag is stored and applied to sinks that exist now; SetConfig applies it to sinks
		/// configured later.
		/// </summary>
		public static void SetLogEncrypt(bool NeedEncrypt)
		{
			m_logEncrypt = NeedEncrypt;
			if (m_arrSinkList == null)
				return;
			foreach (LoggerSink sink in m_arrSinkList)
			{
				ILogSink impl = sink.Impl;
				// Only sinks implementing ILogSink2 can switch encryption, and a failure in one
				// sink does not stop the others.
				if (impl != null && impl is ILogSink2)
				{
					try
					{
						((ILogSink2)(impl)).LogEncrypt(NeedEncrypt);
					}
					catch
					{}
				}
			}
		}

		/// <summary>
		/// 記錄一個exception
		/// </summary>
		/// <param name="ex">包含異常信息的對象</param>
		public static void LogException(Exception ex)
		{
			try
			{
				// Logged at ERROR with no properties. The other Log methods differ only in level,
				// properties, and whether a message or an exception is set.
				LogEntry entry = new LogEntry();
				entry.Level = LogEntry.LEVEL_ERROR;
				entry.Except = ex;
				entry.Properties = null;
				DoReport(entry);
			}
			catch
			{}
		}

        /// <summary>
        /// 記錄一個Fatal等級exception
        /// </summary>
        /// <param name="ex">包含異常信息的對象</param>
        public static void LogFatalException(Exception ex)
        {
            try
            {
                LogEntry entry = new LogEntry();
                entry.Level = LogEntry.LEVEL_FATAL;
                entry.Except = ex;
                entry.Properties = null;
                DoReport(entry);
            }
            catch
            { }
        }

		/// <summary>
		/// 記錄一個exception, 和客戶相關信息
		/// </summary>
		/// <param name="ex">包含異常信息的對象</param>
		/// <param name="Properties">客戶屬性</param>
		public static void LogException(Exception ex, NameValueCollection Properties)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level = LogEntry.LEVEL_ERROR;
				entry.Except = ex;
				entry.Properties = Properties;
				DoReport(entry);
			}
			catch
			{}
		} 

        /// <summary>
        /// 記錄一個Fatal等級exception, 和客戶相關信息
        /// </summary>
        /// <param name="ex">包含異常信息的對象</param>
        /// <param name="Properties">客戶屬性</param>
        public static void LogFatalException(Exception ex, NameValueCollection Properties)
        {
            try
            {
                LogEntry entry = new LogEntry();
                entry.Level = LogEntry.LEVEL_FATAL;
                entry.Except = ex;
                entry.Properties = Properties;
                DoReport(entry);
            }
            catch
            { }
        }

		public static void LogError(string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level = LogEntry.LEVEL_ERROR;
				// SafeFormat leaves unknown or out-of-range placeholders as text instead of
				// throwing as string.Format would.
				entry.Message = SafeFormat(strFormat, arg);
				entry.Properties = null;

				DoReport(entry);
			}
			catch
			{}
		}

        public static void LogFatalError(string strFormat, params object[] arg)
        {
            try
            {
                LogEntry entry = new LogEntry();
                entry.Level = LogEntry.LEVEL_FATAL;
                entry.Message = SafeFormat(strFormat, arg);
                entry.Properties = null;

                DoReport(entry);
            }
            catch
            { }
        }
		
		public static void LogErrorEx(NameValueCollection Properties, string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level = LogEntry.LEVEL_ERROR;
				entry.Message = SafeFormat(strFormat, arg);
				entry.Properties = Properties;

				DoReport(entry);
			}
			catch
			{}
		}

        public static void LogFatalErrorEx(NameValueCollection Properties, string strFormat, params object[] arg)
        {
            try
            {
                LogEntry entry = new LogEntry();
                entry.Level = LogEntry.LEVEL_FATAL;
                entry.Message = SafeFormat(strFormat, arg);
                entry.Properties = Properties;

                DoReport(entry);
            }
            catch
            { }
        }

		public static void LogInfo(string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level = LogEntry.LEVEL_INFO;
				entry.Message = SafeFormat(strFormat, arg);
				entry.Properties = null;

				DoReport(entry);
			}
			catch
			{}
		}

		public static void LogInfoExtra(NameValueCollection Properties, string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level = LogEntry.LEVEL_INFO;
				entry.Message = SafeFormat(strFormat, arg);
				entry.Properties = Properties;

				DoReport(entry);
			}
			catch
			{}
		}

		private static void DoReport(LogEntry entry)
		{
			lock (m_objLock)
			{
				// Custom sinks receive every entry regardless of level, with null settings.
				foreach (ILogSink sink in m_customSinkList)
				{
					try
					{
						sink.Report(entry, null);
					}
					catch
					{}
				}

				// Only a null list falls back to the event log. An empty list means no configured
				// sink gets the entry.
				if (m_arrSinkList == null)
				{
					DoDefaultReport(entry);
					return;
				}

				foreach (LoggerSink logger in m_arrSinkList)
				{
					try
					{
						if (!logger.Enabled) continue;
						// A sink with Level 1 gets ERROR (1) and FATAL (2) entries but not INFO
						// (0). Disabled sinks, and sinks whose type failed to load, are skipped.
						if (entry.Level <  logger.Level) continue;

						ILogSink sink = logger.Impl;
						if (sink != null)
						{
                            sink.Report(entry, logger.Setting);
						}
					}
					catch{}
				}
			}
		}

		private static void DoDefaultReport(LogEntry entry)
		{
			try
			{
				// INFO entries never reach the event log.
				if (entry.Level > LogEntry.LEVEL_INFO)
				{
					EventLogger.Report(entry);
				}
			}
			catch{}
		}

		/// <summary>
		/// 發送緊急告警訊息
		/// </summary>
		/// <param name="strAppName"></param>
		/// <param name="strMessage"></param>
		/// <param name="strAuxData"></param>
		public static void LogAlert(string strAppName, string strMessage, string strAuxData)
		{
			// The alert takes the current time and the machine name from AlertEntry's field
			// defaults.
			AlertEntry alert = new AlertEntry();
			alert.AppName = strAppName;
			alert.Message = strMessage;
			alert.AuxData = strAuxData;
			LogAlert(alert);
		}

		/// <summary>
		/// 發送緊急告警訊息
		/// </summary>
		/// <param name="alert"></param>
		public static void LogAlert(AlertEntry alert)
		{
			lock (m_objLock)
			{
				foreach (ILogSink sink in m_customSinkList)
				{
					try
					{
						ILogAlert logAlert = sink as ILogAlert;
						if (logAlert != null)
							logAlert.LogAlert(alert);
					}
					catch
					{}
				}

				// Unlike DoReport, alerts have no level filter and no event-log fallback.
				if (m_arrSinkList == null)
					return;

				foreach (LoggerSink logger in m_arrSinkList)
				{
					try
					{
						if (!logger.Enabled) continue;

						ILogAlert logAlert = logger.Impl as ILogAlert;
						if (logAlert != null)
							logAlert.LogAlert(alert);
					}
					catch {}
				}
			}
		}

		private static ArrayList LoadPluginSink()
		{
			try
			{
				// The section handler's result is used only if it is an ArrayList; anything else,
				// or an error, yields null.
				return ConfigurationManager.GetSection(LOGGER_CONFIG_SECTION) as ArrayList;
			}
			catch
			{
				return null;
			}
		}
		#region SafeFormat

		/// <summary>
		/// 安全性 format
		/// </summary>
		/// <param name="value">格式化訊息</param>
		/// <param name="args">參數陣列</param>
		/// <returns></returns>
		public static string SafeFormat(string value, params object[] args)
		{
			// With no arguments, or a null or empty template, the template is returned unchanged,
			// braces included.
			if (args.Length == 0 || value == null || value.Length == 0)
				return value;

			int left  = value.IndexOf("{");
			int right = value.IndexOf ("}");
			if (left >= 0 || right >= 0)
			{
				// Placeholders are {index} or {index:spec}. Text between matches is copied as is,
				// and unmatched braces are left alone.
				MatchCollection all = REG_TEMPLATE.Matches(value);
				int nCount = all.Count;
				if (nCount > 0)
				{
					int progress = 0;
					System.Text.StringBuilder ss = new System.Text.StringBuilder ();
					for (int i = 0; i < nCount ; i++)
					{
						Match m = all[i];
						if (progress < m.Index)
							ss.Append(value.Substring(progress, m.Index - progress));
						int n = -1;
						// An index that does not parse as Int32, or is not below args.Length,
						// leaves the placeholder text in place. For example, SafeFormat("id={0:D4}
						// x={5}", 7) gives "id=0007 x={5}".
						if (Int32.TryParse(m.Groups[1].Value, out n) && n < args.Length)
						{
							string val = m.Value;
							// With a spec, its leading colon is dropped and int, float and double
							// values are formatted with it in the current culture. Other values,
							// and all values without a spec, use ToString, and null becomes an
							// empty string.
							if (m.Groups[2].Success)
							{
								if (args[n] is int)
									val = ((int)args[n]   ).ToString(m.Groups[2].Value.Substring(1));
								else if (args[n] is byte)
									val = ((byte)args[n]  ).ToString(m.Groups[2].Value.Substring(1));

                                if (args[n] is int)
                                    val = ((int)args[n]).ToString(m.Groups[2].Value.Substring(1));
                                else if (args[n] is float)
                                    val = ((float)args[n]).ToString(m.Groups[2].Value.Substring(1));
                                else if (args[n] is double)
                                    val = ((double)args[n]).ToString(m.Groups[2].Value.Substring(1));
                                else
                                    val = (args[n] == null) ? string.Empty : args[n].ToString ();
							}
							else
								val = (args[n] == null) ? string.Empty : args[n].ToString ();

							ss.Append(val);
						}
						else
							ss.Append(m.Value);

						// Moves past the placeholder so the next literal run starts after its
						// closing brace.
						progress = m.Index + m.Length;
					}
					if (progress < value.Length)
						ss.Append(value.Substring(progress, value.Length - progress));
					value = ss.ToString ();
				}
			}
			return value;
		}

		/// <summary>
		/// Group 1 is the index and group 2 the optional spec with its colon, ending at the first
		/// closing brace.
		/// </summary>
		private static System.Text.RegularExpressions.Regex REG_TEMPLATE
			= new System.Text.RegularExpressions.Regex("{(\\d+)(\\:[^\\}]*)*}");
		#endregion // SafeFormat
	} // Logger
} // namespace BrideVo.Log

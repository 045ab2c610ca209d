using System;
using System.Collections;
using System.Configuration;
using System.Collections.Specialized;
using System.Xml;

namespace DAQEngineComm.Util
{
	/// <summary>
	/// Static log hub. Every entry goes first to the installed custom sinks and then to the
	/// configured sinks, all under one lock. Sinks therefore run one at a time, and a slow sink
	/// holds up every caller.
	/// </summary>
	public class Logger
	{
		protected static object m_objLock = new object();
	
		protected static ArrayList m_customSinkList = new ArrayList();

		/// <summary>
		/// Declared after the lock and the custom list, so both exist when this initializer runs.
		/// Null means no Logger section could be read, and entries then go to the default report.
		/// </summary>
		protected static ArrayList m_arrSinkList /* list of LoggerSink */ = LoadPluginSink();
		private const string LOGGER_CONFIG_SECTION	= "Logger";
		
		static public void InstallSink(ILogSink sink)
		{
			lock(m_objLock)
			{
				m_customSinkList.Add(sink);
			}
		}

		/// <summary>
		/// A null sink clears every custom sink.
		/// </summary>
		static public void ClearSink(ILogSink sink)
		{
			lock(m_objLock)
			{
				if (sink != null)
				{
					m_customSinkList.Remove(sink);
				}
				else
				{
					m_customSinkList.Clear();
				}
			}
		}

		/// <summary>
		/// Leaves the configured list empty rather than null. After this, entries reach only custom
		/// sinks and never the default report.
		/// </summary>
		static public void Fini()
		{
			lock(m_objLock)
			{
				if(m_arrSinkList != null)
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
		/// Set sinks
		/// </summary>
		/// <param name="strConfigData"></param>
		static public void SetConfig(string strConfigData)
		{
			XmlDocument document = new XmlDocument();
			// Keeps external entities and DTDs from being fetched while parsing.
			document.XmlResolver=null;
			document.LoadXml(strConfigData);
			// Matches the first Logger element anywhere in the document, so it may be nested
			// inside other elements.
			XmlNode root = document.SelectSingleNode("//"+LOGGER_CONFIG_SECTION);
			if(root == null)
			{
				throw (new Exception("Missing <Logger> node"));
			}
			LoggerSectionHandler lsh = new LoggerSectionHandler();
			// Sinks whose element fails to build are dropped by the handler.
			m_arrSinkList	= (ArrayList)lsh.Create(null, null, root);
		}
		/// <summary>
		/// Log Exception
		/// </summary>
		/// <param name="ex"></param>
		static public void LogException(System.Exception ex)
		{
			// Every logging call swallows its own failures, so logging never throws into the
			// caller.
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_ERROR;
				entry.Except		= ex;
				entry.Properties	= null;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Fatal Exception
		/// </summary>
		/// <param name="ex"></param>
		static public void LogFatalException(System.Exception ex)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_FATAL;
				entry.Except	= ex;
				entry.Properties= null;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Exception with extra information	
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="Properties"></param>
		static public void LogException(System.Exception ex, NameValueCollection Properties)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_ERROR;
				entry.Except	 = ex;
				entry.Properties = Properties;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Fatal Exception with extra information	
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="Properties"></param>
		static public void LogFatalException(System.Exception ex, NameValueCollection Properties)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_FATAL;
				entry.Except	= ex;
				entry.Properties= Properties;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Error message
		/// </summary>
		/// <param name="strFormat"></param>
		/// <param name="arg"></param>
		static public void LogError(string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_ERROR;
				// If the placeholders don't match the arguments, this throws and the entry is
				// silently dropped.
				entry.Message	= string.Format(strFormat, arg);
				entry.Properties= null;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Fatal Error message
		/// </summary>
		/// <param name="strFormat"></param>
		/// <param name="arg"></param>
		static public void LogFatalError(string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_FATAL;
				entry.Message	= string.Format(strFormat, arg);
				entry.Properties= null;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Error message with extra information
		/// </summary>
		/// <param name="Properties"></param>
		/// <param name="strFormat"></param>
		/// <param name="arg"></param>
		static public void LogErrorEx(NameValueCollection Properties, string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_ERROR;
				entry.Message	= string.Format(strFormat, arg);
				entry.Properties= Properties;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Fatal Error message with extra information
		/// </summary>
		/// <param name="Properties"></param>
		/// <param name="strFormat"></param>
		/// <param name="arg"></param>
		static public void LogFatalErrorEx(NameValueCollection Properties, string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_FATAL;
				entry.Message	= string.Format(strFormat, arg);
				entry.Properties= Properties;
			
				DoReport(entry);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Log Information
		/// </summary>
		/// <param name="strFormat"></param>
		/// <param name="arg"></param>
		static public void LogInfo(string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_INFO;
				entry.Message	= string.Format(strFormat, arg);
				entry.Properties= null;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Log Information with extra properties
		/// </summary>
		/// <param name="Properties"></param>
		/// <param name="strFormat"></param>
		/// <param name="arg"></param>
		static public void LogInfoExtra(NameValueCollection Properties,string strFormat, params object[] arg)
		{
			try
			{
				LogEntry entry = new LogEntry();
				entry.Level		= LogEntry.LEVEL_INFO;
				entry.Message	= string.Format(strFormat, arg);
				entry.Properties= Properties;
			
				DoReport(entry);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Internal routine, distribute this log entry to each sink
		/// </summary>
		/// <param name="entry"></param>
		static private void DoReport(LogEntry entry)
		{
			lock(m_objLock)
			{
				//report to custom sink
				foreach(ILogSink sink in m_customSinkList)
				{
					try
					{
						// Custom sinks get every level and a null setting collection.
						sink.Report(entry, null);
					}
					catch
					{
					}
				}

				if(m_arrSinkList == null)
				{
					DoDefaultReport(entry);
					return;
				}

				foreach(LoggerSink sink in m_arrSinkList)
				{
					try
					{
						if(!sink.Enabled)
						{
							continue;
						}
						// An entry passes when its level is at least the sink's Level.
						if(entry.Level < sink.Level)
						{
							continue;
						}
						ILogSink impl = sink.Impl;
						if(impl != null)
						{
							impl.Report(entry, sink.Setting);
						}
					}
					catch
					{
					}
				}
			}
		}
		/// <summary>
		/// Default Report method
		/// </summary>
		/// <param name="entry"></param>
		static private void DoDefaultReport(LogEntry entry)
		{
			try
			{
				// Only levels above LEVEL_INFO reach the event log.
				if(entry.Level > LogEntry.LEVEL_INFO )
				{
					Util.EventLogger.Report(entry);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Publish the alert, expect the plugin could sent out email/sms, etc to the administator
		/// </summary>
		static public void LogAlert(string strAppName, string strMessage, string strAuxData)
		{
			AlertEntry alert = new AlertEntry();
			alert.AppName	= strAppName;
			alert.Message	= strMessage;
			alert.AuxData	= strAuxData;
			LogAlert(alert);
		}
		/// <summary>
		/// Publish the alert, expect the plugin could sent out email/sms, etc to the administator
		/// </summary>
		/// <param name="alert"></param>
		static public void LogAlert(AlertEntry alert)
		{
			// Alerts skip the level filter and have no default fallback. Only sinks implementing
			// ILogAlert receive them.
			lock (m_objLock)
			{
				//report to custom sink
				foreach(ILogSink sink in m_customSinkList)
				{
					try
					{
						ILogAlert la = sink as ILogAlert;
						if(la !=null)
						{
							la.LogAlert(alert);
						}
					}
					catch
					{
					}
				}

				if(m_arrSinkList == null)
				{
					return;
				}

				foreach(LoggerSink sink in m_arrSinkList)
				{
					try
					{
						if(!sink.Enabled)
						{
							continue;
						}
						ILogAlert la = sink.Impl as ILogAlert;
						if(la !=null)
						{
							la.LogAlert(alert);
						}
					}
					catch
					{
					}
				}
			}
		}

		static private ArrayList  LoadPluginSink()
		{
			try
			{
				// Null when the section is missing, fails to load, or yields something other than
				// an ArrayList.
				return ConfigurationManager.GetSection(LOGGER_CONFIG_SECTION) as ArrayList;
			}
			catch
			{
				return null;
			}
		}
	}
}

/*
 * Builds the configured sink list from a Logger XML section. Each Sink child becomes a LoggerSink
 * that reads its attributes and settings, loads its implementation type by reflection and
 * initializes it. Logger uses this handler both for the application configuration and for
 * SetConfig. LoggerSink.Dispose later finalizes the implementation.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Xml;

namespace BrideVo.Log
{
	public class LoggerSectionHandler : IConfigurationSectionHandler
	{
		public LoggerSectionHandler()
		{
		}

		private const string SINK_NODENAME   = "Sink";
		public object Create(Object parent,
			Object configContext, XmlNode section)
		{
			ArrayList arrSink = new ArrayList();

			// A null section gives an empty list, not null.
			if (section == null) return arrSink;

			foreach (XmlNode node in section.ChildNodes)
			{
				if (node.Name != SINK_NODENAME) continue;
				// A Sink element that fails validation is dropped without notice, and the other
				// sinks are kept.
				try
				{
					LoggerSink sink = new LoggerSink(node);
					arrSink.Add(sink);
				}
				catch 
				{}
			}
			return arrSink;
		}
	}

	internal class LoggerSink : IDisposable
	{
		protected bool    m_fEnabled = true;
		protected int     m_level = 0;
		protected string  m_strAssemblyName = "";
		protected string  m_strTypeName      = "";
		protected ILogSink      m_sink = null;

		protected System.Collections.Specialized.NameValueCollection m_Setting
			= new System.Collections.Specialized.NameValueCollection();

		public bool Enabled
		{
			get { return m_fEnabled; }
		}

		public string AssemblyName
		{
			get { return m_strAssemblyName; }
		}

		public string TypeName
		{
			get { return m_strTypeName; }
		}

		public int  Level
		{
			get { return m_level; }
		}

        public System.Collections.Specialized.NameValueCollection Setting 
        { 
            get 
            {
                return m_Setting; 
            } 
        }

		public ILogSink Impl
		{
			get { return m_sink; }
		}

		public LoggerSink(XmlNode node)
		{
			// Only Enable="0" disables a sink; a missing or other value leaves it enabled.
			if (node.Attributes["Enable"] != null)
			{
				if (node.Attributes["Enable"].Value == "0")
				{
					m_fEnabled = false;
				}
			}

			// Assembly and Type are required. A missing attribute throws on .Value and an empty
			// one throws explicitly, so the sink is dropped.
			m_strAssemblyName = node.Attributes["Assembly"].Value;
			if (m_strAssemblyName == "")
			{
				throw new Exception("Missing [Assembly] attribute");
			}

			m_strTypeName = node.Attributes["Type"].Value;
			if (m_strTypeName == "")
			{
				throw new Exception("Missing [Type] attribute");
			}

			if(node.Attributes["Level"] != null)
			{
				string strLevel = node.Attributes["Level"].Value;
				try
				{
					// A Level that does not parse stays 0, so the sink gets every level.
					m_level = Int32.Parse(strLevel);
				}
				catch{}
			}

			foreach (XmlNode confNode in node.ChildNodes)
			{
				if (confNode.NodeType == XmlNodeType.Element)
				{
					// Each child element becomes a setting by name, e.g. <Flush>30</Flush> gives
					// Flush=30 for FileLogger.Init. A repeated name has its values joined by
					// commas.
					m_Setting.Add(confNode.Name, confNode.InnerText); 
				}
			}

			// A type that cannot be loaded or created leaves Impl null. The sink still exists but
			// is skipped when reporting.
			m_sink = GetImpl();

			if (m_sink != null && m_sink is ILogSink2)
			{
				try
				{
					((ILogSink2)(m_sink)).Init(m_Setting);
				}
				catch
				{}
			} // if
		}

		public ILogSink GetImpl()
		{
			try
			{
				// Loads by assembly name and creates the type with its parameterless constructor.
				// A type that is not an ILogSink fails the cast, and null is returned.
				System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(m_strAssemblyName);
				Type type = assembly.GetType(m_strTypeName);
				return (ILogSink) Activator.CreateInstance(type);
			}
			catch
			{
				return null;
			}
		}

		public void Dispose()
		{
			if (m_sink != null)
			{
				if (m_sink is ILogSink2)
				{
					try
					{
						((ILogSink2)(m_sink)).Fini();
					}
					catch
					{}
				}
				// Dropping the reference makes a second Dispose do nothing.
				m_sink = null;
			}
		}
	}
}

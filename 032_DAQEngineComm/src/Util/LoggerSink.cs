using System;
using System.Collections.Specialized;
using System.Xml;
using System.Reflection;
using System.Configuration;

namespace DAQEngineComm.Util
{
	/// <summary>
	/// Holds one configured log sink: enable flag, minimum level, settings and a plugin loaded by
	/// reflection. Logger reads Enabled, Level, Impl and Setting to decide whether and how to
	/// forward each entry. Dispose calls Fini on ILogSink2 plugins and drops the instance.
	/// </summary>
	internal class LoggerSink : IDisposable
	{
		protected bool	m_fEnabled				= true;
		protected string	m_strAssemblyName		= "";
		protected string	m_strTypeName			= "";
		/// <summary>
		/// Logger skips entries whose level is below this value.
		/// </summary>
		protected int m_level = LogEntry.LEVEL_INFO;
		protected NameValueCollection	m_Setting	= new NameValueCollection();

		protected ILogSink  m_sink					= null;

		public bool Enabled
		{
			get
			{
				return m_fEnabled;
			}
		}

		public string AssemblyName
		{
			get
			{
				return m_strAssemblyName;
			}
		}

		public string TypeName
		{
			get
			{
				return m_strTypeName;
			}
		}

		public int Level
		{
			get
			{
				return m_level;
			}
		}

		public NameValueCollection Setting
		{ 
			get
			{
				return m_Setting;
			}
		}
		public ILogSink Impl
		{
			get
			{
				if(m_sink != null)
				{
					return m_sink;
				}
				return null;
			}
		}
		public LoggerSink(XmlNode node)
		{
			// Only the exact value "0" disables the sink. Any other value, or no attribute, leaves
			// it enabled.
			if(node.Attributes["Enable"]!=null)
			{
				string sEnable = node.Attributes["Enable"].Value;
				if(sEnable == "0")
				{
					m_fEnabled = false;
				}
			}
			// A missing attribute throws a null dereference, an empty one the explicit exception.
			// Either way the sink is not built.
			m_strAssemblyName = node.Attributes["Assembly"].Value;
			if(string.IsNullOrEmpty(m_strAssemblyName))
			{
				throw(new Exception("Missing [Assembly] attribute"));
			}

			m_strTypeName =node.Attributes["Type"].Value;
			if(string.IsNullOrEmpty(m_strTypeName))
			{
				throw(new Exception("Missing [Type] attribute"));
			}
			if(node.Attributes["Level"] != null)
			{
				string s = node.Attributes["Level"].Value;
				try
				{
					// An unparsable Level keeps the LEVEL_INFO default.
					m_level = int.Parse(s);
				}
				catch
				{}
			}
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.NodeType	== XmlNodeType.Element)
				{
					// Child elements become settings. A repeated name gets its values joined with
					// commas by NameValueCollection.
					m_Setting.Add(child.Name, child.InnerText);
				}
			}
            // A plugin that fails to load leaves Impl null. The sink is still kept, and Logger
            // skips it.
            m_sink = GetImpl();
            if (m_sink != null && m_sink is ILogSink2)
			{
				try
				{
					((ILogSink2)m_sink).Init(m_Setting);
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// The type must have a parameterless constructor. A type that does not implement ILogSink
		/// gives null through the "as" cast.
		/// </summary>
		public ILogSink GetImpl()
		{
			try
			{
                Assembly asembly = Assembly.Load(m_strAssemblyName);
                Type pluginType = asembly.GetType(m_strTypeName);
				object obj = Activator.CreateInstance(pluginType);
				return obj as ILogSink;
			}
			catch
			{
				return null;
			}
		}
		public void Dispose()
		{
			if(m_sink != null)
			{
				try
				{
					if(m_sink is ILogSink2)
					{
						((ILogSink2)m_sink).Fini();
					}
				}
				catch
				{
				}
				// Cleared so that Impl returns null after disposal.
				m_sink = null;
			}
		}
	}
}

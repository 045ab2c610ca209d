using System.Collections;
using System.Xml;

namespace DAQEngineComm.Util
{
	/// <summary>
	/// Turns a Logger configuration node into an ArrayList of LoggerSink, one per child element
	/// named "Sink". A null section yields an empty list.
	/// </summary>
	public class LoggerSectionHandler 
	{
		private const string SINK_NODENAME							= "Sink";
	
		public LoggerSectionHandler()
		{
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			ArrayList list = new ArrayList();
			if(section == null)
			{
				return list;
			}
			foreach(XmlNode node in section.ChildNodes)
			{
				if(node.Name !=SINK_NODENAME)
				{
					continue;
				}
				// A Sink whose constructor throws, for example one missing its Assembly or Type
				// attribute, is skipped.
				try
				{
					LoggerSink sink = new LoggerSink(node);
					list.Add(sink);
				}
				catch 
				{
				}
			}
			return list;
		}
	}
}

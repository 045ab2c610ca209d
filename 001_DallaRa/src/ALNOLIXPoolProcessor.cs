using ZentaVio;
using ZentaVio.WebService;
using System.Xml;

namespace DallaRa
{
	/// <summary>
	/// Creates an ALNOLIXContentProcessor for each web service request; the node is ignored.
	/// </summary>
	public class ALNOLIXPoolProcessor : DJWebServicePoolProcessor
	{	
		public override DJWebServiceContentProcessor CreateContentProcessor(XmlNode node)
		{
			return new ALNOLIXContentProcessor();
		}
	}
}

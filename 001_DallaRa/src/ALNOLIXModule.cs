/*
 * Asynchronous web service module that adds nothing to its base class.
 */
using ZentaVio;
using ZentaVio.WebService;

namespace DallaRa
{
	#region ALNOLIXModule

	public class ALNOLIXModule : DJWebServiceModuleAsync
	{
		public ALNOLIXModule()
		{
		}
	}
	#endregion
}

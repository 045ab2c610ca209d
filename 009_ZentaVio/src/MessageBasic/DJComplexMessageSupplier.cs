/*
 * Supplier service over message supplier connections and peers that leaves initialization to the
 * base class.
 */
using ZentaVio;
using ZentaVio.IO;

namespace ZentaVio.MessageBasic
{
	public class DJComplexMessageSupplier : DJComplexSupplier<DJMessageSupplierConnect, DJMessageSupplierPeer>
	{		
		public override int InitializeService()
		{
			return base.InitializeService();
		}
	}
}

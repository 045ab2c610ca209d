/*
 * Holds one stock order row as public fields. Create fills it from an XML node, and GetRow appends
 * it back as a self-closing Row element with the same attribute names, so a written row can be
 * read again. Unlike the match and position types it carries Qcurrent instead of Qty, adds
 * Condition, OrderDate and OrderTime, and has no clone or sort support.
 */
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXObjectStockOrder
	{
		public string RowKey = string.Empty;
		public int TDate = 0;
		public int TT = 0;
		public string Bid = string.Empty;
		public string Aid = string.Empty;

		public string OrderNo = string.Empty;
		public string TradeId = string.Empty;
		public string BS = string.Empty;
		public decimal Qcurrent = 0;
		public double Price = 0;
		public string Condition = string.Empty;
		public int OrderType = 0;

		public string SubAccount = string.Empty;
		public string OrderDate = string.Empty;
		public string OrderTime = string.Empty;

		/// <summary>
		/// Reads each field by name with the FenroDex reader for its type. The third argument is
		/// the field's initial value, for example "0" for Qcurrent and empty for Condition.
		/// </summary>
		public static ALNOLIXObjectStockOrder Create(XmlNode node)
		{
			ALNOLIXObjectStockOrder order = new ALNOLIXObjectStockOrder();
			order.RowKey = ZentaVio.FenroDex.GetDataValue(node, "RowKey", string.Empty);
			order.TDate = ZentaVio.FenroDex.GetDataValueInt(node, "TDate", "0");
			order.TT = ZentaVio.FenroDex.GetDataValueInt(node, "TT", "0");
			order.Bid = ZentaVio.FenroDex.GetDataValue(node, "Bid", string.Empty);
			order.Aid = ZentaVio.FenroDex.GetDataValue(node, "Aid", string.Empty);
			order.OrderNo = ZentaVio.FenroDex.GetDataValue(node, "OrderNo", string.Empty);
			order.TradeId = ZentaVio.FenroDex.GetDataValue(node, "TradeId", string.Empty);
			order.BS = ZentaVio.FenroDex.GetDataValue(node, "BS", string.Empty);
			order.Qcurrent = ZentaVio.FenroDex.GetDataValueDecimal(node, "Qcurrent", "0");
			order.Price = ZentaVio.FenroDex.GetDataValueDouble(node, "Price", "0");
			order.Condition = ZentaVio.FenroDex.GetDataValue(node, "Condition", string.Empty);
			order.OrderType = ZentaVio.FenroDex.GetDataValueInt(node, "OrderType", "0");
			order.SubAccount = ZentaVio.FenroDex.GetDataValue(node, "SubAccount", string.Empty);
			order.OrderDate = ZentaVio.FenroDex.GetDataValue(node, "OrderDate", string.Empty);
			order.OrderTime = ZentaVio.FenroDex.GetDataValue(node, "OrderTime", string.Empty);
			return order;
		}

		/// <summary>
		/// Appends the attributes in the same order Create reads them, each value formatted by
		/// AppendFormat between single quotes. The caller owns sb and any enclosing element.
		/// </summary>
		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.Append("<Row ");
			sb.AppendFormat("RowKey='{0}' ", this.RowKey);
			sb.AppendFormat("TDate='{0}' ", this.TDate);
			sb.AppendFormat("TT='{0}' ", this.TT);
			sb.AppendFormat("Bid='{0}' ", this.Bid);
			sb.AppendFormat("Aid='{0}' ", this.Aid);
			sb.AppendFormat("OrderNo='{0}' ", this.OrderNo);
			sb.AppendFormat("TradeId='{0}' ", this.TradeId);
			sb.AppendFormat("BS='{0}' ", this.BS);
			sb.AppendFormat("Qcurrent='{0}' ", this.Qcurrent);
			sb.AppendFormat("Price='{0}' ", this.Price);
			sb.AppendFormat("Condition='{0}' ", this.Condition);
			sb.AppendFormat("OrderType='{0}' ", this.OrderType);
			sb.AppendFormat("SubAccount='{0}' ", this.SubAccount);
			sb.AppendFormat("OrderDate='{0}' ", this.OrderDate);
			sb.AppendFormat("OrderTime='{0}' ", this.OrderTime);
			sb.Append("/>");
		}
	}
}

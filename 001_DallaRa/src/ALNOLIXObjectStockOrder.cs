/*
 * Holds one order record loaded from and saved to an XML Row element. Create and GetRow use
 * identical attribute names, so a row written by GetRow reads back through Create. Unlike the
 * match and position records, it has no TSE field, no Clone and no ordering.
 */
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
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
		/// <summary>
		/// The quantity here is stored under Qcurrent, both as the field and as the attribute, not
		/// Qty. Code that handles orders next to matches or positions must use the different names.
		/// </summary>
		public decimal Qcurrent = 0;
		public double Price = 0;
        public string Condition = string.Empty;
		public int OrderType = 0;
        public string SubAccount = string.Empty;
		/// <summary>
		/// OrderDate and OrderTime stay strings and are never parsed here. Their format is whatever
		/// the source row held.
		/// </summary>
		public string OrderDate = string.Empty;
		public string OrderTime = string.Empty;


        /// <summary>
        /// Every fallback matches the field initializer. A Row with no attributes therefore yields
        /// the same values as new ALNOLIXObjectStockOrder().
        /// </summary>
        public static ALNOLIXObjectStockOrder Create(XmlNode node)
        {       

            ALNOLIXObjectStockOrder order = new ALNOLIXObjectStockOrder()
            {                
                RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty),
                TDate = FenroDex.GetDataValueInt(node, "TDate", "0"),
                TT = FenroDex.GetDataValueInt(node, "TT", "0"),
                Bid = FenroDex.GetDataValue(node, "Bid", string.Empty),
                Aid = FenroDex.GetDataValue(node, "Aid", string.Empty),
                OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty),
                TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty),
                BS = FenroDex.GetDataValue(node, "BS", string.Empty),
                Qcurrent = FenroDex.GetDataValueDecimal(node, "Qcurrent", "0"),
                Price = FenroDex.GetDataValueDouble(node, "Price", "0"),
                Condition = FenroDex.GetDataValue(node, "Condition", string.Empty),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
                SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty),
                OrderDate = FenroDex.GetDataValue(node, "OrderDate", string.Empty),
                OrderTime = FenroDex.GetDataValue(node, "OrderTime", string.Empty),
            };

            return order;
        }

        /// <summary>
        /// Appends one self-closing Row to the caller's builder. The caller supplies any
        /// surrounding element.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Row ");
            sb.AppendFormat("RowKey='{0}' ", RowKey);
            sb.AppendFormat("TDate='{0}' ", TDate);
            sb.AppendFormat("TT='{0}' ", TT);
            sb.AppendFormat("Bid='{0}' ", Bid);
            sb.AppendFormat("Aid='{0}' ", Aid);
            sb.AppendFormat("OrderNo='{0}' ", OrderNo);
            sb.AppendFormat("TradeId='{0}' ", TradeId);
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("Qcurrent='{0}' ", Qcurrent);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("Condition='{0}' ", Condition);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("OrderDate='{0}' ", OrderDate);
            sb.AppendFormat("OrderTime='{0}' ", OrderTime);
            sb.Append("/>");
        }

    }
}

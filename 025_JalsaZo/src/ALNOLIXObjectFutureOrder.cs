/*
 * Represents one order row as a flat set of public fields, filled from an XML node by Create and
 * written back as a self-closing Row element by GetRow. It has no Clone, no ordering and no
 * grouping logic, and both methods only map fields to names. A field added to the class has to be
 * added to both Create and GetRow, or it is lost when the row is written and read back.
 */
using ZentaVio;
using System.Text;
using System.Xml;

namespace JalsaZo
{
    public class ALNOLIXObjectFutureOrder
    {
        /// <summary>
        /// This is the identifying key of the row. Nothing here checks that it is unique or
        /// non-empty, and Create passes an empty string as its fallback.
        /// </summary>
        public string RowKey = string.Empty;
		public int TDate;
        public int TT;

        public string Bid = string.Empty;
        public string Aid = string.Empty;
        public string OrderNo = string.Empty;
        
		public string ProductType = string.Empty;
        public string Symbol = string.Empty;
        public string TradeId = string.Empty;
        public string TradeId2 = string.Empty;
        public string BS = string.Empty;
        public string BS2 = string.Empty;
        public string AgsyId = string.Empty;
        public string AgsyBS = string.Empty;
        /// <summary>
        /// The quantity field here is named Qcurrent, not Qty, and is decimal. Create and GetRow
        /// both use the name Qcurrent.
        /// </summary>
        public decimal Qcurrent;
        /// <summary>
        /// Price and Price2 are double, unlike the decimal Qcurrent, so they follow floating-point
        /// rounding.
        /// </summary>
        public double Price;
        public double Price2;
        /// <summary>
        /// Condition, OrderDate and OrderTime are kept as plain strings, and no parsing or
        /// validation of dates or times is done.
        /// </summary>
        public string Condition = string.Empty;
        public int OrderType;
        public string SubAccount = string.Empty;
        public string OrderDate = string.Empty;
        public string OrderTime = string.Empty;

        /// <summary>
        /// Reads each field by name, with "0" as the fallback for numeric fields and an empty
        /// string for text fields.
        /// </summary>
        public static ALNOLIXObjectFutureOrder Create(XmlNode node)
        {
            ALNOLIXObjectFutureOrder objInfo
                = new ALNOLIXObjectFutureOrder();

            objInfo.RowKey = FenroDex.GetDataValue(
                node, "RowKey", string.Empty);

            objInfo.TDate = FenroDex.GetDataValueInt(
                node, "TDate", "0");

            objInfo.TT = FenroDex.GetDataValueInt(
                node, "TT", "0");
            
            objInfo.Bid = FenroDex.GetDataValue(
                node, "Bid", string.Empty);

            objInfo.Aid = FenroDex.GetDataValue(
                node, "Aid", string.Empty);

            objInfo.OrderNo = FenroDex.GetDataValue(
                node, "OrderNo", string.Empty);

            objInfo.ProductType = FenroDex.GetDataValue(
                node, "ProductType", string.Empty);

            objInfo.Symbol = FenroDex.GetDataValue(
                node, "Symbol", string.Empty);

            objInfo.TradeId = FenroDex.GetDataValue(
                node, "TradeId", string.Empty);

            objInfo.TradeId2 = FenroDex.GetDataValue(
                node, "TradeId2", string.Empty);

            objInfo.BS = FenroDex.GetDataValue(
                node, "BS", string.Empty);
            
            objInfo.BS2 = FenroDex.GetDataValue(
                node, "BS2", string.Empty);

            objInfo.AgsyId = FenroDex.GetDataValue(
                node, "AgsyId", string.Empty);

            objInfo.AgsyBS = FenroDex.GetDataValue(
                node, "AgsyBS", string.Empty);
            
            objInfo.Qcurrent = FenroDex.GetDataValueDecimal(
                node, "Qcurrent", "0");

            objInfo.Price = FenroDex.GetDataValueDouble(
                node, "Price", "0");

            objInfo.Price2 = FenroDex.GetDataValueDouble(
                node, "Price2", "0");

            objInfo.Condition = FenroDex.GetDataValue(
                node, "Condition", string.Empty);

            objInfo.OrderType = FenroDex.GetDataValueInt(
                node, "OrderType", "0");

            objInfo.SubAccount = FenroDex.GetDataValue(
                node, "SubAccount", string.Empty);

            objInfo.OrderDate = FenroDex.GetDataValue(
                node, "OrderDate", string.Empty);

            objInfo.OrderTime = FenroDex.GetDataValue(
                node, "OrderTime", string.Empty);

            return objInfo;
        }

        /// <summary>
        /// Attribute names match those Create looks up. Numeric values use AppendFormat without a
        /// format provider, so they follow the current culture's formatting.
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
            sb.AppendFormat("ProductType='{0}' ", ProductType);
            sb.AppendFormat("Symbol='{0}' ", Symbol);
            sb.AppendFormat("TradeId='{0}' ", TradeId);
            sb.AppendFormat("TradeId2='{0}' ", TradeId2);
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("BS2='{0}' ", BS2);
            sb.AppendFormat("AgsyId='{0}' ", AgsyId);
            sb.AppendFormat("AgsyBS='{0}' ", AgsyBS);
            sb.AppendFormat("Qcurrent='{0}' ", Qcurrent);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("Price2='{0}' ", Price2);
            sb.AppendFormat("Condition='{0}' ", Condition);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("OrderDate='{0}' ", OrderDate);
            sb.AppendFormat("OrderTime='{0}' ", OrderTime);

            sb.Append("/>");
        }
    }
}

/*
 * Represents one offset statement row as a flat set of public fields, filled from an XML node by
 * Create and written back as a self-closing Row element by GetRow.
 * ALNOLIXFutureOffsetStatementsInfo groups these rows by StatementRowKey and adds each row's
 * Profit into its own total, so other code depends on those two fields. Unlike the match row, it
 * has no Clone and no ordering. A field added here has to be added to both Create and GetRow, or
 * it is dropped when the row is written and read back.
 */
using ZentaVio;
using System.Text;
using System.Xml;

namespace JalsaZo
{
    public class ALNOLIXObjectFutureOffsetStatement
    {
        /// <summary>
        /// This is the grouping key in ALNOLIXFutureOffsetStatementsInfo. It need not be unique,
        /// because rows sharing it go into one list.
        /// </summary>
        public string StatementRowKey = string.Empty;
        
        public int TDate;
        public int TT;

        public string Bid = string.Empty;
        public string Aid = string.Empty;

        public string OrderNo = string.Empty;
        public string MatchNo = string.Empty;
        
		public string ProductType = string.Empty;
        public string Symbol = string.Empty;
        public string TradeId = string.Empty;
        public string TradeId2 = string.Empty;
        public string BS = string.Empty;
        public string BS2 = string.Empty;
        public string AgsyId = string.Empty;
        public string AgsyBS = string.Empty;

        /// <summary>
        /// Qty, Cost, Profit and Profit2 are decimal, while Price, Price2 and Price_Master are
        /// double and follow floating-point rounding.
        /// </summary>
        public decimal Qty;
        public double Price;
        public double Price2;
        public decimal Cost;
        /// <summary>
        /// Only this field is added into ALNOLIXFutureOffsetStatementsInfo.Profit. Profit2 is
        /// stored and written but not summed there.
        /// </summary>
        public decimal Profit;
        public decimal Profit2;
        public int OrderType;
        
        /// <summary>
        /// Fields with the _Master suffix are read, stored and written like the others, and Create
        /// and GetRow use the same suffixed names.
        /// </summary>
        public int TDate_Master;
        public string OrderNo_Master = string.Empty;
        public string MatchNo_Master = string.Empty;
        public string BS_Master = string.Empty;
        public int OrderType_Master;
        public double Price_Master;
        public string SubAccount = string.Empty;


        /// <summary>
        /// Reads every field by name from the node, with "0" as the fallback for numeric fields and
        /// an empty string for text fields. Nothing is computed here, so Profit is taken as stored
        /// rather than derived from Qty, Price or Cost.
        /// </summary>
        public static ALNOLIXObjectFutureOffsetStatement Create(XmlNode node)
        {
            ALNOLIXObjectFutureOffsetStatement objInfo
                = new ALNOLIXObjectFutureOffsetStatement();

            objInfo.StatementRowKey = FenroDex.GetDataValue(
                node, "StatementRowKey", string.Empty);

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

            objInfo.MatchNo = FenroDex.GetDataValue(
                node, "MatchNo", string.Empty);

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

            objInfo.Qty = FenroDex.GetDataValueDecimal(
                node, "Qty", "0");

            objInfo.Price = FenroDex.GetDataValueDouble(
                node, "Price", "0");

            objInfo.Price2 = FenroDex.GetDataValueDouble(
                node, "Price2", "0");

            objInfo.Cost = FenroDex.GetDataValueDecimal(
                node, "Cost", "0");

            objInfo.Profit = FenroDex.GetDataValueDecimal(
                node, "Profit", "0");

            objInfo.Profit2 = FenroDex.GetDataValueDecimal(
                node, "Profit2", "0");

            objInfo.OrderType = FenroDex.GetDataValueInt(
                node, "OrderType", "0");

            objInfo.TDate_Master = FenroDex.GetDataValueInt(
                node, "TDate_Master", "0");
            
            objInfo.OrderNo_Master = FenroDex.GetDataValue(
                node, "OrderNo_Master", string.Empty);
            
            objInfo.MatchNo_Master = FenroDex.GetDataValue(
                node, "MatchNo_Master", string.Empty);
            
            objInfo.BS_Master = FenroDex.GetDataValue(
                node, "BS_Master", string.Empty);

            objInfo.OrderType_Master = FenroDex.GetDataValueInt(
                node, "OrderType_Master", "0");

            objInfo.Price_Master = FenroDex.GetDataValueDouble(
                node, "Price_Master", "0");

            objInfo.SubAccount = FenroDex.GetDataValue(
                node, "SubAccount", string.Empty);

            return objInfo;
        }

        /// <summary>
        /// Emits attributes under the names Create looks up, in the same order. Numbers go through
        /// AppendFormat without a format provider, so they follow the current culture's formatting.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Row ");

            sb.AppendFormat("StatementRowKey='{0}' ", StatementRowKey);
            sb.AppendFormat("TDate='{0}' ", TDate);
            sb.AppendFormat("TT='{0}' ", TT);
            sb.AppendFormat("Bid='{0}' ", Bid);
            sb.AppendFormat("Aid='{0}' ", Aid);
            sb.AppendFormat("OrderNo='{0}' ", OrderNo);
            sb.AppendFormat("MatchNo='{0}' ", MatchNo);
            sb.AppendFormat("ProductType='{0}' ", ProductType);
            sb.AppendFormat("Symbol='{0}' ", Symbol);
            sb.AppendFormat("TradeId='{0}' ", TradeId);
            sb.AppendFormat("TradeId2='{0}' ", TradeId2);
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("BS2='{0}' ", BS2);
            sb.AppendFormat("AgsyId='{0}' ", AgsyId);
            sb.AppendFormat("AgsyBS='{0}' ", AgsyBS);
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("Price2='{0}' ", Price2);
            sb.AppendFormat("Cost='{0}' ", Cost);
            sb.AppendFormat("Profit='{0}' ", Profit);
            sb.AppendFormat("Profit2='{0}' ", Profit2);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("TDate_Master='{0}' ", TDate_Master);
            sb.AppendFormat("OrderNo_Master='{0}' ", OrderNo_Master);
            sb.AppendFormat("MatchNo_Master='{0}' ", MatchNo_Master);
            sb.AppendFormat("BS_Master='{0}' ", BS_Master);
            sb.AppendFormat("OrderType_Master='{0}' ", OrderType_Master);
            sb.AppendFormat("Price_Master='{0}' ", Price_Master);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);

            sb.Append("/>");
        }
    }
}

/*
 * Holds one offset record with its own order fields, a second set of order fields with the _Master
 * suffix, and Cost and Profit. Create reads every attribute of a Row element into locals and then
 * builds the object. GetRow writes the same names back, so a row survives a write-and-read cycle
 * through ALNOLIXStockOffsetStatementsInfo. That class groups these records by StatementRowKey and
 * totals their Profit.
 */
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXObjectStockOffsetStatement
    {
        /// <summary>
        /// ALNOLIXStockOffsetStatementsInfo.Add groups records by this key. Records with equal
        /// values share one list, and an empty string is a valid key like any other.
        /// </summary>
        public string StatementRowKey = string.Empty;
        public string Bid = string.Empty;
        public string Aid = string.Empty;
        public string OrderNo = string.Empty;
        public string MatchNo = string.Empty;
        public string TradeId = string.Empty;
        public string BS = string.Empty;
		public int TDate = 0;
		public int TT = 0;
		/// <summary>
		/// Qty, Cost and Profit are decimal while Price is double.
		/// ALNOLIXStockOffsetStatementsInfo.Add accumulates Profit into its total and reads no
		/// other amount.
		/// </summary>
		public decimal Qty = 0;
		public double Price = 0;
		public decimal Cost = 0;
		public decimal Profit = 0;
		public int OrderType = 0;
		/// <summary>
		/// The default here is 0, while ALNOLIXObjectStockPosition defaults its DayTradeType to 1.
		/// The two classes disagree when the value is absent.
		/// </summary>
		public int DayTradeType = 0;

        /// <summary>
        /// The _Master fields mirror OrderNo, MatchNo, BS, TDate, OrderType and Price. There is no
        /// _Master counterpart for Bid, Aid, TradeId, TT or Qty.
        /// </summary>
        public string OrderNo_Master = string.Empty;
        public string MatchNo_Master = string.Empty;
        public string BS_Master = string.Empty;
        public int TDate_Master = 0;
		public int OrderType_Master = 0;
		public double Price_Master = 0;
        public string SubAccount = string.Empty;

        /// <summary>
        /// Missing attributes default to zero or empty, so a row lacking Profit adds nothing to a
        /// ALNOLIXStockOffsetStatementsInfo total.
        /// </summary>
        public static ALNOLIXObjectStockOffsetStatement Create(XmlNode node)
        {
 			// Every attribute is read into a local first, and the initializer below only assigns
 			// them. Each call looks up its own attribute by name, so the reading order has no
 			// effect.
 			string statementRowKey = FenroDex.GetDataValue(node, "StatementRowKey", string.Empty);
 			int tDate = FenroDex.GetDataValueInt(node, "TDate", "0");
 			int tt = FenroDex.GetDataValueInt(node, "TT", "0");
 			string bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
 			string aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
 			string orderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
 			string matchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
 			string tradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
 			string bs = FenroDex.GetDataValue(node, "BS", string.Empty);
 			decimal qty = FenroDex.GetDataValueDecimal(node, "Qty", "0");
 			double price = FenroDex.GetDataValueDouble(node, "Price", "0");
 			decimal cost = FenroDex.GetDataValueDecimal(node, "Cost", "0");
 			decimal profit = FenroDex.GetDataValueDecimal(node, "Profit", "0");
 			int orderType = FenroDex.GetDataValueInt(node, "OrderType", "0");
 			int dayTradeType = FenroDex.GetDataValueInt(node, "DayTradeType", "0");
 			int tDate_Master = FenroDex.GetDataValueInt(node, "TDate_Master", "0");
 			string orderNo_Master = FenroDex.GetDataValue(node, "OrderNo_Master", string.Empty);
 			string matchNo_Master = FenroDex.GetDataValue(node, "MatchNo_Master", string.Empty);
 			string bs_Master = FenroDex.GetDataValue(node, "BS_Master", string.Empty);
 			int orderType_Master = FenroDex.GetDataValueInt(node, "OrderType_Master", "0");
 			double price_Master = FenroDex.GetDataValueDouble(node, "Price_Master", "0");
 			string subAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);

            ALNOLIXObjectStockOffsetStatement offsetStatement = new ALNOLIXObjectStockOffsetStatement()
            {
 				StatementRowKey = statementRowKey,
                TDate = tDate,
                TT = tt,
 				Bid = bid,
 				Aid = aid,
 				OrderNo = orderNo,
 				MatchNo = matchNo,
 				TradeId = tradeId,
 				BS = bs,
 				Qty = qty,
 				Price = price,
                Cost = cost,
                Profit = profit,
                OrderType = orderType,
                DayTradeType = dayTradeType,
 				TDate_Master = tDate_Master,
 				OrderNo_Master = orderNo_Master,
 				MatchNo_Master = matchNo_Master,
 				BS_Master = bs_Master,
 				OrderType_Master = orderType_Master,
 				Price_Master = price_Master,
                SubAccount = subAccount,
            };


            return offsetStatement;
        }

        /// <summary>
        /// ALNOLIXStockOffsetStatementsInfo.GetRow calls this inside its Key element. It emits one
        /// self-closing Row whose attribute names are exactly those Create reads.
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
            sb.AppendFormat("TradeId='{0}' ", TradeId);
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            // Decimals print with their stored scale and the current culture's separator. For
            // example, a Profit of 12.50m writes as '12.50' under a culture that uses a dot.
            sb.AppendFormat("Cost='{0}' ", Cost);
            sb.AppendFormat("Profit='{0}' ", Profit);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("DayTradeType='{0}' ", DayTradeType);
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

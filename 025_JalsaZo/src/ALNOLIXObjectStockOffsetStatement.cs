/*
 * Holds one offset statement row: a trade's order fields with Cost, Profit and DayTradeType, plus
 * a second set of order fields suffixed _Master. Create fills it from an XML node, and GetRow
 * writes it back as a Row element with the same attribute names. ALNOLIXStockOffsetStatementsInfo
 * groups these rows by StatementRowKey and sums their Profit.
 */
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXObjectStockOffsetStatement
	{
		/// <summary>
		/// StatementRowKey is the key ALNOLIXStockOffsetStatementsInfo.Add groups rows under, so
		/// rows sharing it end up in the same list.
		/// </summary>
		public string StatementRowKey = string.Empty;
		public int TDate = 0;
		public int TT = 0;
		public string Bid = string.Empty;
		public string Aid = string.Empty;

		public string OrderNo = string.Empty;
		public string MatchNo = string.Empty;
		public string TradeId = string.Empty;
		public string BS = string.Empty;
		public decimal Qty = 0;
		public double Price = 0;
		public decimal Cost = 0;
		/// <summary>
		/// Profit is summed into ALNOLIXStockOffsetStatementsInfo.Profit by its Add method, so
		/// changing it after Add leaves that total stale.
		/// </summary>
		public decimal Profit = 0;
		public int OrderType = 0;
		public int DayTradeType = 0;

		/// <summary>
		/// The _Master fields are read and written alongside the plain ones under their own
		/// attribute names; nothing in this type links or checks the two sets.
		/// </summary>
		public string OrderNo_Master = string.Empty;
		public string MatchNo_Master = string.Empty;
		public string BS_Master = string.Empty;
		public int TDate_Master = 0;
		public int OrderType_Master = 0;
		public double Price_Master = 0;

		public string SubAccount = string.Empty;

		/// <summary>
		/// Reads each field by name with the FenroDex reader for its type, passing each field's
		/// initial value as the third argument. Unlike the match and position types, this one has
		/// no RowKey or TSE.
		/// </summary>
		public static ALNOLIXObjectStockOffsetStatement Create(XmlNode node)
		{
			ALNOLIXObjectStockOffsetStatement offsetMatch = new ALNOLIXObjectStockOffsetStatement();
			offsetMatch.StatementRowKey = ZentaVio.FenroDex.GetDataValue(node, "StatementRowKey", string.Empty);
			offsetMatch.TDate = ZentaVio.FenroDex.GetDataValueInt(node, "TDate", "0");
			offsetMatch.TT = ZentaVio.FenroDex.GetDataValueInt(node, "TT", "0");
			offsetMatch.Bid = ZentaVio.FenroDex.GetDataValue(node, "Bid", string.Empty);
			offsetMatch.Aid = ZentaVio.FenroDex.GetDataValue(node, "Aid", string.Empty);
			offsetMatch.OrderNo = ZentaVio.FenroDex.GetDataValue(node, "OrderNo", string.Empty);
			offsetMatch.MatchNo = ZentaVio.FenroDex.GetDataValue(node, "MatchNo", string.Empty);
			offsetMatch.TradeId = ZentaVio.FenroDex.GetDataValue(node, "TradeId", string.Empty);
			offsetMatch.BS = ZentaVio.FenroDex.GetDataValue(node, "BS", string.Empty);
			offsetMatch.Qty = ZentaVio.FenroDex.GetDataValueDecimal(node, "Qty", "0");
			offsetMatch.Price = ZentaVio.FenroDex.GetDataValueDouble(node, "Price", "0");
			offsetMatch.Cost = ZentaVio.FenroDex.GetDataValueDecimal(node, "Cost", "0");
			offsetMatch.Profit = ZentaVio.FenroDex.GetDataValueDecimal(node, "Profit", "0");
			offsetMatch.OrderType = ZentaVio.FenroDex.GetDataValueInt(node, "OrderType", "0");
			offsetMatch.DayTradeType = ZentaVio.FenroDex.GetDataValueInt(node, "DayTradeType", "0");
			offsetMatch.TDate_Master = ZentaVio.FenroDex.GetDataValueInt(node, "TDate_Master", "0");
			offsetMatch.OrderNo_Master = ZentaVio.FenroDex.GetDataValue(node, "OrderNo_Master", string.Empty);
			offsetMatch.MatchNo_Master = ZentaVio.FenroDex.GetDataValue(node, "MatchNo_Master", string.Empty);
			offsetMatch.BS_Master = ZentaVio.FenroDex.GetDataValue(node, "BS_Master", string.Empty);
			offsetMatch.OrderType_Master = ZentaVio.FenroDex.GetDataValueInt(node, "OrderType_Master", "0");
			offsetMatch.Price_Master = ZentaVio.FenroDex.GetDataValueDouble(node, "Price_Master", "0");
			offsetMatch.SubAccount = ZentaVio.FenroDex.GetDataValue(node, "SubAccount", string.Empty);
			return offsetMatch;
		}

		/// <summary>
		/// Appends one self-closing Row element with one single-quoted attribute per field, in the
		/// same order Create reads them, so ALNOLIXStockOffsetStatementsInfo.Create can rebuild the
		/// row from this output. Only sb is changed.
		/// </summary>
		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.Append("<Row ");
			sb.AppendFormat("StatementRowKey='{0}' ", this.StatementRowKey);
			sb.AppendFormat("TDate='{0}' ", this.TDate);
			sb.AppendFormat("TT='{0}' ", this.TT);
			sb.AppendFormat("Bid='{0}' ", this.Bid);
			sb.AppendFormat("Aid='{0}' ", this.Aid);
			sb.AppendFormat("OrderNo='{0}' ", this.OrderNo);
			sb.AppendFormat("MatchNo='{0}' ", this.MatchNo);
			sb.AppendFormat("TradeId='{0}' ", this.TradeId);
			sb.AppendFormat("BS='{0}' ", this.BS);
			sb.AppendFormat("Qty='{0}' ", this.Qty);
			sb.AppendFormat("Price='{0}' ", this.Price);
			sb.AppendFormat("Cost='{0}' ", this.Cost);
			sb.AppendFormat("Profit='{0}' ", this.Profit);
			sb.AppendFormat("OrderType='{0}' ", this.OrderType);
			sb.AppendFormat("DayTradeType='{0}' ", this.DayTradeType);
			sb.AppendFormat("TDate_Master='{0}' ", this.TDate_Master);
			sb.AppendFormat("OrderNo_Master='{0}' ", this.OrderNo_Master);
			sb.AppendFormat("MatchNo_Master='{0}' ", this.MatchNo_Master);
			sb.AppendFormat("BS_Master='{0}' ", this.BS_Master);
			sb.AppendFormat("OrderType_Master='{0}' ", this.OrderType_Master);
			sb.AppendFormat("Price_Master='{0}' ", this.Price_Master);
			sb.AppendFormat("SubAccount='{0}' ", this.SubAccount);
			sb.Append("/>");
		}
	}
}

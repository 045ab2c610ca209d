/*
 * Holds one matched trade row as plain public fields. Create builds it from an XML node, Clone
 * copies it, and GetRow writes it back as one self-closing Row element using the attribute names
 * Create reads. CompareTo lets a collection of matches be sorted by SortKey alone.
 */
using System;
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXObjectStockMatch : IComparable
	{
		public string RowKey = string.Empty;
		public long SortKey = 0;
		/// <summary>
		/// TSE starts at 1, the same value Create passes as its third argument for it, while the
		/// other numeric fields start at 0.
		/// </summary>
		public int TSE = 1;
		public int TDate = 0;
		public int TT = 0;
		public string Bid = string.Empty;
		public string Aid = string.Empty;

		public string OrderNo = string.Empty;
		public string MatchNo = string.Empty;
		public string TradeIdType = string.Empty;
		public string TradeIdSubType = string.Empty;
		public string TradeId = string.Empty;
		public string BS = string.Empty;
		public decimal Qty = 0;
		public double Price = 0;
		public int OrderType = 0;

		public string SubAccount = string.Empty;
		public string MatchDate = string.Empty;
		public string MatchTime = string.Empty;
		public long MatchTimTick = 0;

		/// <summary>
		/// Reads every field from node by name, calling the FenroDex reader for the field's type
		/// (string, int, long, decimal or double) with the field's initial value as the third
		/// argument. The node is only read, not changed.
		/// </summary>
		public static ALNOLIXObjectStockMatch Create(XmlNode node)
		{
			ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
			match.RowKey = ZentaVio.FenroDex.GetDataValue(node, "RowKey", string.Empty);
			match.SortKey = ZentaVio.FenroDex.GetDataValueLong(node, "SortKey", "0");
			match.TSE = ZentaVio.FenroDex.GetDataValueInt(node, "TSE", "1");
			match.TDate = ZentaVio.FenroDex.GetDataValueInt(node, "TDate", "0");
			match.TT = ZentaVio.FenroDex.GetDataValueInt(node, "TT", "0");
			match.Bid = ZentaVio.FenroDex.GetDataValue(node, "Bid", string.Empty);
			match.Aid = ZentaVio.FenroDex.GetDataValue(node, "Aid", string.Empty);
			match.OrderNo = ZentaVio.FenroDex.GetDataValue(node, "OrderNo", string.Empty);
			match.MatchNo = ZentaVio.FenroDex.GetDataValue(node, "MatchNo", string.Empty);
			match.TradeIdType = ZentaVio.FenroDex.GetDataValue(node, "TradeIdType", string.Empty);
			match.TradeIdSubType = ZentaVio.FenroDex.GetDataValue(node, "TradeIdSubType", string.Empty);
			match.TradeId = ZentaVio.FenroDex.GetDataValue(node, "TradeId", string.Empty);
			match.BS = ZentaVio.FenroDex.GetDataValue(node, "BS", string.Empty);
			match.Qty = ZentaVio.FenroDex.GetDataValueDecimal(node, "Qty", "0");
			match.Price = ZentaVio.FenroDex.GetDataValueDouble(node, "Price", "0");
			match.OrderType = ZentaVio.FenroDex.GetDataValueInt(node, "OrderType", "0");
			match.SubAccount = ZentaVio.FenroDex.GetDataValue(node, "SubAccount", string.Empty);
			match.MatchDate = ZentaVio.FenroDex.GetDataValue(node, "MatchDate", string.Empty);
			match.MatchTime = ZentaVio.FenroDex.GetDataValue(node, "MatchTime", string.Empty);
			match.MatchTimTick = ZentaVio.FenroDex.GetDataValueLong(node, "MatchTimTick", "0");
			return match;
		}

		/// <summary>
		/// Builds a new object and copies each field across. All fields are strings or value types,
		/// and strings are immutable, so changing the copy never changes this object.
		/// </summary>
		public ALNOLIXObjectStockMatch Clone()
		{
			ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
			match.RowKey = this.RowKey;
			match.SortKey = this.SortKey;
			match.TSE = this.TSE;
			match.TDate = this.TDate;
			match.TT = this.TT;
			match.Bid = this.Bid;
			match.Aid = this.Aid;

			match.OrderNo = this.OrderNo;
			match.MatchNo = this.MatchNo;
			match.TradeIdType = this.TradeIdType;
			match.TradeIdSubType = this.TradeIdSubType;
			match.TradeId = this.TradeId;
			match.BS = this.BS;
			match.Qty = this.Qty;
			match.Price = this.Price;
			match.OrderType = this.OrderType;

			match.SubAccount = this.SubAccount;
			match.MatchDate = this.MatchDate;
			match.MatchTime = this.MatchTime;
			match.MatchTimTick = this.MatchTimTick;
			return match;
		}

		/// <summary>
		/// Appends one Row element with one attribute per field, each value formatted by
		/// AppendFormat between single quotes. The names and order match Create, so the output can
		/// be read back by it. The caller owns sb and any enclosing elements; this method only
		/// appends.
		/// </summary>
		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.Append("<Row ");
			sb.AppendFormat("RowKey='{0}' ", this.RowKey);
			sb.AppendFormat("SortKey='{0}' ", this.SortKey);
			sb.AppendFormat("TSE='{0}' ", this.TSE);
			sb.AppendFormat("TDate='{0}' ", this.TDate);
			sb.AppendFormat("TT='{0}' ", this.TT);
			sb.AppendFormat("Bid='{0}' ", this.Bid);
			sb.AppendFormat("Aid='{0}' ", this.Aid);
			sb.AppendFormat("OrderNo='{0}' ", this.OrderNo);
			sb.AppendFormat("MatchNo='{0}' ", this.MatchNo);
			sb.AppendFormat("TradeIdType='{0}' ", this.TradeIdType);
			sb.AppendFormat("TradeIdSubType='{0}' ", this.TradeIdSubType);
			sb.AppendFormat("TradeId='{0}' ", this.TradeId);
			sb.AppendFormat("BS='{0}' ", this.BS);
			sb.AppendFormat("Qty='{0}' ", this.Qty);
			sb.AppendFormat("Price='{0}' ", this.Price);
			sb.AppendFormat("OrderType='{0}' ", this.OrderType);
			sb.AppendFormat("SubAccount='{0}' ", this.SubAccount);
			sb.AppendFormat("MatchDate='{0}' ", this.MatchDate);
			sb.AppendFormat("MatchTime='{0}' ", this.MatchTime);
			sb.AppendFormat("MatchTimTick='{0}' ", this.MatchTimTick);
			sb.Append("/>");
		}

		/// <summary>
		/// Orders matches by SortKey only, so SortKey 5 sorts before 12, and two matches with equal
		/// SortKey compare as 0 whatever their other fields hold. If obj is not an
		/// ALNOLIXObjectStockMatch, the as cast gives null and reading b.SortKey throws
		/// NullReferenceException.
		/// </summary>
		public int CompareTo(object obj)
		{
			ALNOLIXObjectStockMatch a = this;
			ALNOLIXObjectStockMatch b = obj as ALNOLIXObjectStockMatch;
			return a.SortKey.CompareTo(b.SortKey);
		}
	}
}

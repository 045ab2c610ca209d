/*
 * Holds one record of order and match numbers, side, quantity, price and match time that is read
 * from and written to an XML Row element. Create fills every field from the node's attributes.
 * GetRow writes the same attribute names back into a self-closing Row, so Create can read its
 * output again. Clone gives a separate copy, and CompareTo orders records by SortKey alone.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXObjectStockMatch : IComparable
    {
        public string RowKey = string.Empty;
        /// <summary>
        /// This is the only field CompareTo reads. Records with equal SortKeys compare as 0, so
        /// this class does not fix their order relative to each other.
        /// </summary>
        public long SortKey = 0;
        /// <summary>
        /// The default is 1, not 0, both here and in Create's fallback. A fresh object and a Row
        /// without TSE therefore agree.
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
		/// <summary>
		/// Qty is decimal, so quantity arithmetic is exact. Price is double, so it can carry binary
		/// rounding and prints with double's default formatting.
		/// </summary>
		public decimal Qty = 0;
		public double Price = 0;
		public int OrderType = 0;
        public string SubAccount = string.Empty;
        public string MatchDate = string.Empty;
        public string MatchTime = string.Empty;
        public long MatchTimTick = 0;

        /// <summary>
        /// Each FenroDex call names an attribute and passes a fallback string. Numeric fallbacks
        /// are given as text ("0", "1") and go to the typed helper, and they match the field
        /// initializers.
        /// </summary>
        public static ALNOLIXObjectStockMatch Create(XmlNode node)
        {

            ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch()
            {
                RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty),
                SortKey = FenroDex.GetDataValueLong(node, "SortKey", "0"),
                TSE = FenroDex.GetDataValueInt(node, "TSE", "1"),
                TDate = FenroDex.GetDataValueInt(node, "TDate", "0"),
                TT = FenroDex.GetDataValueInt(node, "TT", "0"),
                Bid = FenroDex.GetDataValue(node, "Bid", string.Empty),
                Aid = FenroDex.GetDataValue(node, "Aid", string.Empty),
                OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty),
                MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty),
                TradeIdType = FenroDex.GetDataValue(node, "TradeIdType", string.Empty),
                TradeIdSubType = FenroDex.GetDataValue(node, "TradeIdSubType", string.Empty),
                TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty),
                BS = FenroDex.GetDataValue(node, "BS", string.Empty),
                Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0"),
                Price = FenroDex.GetDataValueDouble(node, "Price", "0"),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
                SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty),
                MatchDate = FenroDex.GetDataValue(node, "MatchDate", string.Empty),
                MatchTime = FenroDex.GetDataValue(node, "MatchTime", string.Empty),
                MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0"),

            };

            return match;
        }

        /// <summary>
        /// Copies every field into a new object. The strings are immutable, so changing the copy's
        /// fields never alters the original.
        /// </summary>
        public ALNOLIXObjectStockMatch Clone()
        {
            return new ALNOLIXObjectStockMatch()
            {
                RowKey = this.RowKey,
                SortKey = this.SortKey,
                TSE = this.TSE,
                TDate = this.TDate,
                TT = this.TT,
                Bid = this.Bid,
                Aid = this.Aid,
                OrderNo = this.OrderNo,
                MatchNo = this.MatchNo,
                TradeIdType = this.TradeIdType,
                TradeIdSubType = this.TradeIdSubType,
                TradeId = this.TradeId,
                BS = this.BS,
                Qty = this.Qty,
                Price = this.Price,
                OrderType = this.OrderType,
                SubAccount = this.SubAccount,
                MatchDate = this.MatchDate,
                MatchTime = this.MatchTime,
                MatchTimTick = this.MatchTimTick,
            };
        }

        /// <summary>
        /// Appends to the caller's builder rather than replacing its contents, so the caller can
        /// wrap many rows in its own elements. Each value goes inside single quotes as AppendFormat
        /// renders it.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Row ");
            sb.AppendFormat("RowKey='{0}' ", RowKey);
            sb.AppendFormat("SortKey='{0}' ", SortKey);
            sb.AppendFormat("TSE='{0}' ", TSE);
            sb.AppendFormat("TDate='{0}' ", TDate);
            sb.AppendFormat("TT='{0}' ", TT);
            sb.AppendFormat("Bid='{0}' ", Bid);
            sb.AppendFormat("Aid='{0}' ", Aid);
            sb.AppendFormat("OrderNo='{0}' ", OrderNo);
            sb.AppendFormat("MatchNo='{0}' ", MatchNo);
            sb.AppendFormat("TradeIdType='{0}' ", TradeIdType);
            sb.AppendFormat("TradeIdSubType='{0}' ", TradeIdSubType);
            sb.AppendFormat("TradeId='{0}' ", TradeId);
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("MatchDate='{0}' ", MatchDate);
            sb.AppendFormat("MatchTime='{0}' ", MatchTime);
            sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);
            sb.Append("/>");
        }

        /// <summary>
        /// obj must be an ALNOLIXObjectStockMatch. For null or any other type, the as-cast yields
        /// null and reading SortKey throws NullReferenceException. Example: SortKey 5 against 9
        /// returns a negative number, so the first record sorts earlier.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.SortKey.CompareTo((obj as ALNOLIXObjectStockMatch).SortKey);
        }
    }
}

/*
 * Represents one match row as a flat set of public fields. Create fills it from an XML node,
 * GetRow writes it back as a self-closing Row element, and Clone copies it field by field. SortKey
 * is the ordering value: CompareTo sorts by it, and the match set compares it against its stored
 * maximum. RowKey is the key the set stores the match under. A field added to the class has to be
 * added to Create, Clone and GetRow alike, or it is lost on a copy or a write.
 */
using ZentaVio;
using System;
using System.Text;
using System.Xml;

namespace JalsaZo
{
    public class ALNOLIXObjectFutureMatch : IComparable
    {
        /// <summary>
        /// Used as the dictionary key by ALNOLIXFutureMatchsInfo.Add, which ignores a second match
        /// with the same RowKey.
        /// </summary>
        public string RowKey = string.Empty;
        /// <summary>
        /// This is the ordering value for CompareTo and for the running maximum kept by
        /// ALNOLIXFutureMatchsInfo. Create passes "0" as its fallback when reading it.
        /// </summary>
        public long SortKey = 0;
        public double ContractValue;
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
        /// Qty is decimal while Price and Price2 are double, so quantity arithmetic is exact and
        /// prices follow floating-point rounding.
        /// </summary>
        public decimal Qty;
        public double Price;
        public double Price2;
        public int OrderType;
        public string SubAccount = string.Empty;
        public string MatchDate = string.Empty;
        public string MatchTime = string.Empty;
        public long MatchTimTick = 0;

        /// <summary>
        /// Reads each field by name from the node, with "0" as the fallback for numeric fields and
        /// an empty string for text fields.
        /// </summary>
        public static ALNOLIXObjectFutureMatch Create(XmlNode node)
        {
            ALNOLIXObjectFutureMatch objInfo = new ALNOLIXObjectFutureMatch();
            objInfo.RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty);

            objInfo.SortKey = FenroDex.GetDataValueLong(
                node, "SortKey", "0");

            // ContractValue is a double and is read through the double reader, so a fractional
            // value in the row is kept.
            objInfo.ContractValue = FenroDex.GetDataValueDouble(
                node, "ContractValue", "0");

            objInfo.TDate = FenroDex.GetDataValueInt(
                node, "TDate", "0");

            objInfo.TT = FenroDex.GetDataValueInt(
                node, "TT", "0");

            objInfo.Bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
            objInfo.Aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
            objInfo.OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
            objInfo.MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
            objInfo.ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty);
            objInfo.Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty);
            objInfo.TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
            objInfo.TradeId2 = FenroDex.GetDataValue(node, "TradeId2", string.Empty);
            objInfo.BS = FenroDex.GetDataValue(node, "BS", string.Empty);
            objInfo.BS2 = FenroDex.GetDataValue(node, "BS2", string.Empty);
            objInfo.AgsyId = FenroDex.GetDataValue(node, "AgsyId", string.Empty);
            objInfo.AgsyBS = FenroDex.GetDataValue(node, "AgsyBS", string.Empty);

            objInfo.Qty = FenroDex.GetDataValueDecimal(
                node, "Qty", "0");

            objInfo.Price = FenroDex.GetDataValueDouble(
                node, "Price", "0");

            objInfo.Price2 = FenroDex.GetDataValueDouble(
                node, "Price2", "0");

            objInfo.OrderType = FenroDex.GetDataValueInt(
                node, "OrderType", "0");

            objInfo.SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);
            objInfo.MatchDate = FenroDex.GetDataValue(node, "MatchDate", string.Empty);
            objInfo.MatchTime = FenroDex.GetDataValue(node, "MatchTime", string.Empty);

            objInfo.MatchTimTick = FenroDex.GetDataValueLong(
                node, "MatchTimTick", "0");

            return objInfo;
        }

        /// <summary>
        /// Strings are immutable and the other fields are value types, so copying each field gives
        /// a match whose fields can be changed without touching this one.
        /// </summary>
        public ALNOLIXObjectFutureMatch Clone()
        {
            ALNOLIXObjectFutureMatch objInfo = new ALNOLIXObjectFutureMatch();

            objInfo.RowKey = RowKey;
            objInfo.SortKey = SortKey;
            objInfo.ContractValue = ContractValue;
            objInfo.TDate = TDate;
            objInfo.TT = TT;
            objInfo.Bid = Bid;
            objInfo.Aid = Aid;
            objInfo.OrderNo = OrderNo;
            objInfo.MatchNo = MatchNo;
            objInfo.ProductType = ProductType;
            objInfo.Symbol = Symbol;
            objInfo.TradeId = TradeId;
            objInfo.TradeId2 = TradeId2;
            objInfo.BS = BS;
            objInfo.BS2 = BS2;
            objInfo.AgsyId = AgsyId;
            objInfo.AgsyBS = AgsyBS;
            objInfo.Qty = Qty;
            objInfo.Price = Price;
            objInfo.Price2 = Price2;
            objInfo.OrderType = OrderType;
            objInfo.SubAccount = SubAccount;
            objInfo.MatchDate = MatchDate;
            objInfo.MatchTime = MatchTime;
            objInfo.MatchTimTick = MatchTimTick;

            return objInfo;
        }

        /// <summary>
        /// Writes attributes under the same names Create looks up. Numbers go through AppendFormat
        /// without a format provider, so they use the current culture's formatting.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Row ");

            sb.AppendFormat("RowKey='{0}' ", RowKey);
            sb.AppendFormat("SortKey='{0}' ", SortKey);
            sb.AppendFormat("ContractValue='{0}' ", ContractValue);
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
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("MatchDate='{0}' ", MatchDate);
            sb.AppendFormat("MatchTime='{0}' ", MatchTime);
            sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);

            sb.Append("/>");
        }

        /// <summary>
        /// Orders by SortKey alone, so matches with equal SortKey compare as 0 whatever their other
        /// fields. obj must be an ALNOLIXObjectFutureMatch: for null or any other type the as-cast
        /// yields null, and reading y.SortKey throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var x = this;
            var y = obj as ALNOLIXObjectFutureMatch;

            return x.SortKey.CompareTo(y.SortKey);
        }
    }
}

/*
 * Represents one futures match from the OMS match file as a flat set of public fields. Create
 * builds a match from the attributes of a Row element, and GetRow writes the same attributes back
 * under the same names, so a row saved by GetRow is read back field for field by Create. Clone
 * copies a match field by field, and CompareTo orders matches by SortKey. ALNOLIXFutureMatchsInfo
 * stores matches keyed by RowKey and uses SortKey to track the highest value seen.
 */
using ZentaVio;
using System;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// 期貨OMS 單筆成交資料
    /// </summary>
    public class ALNOLIXObjectFutureMatch : IComparable
    {
        /// <summary>
        /// 檔名做排序 : 如果完全相同的tik成交 會對不上, 應該要另外考慮 時間多一片的處理 順序
        /// </summary>
        public long SortKey = 0;

        // 成交稅 * 10
        public double ContractValue = 0;

        // 交易日
        public int TDate = 0;
        // 成交時間
        public int TT = 0;

        // 成交口數
        public decimal Qty = 0;
        // 成交價格
        public double Price = 0;
        // 成交價格2
        public double Price2 = 0;

        // 0:一般
        // 1:高腳
        // 2:高腳平倉
        // 3:沖銷
        // 4:沖銷平倉
        // 5:移倉
        public int OrderType = 0;

        // 成交毫秒
        public long MatchTimTick = 0;

        #region 資料Key

        /// <summary>
        /// 買方Id + 賣方Id + OrderNo + MatchNo
        /// </summary>
        public string RowKey = string.Empty;

        // 買方Id
        public string Bid = string.Empty;
        // 賣方Id
        public string Aid = string.Empty;
        // [OMS] 委託書代碼
        public string OrderNo = string.Empty;
        // [OMS] 成交書代碼
        public string MatchNo = string.Empty;
        // 商品類別 - 交易所有股票、選擇權、期貨...
        public string ProductType = string.Empty;
        // 商品代號
        public string Symbol = string.Empty;
        // [OMS] 內帳分組Id
        public string TradeId = string.Empty;
        // [OMS] 內帳分組Id 2*NClear,3*StopLoss
        public string TradeId2 = string.Empty;
        // [OMS] 商品 Buy/Sell
        public string BS = string.Empty;
        // [OMS] 商品 Buy/Sell 2*NCLear
        public string BS2 = string.Empty;
        // [OMS] 內帳分組Id
        public string AgsyId = string.Empty;
        // [OMS] 內帳 Buy/Sell
        public string AgsyBS = string.Empty;
        // [1.5.8][OMS] 子帳號 - 2008/08/14
        public string SubAccount = string.Empty;
        // [OMS] 成交日期
        public string MatchDate = string.Empty;
        // [OMS] 成交時間
        public string MatchTime = string.Empty;
        #endregion

        #region Method

        /// <summary>
        /// 從 XML 建立 ALNOLIXObjectFutureMatch
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXObjectFutureMatch Create(XmlNode node)
        {
            // Each field is read under the attribute name GetRow writes for it, with "0" or an
            // empty string passed as the default. A field added to the class needs a line here, in
            // Clone and in GetRow, or it will not come through a save and reload.
            ALNOLIXObjectFutureMatch objectFuture = new ALNOLIXObjectFutureMatch()
            {
                RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty),
                SortKey = FenroDex.GetDataValueLong(node, "SortKey", "0"),
                ContractValue = FenroDex.GetDataValueDouble(node, "ContractValue", "0"),
                TDate = FenroDex.GetDataValueInt(node, "TDate", "0"),
                TT = FenroDex.GetDataValueInt(node, "TT", "0"),
                Bid = FenroDex.GetDataValue(node, "Bid", string.Empty),
                Aid = FenroDex.GetDataValue(node, "Aid", string.Empty),
                OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty),
                MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty),
                ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty),
                Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty),
                TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty),
                TradeId2 = FenroDex.GetDataValue(node, "TradeId2", string.Empty),
                BS = FenroDex.GetDataValue(node, "BS", string.Empty),
                BS2 = FenroDex.GetDataValue(node, "BS2", string.Empty),
                AgsyId = FenroDex.GetDataValue(node, "AgsyId", string.Empty),
                AgsyBS = FenroDex.GetDataValue(node, "AgsyBS", string.Empty),
                Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0"),
                Price = FenroDex.GetDataValueDouble(node, "Price", "0"),
                Price2 = FenroDex.GetDataValueDouble(node, "Price2", "0"),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
                SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty),
                MatchDate = FenroDex.GetDataValue(node, "MatchDate", string.Empty),
                MatchTime = FenroDex.GetDataValue(node, "MatchTime", string.Empty),
                MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0")
            };

            // The match returned here is not yet in any ALNOLIXFutureMatchsInfo;
            // ALNOLIXFutureMatchsInfo.Create stores it under the surrounding Key id.
            return objectFuture;
        }

        /// <summary>
        /// 複製 ALNOLIXObjectFutureMatch
        /// </summary>
        /// <returns></returns>
        public ALNOLIXObjectFutureMatch Clone()
        {
            // Every field is a number or a string, and strings cannot be changed, so the copy
            // shares nothing through which a change to one object could alter the other.
            ALNOLIXObjectFutureMatch clone = new ALNOLIXObjectFutureMatch()
            {
                RowKey = this.RowKey,
                SortKey = this.SortKey,
                ContractValue = this.ContractValue,
                TDate = this.TDate,
                TT = this.TT,
                Bid = this.Bid,
                Aid = this.Aid,
                OrderNo = this.OrderNo,
                MatchNo = this.MatchNo,
                ProductType = this.ProductType,
                Symbol = this.Symbol,
                TradeId = this.TradeId,
                TradeId2 = this.TradeId2,
                BS = this.BS,
                BS2 = this.BS2,
                AgsyId = this.AgsyId,
                AgsyBS = this.AgsyBS,
                Qty = this.Qty,
                Price = this.Price,
                Price2 = this.Price2,
                OrderType = this.OrderType,
                SubAccount = this.SubAccount,
                MatchDate = this.MatchDate,
                MatchTime = this.MatchTime,
                MatchTimTick = this.MatchTimTick
            };

            return clone;
        }

        /// <summary>
        /// 產生 XML 內容
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(System.Text.StringBuilder sb)
        {
            // Writes one self-closing Row element; ALNOLIXFutureMatchsInfo.GetRow places it inside
            // a Key element.
            sb.Append("<Row ");

            // Each value is placed between single quotes and followed by a space, giving one
            // attribute per field in the order of these lines.
            sb.AppendFormat("RowKey='{0}' ", RowKey);
            // SortKey is saved with the row so that ordering and the MaxSortTick check still work
            // after a reload.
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
            // Qty is a decimal and the prices are doubles, and AppendFormat writes them in their
            // default string form.
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("Price2='{0}' ", Price2);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("MatchDate='{0}' ", MatchDate);
            sb.AppendFormat("MatchTime='{0}' ", MatchTime);
            // MatchTimTick is the last attribute written, and Create reads it back as a long.
            sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);

            // The element closes itself, so a saved match never has child elements.
            sb.Append("/>");
        }

        /// <summary>
        /// IComparable 方法
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Example: a match with SortKey 5 compared with one whose SortKey is 9 gives a
            // negative result, so List.Sort places it first and sorts matches in ascending SortKey
            // order.
            ALNOLIXObjectFutureMatch match = this;
            // A null argument, or one of another type, yields null here, and reading
            // match1.SortKey below then throws NullReferenceException.
            ALNOLIXObjectFutureMatch match1 = obj as ALNOLIXObjectFutureMatch;

            // Two matches with the same SortKey compare as equal, so their relative order after a
            // sort is not fixed. The argument is expected to be a ALNOLIXObjectFutureMatch.
            return match.SortKey.CompareTo(match1.SortKey);
        }
        #endregion
    }
}

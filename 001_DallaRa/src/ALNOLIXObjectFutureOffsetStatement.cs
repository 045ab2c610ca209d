/*
 * Represents one offset statement: the quantity, prices, cost and profit of one offsetting entry,
 * the key fields of the statement row, and copies of the master order's date, order and match
 * numbers, side, type and price in the _Master fields. Create fills a statement from the
 * attributes of a Row element, and GetRow writes those same attributes under the same names, so a
 * saved row reads back field for field. ALNOLIXFutureOffsetStatementsInfo groups statements by
 * StatementRowKey and sums their Profit into its own total.
 */
using ZentaVio;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// OMS 期貨 沖銷明細
    /// </summary>
    public class ALNOLIXObjectFutureOffsetStatement
    {
        // 說明: 沖銷明細 是以 Master Order對應的
        // Master Order : Order(委託單) or Match(成交單), 發生沖銷主體的那一筆

        #region 資料欄位

        // 交易日 - Master Order
        public int TDate = 0;
        // 成交時間 - Master Order
        public int TT = 0;

        // 成交口數
        public decimal Qty = 0;
        // 成交價格
        public double Price = 0;
        // 成交價格2
        public double Price2 = 0;
        // 此筆口數損益
        public decimal Cost = 0;
        // 此筆證期成本損益
        public decimal Profit = 0;
        // 此筆損益 沒有扣手續費
        public decimal Profit2 = 0;

        // 0:一般
        // 1:高腳
        // 2:高腳平倉
        // 3:沖銷
        // 4:沖銷平倉
        public int OrderType = 0;

        // 交易日 - Master Order
        public int TDate_Master = 0;
        // 0:一般
        // 1:高腳
        // 2:高腳平倉
        // 3:沖銷
        // 4:沖銷平倉
        public int OrderType_Master = 0;
        // 成交價格
        public double Price_Master = 0;

        #endregion


        #region 資料Key

        /// <summary>
        /// This is the grouping key used by ALNOLIXFutureOffsetStatementsInfo.Add, and statements
        /// that share it end up in one list.
        /// </summary>
        public string StatementRowKey = string.Empty;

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
        // [OMS] 內帳分組Id 2*NCLear,3*StopLoss
        public string TradeId2 = string.Empty;
        // [OMS] 商品 Buy/Sell
        public string BS = string.Empty;
        // [OMS] 商品 Buy/Sell 2*NCLear
        public string BS2 = string.Empty;
        // [OMS] 內帳分組Id
        public string AgsyId = string.Empty;
        // [OMS] 內帳 Buy/Sell
        public string AgsyBS = string.Empty;

        // [OMS] 委託書代碼
        public string OrderNo_Master = string.Empty;
        // [OMS] 成交書代碼
        public string MatchNo_Master = string.Empty;
        // [OMS] 商品 Buy/Sell
        public string BS_Master = string.Empty;

        // [1.5.8][OMS] 子帳號 - 2008/08/14
        public string SubAccount = string.Empty;
        #endregion

        #region Method

        /// <summary>
        /// 從 XML 建立一個 ALNOLIXObjectFutureOffsetStatement
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXObjectFutureOffsetStatement Create(XmlNode node)
        {
            // Attribute names equal the field names, including the _Master fields. StatementRowKey
            // decides which group the statement joins when it is later passed to
            // ALNOLIXFutureOffsetStatementsInfo.Add. A field added to the class needs a line here
            // and one in GetRow to survive a save and reload.
            ALNOLIXObjectFutureOffsetStatement offsetStatement = new ALNOLIXObjectFutureOffsetStatement()
            {
                StatementRowKey = FenroDex.GetDataValue(node, "StatementRowKey", string.Empty),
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
                Cost = FenroDex.GetDataValueDecimal(node, "Cost", "0"),
                Profit = FenroDex.GetDataValueDecimal(node, "Profit", "0"),
                Profit2 = FenroDex.GetDataValueDecimal(node, "Profit2", "0"),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
                TDate_Master = FenroDex.GetDataValueInt(node, "TDate_Master", "0"),
                OrderNo_Master = FenroDex.GetDataValue(node, "OrderNo_Master", string.Empty),
                MatchNo_Master = FenroDex.GetDataValue(node, "MatchNo_Master", string.Empty),
                BS_Master = FenroDex.GetDataValue(node, "BS_Master", string.Empty),
                OrderType_Master = FenroDex.GetDataValueInt(node, "OrderType_Master", "0"),
                Price_Master = FenroDex.GetDataValueDouble(node, "Price_Master", "0"),
                SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty)
            };

            // The statement is not added to any group here;
            // ALNOLIXFutureOffsetStatementsInfo.Create places it in the list of the surrounding
            // Key id.
            return offsetStatement;
        }

        /// <summary>
        /// 產生 XML
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(System.Text.StringBuilder sb)
        {
            // Writes one self-closing Row element, with each value between single quotes and
            // followed by a space.
            sb.Append("<Row ");

            // For groups built by ALNOLIXFutureOffsetStatementsInfo.Add this value equals the id
            // of the surrounding Key element, because Add uses it as the group key.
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
            // Qty is a decimal and Price and Price2 are doubles, all written in their default
            // string form.
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("Price2='{0}' ", Price2);
            // Profit is the value ALNOLIXFutureOffsetStatementsInfo.Add sums into its own Profit,
            // and that total is saved separately on the Data element, not worked out from these
            // rows.
            sb.AppendFormat("Cost='{0}' ", Cost);
            sb.AppendFormat("Profit='{0}' ", Profit);
            sb.AppendFormat("Profit2='{0}' ", Profit2);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            // The _Master fields describe the master order that caused the offset and are written
            // after the statement's own fields, under the same names Create reads.
            sb.AppendFormat("TDate_Master='{0}' ", TDate_Master);
            sb.AppendFormat("OrderNo_Master='{0}' ", OrderNo_Master);
            sb.AppendFormat("MatchNo_Master='{0}' ", MatchNo_Master);
            sb.AppendFormat("BS_Master='{0}' ", BS_Master);
            sb.AppendFormat("OrderType_Master='{0}' ", OrderType_Master);
            sb.AppendFormat("Price_Master='{0}' ", Price_Master);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);

            // The element closes itself, so each Row holds exactly one statement and no child
            // elements.
            sb.Append("/>");
        }
        #endregion
    }
}

/*
 * Represents one OMS futures order row: its current quantity, prices, order type, and the account,
 * side and product fields that identify it. Create fills every field from the same-named attribute
 * of a Row element, and GetRow writes those attributes back in the same form, so a row written by
 * GetRow can be read again by Create. The two lists of fields have to be changed together when a
 * field is added.
 */
using ZentaVio;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// 期貨OMS委託 Row
    /// </summary>
    public class ALNOLIXObjectFutureOrder
    {
        #region 商品檔部位資訊
        
        /// <summary>
        /// Stored as an int and written as a plain integer; Create reads it with a default of "0".
        /// </summary>
        public int TDate = 0;

        /// <summary>
        /// 受理時間
        /// </summary>
        public int TT = 0;

        /// <summary>
        /// 目前口數
        /// </summary>
        public decimal Qcurrent = 0;

        /// <summary>
        /// 委託價
        /// </summary>
        public double Price = 0;

        /// <summary>
        /// 委託價格2
        /// </summary>
        public double Price2 = 0;

        /// <summary>
        /// [OMS] 委託類別
        /// 0:一般
        /// 1:高腳
        /// 2:高腳平倉
        /// 3:沖銷
        /// 4:沖消平倉
        /// 2010-12-03: 5:移倉
        /// </summary>
        public int OrderType = 0;

        #endregion


        #region 商品檔資訊

        /// <summary>
        /// RowKey is not built in this class. Create takes it from the RowKey attribute and GetRow
        /// writes it back unchanged.
        /// </summary>
        public string RowKey = string.Empty;

        /// <summary>
        /// 買方Id
        /// </summary>
        public string Bid = string.Empty;

        /// <summary>
        /// 賣方Id
        /// </summary>
        public string Aid = string.Empty;

        /// <summary>
        /// [OMS] 委託書代碼
        /// </summary>
        public string OrderNo = string.Empty;

        // 商品類別 - 交易所有股票、選擇權、期貨...
        public string ProductType = string.Empty;

        /// <summary>
        /// 商品代號
        /// </summary>
        public string Symbol = string.Empty;

        /// <summary>
        /// [OMS] 內帳分組Id
        /// </summary>
        public string TradeId = string.Empty;

        /// <summary>
        /// [OMS] 內帳分組Id 2*NCLear,3*StopLoss
        /// </summary>
        public string TradeId2 = string.Empty;

        /// <summary>
        /// [OMS] 商品 Buy/Sell
        /// </summary>
        public string BS = string.Empty;

        /// <summary>
        /// [OMS] 商品 Buy/Sell 2*NCLear
        /// </summary>
        public string BS2 = string.Empty;

        /// <summary>
        /// [OMS] 內帳分組Id
        /// </summary>
        public string AgsyId = string.Empty;

        /// <summary>
        /// [OMS] 內帳 Buy/Sell
        /// </summary>
        public string AgsyBS = string.Empty;

        /// <summary>
        /// [OMS] 條件
        /// </summary>
        public string Condition = string.Empty;
        // [1.5.8][OMS] 子帳號 - 2008/08/14
        public string SubAccount = string.Empty;

        /// <summary>
        /// [OMS] 委託日期
        /// </summary>
        public string OrderDate = string.Empty;

        /// <summary>
        /// [OMS] 委託時間
        /// </summary>
        public string OrderTime = string.Empty;
        #endregion

        #region Method
        /// <summary>
        /// 從 XML 建立 ALNOLIXObjectFutureOrder
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXObjectFutureOrder Create(XmlNode node)
        {
            // Unlike the match row, an order carries Qcurrent, Condition, OrderDate and OrderTime,
            // and it has no MatchNo, SortKey or ContractValue. Attribute names match the field
            // names exactly.
            ALNOLIXObjectFutureOrder objectFuture = new ALNOLIXObjectFutureOrder()
            {
                RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty),
                TDate = FenroDex.GetDataValueInt(node, "TDate", "0"),
                TT = FenroDex.GetDataValueInt(node, "TT", "0"),
                Bid = FenroDex.GetDataValue(node, "Bid", string.Empty),
                Aid = FenroDex.GetDataValue(node, "Aid", string.Empty),
                OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty),
                ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty),
                Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty),
                TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty),
                TradeId2 = FenroDex.GetDataValue(node, "TradeId2", string.Empty),
                BS = FenroDex.GetDataValue(node, "BS", string.Empty),
                BS2 = FenroDex.GetDataValue(node, "BS2", string.Empty),
                AgsyId = FenroDex.GetDataValue(node, "AgsyId", string.Empty),
                AgsyBS = FenroDex.GetDataValue(node, "AgsyBS", string.Empty),
                Qcurrent = FenroDex.GetDataValueDecimal(node, "Qcurrent", "0"),
                Price = FenroDex.GetDataValueDouble(node, "Price", "0"),
                Price2 = FenroDex.GetDataValueDouble(node, "Price2", "0"),
                Condition = FenroDex.GetDataValue(node, "Condition", string.Empty),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
                SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty),
                OrderDate = FenroDex.GetDataValue(node, "OrderDate", string.Empty),
                OrderTime = FenroDex.GetDataValue(node, "OrderTime", string.Empty),
            };

            // The new order is returned on its own; nothing here places it in a collection.
            return objectFuture;
        }

        /// <summary>
        /// 產生 XML 內容
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(System.Text.StringBuilder sb)
        {
            // Writes one self-closing Row element with an attribute per field, each value between
            // single quotes and followed by a space.
            sb.Append("<Row ");

            // RowKey comes first, followed by the date, time and identifying fields, and then the
            // quantity and prices.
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
            // Qcurrent is a decimal and the prices are doubles, written in their default string
            // form; Create reads them back through the decimal and double readers with defaults of
            // "0".
            sb.AppendFormat("Qcurrent='{0}' ", Qcurrent);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("Price2='{0}' ", Price2);
            // Condition, SubAccount, OrderDate and OrderTime are kept as strings, so they are
            // written exactly as stored.
            sb.AppendFormat("Condition='{0}' ", Condition);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("OrderDate='{0}' ", OrderDate);
            sb.AppendFormat("OrderTime='{0}' ", OrderTime);

            // The element closes itself, so an order row never has child elements.
            sb.Append("/>");
        }
        #endregion
    }
}

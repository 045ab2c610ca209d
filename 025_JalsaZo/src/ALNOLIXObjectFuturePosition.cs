/*
 * Holds one futures position line taken from a trade statement: its trade identifiers, side,
 * quantity, price and per-line E amounts. The statement-based Create turns a statement into zero,
 * one or two positions, one for each non-empty trade id. GetRow and the XML Create write and read
 * the same attribute set, so a position survives a save and reload. Clone gives an independent
 * copy, Clearing resets the order type to 0, and CompareTo orders positions by trade date, order
 * type 4 and match time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{

    /// <summary>
    /// 存放期貨成交庫存內容
    /// </summary>
    public class ALNOLIXObjectFuturePosition : IComparable
    {
        /// <summary>
        /// 庫存代碼
        /// </summary>
        public string InfoKey = string.Empty;
        /// <summary>
        /// 所屬的交易明細編號
        /// </summary>
        public string StatementRowKey = string.Empty;
        /// <summary>
        /// 交易日
        /// </summary>
        public int TDate;
        /// <summary>
        /// 交易時間
        /// </summary>
        public int TT;
        /// <summary>
        /// 經紀商代號
        /// </summary>
        public string Bid = string.Empty;
        /// <summary>
        /// 委託經紀商代號
        /// </summary>
        public string Aid = string.Empty;
        /// <summary>
        /// 訂單號碼
        /// </summary>
        public string OrderNo = string.Empty;
        /// <summary>
        /// 成交單號
        /// </summary>
        public string MatchNo = string.Empty;
        /// <summary>
        /// 產品類別
        /// </summary>
        public string ProductType = string.Empty;
        /// <summary>
        /// 契約代號
        /// </summary>
        public string Symbol = string.Empty;
        /// <summary>
        /// 帳號代號
        /// </summary>
        public string TradeId = string.Empty;
        /// <summary>
        /// Buy or Sell
        /// </summary>
        public string BS = string.Empty;
        /// <summary>
        /// 股數
        /// </summary>
        public decimal Qty;
        /// <summary>
        /// 成交價
        /// </summary>
        public double Price;
        /// <summary>
        /// 交易類別
        /// </summary>
        public int OrderType = 0;
        /// <summary>
        /// 分帳戶
        /// </summary>
        public string SubAccount = string.Empty;
        /// <summary>
        /// 成交時間
        /// </summary>
        public long MatchTimTick = 0;


        /// <summary>
        /// 交易價金
        /// </summary>
        public decimal E50001 = 0;
        /// <summary>
        /// 手續費
        /// </summary>
        public decimal E50056 = 0;
        /// <summary>
        /// 當沖手續費
        /// </summary>
        public decimal E50081 = 0;
        /// <summary>
        /// 可借券擔保品價值
        /// </summary>
        public decimal E50083 = 0;
        /// <summary>
        /// 創造實例
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXObjectFuturePosition Create(XmlNode node)
        {
            // Reads a row written by GetRow; the key is read from the "InfoKey" attribute that
            // GetRow writes.
            ALNOLIXObjectFuturePosition info = new ALNOLIXObjectFuturePosition();
            info.InfoKey = FenroDex.GetDataValue(node, "InfoKey", string.Empty);
            info.StatementRowKey = FenroDex.GetDataValue(node, "StatementRowKey", string.Empty);
            info.TDate = FenroDex.GetDataValueInt(node, "TDate", "0");
            info.TT = FenroDex.GetDataValueInt(node, "TT", "0");
            info.Bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
            info.Aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
            info.OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
            info.MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
            info.ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty);
            info.Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty);
            info.TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
            info.BS = FenroDex.GetDataValue(node, "BS", string.Empty);
            // Qty is parsed as decimal and Price as double, matching the field types that GetRow
            // writes.
            info.Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0");
            info.Price = FenroDex.GetDataValueDouble(node, "Price", "0");
            info.OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0");
            info.SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);
            // MatchTimTick is read as a long; it is the value CompareTo sorts on.
            info.MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0");
            info.E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0");
            info.E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0");
            info.E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0");
            info.E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0");
            return info;
        }


        /// <summary>
        /// 初始化庫存
        /// </summary>
        public static List<ALNOLIXObjectFuturePosition> Create(ALNOLIXObjectFutureStatement statement)
        {
            // The list comes back empty when both TradeId and TradeId2 are empty, so a statement
            // can yield no position at all.
            List<ALNOLIXObjectFuturePosition> infos = new List<ALNOLIXObjectFuturePosition>();
            if(string.IsNullOrEmpty(statement.TradeId)==false)
            {
                // The first leg takes the first account's id, side and price and the statement's
                // _1 amounts.
                ALNOLIXObjectFuturePosition info = new ALNOLIXObjectFuturePosition();
                info.StatementRowKey = statement.RowKey;
                info.TDate = statement.TDate;
                info.TT = statement.TT;
                info.Bid = statement.Bid;
                info.Aid = statement.Aid;
                info.OrderNo = statement.OrderNo;
                info.MatchNo = statement.MatchNo;
                info.ProductType = statement.ProductType;
                info.Symbol = statement.Symbol;
                info.TradeId = statement.TradeId;
                info.BS = statement.BS;
                info.Qty = statement.Qty;
                info.Price = statement.Price;
                info.OrderType = statement.OrderType;
                info.SubAccount = statement.SubAccount;
                info.MatchTimTick = statement.MatchTimTick;
                // Amounts are copied as the statement holds them now; for a statement built from a
                // match they stay 0 until its SetExpense has run. The statement's separate E50011
                // and E50016 leg values have no field here; only their sum arrives, through
                // E50056_1.
                info.E50001 = statement.E50001_1;
                info.E50081 = statement.E50081_1;
                info.E50083 = statement.E50083_1;
                info.E50056 = statement.E50056_1;
                infos.Add(info);
            }
            if (string.IsNullOrEmpty(statement.TradeId2) == false)
            {
                ALNOLIXObjectFuturePosition info = new ALNOLIXObjectFuturePosition();
                // The suffix keeps the second leg's StatementRowKey apart from the first. For
                // RowKey "A1" with both ids set, the list holds "A1" and then "A1_2".
                info.StatementRowKey = statement.RowKey+"_2";
                info.TDate = statement.TDate;
                info.TT = statement.TT;
                info.Bid = statement.Bid;
                info.Aid = statement.Aid;
                info.OrderNo = statement.OrderNo;
                info.MatchNo = statement.MatchNo;
                info.ProductType = statement.ProductType;
                info.Symbol = statement.Symbol;
                info.TradeId = statement.TradeId2;
                info.BS = statement.BS2;
                // Both legs share the statement's single Qty, while this leg's side and price come
                // from BS2 and Price2.
                info.Qty = statement.Qty;
                info.Price = statement.Price2;
                info.OrderType = statement.OrderType;
                info.SubAccount = statement.SubAccount;
                info.MatchTimTick = statement.MatchTimTick;
                info.E50001 = statement.E50001_2;
                info.E50081 = statement.E50081_2;
                info.E50083 = statement.E50083_2;
                info.E50056 = statement.E50056_2;
                infos.Add(info);
            }
            // InfoKey is not set here, so both positions leave with an empty InfoKey.
            return infos;
        }

        /// <summary>
        /// 反算作業，Ｏｒｄｅｒ型態變回委託
        /// </summary>
        public void Clearing()
        {
            // Only OrderType changes. Setting it to 0 also removes the OrderType 4 priority this
            // position had in CompareTo.
            this.OrderType = 0;
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public ALNOLIXObjectFuturePosition Clone()
        {
            // Every field is copied, InfoKey included. The strings are immutable and the rest are
            // value types, so changing the copy never alters this instance.
            ALNOLIXObjectFuturePosition info = new ALNOLIXObjectFuturePosition();
            info.InfoKey = this.InfoKey;
            info.StatementRowKey = this.StatementRowKey;
            info.TDate = this.TDate;
            info.TT = this.TT;
            info.Bid = this.Bid;
            info.Aid = this.Aid;
            info.OrderNo = this.OrderNo;
            info.MatchNo = this.MatchNo;
            info.ProductType = this.ProductType;
            info.Symbol = this.Symbol;
            info.TradeId = this.TradeId;
            info.BS = this.BS;
            info.Qty = this.Qty;
            info.Price = this.Price;
            info.OrderType = this.OrderType;
            info.SubAccount = this.SubAccount;
            info.MatchTimTick = this.MatchTimTick;
            info.E50001 = this.E50001;
            info.E50081 = this.E50081;
            info.E50083 = this.E50083;
            info.E50056 = this.E50056;
            return info;
        }


        /// <summary>
        /// 取得這個資料文件字串
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            // The attribute names match those that Create(XmlNode) reads. The element is
            // self-closing, unlike the statement's Row, which can wrap nested content.
            sb.Append("<Row ");
            sb.AppendFormat(@"InfoKey='{0}' ", this.InfoKey);
            sb.AppendFormat(@"StatementRowKey='{0}' ", this.StatementRowKey);
            sb.AppendFormat(@"TDate='{0}' ", this.TDate);
            sb.AppendFormat(@"TT='{0}' ", this.TT);
            sb.AppendFormat(@"Bid='{0}' ", this.Bid);
            sb.AppendFormat(@"Aid='{0}' ", this.Aid);
            sb.AppendFormat(@"OrderNo='{0}' ", this.OrderNo);
            sb.AppendFormat(@"MatchNo='{0}' ", this.MatchNo);
            sb.AppendFormat(@"ProductType='{0}' ", this.ProductType);
            sb.AppendFormat(@"Symbol='{0}' ", this.Symbol);
            sb.AppendFormat(@"TradeId='{0}' ", this.TradeId);
            sb.AppendFormat(@"BS='{0}' ", this.BS);
            sb.AppendFormat(@"Qty='{0}' ", this.Qty);
            sb.AppendFormat(@"Price='{0}' ", this.Price);
            sb.AppendFormat(@"OrderType='{0}' ", this.OrderType);
            sb.AppendFormat(@"SubAccount='{0}' ", this.SubAccount);
            sb.AppendFormat(@"MatchTimTick='{0}' ", this.MatchTimTick);
            sb.AppendFormat(@"E50001='{0}' ", this.E50001);
            sb.AppendFormat(@"E50081='{0}' ", this.E50081);
            sb.AppendFormat(@"E50083='{0}' ", this.E50083);
            sb.AppendFormat(@"E50056='{0}' ", this.E50056);
            sb.Append("/>");
        }

        #region IComparable 成員

        /// <summary>
        /// 比較兩個成交大小
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            int result = 0;
            ALNOLIXObjectFuturePosition oldMatch = this as ALNOLIXObjectFuturePosition;
            // obj is cast with as, so any argument that is not a position becomes null and the
            // field reads below throw NullReferenceException.
            ALNOLIXObjectFuturePosition newMatch = obj as ALNOLIXObjectFuturePosition;
            // On the same trade date, an OrderType 4 row sorts before a row of any other type
            // whatever their times. Every other pair is ordered by MatchTimTick. For example, a
            // type-4 row at tick 900 sorts ahead of a type-0 row at tick 100 on the same day.
            if (oldMatch.TDate == newMatch.TDate)
            {
                if (oldMatch.OrderType == 4 && newMatch.OrderType != 4)
                {
                    result = -1;
                }
                else if (oldMatch.OrderType != 4 && newMatch.OrderType == 4)
                {
                    result = 1;
                }
                else
                {
                    result = oldMatch.MatchTimTick.CompareTo(newMatch.MatchTimTick);
                }
            }
            else
            {
                // When trade dates differ, TDate itself is not compared; only MatchTimTick
                // decides. A row with TDate 2 and tick 50 therefore sorts before one with TDate 1
                // and tick 80.
                result = oldMatch.MatchTimTick.CompareTo(newMatch.MatchTimTick);
            }
            // The result is negative, zero or positive. It is zero only when the order-type rule
            // does not apply and the two ticks are equal.
            return result;
        }

        #endregion
    }
}

/*
 * Represents one leg of a futures trade taken from a statement, and persists it as a single XML
 * Row element. The statement-based Create yields zero, one or two legs, depending on which trade
 * ids the statement holds. Each leg gets the shared trade fields plus its own id, side, price and
 * _1 or _2 expense values. The XML-based Create reads back the attributes GetRow writes, and Clone
 * gives an independent copy. CompareTo lets a list sort order legs by match time, putting Exprie
 * legs first when trade dates are equal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXObjectFuturePosition : IComparable
    {
        /// <summary>
        /// The statement-based Create never sets this, so it stays empty there; it is only carried
        /// through XML and Clone here.
        /// </summary>
        public string InfoKey = string.Empty;
        /// <summary>
        /// Links the leg to its source statement's RowKey; the second leg adds the suffix _2, so
        /// RowKey A1 yields A1 and A1_2.
        /// </summary>
        public string StatementRowKey = string.Empty;
        public int TDate = 0;
        public int TT = 0;
        public string Bid = string.Empty;
        public string Aid = string.Empty;
        public string OrderNo = string.Empty;
        public string MatchNo = string.Empty;
        public string ProductType = string.Empty;
        public string Symbol = string.Empty;
        public string TradeId = string.Empty;
        public string BS = string.Empty;
        public decimal Qty = 0;
        public double Price = 0;
        public int OrderType = 0;
        public string SubAccount = string.Empty;
        public long MatchTimTick = 0;

        /// <summary>
        /// Per-leg amounts copied from the statement's _1 or _2 fields; E50011 and E50016 are not
        /// carried over, only their sum in E50056.
        /// </summary>
        public decimal E50001 = 0;
        public decimal E50056 = 0;
        public decimal E50081 = 0;
        public decimal E50083 = 0;

        public static ALNOLIXObjectFuturePosition Create(XmlNode node)
        {
            ALNOLIXObjectFuturePosition futureInventory = new ALNOLIXObjectFuturePosition();
            // The key is read from the "InfoKey" attribute that GetRow writes.
            futureInventory.InfoKey = FenroDex.GetDataValue(node, "InfoKey", string.Empty);
            futureInventory.StatementRowKey = FenroDex.GetDataValue(node, "StatementRowKey", string.Empty);
            futureInventory.TDate = FenroDex.GetDataValueInt(node, "TDate", "0");
            futureInventory.TT = FenroDex.GetDataValueInt(node, "TT", "0");
            futureInventory.Bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
            futureInventory.Aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
            futureInventory.OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
            futureInventory.MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
            futureInventory.ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty);
            futureInventory.Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty);
            futureInventory.TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
            futureInventory.BS = FenroDex.GetDataValue(node, "BS", string.Empty);
            futureInventory.Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0");
            futureInventory.Price = FenroDex.GetDataValueDouble(node, "Price", "0");
            futureInventory.OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0");
            futureInventory.SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);
            futureInventory.MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0");

            futureInventory.E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0");
            futureInventory.E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0");
            futureInventory.E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0");
            futureInventory.E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0");

            return futureInventory;
        }

        /// <summary>
        /// Returns an empty list when both TradeId and TradeId2 are empty, one leg when just one is
        /// set, and two legs when both are set; when both exist, the first leg is added before the
        /// second.
        /// </summary>
        public static List<ALNOLIXObjectFuturePosition> Create(ALNOLIXObjectFutureStatement statement)
        {
            List<ALNOLIXObjectFuturePosition> futureInvs = new List<ALNOLIXObjectFuturePosition>();

            // The first leg takes TradeId, BS, Price and the _1 expense values, and keeps the
            // statement's RowKey unchanged.
            if (!string.IsNullOrEmpty(statement.TradeId))
            {
                ALNOLIXObjectFuturePosition futureInv = new ALNOLIXObjectFuturePosition();
                futureInv.StatementRowKey = statement.RowKey;
                futureInv.TDate = statement.TDate;
                futureInv.TT = statement.TT;
                futureInv.Bid = statement.Bid;
                futureInv.Aid = statement.Aid;
                futureInv.OrderNo = statement.OrderNo;
                futureInv.MatchNo = statement.MatchNo;
                futureInv.ProductType = statement.ProductType;
                futureInv.Symbol = statement.Symbol;
                futureInv.TradeId = statement.TradeId;
                futureInv.BS = statement.BS;
                // Both legs carry the statement's single Qty, since the statement has no second
                // quantity.
                futureInv.Qty = statement.Qty;
                futureInv.Price = statement.Price;
                futureInv.OrderType = statement.OrderType;
                futureInv.SubAccount = statement.SubAccount;
                futureInv.MatchTimTick = statement.MatchTimTick;

                futureInv.E50001 = statement.E50001_1;
                futureInv.E50081 = statement.E50081_1;
                futureInv.E50083 = statement.E50083_1;
                futureInv.E50056 = statement.E50056_1;

                futureInvs.Add(futureInv);
            }

            // The second leg uses TradeId2, BS2, Price2 and the _2 expense values; date, order,
            // symbol, quantity and match time are shared with the first leg.
            if (!string.IsNullOrEmpty(statement.TradeId2))
            {
                ALNOLIXObjectFuturePosition futureInv = new ALNOLIXObjectFuturePosition();
                // The suffix keeps the two legs' StatementRowKey values distinct when both come
                // from one statement.
                futureInv.StatementRowKey = statement.RowKey + "_2";
                futureInv.TDate = statement.TDate;
                futureInv.TT = statement.TT;
                futureInv.Bid = statement.Bid;
                futureInv.Aid = statement.Aid;
                futureInv.OrderNo = statement.OrderNo;
                futureInv.MatchNo = statement.MatchNo;
                futureInv.ProductType = statement.ProductType;
                futureInv.Symbol = statement.Symbol;
                futureInv.TradeId = statement.TradeId2;
                futureInv.BS = statement.BS2;
                futureInv.Qty = statement.Qty;
                futureInv.Price = statement.Price2;
                futureInv.OrderType = statement.OrderType;
                futureInv.SubAccount = statement.SubAccount;
                futureInv.MatchTimTick = statement.MatchTimTick;

                futureInv.E50001 = statement.E50001_2;
                futureInv.E50081 = statement.E50081_2;
                futureInv.E50083 = statement.E50083_2;
                futureInv.E50056 = statement.E50056_2;

                futureInvs.Add(futureInv);
            }

            return futureInvs;
        }

        /// <summary>
        /// Resets only OrderType to 0; every other field keeps its value.
        /// </summary>
        public void Clearing()
        {
            this.OrderType = 0;
        }

        /// <summary>
        /// Field-for-field copy; every field is a number, decimal or string, so assigning a field
        /// on the copy never changes the original.
        /// </summary>
        public ALNOLIXObjectFuturePosition Clone()
        {
            ALNOLIXObjectFuturePosition inventory = new ALNOLIXObjectFuturePosition();

            inventory.InfoKey = this.InfoKey;
            inventory.StatementRowKey = this.StatementRowKey;
            inventory.TDate = this.TDate;
            inventory.TT = this.TT;
            inventory.Bid = this.Bid;
            inventory.Aid = this.Aid;
            inventory.OrderNo = this.OrderNo;
            inventory.MatchNo = this.MatchNo;
            inventory.ProductType = this.ProductType;
            inventory.Symbol = this.Symbol;
            inventory.TradeId = this.TradeId;
            inventory.BS = this.BS;
            inventory.Qty = this.Qty;
            inventory.Price = this.Price;
            inventory.OrderType = this.OrderType;
            inventory.SubAccount = this.SubAccount;
            inventory.MatchTimTick = this.MatchTimTick;
            inventory.E50001 = this.E50001;
            inventory.E50081 = this.E50081;
            inventory.E50083 = this.E50083;
            inventory.E50056 = this.E50056;

            return inventory;
        }

        /// <summary>
        /// Appends one self-closing Row element with an attribute per field, using the names the
        /// XML-based Create reads back.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Row ");
            sb.AppendFormat("InfoKey='{0}' ", InfoKey);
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
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);

            sb.AppendFormat("E50001='{0}' ", E50001);
            sb.AppendFormat("E50081='{0}' ", E50081);
            sb.AppendFormat("E50083='{0}' ", E50083);
            sb.AppendFormat("E50056='{0}' ", E50056);

            sb.Append("/>");
        }

        #region 接口
        /// <summary>
        /// Orders legs for processing and assumes obj is a non-null ALNOLIXObjectFuturePosition;
        /// anything else makes o2 null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Follows the IComparable sign rule: negative when this leg sorts first, positive when
            // obj does, and zero when they tie.
            int recordLinkInvs = 0;

            ALNOLIXObjectFuturePosition o1 = this;
            ALNOLIXObjectFuturePosition o2 = obj as ALNOLIXObjectFuturePosition;

            // On the same trade date an Exprie leg always sorts before a leg of any other type
            // whatever their match times, so expiring legs are handled first.
            if (o1.TDate == o2.TDate)
            {
                // For example, with equal TDate, this leg Exprie at tick 900 and obj a non-Exprie
                // leg at tick 100 gives -1, even though this leg's tick is later.
                if (o1.OrderType == (int)DJEOrderType.Exprie && o2.OrderType != (int)DJEOrderType.Exprie)
                {
                    recordLinkInvs = -1;
                }
                else if (o1.OrderType != (int)DJEOrderType.Exprie && o2.OrderType == (int)DJEOrderType.Exprie)
                {
                    // Mirror case: obj is Exprie and this leg is not, so this leg sorts after obj.
                    recordLinkInvs = 1;
                }
                else
                {
                    // All other pairs, including those on different dates, sort by MatchTimTick
                    // alone; TDate only decides whether the Exprie-first rule applies.
                    recordLinkInvs = o1.MatchTimTick.CompareTo(o2.MatchTimTick);
                }
            }
            else
            {
                // For example, TDate 2 at tick 100 against TDate 1 at tick 300 gives -1, because
                // only the ticks are compared.
                recordLinkInvs = o1.MatchTimTick.CompareTo(o2.MatchTimTick);
            }
            return recordLinkInvs;
        }
        #endregion
    }
}

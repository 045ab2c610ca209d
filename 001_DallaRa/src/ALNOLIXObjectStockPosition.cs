/*
 * Holds one position with quantity, price and seven decimal amounts named E500xx that shrink as
 * the position is offset. A position is built either from an XML Row or from an
 * ALNOLIXObjectStockStatement, and ALNOLIXStockPositionsInfo then gives it its InfoKey.
 * AddOffsetQty removes part of the quantity together with a proportional share of each amount.
 * GetOffsetValue computes that share for one amount without changing anything, so called first
 * with the same qty it returns what AddOffsetQty will subtract. Clone and GetRow copy and
 * serialize every field.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXObjectStockPosition
    {
        /// <summary>
        /// ALNOLIXStockPositionsInfo.Add sets this to its counter value. A position built from a
        /// statement keeps an empty InfoKey until then.
        /// </summary>
        public string InfoKey = string.Empty;
        public string StatementRowKey = string.Empty;
        public int TSE = 1;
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
		public int OrderType = 0;
		/// <summary>
		/// The default is 1 here and in Create(XmlNode)'s fallback. Create(statement) computes it
		/// as 1 or 2.
		/// </summary>
		public int DayTradeType = 1;
        public string SubAccount = string.Empty;
 		/// <summary>
 		/// AddOffsetQty reduces these amounts in proportion to the offset quantity. They are
 		/// decimal, so rounding to ALNOLIXPortfolioStock.PRECISION places is exact.
 		/// </summary>
 		public decimal E50001 = 0;
 		public decimal E50021 = 0;
 		public decimal E50026 = 0;
 		public decimal E50027 = 0;
 		public decimal E50056 = 0;
 		public decimal E50081 = 0;
 		public decimal E50083 = 0;
 		public long MatchTimTick = 0;

        public static ALNOLIXObjectStockPosition Create(XmlNode node)
        {
            ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition()
            {
				InfoKey = FenroDex.GetDataValue(node, "InfoKey", FenroDex.GetDataValue(node, "RowKey", string.Empty)),
                StatementRowKey = FenroDex.GetDataValue(node, "StatementRowKey", string.Empty),
                TSE = FenroDex.GetDataValueInt(node, "TSE", "1"),
                TDate = FenroDex.GetDataValueInt(node, "TDate", "0"),
                TT = FenroDex.GetDataValueInt(node, "TT", "0"),
                Bid = FenroDex.GetDataValue(node, "Bid", string.Empty),
                Aid = FenroDex.GetDataValue(node, "Aid", string.Empty),
                OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty),
                MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty),
                TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty),
                BS = FenroDex.GetDataValue(node, "BS", string.Empty),
 				Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0"),
 				Price = FenroDex.GetDataValueDouble(node, "Price", "0"),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
 				DayTradeType = FenroDex.GetDataValueInt(node, "DayTradeType", "1"),
				SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty),
 				E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0"),
 				E50021 = FenroDex.GetDataValueDecimal(node, "E50021", "0"),
 				E50026 = FenroDex.GetDataValueDecimal(node, "E50026", "0"),
 				E50027 = FenroDex.GetDataValueDecimal(node, "E50027", "0"),
 				E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0"),
 				E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0"),
 				E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0"),
 				MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0"),

            };

            return position;
        }

        /// <summary>
        /// Copies the statement's fields but leaves InfoKey empty and MatchTimTick at 0. InfoKey is
        /// filled when the position is added to ALNOLIXStockPositionsInfo.
        /// </summary>
        public static ALNOLIXObjectStockPosition Create(ALNOLIXObjectStockStatement statement)
        {
            ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition()
            {
                StatementRowKey = statement.RowKey,
                TSE = statement.TSE,
                TDate = statement.TDate,
                TT = statement.TT,
				Bid	= statement.Bid,
				Aid	= statement.Aid,
				OrderNo	= statement.OrderNo,
				MatchNo	= statement.MatchNo,
				TradeId	= statement.TradeId,
				BS	= statement.BS,
				Qty	= statement.Qty,
				Price	= statement.Price,
                OrderType = statement.OrderType == 16 ? 0 : statement.OrderType, 
                DayTradeType = (statement.OrderType == 0 || statement.OrderType == 16) ? 1 : 2,  

                SubAccount = statement.SubAccount,
 				E50001	= statement.E50001,
 				E50021	= statement.E50021,
 				E50026	= statement.E50026,
 				E50027	= statement.E50027,
 				E50081	= statement.E50081,
 				E50083	= statement.E50083,
 				E50056	= statement.E50056,
            };

            return position;
        }

        public void Clearing()
        {

        }

        /// <summary>
        /// ALNOLIXStockPositionsInfo.ClonePositions uses this. Unqualified names on the right, such
        /// as MatchTimTick and E50001, still read this object, because the initializer runs in this
        /// method's scope and not the new object's.
        /// </summary>
        public ALNOLIXObjectStockPosition Clone()
        {
            return new ALNOLIXObjectStockPosition()
            {
                InfoKey = this.InfoKey,
                StatementRowKey = this.StatementRowKey,
                TSE = this.TSE,
                TDate = this.TDate,
                TT = this.TT,
                Bid = this.Bid,
                OrderNo = this.OrderNo,
                MatchNo = this.MatchNo,
                Aid = this.Aid,
                TradeId = this.TradeId,
                BS = this.BS,
                Qty = this.Qty,
                Price = this.Price,
                OrderType = this.OrderType,
                DayTradeType = this.DayTradeType,
                SubAccount = this.SubAccount,
                MatchTimTick = MatchTimTick,
 				E50001 = E50001,
 				E50021 = E50021,
 				E50026 = E50026,
 				E50027 = E50027,
 				E50081 = E50081,
 				E50083 = E50083,
 				E50056 = E50056
            };
        }

        /// <summary>
        /// Writes MatchTimTick and all seven amounts, so every field read by Create(XmlNode) comes
        /// back after a round trip.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Row ");
			sb.AppendFormat("InfoKey='{0}' ", InfoKey);
			sb.AppendFormat("StatementRowKey='{0}' ", StatementRowKey);
			sb.AppendFormat("TSE='{0}' ", TSE);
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
			sb.AppendFormat("OrderType='{0}' ", OrderType);
			sb.AppendFormat("DayTradeType='{0}' ", DayTradeType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
			sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);

			sb.AppendFormat("E50001='{0}' ", E50001);
			sb.AppendFormat("E50021='{0}' ", E50021);
			sb.AppendFormat("E50026='{0}' ", E50026);
			sb.AppendFormat("E50027='{0}' ", E50027);
			sb.AppendFormat("E50081='{0}' ", E50081);
			sb.AppendFormat("E50083='{0}' ", E50083);
			sb.AppendFormat("E50056='{0}' ", E50056);

            sb.Append("/>");
        }

        /// <summary>
        /// Qty must be nonzero, because decimal division by zero throws DivideByZeroException. The
        /// shares are computed from Qty before it is reduced, so the subtractions must follow them.
        /// When qty equals Qty the proportion is exactly 1, each amount is taken whole and ends at
        /// zero with no rounding residue.
        /// </summary>
        public void AddOffsetQty(decimal qty)
        {
            decimal proportion = qty / Qty;

            // Example at two decimal places with Qty 3 and E50001 10. Offsetting 1 gives
            // proportion 0.333..., a share of 3.33, and leaves 6.67 against Qty 2. Offsetting the
            // last 2 then hits proportion 1 and subtracts 6.67, ending at 0. Math.Round on decimal
            // rounds midpoints to even.
            decimal offsetE50001 = proportion == 1 ? E50001 : Math.Round(proportion * E50001, ALNOLIXPortfolioStock.PRECISION);
            decimal offsetE50021 = proportion == 1 ? E50021 : Math.Round(proportion * E50021, ALNOLIXPortfolioStock.PRECISION);
            decimal offsetE50026 = proportion == 1 ? E50026 : Math.Round(proportion * E50026, ALNOLIXPortfolioStock.PRECISION);
            decimal offsetE50027 = proportion == 1 ? E50027 : Math.Round(proportion * E50027, ALNOLIXPortfolioStock.PRECISION);
            decimal offsetE50081 = proportion == 1 ? E50081 : Math.Round(proportion * E50081, ALNOLIXPortfolioStock.PRECISION);
            decimal offsetE50083 = proportion == 1 ? E50083 : Math.Round(proportion * E50083, ALNOLIXPortfolioStock.PRECISION);
            decimal offsetE50056 = proportion == 1 ? E50056 : Math.Round(proportion * E50056, ALNOLIXPortfolioStock.PRECISION);

            Qty -= qty;
 			E50001 -= offsetE50001;
 			E50021 -= offsetE50021;
 			E50026 -= offsetE50026;
 			E50027 -= offsetE50027;
 			E50081 -= offsetE50081;
 			E50083 -= offsetE50083;
 			E50056 -= offsetE50056;
        }

        /// <summary>
        /// Only E50001, E50081, E50083 and E50056 are matched, so any other kind, E50021, E50026
        /// and E50027 included, returns 0. It uses AddOffsetQty's formula, does not modify the
        /// position, and needs a nonzero Qty. A qty equal to Qty returns the stored amount
        /// unchanged.
        /// </summary>
        public decimal GetOffsetValue(string kind, decimal qty)
        {
            decimal result = 0;
            decimal proportion = qty / Qty;

            if(kind == "E50001")
            {
                result = proportion == 1 ? E50001 : Math.Round(proportion * E50001, ALNOLIXPortfolioStock.PRECISION);
            }
            else if (kind == "E50081")
            {
                result = proportion == 1 ? E50081 : Math.Round(proportion * E50081, ALNOLIXPortfolioStock.PRECISION);
            }
            else if (kind == "E50083")
            {
                result = proportion == 1 ? E50083 : Math.Round(proportion * E50083, ALNOLIXPortfolioStock.PRECISION);
            }
            else if (kind == "E50056")
            {
                result = proportion == 1 ? E50056 : Math.Round(proportion * E50056, ALNOLIXPortfolioStock.PRECISION);
            }

            return result;
        }
    }
}

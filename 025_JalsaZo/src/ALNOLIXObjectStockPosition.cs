/*
 * Holds one open stock position: trade fields plus seven E decimal amounts kept in proportion to
 * Qty. A position comes from an XML node, from a statement via the second Create (which normalises
 * OrderType and derives DayTradeType), or from Clone. AddOffsetQty lowers Qty and removes the
 * matching share of each amount. GetOffsetValue computes one such share without changing anything,
 * using the same rounding, so for the four kinds it supports the value read before offsetting
 * equals the amount then removed. ALNOLIXStockPositionsInfo stores positions under InfoKey and
 * tracks their total Qty.
 */
using System;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
	public class ALNOLIXObjectStockPosition
	{
		/// <summary>
		/// InfoKey is the key ALNOLIXStockPositionsInfo.Add assigns from its counter; a position
		/// built from a statement starts with it empty until added.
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
		public int OrderType = 0; // See 　DJConstant 
		public int DayTradeType = 0; // day trade沖銷旗標, 1.現股 2.當沖 See 　DJConstant 

		public string SubAccount = string.Empty;
		public long MatchTimTick = 0;
		/// <summary>
		/// The E fields are scaled together by AddOffsetQty. All seven are also read by the node
		/// Create, copied by Clone and the statement Create, and written by GetRow.
		/// </summary>
		public decimal E50001 = 0;
		public decimal E50021 = 0;
		public decimal E50026 = 0;
		public decimal E50027 = 0;
		public decimal E50056 = 0;
		public decimal E50081 = 0;
		public decimal E50083 = 0;

		/// <summary>
		/// Reads the InfoKey attribute that GetRow writes (or else RowKey) into InfoKey, so a row
		/// written here keeps InfoKey on reading back. DayTradeType defaults to 1 here but
		/// to 0 on a new object.
		/// </summary>
		public static ALNOLIXObjectStockPosition Create(XmlNode node)
		{
			ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition();
			position.InfoKey = ZentaVio.FenroDex.GetDataValue(node, "InfoKey", ZentaVio.FenroDex.GetDataValue(node, "RowKey", string.Empty));
			position.StatementRowKey = ZentaVio.FenroDex.GetDataValue(node, "StatementRowKey", string.Empty);
			position.TSE = ZentaVio.FenroDex.GetDataValueInt(node, "TSE", "1");
			position.TDate = ZentaVio.FenroDex.GetDataValueInt(node, "TDate", "0");
			position.TT = ZentaVio.FenroDex.GetDataValueInt(node, "TT", "0");
			position.Bid = ZentaVio.FenroDex.GetDataValue(node, "Bid", string.Empty);
			position.Aid = ZentaVio.FenroDex.GetDataValue(node, "Aid", string.Empty);
			position.OrderNo = ZentaVio.FenroDex.GetDataValue(node, "OrderNo", string.Empty);
			position.MatchNo = ZentaVio.FenroDex.GetDataValue(node, "MatchNo", string.Empty);
			position.TradeId = ZentaVio.FenroDex.GetDataValue(node, "TradeId", string.Empty);
			position.BS = ZentaVio.FenroDex.GetDataValue(node, "BS", string.Empty);
			position.Qty = ZentaVio.FenroDex.GetDataValueDecimal(node, "Qty", "0");
			position.Price = ZentaVio.FenroDex.GetDataValueDouble(node, "Price", "0");
			position.OrderType = ZentaVio.FenroDex.GetDataValueInt(node, "OrderType", "0");
			position.DayTradeType = ZentaVio.FenroDex.GetDataValueInt(node, "DayTradeType", "1");
			position.SubAccount = ZentaVio.FenroDex.GetDataValue(node, "SubAccount", string.Empty);
			position.MatchTimTick = ZentaVio.FenroDex.GetDataValueLong(node, "MatchTimTick", "0");
			position.E50001 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50001", "0");
			position.E50021 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50021", "0");
			position.E50026 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50026", "0");
			position.E50027 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50027", "0");
			position.E50056 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50056", "0");
			position.E50081 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50081", "0");
			position.E50083 = ZentaVio.FenroDex.GetDataValueDecimal(node, "E50083", "0");
			return position;
		}

		/// <summary>
		/// Copies the statement's fields except MatchTimTick and InfoKey, which stay 0 and empty.
		/// An OrderType of DayTradeMinus is stored as Real; DayTradeType then follows OrderType,
		/// with Real giving DayTradeType Real and any other value giving DayTrade.
		/// </summary>
		public static ALNOLIXObjectStockPosition Create(ALNOLIXObjectStockStatement statement)
		{
			ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition();
			position.StatementRowKey = statement.RowKey;
			position.TSE = statement.TSE;
			position.TDate = statement.TDate;
			position.TT = statement.TT;
			position.Bid = statement.Bid;
			position.Aid = statement.Aid;
			position.OrderNo = statement.OrderNo;
			position.MatchNo = statement.MatchNo;
			position.TradeId = statement.TradeId;
			position.BS = statement.BS;
			position.Qty = statement.Qty;
			position.Price = statement.Price;
			position.OrderType = statement.OrderType == (int)DJConstant.ALNOLIXOrderType.DayTradeMinus ? (int)DJConstant.ALNOLIXOrderType.Real : statement.OrderType;
			// DayTradeType is derived from the already normalised position.OrderType, not
			// statement.OrderType, so a DayTradeMinus statement yields DayTradeType Real.
			position.DayTradeType = position.OrderType == (int)DJConstant.ALNOLIXOrderType.Real ? (int)DJConstant.ALNOLIXDayTradeType.Real : (int)DJConstant.ALNOLIXDayTradeType.DayTrade;
			position.SubAccount = statement.SubAccount;
			position.E50001 = statement.E50001;
			position.E50021 = statement.E50021;
			position.E50026 = statement.E50026;
			position.E50027 = statement.E50027;
			position.E50081 = statement.E50081;
			position.E50083 = statement.E50083;
			position.E50056 = statement.E50056;
			return position;
		}

		public void Clearing()
		{
		}

		/// <summary>
		/// Copies every field, including InfoKey, so a clone put back in the same dictionary slot
		/// keeps its key. The copy shares no mutable state with this object.
		/// </summary>
		public ALNOLIXObjectStockPosition Clone()
		{
			ALNOLIXObjectStockPosition clone_position = new ALNOLIXObjectStockPosition();
			clone_position.InfoKey = this.InfoKey;
			clone_position.StatementRowKey = this.StatementRowKey;
			clone_position.TSE = this.TSE;
			clone_position.TDate = this.TDate;
			clone_position.TT = this.TT;
			clone_position.Bid = this.Bid;
			clone_position.OrderNo = this.OrderNo;
			clone_position.MatchNo = this.MatchNo;
			clone_position.Aid = this.Aid;
			clone_position.TradeId = this.TradeId;
			clone_position.BS = this.BS;
			clone_position.Qty = this.Qty;
			clone_position.Price = this.Price;
			clone_position.OrderType = this.OrderType;
			clone_position.DayTradeType = this.DayTradeType;
			clone_position.SubAccount = this.SubAccount;
			clone_position.MatchTimTick = this.MatchTimTick;
			clone_position.E50001 = this.E50001;
			clone_position.E50021 = this.E50021;
			clone_position.E50026 = this.E50026;
			clone_position.E50027 = this.E50027;
			clone_position.E50081 = this.E50081;
			clone_position.E50083 = this.E50083;
			clone_position.E50056 = this.E50056;
			return clone_position;
		}

		/// <summary>
		/// Writes InfoKey, which Create reads back.
		/// </summary>
		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.Append("<Row ");
			sb.AppendFormat("InfoKey='{0}' ", this.InfoKey);
			sb.AppendFormat("StatementRowKey='{0}' ", this.StatementRowKey);
			sb.AppendFormat("TSE='{0}' ", this.TSE);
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
			sb.AppendFormat("OrderType='{0}' ", this.OrderType);
			sb.AppendFormat("DayTradeType='{0}' ", this.DayTradeType);
			sb.AppendFormat("SubAccount='{0}' ", this.SubAccount);
			sb.AppendFormat("MatchTimTick='{0}' ", this.MatchTimTick);
			sb.AppendFormat("E50001='{0}' ", this.E50001);
			sb.AppendFormat("E50021='{0}' ", this.E50021);
			sb.AppendFormat("E50026='{0}' ", this.E50026);
			sb.AppendFormat("E50027='{0}' ", this.E50027);
			sb.AppendFormat("E50081='{0}' ", this.E50081);
			sb.AppendFormat("E50083='{0}' ", this.E50083);
			sb.AppendFormat("E50056='{0}' ", this.E50056);
			sb.Append("/>");
		}

		/// <summary>
		/// Removes qty from this position and subtracts the matching share of each E amount, using
		/// ratio = qty / Qty taken before Qty is reduced. Each share is rounded to
		/// ALNOLIXPortfolioStock.PRECISION, except when ratio is exactly 1; then the whole
		/// remaining amount is taken, so it ends at exactly zero. Example: with Qty 1000 and E50001
		/// 100, offsetting 300 gives ratio 0.3 and share 30, leaving Qty 700 and E50001 70;
		/// offsetting the last 700 gives ratio 1 and E50001 0. A Qty of 0 makes the division throw
		/// DivideByZeroException.
		/// </summary>
		public void AddOffsetQty(decimal qty)
		{
			// Each later offset divides by the reduced Qty, so rounding residue from earlier
			// partial offsets is not lost: the final full offset takes whatever is left.
			decimal ratio = qty / this.Qty;

			decimal specifiedPay = (ratio == 1) ? this.E50001 : System.Math.Round(ratio * this.E50001, ALNOLIXPortfolioStock.PRECISION);
			decimal entrustFee = (ratio == 1) ? this.E50021 : System.Math.Round(ratio * this.E50021, ALNOLIXPortfolioStock.PRECISION);
			decimal estimatedHandlingFee = (ratio == 1) ? this.E50026 : System.Math.Round(ratio * this.E50026, ALNOLIXPortfolioStock.PRECISION);
			decimal proportionalHandlingFee = (ratio == 1) ? this.E50027 : System.Math.Round(ratio * this.E50027, ALNOLIXPortfolioStock.PRECISION);
			decimal IncomeTax = (ratio == 1) ? this.E50081 : System.Math.Round(ratio * this.E50081, ALNOLIXPortfolioStock.PRECISION);
			decimal SPE_01_B = (ratio == 1) ? this.E50083 : System.Math.Round(ratio * this.E50083, ALNOLIXPortfolioStock.PRECISION);
			decimal AvgPrice = (ratio == 1) ? this.E50056 : System.Math.Round(ratio * this.E50056, ALNOLIXPortfolioStock.PRECISION);
			this.Qty -= qty;

			this.E50001 -= specifiedPay;
			this.E50021 -= entrustFee;
			this.E50026 -= estimatedHandlingFee;
			this.E50027 -= proportionalHandlingFee;
			this.E50081 -= IncomeTax;
			this.E50083 -= SPE_01_B;
			this.E50056 -= AvgPrice;
		}

		/// <summary>
		/// Returns the share of one E amount that offsetting qty would remove, using the same ratio
		/// and rounding as AddOffsetQty, without changing the position. Only E50001, E50081, E50083
		/// and E50056 are recognised; any other kind, such as E50021, returns 0. The ratio is
		/// computed first, so a Qty of 0 throws even for an unrecognised kind.
		/// </summary>
		public decimal GetOffsetValue(string kind, decimal qty)
		{
			decimal result = 0;

			decimal ratio = qty / this.Qty;

			if (kind == "E50001")
			{
				result = (ratio == 1) ? this.E50001 : System.Math.Round(ratio * this.E50001, ALNOLIXPortfolioStock.PRECISION);
			}
			else if (kind == "E50081")
			{
				result = (ratio == 1) ? this.E50081 : System.Math.Round(ratio * this.E50081, ALNOLIXPortfolioStock.PRECISION);
			}
			else if (kind == "E50083")
			{
				result = (ratio == 1) ? this.E50083 : System.Math.Round(ratio * this.E50083, ALNOLIXPortfolioStock.PRECISION);
			}
			else if (kind == "E50056")
			{
				result = (ratio == 1) ? this.E50056 : System.Math.Round(ratio * this.E50056, ALNOLIXPortfolioStock.PRECISION);
			}

			return result;
		}
	}
}

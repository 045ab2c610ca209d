/*
 * Holds one futures statement row, which may carry two trade legs, and computes its expense
 * columns. It is built either from a saved XML Row, restoring every field including the expense
 * values, or from an ALNOLIXObjectFutureMatch. Building from a match copies the trade fields and
 * leaves all expenses at 0. SetExpense then fills the per-leg _1 and _2 amounts through
 * CaleExpense, using the rate tables of the stored Portfolio, and sums them into the total
 * columns. GetRow writes all fields back as a Row element that Create can read, optionally with
 * extra inner XML.
 */
using System;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXObjectFutureStatement
    {
        /// <summary>
        /// Supplies the FEES, TAXS and STRIKETAXS rate tables that CaleExpense reads; both Create
        /// methods set it, and SetExpense depends on it.
        /// </summary>
        public ALNOLIXPortfolioFuture Portfolio { get; set; }

        /// <summary>
        /// Serves as the dictionary key in ALNOLIXFutureStatementsInfo.Add, and as the base of each
        /// derived position's StatementRowKey.
        /// </summary>
        public string RowKey = string.Empty;
        public double ContractValue = 0;
        public int TDate = 0;
        public int TT = 0;
        public string Bid = string.Empty;
        public string Aid = string.Empty;
        public string OrderNo = string.Empty;
        public string MatchNo = string.Empty;
        public string ProductType = string.Empty;
        public string Symbol = string.Empty;
        /// <summary>
        /// Each non-empty trade id marks a leg: TradeId pairs with BS and Price, and TradeId2 pairs
        /// with BS2 and Price2.
        /// </summary>
        public string TradeId = string.Empty;
        public string TradeId2 = string.Empty;
        public string BS = string.Empty;
        public string BS2 = string.Empty;
        public string AgsyId = string.Empty;
        public string AgsyBS = string.Empty;
        public decimal Qty = 0;
        public double Price = 0;
        public double Price2 = 0;
        public int OrderType = 0;
        public string SubAccount = string.Empty;
        public long MatchTimTick = 0;

        /// <summary>
        /// Statement totals; after SetExpense each holds the sum of its _1 and _2 values, except
        /// E50050, which has no per-leg counterpart.
        /// </summary>
        public decimal E50001 = 0;
        public decimal E50011 = 0;
        public decimal E50016 = 0;
        public decimal E50050 = 0;
        public decimal E50056 = 0;
        public decimal E50081 = 0;
        public decimal E50083 = 0;

        /// <summary>
        /// First-leg amounts, computed with Price.
        /// </summary>
        public decimal E50001_1 = 0;
        public decimal E50011_1 = 0;
        public decimal E50016_1 = 0;
        public decimal E50056_1 = 0;
        public decimal E50081_1 = 0;
        public decimal E50083_1 = 0;

        /// <summary>
        /// Second-leg amounts, computed with Price2.
        /// </summary>
        public decimal E50001_2 = 0;
        public decimal E50011_2 = 0;
        public decimal E50016_2 = 0;
        public decimal E50056_2 = 0;
        public decimal E50081_2 = 0;
        public decimal E50083_2 = 0;

        public static ALNOLIXObjectFutureStatement Create(ALNOLIXPortfolioFuture portfolio, XmlNode node)
        {
            ALNOLIXObjectFutureStatement futureStatement = new ALNOLIXObjectFutureStatement();
            futureStatement.Portfolio = portfolio;
            futureStatement.RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty);
            // ContractValue is read as a double, so a saved fractional contract value keeps its
            // fraction on reload.
            futureStatement.ContractValue = FenroDex.GetDataValueDouble(node, "ContractValue", "0");
            futureStatement.TDate = FenroDex.GetDataValueInt(node, "TDate", "0");
            futureStatement.TT = FenroDex.GetDataValueInt(node, "TT", "0");
            futureStatement.Bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
            futureStatement.Aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
            futureStatement.OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
            futureStatement.MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
            futureStatement.ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty);
            futureStatement.Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty);
            futureStatement.TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
            futureStatement.TradeId2 = FenroDex.GetDataValue(node, "TradeId2", string.Empty);
            futureStatement.BS = FenroDex.GetDataValue(node, "BS", string.Empty);
            futureStatement.BS2 = FenroDex.GetDataValue(node, "BS2", string.Empty);
            futureStatement.AgsyId = FenroDex.GetDataValue(node, "AgsyId", string.Empty);
            futureStatement.AgsyBS = FenroDex.GetDataValue(node, "AgsyBS", string.Empty);
            futureStatement.Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0");
            futureStatement.Price = FenroDex.GetDataValueDouble(node, "Price", "0");
            futureStatement.Price2 = FenroDex.GetDataValueDouble(node, "Price2", "0");
            futureStatement.OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0");
            futureStatement.SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);
            futureStatement.MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0");

            futureStatement.E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0");
            futureStatement.E50011 = FenroDex.GetDataValueDecimal(node, "E50011", "0");
            futureStatement.E50016 = FenroDex.GetDataValueDecimal(node, "E50016", "0");
            futureStatement.E50050 = FenroDex.GetDataValueDecimal(node, "E50050", "0");
            futureStatement.E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0");
            futureStatement.E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0");
            futureStatement.E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0");

            futureStatement.E50001_1 = FenroDex.GetDataValueDecimal(node, "E50001_1", "0");
            futureStatement.E50011_1 = FenroDex.GetDataValueDecimal(node, "E50011_1", "0");
            futureStatement.E50016_1 = FenroDex.GetDataValueDecimal(node, "E50016_1", "0");
            futureStatement.E50056_1 = FenroDex.GetDataValueDecimal(node, "E50056_1", "0");
            futureStatement.E50081_1 = FenroDex.GetDataValueDecimal(node, "E50081_1", "0");
            futureStatement.E50083_1 = FenroDex.GetDataValueDecimal(node, "E50083_1", "0");

            futureStatement.E50001_2 = FenroDex.GetDataValueDecimal(node, "E50001_2", "0");
            futureStatement.E50011_2 = FenroDex.GetDataValueDecimal(node, "E50011_2", "0");
            futureStatement.E50016_2 = FenroDex.GetDataValueDecimal(node, "E50016_2", "0");
            futureStatement.E50056_2 = FenroDex.GetDataValueDecimal(node, "E50056_2", "0");
            futureStatement.E50081_2 = FenroDex.GetDataValueDecimal(node, "E50081_2", "0");
            futureStatement.E50083_2 = FenroDex.GetDataValueDecimal(node, "E50083_2", "0");

            return futureStatement;
        }

        /// <summary>
        /// Expense fields are not copied from the match; they stay 0 until SetExpense fills them.
        /// </summary>
        public static ALNOLIXObjectFutureStatement Create(ALNOLIXPortfolioFuture portfolio, ALNOLIXObjectFutureMatch match)
        {
            ALNOLIXObjectFutureStatement futureStatement = new ALNOLIXObjectFutureStatement();

            futureStatement.Portfolio = portfolio;
            futureStatement.RowKey = match.RowKey;
            futureStatement.ContractValue = match.ContractValue;
            futureStatement.TDate = match.TDate;
            futureStatement.TT = match.TT;
            futureStatement.Bid = match.Bid;
            futureStatement.Aid = match.Aid;
            futureStatement.OrderNo = match.OrderNo;
            futureStatement.MatchNo = match.MatchNo;
            futureStatement.ProductType = match.ProductType;
            futureStatement.Symbol = match.Symbol;
            futureStatement.TradeId = match.TradeId;
            futureStatement.TradeId2 = match.TradeId2;
            futureStatement.BS = match.BS;
            futureStatement.BS2 = match.BS2;
            futureStatement.AgsyId = match.AgsyId;
            futureStatement.AgsyBS = match.AgsyBS;
            futureStatement.Qty = match.Qty;
            futureStatement.Price = match.Price;
            futureStatement.Price2 = match.Price2;
            futureStatement.OrderType = match.OrderType;
            futureStatement.SubAccount = match.SubAccount;
            futureStatement.MatchTimTick = match.MatchTimTick;

            return futureStatement;
        }

        /// <summary>
        /// Writes an opening Row tag with every field as an attribute, then subSB's text as the
        /// element body when it is non-null, then the closing tag.
        /// </summary>
        public void GetRow(StringBuilder sb, StringBuilder subSB)
        {
            sb.Append("<Row ");
            sb.AppendFormat("RowKey='{0}' ", RowKey);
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
            sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);

            sb.AppendFormat("E50001='{0}' ", E50001);
            sb.AppendFormat("E50011='{0}' ", E50011);
            sb.AppendFormat("E50016='{0}' ", E50016);
            sb.AppendFormat("E50050='{0}' ", E50050);
            sb.AppendFormat("E50056='{0}' ", E50056);
            sb.AppendFormat("E50081='{0}' ", E50081);
            sb.AppendFormat("E50083='{0}' ", E50083);

            sb.AppendFormat("E50001_1='{0}' ", E50001_1);
            sb.AppendFormat("E50011_1='{0}' ", E50011_1);
            sb.AppendFormat("E50016_1='{0}' ", E50016_1);
            sb.AppendFormat("E50056_1='{0}' ", E50056_1);
            sb.AppendFormat("E50081_1='{0}' ", E50081_1);
            sb.AppendFormat("E50083_1='{0}' ", E50083_1);

            sb.AppendFormat("E50001_2='{0}' ", E50001_2);
            sb.AppendFormat("E50011_2='{0}' ", E50011_2);
            sb.AppendFormat("E50016_2='{0}' ", E50016_2);
            sb.AppendFormat("E50056_2='{0}' ", E50056_2);
            sb.AppendFormat("E50081_2='{0}' ", E50081_2);
            sb.AppendFormat("E50083_2='{0}' ", E50083_2);

            sb.Append(">");

            if (subSB != null)
            {
                sb.AppendFormat("{0}", subSB);
            }

            sb.Append("</Row>");
        }

        /// <summary>
        /// Dispatches on OrderType: Openning and Exprie use SetExpense0, Switch uses SetExpense1,
        /// and any other type leaves every expense field unchanged.
        /// </summary>
        public void SetExpense()
        {
            if (this.OrderType == (int)DJEOrderType.Openning || this.OrderType == (int)DJEOrderType.Exprie)
            {
                SetExpense0();
            }
            else if (this.OrderType == (int)DJEOrderType.Switch)
            {
                SetExpense1();
            }
        }

        /// <summary>
        /// For each leg with a trade id, computes the 50001 amount, the FEES-based 50011 amount and
        /// the TAXS-based 50016 amount, then derives the leg's combined columns and the statement
        /// totals.
        /// </summary>
        void SetExpense0()
        {
            if (!string.IsNullOrEmpty(TradeId))
            {
                E50001_1 = CaleExpense(50001, ProductType, BS, Symbol, TradeId, ContractValue, Qty, Price);
                E50011_1 = CaleExpense(50011, ProductType, BS, Symbol, TradeId, ContractValue, Qty, Price);
                E50016_1 = CaleExpense(50016, ProductType, BS, Symbol, TradeId, ContractValue, Qty, Price);
                // E50056 combines the leg's 50011 and 50016 amounts, while E50083 mirrors its
                // 50001 amount.
                E50056_1 = E50011_1 + E50016_1;
                E50083_1 = E50001_1;
            }

            // A leg with an empty trade id is skipped and keeps its earlier _2 values, which still
            // enter the totals below; for a statement built from a match these are 0.
            if (!string.IsNullOrEmpty(TradeId2))
            {
                E50001_2 = CaleExpense(50001, ProductType, BS, Symbol, TradeId2, ContractValue, Qty, Price2);
                E50011_2 = CaleExpense(50011, ProductType, BS, Symbol, TradeId2, ContractValue, Qty, Price2);
                E50016_2 = CaleExpense(50016, ProductType, BS, Symbol, TradeId2, ContractValue, Qty, Price2);
                E50056_2 = E50011_2 + E50016_2;
                E50083_2 = E50001_2;
            }

            E50001 = E50001_1 + E50001_2;
            E50011 = E50011_1 + E50011_2;
            E50016 = E50016_1 + E50016_2;
            // E50050 is the negated sum of three totals; for example, E50001 10050, E50011 24 and
            // E50016 0.1 give -10074.1.
            E50050 = -1 * E50001 - 1 * E50011 - 1 * E50016;
            E50056 = E50056_1 + E50056_2;
            E50083 = E50083_1 + E50083_2;
        }

        /// <summary>
        /// Computes the same per-leg values as SetExpense0, including E50083_1 and E50083_2, but
        /// leaves the E50083 total as it was.
        /// </summary>
        void SetExpense1()
        {
            if (!string.IsNullOrEmpty(TradeId))
            {
                E50001_1 = CaleExpense(50001, ProductType, BS, Symbol, TradeId, ContractValue, Qty, Price);
                E50011_1 = CaleExpense(50011, ProductType, BS, Symbol, TradeId, ContractValue, Qty, Price);
                E50016_1 = CaleExpense(50016, ProductType, BS, Symbol, TradeId, ContractValue, Qty, Price);
                E50056_1 = E50011_1 + E50016_1;
                E50083_1 = E50001_1;
            }

            if (!string.IsNullOrEmpty(TradeId2))
            {
                E50001_2 = CaleExpense(50001, ProductType, BS, Symbol, TradeId2, ContractValue, Qty, Price2);
                E50011_2 = CaleExpense(50011, ProductType, BS, Symbol, TradeId2, ContractValue, Qty, Price2);
                E50016_2 = CaleExpense(50016, ProductType, BS, Symbol, TradeId2, ContractValue, Qty, Price2);
                E50056_2 = E50011_2 + E50016_2;
                E50083_2 = E50001_2;
            }

            E50001 = E50001_1 + E50001_2;
            E50011 = E50011_1 + E50011_2;
            E50016 = E50016_1 + E50016_2;
            E50050 = -1 * E50001 - 1 * E50011 - 1 * E50016;
            E50056 = E50056_1 + E50056_2;
        }

        /// <summary>
        /// Returns the amount for one expense kind on one leg; any kind other than 50001, 50011,
        /// 50016 or 50018 returns 0.
        /// </summary>
        decimal CaleExpense(int kind, string productType, string bs, string symbol, string tradeId, double contractValue, decimal qty, double price)
        {
            decimal result = 0;
            decimal rate = 0;

            if (kind == 50001)
            {
                // The amount is contract value × price × quantity after converting the doubles to
                // decimal, for example 50 × 100.5 × 2 = 10050.
                result = (decimal)contractValue * (decimal)price * qty;
            }
            else if (kind == 50011)
            {
                // The rate lookup goes from most to least specific: productType_symbol (or
                // productType alone when symbol is empty), then productType, then key3; with no
                // match the rate stays 0, so the result is 0.
                string key1 = string.IsNullOrEmpty(symbol) ? productType : string.Format("{0}_{1}", productType, symbol);
                string key2 = string.Format("{0}", productType);
                string key3 = string.Empty;

                if (Portfolio.FEES.ContainsKey(key1))
                {
                    rate = Portfolio.FEES[key1];
                }
                else if (Portfolio.FEES.ContainsKey(key2))
                {
                    rate = Portfolio.FEES[key2];
                }
                else if (Portfolio.FEES.ContainsKey(key3))
                {
                    rate = Portfolio.FEES[key3];
                }

                // A flat rate per contract, for example rate 12 × qty 2 = 24.
                result = qty * rate;
            }
            else if (kind == 50016)
            {
                string key1 = string.IsNullOrEmpty(symbol) ? productType : string.Format("{0}_{1}", productType, symbol);
                string key2 = string.Format("{0}", productType);
                string key3 = string.Empty;

                if (Portfolio.TAXS.ContainsKey(key1))
                {
                    rate = Portfolio.TAXS[key1];
                }
                else if (Portfolio.TAXS.ContainsKey(key2))
                {
                    rate = Portfolio.TAXS[key2];
                }
                else if (Portfolio.TAXS.ContainsKey(key3))
                {
                    rate = Portfolio.TAXS[key3];
                }

                // The amount is rounded per contract, away from zero to PRECISION places, before
                // multiplying by qty; for example, 50 × 100.5 × 0.00002 = 0.1005 is rounded first,
                // and qty 3 gives three times that rounded value.
                result = (Math.Round((decimal)contractValue * (decimal)price * rate, ALNOLIXPortfolioFuture.PRECISION, MidpointRounding.AwayFromZero)) * qty;
            }
            else if (kind == 50018)
            {
                string key1 = string.IsNullOrEmpty(symbol) ? productType : string.Format("{0}_{1}", productType, symbol);
                string key2 = string.Format("{0}", productType);
                string key3 = string.Empty;

                if (Portfolio.STRIKETAXS.ContainsKey(key1))
                {
                    rate = Portfolio.STRIKETAXS[key1];
                }
                else if (Portfolio.STRIKETAXS.ContainsKey(key2))
                {
                    rate = Portfolio.STRIKETAXS[key2];
                }
                else if (Portfolio.STRIKETAXS.ContainsKey(key3))
                {
                    rate = Portfolio.STRIKETAXS[key3];
                }

                result = (Math.Round((decimal)contractValue * (decimal)price, ALNOLIXPortfolioFuture.PRECISION, MidpointRounding.AwayFromZero)) * qty;
            }

            return result;
        }
    }
}

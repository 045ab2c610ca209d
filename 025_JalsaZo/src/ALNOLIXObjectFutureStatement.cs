/*
 * Represents one futures trade that can name two accounts, each with its own id, side and price,
 * and computes per-account and combined E amounts for it. A statement is built either from a saved
 * XML Row or from a match object. It is bound to a portfolio whose FEES and TAXS tables and
 * PRECISION drive the calculation. SetExpense picks a routine by OrderType; each routine calls
 * CaleExpense for every non-empty account id and then adds the two accounts into the unsuffixed
 * fields. GetRow writes every field back as attributes and can place extra XML inside the Row.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
    /// <summary>
    /// 存放一筆期貨成交資料結構
    /// </summary>
    public class ALNOLIXObjectFutureStatement
    {
        /// <summary>
        /// 明細編號
        /// </summary>
        public string RowKey = string.Empty;

        /// <summary>
        /// 目前這個契約的契約價值
        /// </summary>
        public double ContractValue = 0;

        /// <summary>
        /// CaleExpense reads FEES and TAXS from this portfolio. GetRow does not save it, so the XML
        /// Create takes it as an argument. A null portfolio makes SetExpense throw
        /// NullReferenceException once a FEES lookup is reached.
        /// </summary>
        public ALNOLIXPortfolioFuture Portfolio { get; set; }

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
        /// 第二帳號代號
        /// </summary>
        public string TradeId2 = string.Empty;
        /// <summary>
        /// Buy or Sell
        /// </summary>
        public string BS = string.Empty;
        /// <summary>
        /// Buy or Sell 2
        /// </summary>
        public string BS2 = string.Empty;
        /// <summary>
        /// 業務交易員
        /// </summary>
        public string AgsyId = string.Empty;
        /// <summary>
        /// AgsyBS is saved, loaded and copied from the match like AgsyId, but the expense routines
        /// do not use it.
        /// </summary>
        public string AgsyBS = string.Empty;

        /// <summary>
        /// 股數
        /// </summary>
        public decimal Qty;

        /// <summary>
        /// 第一帳號的成交價
        /// </summary>
        public double Price;
        /// <summary>
        /// 第二帳號的成交價
        /// </summary>
        public double Price2;

        /// <summary>
        /// 交易類別 [0=委託,1=回補,4=錯帳]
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
        /// 合併資料表
        /// </summary>
        public decimal E50001 = 0;
        /// <summary>
        /// SetExpense0 fills every one of these except E50081 by adding the _1 and _2 values.
        /// E50050 is the exception: it is the negated sum of E50001, E50011 and E50016.
        /// </summary>
        public decimal E50011 = 0;
        public decimal E50016 = 0;
        public decimal E50050 = 0;
        public decimal E50056 = 0;
        public decimal E50081 = 0;
        public decimal E50083 = 0;

        /// <summary>
        /// 第一帳號試算表
        /// </summary>
        public decimal E50001_1 = 0;
        /// <summary>
        /// These are the first account's amounts. SetExpense writes them, except E50081_1, only
        /// when TradeId is non-empty.
        /// </summary>
        public decimal E50011_1 = 0;
        public decimal E50016_1 = 0;
        public decimal E50056_1 = 0;
        public decimal E50081_1 = 0;
        public decimal E50083_1 = 0;

        /// <summary>
        /// 第二帳號試算表
        /// </summary>
        public decimal E50001_2 = 0;
        /// <summary>
        /// These are the second account's amounts. SetExpense writes them, except E50081_2, only
        /// when TradeId2 is non-empty.
        /// </summary>
        public decimal E50011_2 = 0;
        public decimal E50016_2 = 0;
        public decimal E50056_2 = 0;
        public decimal E50081_2 = 0;
        public decimal E50083_2 = 0;


        /// <summary>
        /// 創造實例
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXObjectFutureStatement Create(ALNOLIXPortfolioFuture portfolio,XmlNode node)
        {
            ALNOLIXObjectFutureStatement info = new ALNOLIXObjectFutureStatement();
            info.Portfolio = portfolio;
            info.RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty);
            // ContractValue is read as a double, so a fractional contract value that was saved keeps
            // its fraction when reloaded.
            info.ContractValue = FenroDex.GetDataValueDouble(node, "ContractValue", "0");
            info.TDate = FenroDex.GetDataValueInt(node, "TDate", "0");
            info.TT = FenroDex.GetDataValueInt(node, "TT", "0");
            info.Bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
            info.Aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
            info.OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
            info.MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
            info.ProductType = FenroDex.GetDataValue(node, "ProductType", string.Empty);
            info.Symbol = FenroDex.GetDataValue(node, "Symbol", string.Empty);
            info.TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
            // An empty TradeId2 makes SetExpense skip the second account, and that statement
            // yields no second position.
            info.TradeId2 = FenroDex.GetDataValue(node, "TradeId2", string.Empty);
            info.BS = FenroDex.GetDataValue(node, "BS", string.Empty);
            info.BS2 = FenroDex.GetDataValue(node, "BS2", string.Empty);
            info.AgsyId = FenroDex.GetDataValue(node, "AgsyId", string.Empty);
            info.AgsyBS = FenroDex.GetDataValue(node, "AgsyBS", string.Empty);
            info.Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0");
            info.Price = FenroDex.GetDataValueDouble(node, "Price", "0");
            info.Price2 = FenroDex.GetDataValueDouble(node, "Price2", "0");
            info.OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0");
            info.SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);
            info.MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0");
            // Computed amounts are reloaded as saved, so a statement read from XML keeps its
            // totals without SetExpense running again.
            info.E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0");
            info.E50011 = FenroDex.GetDataValueDecimal(node, "E50011", "0");
            info.E50016 = FenroDex.GetDataValueDecimal(node, "E50016", "0");
            info.E50050 = FenroDex.GetDataValueDecimal(node, "E50050", "0");
            info.E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0");
            info.E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0");
            info.E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0");
            info.E50001_1 = FenroDex.GetDataValueDecimal(node, "E50001_1", "0");
            info.E50011_1 = FenroDex.GetDataValueDecimal(node, "E50011_1", "0");
            info.E50016_1 = FenroDex.GetDataValueDecimal(node, "E50016_1", "0");
            info.E50056_1 = FenroDex.GetDataValueDecimal(node, "E50056_1", "0");
            info.E50081_1 = FenroDex.GetDataValueDecimal(node, "E50081_1", "0");
            info.E50083_1 = FenroDex.GetDataValueDecimal(node, "E50083_1", "0");
            info.E50001_2 = FenroDex.GetDataValueDecimal(node, "E50001_2", "0");
            info.E50011_2 = FenroDex.GetDataValueDecimal(node, "E50011_2", "0");
            info.E50016_2 = FenroDex.GetDataValueDecimal(node, "E50016_2", "0");
            info.E50056_2 = FenroDex.GetDataValueDecimal(node, "E50056_2", "0");
            info.E50081_2 = FenroDex.GetDataValueDecimal(node, "E50081_2", "0");
            info.E50083_2 = FenroDex.GetDataValueDecimal(node, "E50083_2", "0");
            return info;
        }

        /// <summary>
        /// 由成交資料創造實例
        /// </summary>
        /// <param name="portfolio"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static ALNOLIXObjectFutureStatement Create(ALNOLIXPortfolioFuture portfolio, ALNOLIXObjectFutureMatch match)
        {
            ALNOLIXObjectFutureStatement info = new ALNOLIXObjectFutureStatement();
            info.Portfolio = portfolio;
            info.RowKey = match.RowKey;
            info.ContractValue = match.ContractValue;
            info.TDate = match.TDate;
            info.TT = match.TT;
            info.Bid = match.Bid;
            info.Aid = match.Aid;
            info.OrderNo = match.OrderNo;
            info.MatchNo = match.MatchNo;
            info.ProductType = match.ProductType;
            info.Symbol = match.Symbol;
            info.TradeId = match.TradeId;
            info.BS = match.BS;
            info.TradeId2 = match.TradeId2;
            info.BS2 = match.BS2;
            info.AgsyId = match.AgsyId;
            info.AgsyBS = match.AgsyBS;
            info.Qty = match.Qty;
            info.Price = match.Price;
            info.Price2 = match.Price2;
            info.OrderType = match.OrderType;
            info.SubAccount = match.SubAccount;
            info.MatchTimTick = match.MatchTimTick;
            // Every E amount is left at 0 here. SetExpense computes them later from the
            // ContractValue, Qty, Price and Price2 copied above.
            return info;
        }


        /// <summary>
        /// 取得此物件的Xml文件
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="subSB"></param>
        public void GetRow(StringBuilder sb, StringBuilder subSB)
        {
            // The attribute names match those that Create(XmlNode) reads, so this and that Create
            // carry every field across except Portfolio.
            sb.Append("<Row ");
            sb.AppendFormat(@"RowKey='{0}' ", this.RowKey);
            sb.AppendFormat(@"ContractValue='{0}' ", this.ContractValue);
            sb.AppendFormat(@"TDate='{0}' ", this.TDate);
            sb.AppendFormat(@"TT='{0}' ", this.TT);
            sb.AppendFormat(@"Bid='{0}' ", this.Bid);
            sb.AppendFormat(@"Aid='{0}' ", this.Aid);
            sb.AppendFormat(@"OrderNo='{0}' ", this.OrderNo);
            sb.AppendFormat(@"MatchNo='{0}' ", this.MatchNo);
            sb.AppendFormat(@"ProductType='{0}' ", this.ProductType);
            sb.AppendFormat(@"Symbol='{0}' ", this.Symbol);
            sb.AppendFormat(@"TradeId='{0}' ", this.TradeId);
            sb.AppendFormat(@"TradeId2='{0}' ", this.TradeId2);
            sb.AppendFormat(@"BS='{0}' ", this.BS);
            sb.AppendFormat(@"BS2='{0}' ", this.BS2);
            sb.AppendFormat(@"AgsyId='{0}' ", this.AgsyId);
            sb.AppendFormat(@"AgsyBS='{0}' ", this.AgsyBS);
            sb.AppendFormat(@"Qty='{0}' ", this.Qty);
            sb.AppendFormat(@"Price='{0}' ", this.Price);
            sb.AppendFormat(@"Price2='{0}' ", this.Price2); 
            sb.AppendFormat(@"OrderType='{0}' ", this.OrderType);
            sb.AppendFormat(@"SubAccount='{0}' ", this.SubAccount);
            sb.AppendFormat(@"MatchTimTick='{0}' ", this.MatchTimTick);
            sb.AppendFormat(@"E50001='{0}' ", this.E50001);
            sb.AppendFormat(@"E50011='{0}' ", this.E50011);
            sb.AppendFormat(@"E50016='{0}' ", this.E50016);
            sb.AppendFormat(@"E50050='{0}' ", this.E50050);
            sb.AppendFormat(@"E50056='{0}' ", this.E50056);
            sb.AppendFormat(@"E50081='{0}' ", this.E50081);
            sb.AppendFormat(@"E50083='{0}' ", this.E50083);
            sb.AppendFormat(@"E50001_1='{0}' ", this.E50001_1);
            sb.AppendFormat(@"E50011_1='{0}' ", this.E50011_1);
            sb.AppendFormat(@"E50016_1='{0}' ", this.E50016_1);
            sb.AppendFormat(@"E50056_1='{0}' ", this.E50056_1);
            sb.AppendFormat(@"E50081_1='{0}' ", this.E50081_1);
            sb.AppendFormat(@"E50083_1='{0}' ", this.E50083_1);
            sb.AppendFormat(@"E50001_2='{0}' ", this.E50001_2);
            sb.AppendFormat(@"E50011_2='{0}' ", this.E50011_2);
            sb.AppendFormat(@"E50016_2='{0}' ", this.E50016_2);
            sb.AppendFormat(@"E50056_2='{0}' ", this.E50056_2);
            sb.AppendFormat(@"E50081_2='{0}' ", this.E50081_2);
            sb.AppendFormat(@"E50083_2='{0}' ", this.E50083_2);
            // This element is left open, unlike the position row, so that subSB can be placed
            // inside it.
            sb.Append(">");
            // ALNOLIXFutureStatementsInfo.GetRow passes null, which gives an empty Row; any other
            // subSB is appended verbatim between the tags.
            if (subSB != null)
            {
                sb.AppendFormat("{0}",subSB);
            }
            sb.Append("</Row>");
        }

        #region 計算試算表

        /// <summary>
        /// 算完規費
        /// </summary>
        public void SetExpense()
        {
            // OrderType 0 and 4 share one routine and OrderType 1 uses the other. Any other value
            // leaves every amount as it was.
            if (OrderType == 0 || OrderType == 4)
            {
                SetExpense0();
            }
            else if (OrderType == 1)
            {
                SetExpense1();
            }
        }
        /// <summary>
        /// 算一般單試算表
        /// </summary>
        private void SetExpense0()
        {
            //第一帳號資料
            if (string.IsNullOrEmpty(TradeId) == false)
            {
                // The first account gets three CaleExpense kinds in turn. For example, with
                // ContractValue 200, Price 1000 and Qty 2, E50001_1 is 200 × 1000 × 2 = 400000.
                E50001_1 = CaleExpense(50001, this.ProductType, this.BS, this.Symbol, this.TradeId, this.ContractValue, this.Qty, this.Price);
                E50011_1 = CaleExpense(50011, this.ProductType, this.BS, this.Symbol, this.TradeId, this.ContractValue, this.Qty, this.Price);
                E50016_1 = CaleExpense(50016, this.ProductType, this.BS, this.Symbol, this.TradeId, this.ContractValue, this.Qty, this.Price);
                // E50056 for the account is its FEES amount plus its TAXS amount; 60 and 40 give
                // 100.
                E50056_1 = E50011_1 + E50016_1;
                // E50083 for the account is set equal to its E50001 value.
                E50083_1 = E50001_1;
            }
            //第二帳號資料
            if (string.IsNullOrEmpty(TradeId2) == false)
            {
                // The second account uses Price2 but the same BS, Qty and ContractValue as the
                // first.
                E50001_2 = CaleExpense(50001, this.ProductType, this.BS, this.Symbol, this.TradeId2, this.ContractValue, this.Qty, this.Price2);
                E50011_2 = CaleExpense(50011, this.ProductType, this.BS, this.Symbol, this.TradeId2, this.ContractValue, this.Qty, this.Price2);
                E50016_2 = CaleExpense(50016, this.ProductType, this.BS, this.Symbol, this.TradeId2, this.ContractValue, this.Qty, this.Price2);
                E50056_2 = E50011_2 + E50016_2;
                E50083_2 = E50001_2;
            }


            // The totals add both accounts. An account whose id is empty adds whatever its fields
            // already hold, which is 0 on a fresh statement.
            E50001 = E50001_1 + E50001_2;
            E50011 = E50011_1 + E50011_2;
            E50016 = E50016_1 + E50016_2;
            // With E50001 at 400000, E50011 at 60 and E50016 at 40, E50050 is -400000 - 60 - 40 =
            // -400100.
            E50050 = (-1) * E50001 + (-1) * E50011 + (-1) * E50016;
            E50056 = E50056_1 + E50056_2;
            E50083 = E50083_1 + E50083_2;

        }

        /// <summary>
        /// 算回補單試算表
        /// </summary>
        private void SetExpense1()
        {
            //第一帳號資料
            if (string.IsNullOrEmpty(TradeId) == false)
            {
                // The per-account steps here are the same as in SetExpense0, including the use of
                // Price2 and the shared BS for the second account.
                E50001_1 = CaleExpense(50001, this.ProductType, this.BS, this.Symbol, this.TradeId, this.ContractValue, this.Qty, this.Price);
                E50011_1 = CaleExpense(50011, this.ProductType, this.BS, this.Symbol, this.TradeId, this.ContractValue, this.Qty, this.Price);
                E50016_1 = CaleExpense(50016, this.ProductType, this.BS, this.Symbol, this.TradeId, this.ContractValue, this.Qty, this.Price);
                E50056_1 = E50011_1 + E50016_1;
                E50083_1 = E50001_1;
            }
            //第二帳號資料
            if (string.IsNullOrEmpty(TradeId2) == false)
            {
                E50001_2 = CaleExpense(50001, this.ProductType, this.BS, this.Symbol, this.TradeId2, this.ContractValue, this.Qty, this.Price2);
                E50011_2 = CaleExpense(50011, this.ProductType, this.BS, this.Symbol, this.TradeId2, this.ContractValue, this.Qty, this.Price2);
                E50016_2 = CaleExpense(50016, this.ProductType, this.BS, this.Symbol, this.TradeId2, this.ContractValue, this.Qty, this.Price2);
                E50056_2 = E50011_2 + E50016_2;
                E50083_2 = E50001_2;
            }


            E50001 = E50001_1 + E50001_2;
            E50011 = E50011_1 + E50011_2;
            E50016 = E50016_1 + E50016_2;
            E50050 = (-1) * E50001 + (-1) * E50011 + (-1) * E50016;
            E50056 = E50056_1 + E50056_2;
        }


        /// <summary>
        /// 計算單一類型試算表
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        private decimal CaleExpense(int kind, string productType, string bs, string symbol, string tradeId, double contractValue, decimal qty, double price)
        {
            // The result depends on kind. 50001 multiplies contract value, price and qty; 50011
            // multiplies qty by a FEES rate; 50016 multiplies a rounded per-contract TAXS amount
            // by qty. A kind that matches no branch returns 0.
            decimal result = 0;

            decimal E = 0;
            decimal rate = 0M;
            if (kind == 50001)
            {
                // The double inputs are converted to decimal before multiplying. A NaN or
                // out-of-range double makes that cast throw OverflowException.
                E = (decimal)contractValue * (decimal)price * qty;
            }
            else if (kind == 50011)
            {

                // The rate lookup tries "productType_symbol" first when a symbol is given, then
                // productType alone, then the empty-string key; if none is present the rate and
                // the result stay 0. With FEES holding only "F" → 30, productType F and symbol TX,
                // "F_TX" misses and "F" hits, so Qty 2 gives 60.
                string searchKey1 = string.IsNullOrEmpty(symbol) == false ? string.Format("{0}_{1}", productType, symbol) : productType;
                string searchKey2 = string.Format("{0}", productType);
                string searchKey3 = string.Empty;
                if (this.Portfolio.FEES.ContainsKey(searchKey1))
                {
                    rate = this.Portfolio.FEES[searchKey1];
                }
                else if (this.Portfolio.FEES.ContainsKey(searchKey2))
                {
                    rate = this.Portfolio.FEES[searchKey2];
                }
                else if (this.Portfolio.FEES.ContainsKey(searchKey3))
                {
                    rate = this.Portfolio.FEES[searchKey3];
                }

                // This amount is qty times the rate, so it does not depend on price or contract
                // value.
                E = qty * rate;
            }
            else if (kind == 50016)
            {
                // This is the same three-step key lookup as for 50011, run against TAXS.
                string searchKey1 = string.IsNullOrEmpty(symbol) == false ? string.Format("{0}_{1}", productType, symbol) : productType;
                string searchKey2 = string.Format("{0}", productType);
                string searchKey3 = string.Empty;
                if (this.Portfolio.TAXS.ContainsKey(searchKey1))
                {
                    rate = this.Portfolio.TAXS[searchKey1];
                }
                else if (this.Portfolio.TAXS.ContainsKey(searchKey2))
                {
                    rate = this.Portfolio.TAXS[searchKey2];
                }
                else if (this.Portfolio.TAXS.ContainsKey(searchKey3))
                {
                    rate = this.Portfolio.TAXS[searchKey3];
                }
                // Rounding is done on the per-contract amount, away from zero, before multiplying
                // by qty. If PRECISION were 0, 200 × 1000.5 × 0.00002 = 4.002 would round to 4,
                // and Qty 3 would give 12.
                E = Math.Round((decimal)contractValue * (decimal)price * rate, ALNOLIXPortfolioFuture.PRECISION, MidpointRounding.AwayFromZero) * qty;
            }
            else if (kind == 50018)
            {
                string searchKey1 = string.IsNullOrEmpty(symbol) == false ? string.Format("{0}_{1}", productType, symbol) : productType;
                string searchKey2 = string.Format("{0}", productType);
                string searchKey3 = string.Empty;
                if (this.Portfolio.STRIKETAXS.ContainsKey(searchKey1))
                {
                    rate = this.Portfolio.STRIKETAXS[searchKey1];
                }
                else if (this.Portfolio.STRIKETAXS.ContainsKey(searchKey2))
                {
                    rate = this.Portfolio.STRIKETAXS[searchKey2];
                }
                else if (this.Portfolio.STRIKETAXS.ContainsKey(searchKey3))
                {
                    rate = this.Portfolio.STRIKETAXS[searchKey3];
                }
                E = Math.Round((decimal)contractValue * (decimal)price, ALNOLIXPortfolioFuture.PRECISION, MidpointRounding.AwayFromZero) * qty;
            }

            result = E;
            return result;
        }
        #endregion
    }
}

/*
 * Builds one per-trade statement row for a stock portfolio, fills it either from an XML row or
 * from a match object, recalculates its expense and settlement amounts, and writes it back out as
 * an XML Row element. Every rate, minimum fee, tax table and rounding precision comes from the
 * ALNOLIXPortfolioStock held in Portfolio, and both Create overloads set it. SetExpense picks one
 * calculation by OrderType and BS. Each calculation works on the full notional Qty * Price, and
 * most also work on the part not covered by day trading, (Qty - QtyDayTrade) * Price.
 * AddDayTradeQty re-runs SetExpense, while AddDayTradeProfit only adjusts the stored amounts.
 */
using ZentaVio;

using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace JalsaZo {
    /// <summary>
    /// 庫存對帳明細
    /// </summary>
    public class ALNOLIXObjectStockStatement {

        /// <summary>
        /// Copied straight between XML and match input and back out; no calculation in this class
        /// reads it.
        /// </summary>
        public string RowKey = string.Empty;
        /// <summary>
        /// Market code: CaleExpense uses the TSE margin rate when this is 1 and the OTC rate for
        /// any other value; the XML reader also falls back to 1.
        /// </summary>
        public int TSE = 1;
        /// <summary>
        /// 交易日期
        /// </summary>
        public int TDate;
        /// <summary>
        /// TT, Bid, Aid, OrderNo and MatchNo are only carried from input to output; no calculation
        /// here reads them.
        /// </summary>
        public int TT;
        public string Bid = string.Empty;
        public string Aid = string.Empty;
        public string OrderNo = string.Empty;
        public string MatchNo = string.Empty;
        /// <summary>
        /// TradeIdType and TradeIdSubType build the keys for the tax-rate lookup in CaleExpense;
        /// the match-based Create leaves both empty, so such rows look up the empty key.
        /// </summary>
        public string TradeIdType = string.Empty;
        public string TradeIdSubType = string.Empty;
        public string TradeId = string.Empty;
        /// <summary>
        /// Only "B" and "S" select a calculation in SetExpense and a rounding direction for the net
        /// amount; any other value, including lower case, leaves the expense fields untouched.
        /// </summary>
        public string BS = string.Empty;
        public decimal Qty;
        /// <summary>
        /// Stored as double but cast to decimal before every multiplication with a quantity, so all
        /// amounts are computed in decimal.
        /// </summary>
        public double Price;
        /// <summary>
        /// Portion of Qty already matched as day trading; the calculations settle only Qty -
        /// QtyDayTrade, so when this equals Qty the remaining notional is 0 and every delta amount
        /// is 0.
        /// </summary>
        public decimal QtyDayTrade;
        /// <summary>
        /// Together with BS chooses the expense formula; only 0, 1, 2 and 16 are handled, and the
        /// match-based Create also derives DayTradeType from it.
        /// </summary>
        public int OrderType;
        public int DayTradeType;
        public string SubAccount = string.Empty;
        public long MatchTimTick = 0;
        /// <summary>
        /// 交易淨收付
        /// </summary>
        public decimal E50001;
        /// <summary>
        /// 手續費
        /// </summary>
        public decimal E50011;
        /// <summary>
        /// 借券費
        /// </summary>
        public decimal E50012;
        /// <summary>
        /// 證交稅
        /// </summary>
        public decimal E50016;
        /// <summary>
        /// 沖抵融券保證金
        /// </summary>
        public decimal E50021;
        /// <summary>
        /// 沖抵融資資金
        /// </summary>
        public decimal E50026;
        /// <summary>
        /// 交割款
        /// </summary>
        public decimal E50027;
        /// <summary>
        /// 融資利息
        /// </summary>
        public decimal E50031;
        /// <summary>
        /// 借券利息
        /// </summary>
        public decimal E50036;
        /// <summary>
        /// 商借歸墊值
        /// </summary>
        public decimal E50037;
        /// <summary>
        /// 平倉損益
        /// </summary>
        public decimal E50050;
        /// <summary>
        /// 交割手續費
        /// </summary>
        public decimal E50056;
        /// <summary>
        /// 當沖損益
        /// </summary>
        public decimal E50061;
        /// <summary>
        /// 交割總額
        /// </summary>
        public decimal E50081;
        /// <summary>
        /// 交割款(借方)
        /// </summary>
        public decimal E50083;
        /// <summary>
        /// Source of every rate, minimum, tax table and precision used by CaleExpense; when it is
        /// null, any fee, tax, margin or interest calculation throws as soon as it reads a rate.
        /// </summary>
        public ALNOLIXPortfolioStock Portfolio {get;set;}

        /// <summary>
        /// 創立
        /// </summary>
        public static ALNOLIXObjectStockStatement Create(ALNOLIXPortfolioStock portfolio, XmlNode node) {
            // Reads every field by name with a default given as text: TSE and DayTradeType fall
            // back to 1, every other number to 0 and every string to empty.
            ALNOLIXObjectStockStatement s = new ALNOLIXObjectStockStatement();
            s.Portfolio = portfolio;
            s.RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty);
            s.TSE = FenroDex.GetDataValueInt(node, "TSE", "1");
            s.TDate = FenroDex.GetDataValueInt(node, "TDate", "0");
            s.TT = FenroDex.GetDataValueInt(node, "TT", "0");
            s.Bid = FenroDex.GetDataValue(node, "Bid", string.Empty);
            s.Aid = FenroDex.GetDataValue(node, "Aid", string.Empty);
            s.OrderNo = FenroDex.GetDataValue(node, "OrderNo", string.Empty);
            s.MatchNo = FenroDex.GetDataValue(node, "MatchNo", string.Empty);
            s.TradeIdType = FenroDex.GetDataValue(node, "TradeIdType", string.Empty);
            s.TradeIdSubType = FenroDex.GetDataValue(node, "TradeIdSubType", string.Empty);
            s.TradeId = FenroDex.GetDataValue(node, "TradeId", string.Empty);
            s.BS = FenroDex.GetDataValue(node, "BS", string.Empty);
            s.Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0");
            s.Price = FenroDex.GetDataValueDouble(node, "Price", "0");
            s.QtyDayTrade = FenroDex.GetDataValueDecimal(node, "QtyDayTrade", "0");
            s.OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0");
            s.DayTradeType = FenroDex.GetDataValueInt(node, "DayTradeType", "1");
            s.SubAccount = FenroDex.GetDataValue(node, "SubAccount", string.Empty);
            s.MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0");
            // Stored amounts are taken as given and nothing is recomputed here, so the row keeps
            // the XML totals until SetExpense runs.
            s.E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0");
            s.E50011 = FenroDex.GetDataValueDecimal(node, "E50011", "0");
            s.E50012 = FenroDex.GetDataValueDecimal(node, "E50012", "0");
            s.E50016 = FenroDex.GetDataValueDecimal(node, "E50016", "0");
            s.E50021 = FenroDex.GetDataValueDecimal(node, "E50021", "0");
            s.E50026 = FenroDex.GetDataValueDecimal(node, "E50026", "0");
            s.E50027 = FenroDex.GetDataValueDecimal(node, "E50027", "0");
            s.E50031 = FenroDex.GetDataValueDecimal(node, "E50031", "0");
            s.E50036 = FenroDex.GetDataValueDecimal(node, "E50036", "0");
            s.E50037 = FenroDex.GetDataValueDecimal(node, "E50037", "0");
            s.E50050 = FenroDex.GetDataValueDecimal(node, "E50050", "0");
            s.E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0");
            s.E50061 = FenroDex.GetDataValueDecimal(node, "E50061", "0");
            s.E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0");
            s.E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0");
            return s;
        }

        /// <summary>
        /// 創立
        /// </summary>
        public static ALNOLIXObjectStockStatement Create(ALNOLIXPortfolioStock portfolio, ALNOLIXObjectStockMatch match) {
            // Starts a fresh row from a match: TradeIdType, TradeIdSubType, QtyDayTrade and all
            // amount fields keep their defaults, so every expense stays 0 until SetExpense or
            // AddDayTradeQty runs.
            ALNOLIXObjectStockStatement s = new ALNOLIXObjectStockStatement();
            s.Portfolio = portfolio;
            s.RowKey = match.RowKey;
            s.TSE = match.TSE;
            s.TDate = match.TDate;
            s.TT = match.TT;
            s.Bid = match.Bid;
            s.Aid = match.Aid;
            s.OrderNo = match.OrderNo;
            s.MatchNo = match.MatchNo;
            s.TradeId = match.TradeId;
            s.BS = match.BS;
            s.Qty = match.Qty;
            s.Price = match.Price;
            s.OrderType = match.OrderType;
            // Only OrderType 0 and 16 give day-trade type 1; every other value, e.g. 1 or 2, gives
            // 2.
            s.DayTradeType = (match.OrderType == 0 || match.OrderType == 16) ? 1 : 2;
            s.SubAccount = match.SubAccount;
            s.MatchTimTick = match.MatchTimTick;
            return s;
        }

        /// <summary>
        /// Appends one Row element whose attributes are all fields except Portfolio, in single
        /// quotes and formatted with the current culture; subSB, when not null, becomes the inner
        /// content, otherwise the element is empty, e.g. &lt;Row RowKey='k' ... &gt;&lt;/Row&gt;.
        /// </summary>
        public void GetRow(StringBuilder sb, StringBuilder subSB) {
            sb.Append("<Row ");
            sb.AppendFormat("RowKey='{0}' ", this.RowKey);
            sb.AppendFormat("TSE='{0}' ", this.TSE);
            sb.AppendFormat("TDate='{0}' ", this.TDate);
            sb.AppendFormat("TT='{0}' ", this.TT);
            sb.AppendFormat("Bid='{0}' ", this.Bid);
            sb.AppendFormat("Aid='{0}' ", this.Aid);
            sb.AppendFormat("OrderNo='{0}' ", this.OrderNo);
            sb.AppendFormat("MatchNo='{0}' ", this.MatchNo);
            sb.AppendFormat("TradeIdType='{0}' ", this.TradeIdType);
            sb.AppendFormat("TradeIdSubType='{0}' ", this.TradeIdSubType);
            sb.AppendFormat("TradeId='{0}' ", this.TradeId);
            sb.AppendFormat("BS='{0}' ", this.BS);
            sb.AppendFormat("Qty='{0}' ", this.Qty);
            sb.AppendFormat("Price='{0}' ", this.Price);
            sb.AppendFormat("QtyDayTrade='{0}' ", this.QtyDayTrade);
            sb.AppendFormat("OrderType='{0}' ", this.OrderType);
            sb.AppendFormat("DayTradeType='{0}' ", this.DayTradeType);
            sb.AppendFormat("SubAccount='{0}' ", this.SubAccount);
            sb.AppendFormat("MatchTimTick='{0}' ", this.MatchTimTick);
            sb.AppendFormat("E50001='{0}' ", this.E50001);
            sb.AppendFormat("E50011='{0}' ", this.E50011);
            sb.AppendFormat("E50012='{0}' ", this.E50012);
            sb.AppendFormat("E50016='{0}' ", this.E50016);
            sb.AppendFormat("E50021='{0}' ", this.E50021);
            sb.AppendFormat("E50026='{0}' ", this.E50026);
            sb.AppendFormat("E50027='{0}' ", this.E50027);
            sb.AppendFormat("E50031='{0}' ", this.E50031);
            sb.AppendFormat("E50036='{0}' ", this.E50036);
            sb.AppendFormat("E50037='{0}' ", this.E50037);
            sb.AppendFormat("E50050='{0}' ", this.E50050);
            sb.AppendFormat("E50056='{0}' ", this.E50056);
            sb.AppendFormat("E50061='{0}' ", this.E50061);
            sb.AppendFormat("E50081='{0}' ", this.E50081);
            sb.AppendFormat("E50083='{0}' ", this.E50083);
            sb.Append(">");
            if (subSB != null) {
                sb.AppendFormat("{0}", subSB);
            }
            sb.Append("</Row>");
        }

        /// <summary>
        /// Adds matched day-trade quantity and recalculates all expenses at once, so the settled
        /// part and everything derived from it reflect the new total; passing 0 only forces a
        /// recalculation.
        /// </summary>
        public void AddDayTradeQty(decimal qty) {
            this.QtyDayTrade += qty;
            this.SetExpense();
        }

        /// <summary>
        /// Adds to both day-trade profit and closing profit without recalculating. For 0/B, 16/S,
        /// 1/B and 2/S the next SetExpense rebuilds E50050 from E50061, so the profit is kept
        /// whichever of this and AddDayTradeQty runs first; for 0/S, 1/S and 2/B, SetExpense
        /// replaces E50050 with a formula that leaves E50061 out.
        /// </summary>
        public void AddDayTradeProfit(decimal profit) {
            this.E50061 += profit;
            this.E50050 += profit;
        }


        /// <summary>
        /// Dispatches on the exact pair of OrderType and BS; unmatched pairs such as 16 with "B"
        /// change nothing, and SetExpenseS0Half is never chosen here.
        /// </summary>
        public void SetExpense() {
            if (this.OrderType == 0 && this.BS == "B") {
                // Buy with OrderType 0: net amount and fee on the full notional, settlement, fee
                // debit and closing profit on the non-day-traded part.
                this.SetExpenseB0();
            }
            else if (this.OrderType == 0 && this.BS == "S") {
                // Sell with OrderType 0: net amount, fee and full-rate tax on the whole notional,
                // and E50050 = E50001 - E50011 - E50016 with no day-trade split. SetExpenseS0Half
                // gives the same result except that it uses the halved tax rate of kind 60016.
                this.SetExpenseS0();
            }
            else if (this.OrderType == 16 && this.BS == "S") {
                // Sell with OrderType 16 uses the halved tax rate of kind 60016 for both the full
                // and the delta tax, and settles through the financing amount E50026.
                this.SetExpenseS16();
            }
            else if (this.OrderType == 1 && this.BS == "B") {
                // Buy with OrderType 1: like OrderType 0, but the margin offset E50021 on the
                // delta notional is added into E50050 and subtracted from E50081.
                this.SetExpenseB1();
            }
            else if (this.OrderType == 1 && this.BS == "S") {
                // Computes net, fee and tax on the full notional; E50021 and E50031 are not
                // recomputed, so E50050 subtracts whatever those fields already hold, from XML or
                // an earlier calculation.
                this.SetExpenseS1();
            }
            else if (this.OrderType == 2 && this.BS == "B") {
                // Recomputes only net and fee on the full notional; E50026, E50027, E50036 and
                // E50037 enter E50050 as stored.
                this.SetExpenseB2();
            }
            else if (this.OrderType == 2 && this.BS == "S") {
                // Sell with OrderType 2: full-rate tax plus borrowing fee, with settlement and
                // profit built from the delta notional and E50026.
                this.SetExpenseS2();
            }
        }


        /// <summary>
        /// 設置費用B0
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// decimal D("50081","交割總額","0","數字","0");
        /// int D("50083","交割款","0","數字","0");
        /// decimal D("50056","交割手續費","0","數字","0");
        /// </summary>
        private void SetExpenseB0() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //delta 當沖量
            decimal deltaE50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            // Worked example: Qty 3000, QtyDayTrade 1000, Price 20.5 give a full notional of 61500
            // and a delta notional of 41000; for a buy deltaE50001 = Floor(41000) = 41000, so
            // E50081 = 41000 + deltaE50011, E50083 = 41000 and E50050 = -(41000 + deltaE50011) +
            // E50061. When QtyDayTrade equals Qty both deltas are 0, so E50050 equals E50061.
            decimal deltaE50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //3.平倉損益 = -(E50001+E50011)+ 當沖損益
            this.E50050 = ((decimal)(-1) * deltaE50001 + (decimal)(-1) * deltaE50011 + this.E50061);

            //4.交割總額=交易淨收付+手續費
            this.E50081 = (deltaE50001 + deltaE50011);

            //5.交割款(借方)=交易淨收付
            this.E50083 = deltaE50001;

            //6.交割手續費(借方)=手續費
            this.E50056 = deltaE50011;
        }

        /// <summary>
        /// 設置費用S0
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// int D("50016","證交稅","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// </summary>
        private void SetExpenseS0() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.證交稅
            this.E50016 = this.CaleExpense(50016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //4.平倉損益 = E50001 - E50011 - E50016
            this.E50050 = this.E50001 + (decimal)(-1) * this.E50011 + (decimal)(-1) * this.E50016;
        }


        /// <summary>
        /// 設置費用S0半稅
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// int D("50016","證交稅","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// decimal D("60016","證交稅折半","0","數字","0");
        /// </summary>
        public void SetExpenseS0Half() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.證交稅
            this.E50016 = this.CaleExpense(60016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //4.平倉損益 = E50001 - E50011 - E50016
            this.E50050 = this.E50001 + (decimal)(-1) * this.E50011 + (decimal)(-1) * this.E50016;
        }

        /// <summary>
        /// 設置費用S16
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// int D("50016","證交稅","0","數字","0");
        /// int D("50026","沖抵融資資金","0","數字","0");
        /// int D("50027","交割款","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// decimal D("50081","交割總額","0","數字","0");
        /// decimal D("50056","交割手續費","0","數字","0");
        /// decimal D("60016","證交稅折半","0","數字","0");
        /// </summary>
        private void SetExpenseS16() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.證交稅
            this.E50016 = this.CaleExpense(60016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //4.沖抵融資資金
            this.E50026 = this.CaleExpense(50026, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //delta
            decimal deltaE50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            // The delta fee gets no minimum when the delta notional is 0, so a fully day-traded
            // sell settles 0 and E50050 reduces to -E50026 + E50061.
            decimal deltaE50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            // The delta tax also uses kind 60016, the halved rate, matching E50016 above; with
            // deltaE50031 fixed at 0, E50027 is delta net minus delta fee minus delta half tax.
            // For example, a delta notional of 41050 at a financing rate of 0.6 gives 24630,
            // rounded up to 24700 as E50026 and E50081.
            decimal deltaE50016 = this.CaleExpense(60016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //4.融資利息
            decimal deltaE50031 = 0;

            //5.交割款=交易淨收付-手續-證交稅-融資利息
            this.E50027 = deltaE50001 - deltaE50011 - deltaE50016 - deltaE50031;

            //6.平倉損益 = -沖抵融資資金+ 當沖損益
            this.E50050 = ((decimal)(-1) * this.E50026 + this.E50061);

            //7.交割總額=沖抵融資資金
            this.E50081 = this.E50026;

            //8.交割款(借方)=交易淨收付
            this.E50083 = deltaE50001;

            //9.交割手續費(借方)=手續費+0.5證交稅+融資利息
            this.E50056 = deltaE50011 + deltaE50016 + deltaE50031;
        }

        /// <summary>
        /// 設置費用B1
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// int D("50021","沖抵融券保證金","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// decimal D("50081","交割總額","0","數字","0");
        /// int D("50083","交割款","0","數字","0");
        /// decimal D("50056","交割手續費","0","數字","0");
        /// </summary>
        private void SetExpenseB1() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.沖抵融券保證金
            this.E50021 = this.CaleExpense(50021, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //delta 當沖量
            decimal deltaE50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            // E50021 is taken on the delta notional and floored to a multiple of 1000: 41000 at a
            // rate of 0.9 gives 36900, floored to 36000, so E50081 = 41000 + deltaE50011 - 36000
            // and E50050 gains 36000.
            decimal deltaE50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //4.平倉損益 = -(E50001+E50011)+E50021+ 當沖損益
            this.E50050 = ((decimal)(-1) * deltaE50001 + (decimal)(-1) * deltaE50011 + this.E50021 + this.E50061);

            //5.交割總額=交易淨收付+手續費-沖抵融券保證金
            this.E50081 = (deltaE50001 + deltaE50011 + (-1) * this.E50021);

            //6.交割款(借方)=交易淨收付
            this.E50083 = deltaE50001;

            //7.交割手續費(借方)=手續費
            this.E50056 = deltaE50011;
        }

        /// <summary>
        /// 設置費用S1
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// int D("50016","證交稅","0","數字","0");
        /// int D("50021","沖抵融券保證金","0","數字","0");
        /// int D("50031","融券利息","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// </summary>
        private void SetExpenseS1() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.證交稅
            this.E50016 = this.CaleExpense(50016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //4.平倉損益 = E50001 - E50011 - E50016 - E50021 - E50031
            this.E50050 = (this.E50001 + (decimal)(-1) * this.E50011 + (decimal)(-1) * this.E50016 + (decimal)(-1) * this.E50021 + (decimal)(-1) * this.E50031);
        }

        /// <summary>
        /// 設置費用B2
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// decimal D("50026","沖抵融資資金","0","數字","0");
        /// int D("50027","交割款","0","數字","0");
        /// decimal D("50036","借券利息","0","數字","0");
        /// int D("50037","商借歸墊值","0","數字","0");
        /// </summary>
        private void SetExpenseB2() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.平倉損益 = -(E50001+E50011)+E50026+E50027+E50036+E50037
            this.E50050 = ((decimal)(-1) * this.E50001 + (decimal)(-1) * this.E50011 + this.E50026 + this.E50027 + this.E50036 + this.E50037);
        }

        /// <summary>
        /// 設置費用S2
        /// int D("50001","交易淨收付","0","數字","0");
        /// int D("50011","手續費","0","數字","0");
        /// int D("50016","證交稅","0","數字","0");
        /// int D("50012","借券費","0","數字","0");
        /// decimal D("50050","平倉損益","0","數字","0");
        /// int D("50026","沖抵融資資金","0","數字","0");
        /// int D("50027","交割款","0","數字","0");
        /// decimal D("50056","交割手續費","0","數字","0");
        /// decimal D("50081","交割總額","0","數字","0");
        /// int D("50083","交割款","0","數字","0");
        /// </summary>
        private void SetExpenseS2() {
            //1.交易淨收付
            this.E50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //2.手續費
            this.E50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //3.證交稅
            this.E50016 = this.CaleExpense(50016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //4.借券費
            this.E50012 = this.CaleExpense(50012, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, this.Qty * (decimal)this.Price);

            //5.沖抵融資資金
            this.E50026 = this.CaleExpense(50026, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //delta
            decimal deltaE50001 = this.CaleExpense(50001, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            // Unlike the OrderType 16 sell, this tax uses the full rate (kind 50016) for both the
            // whole and the delta notional.
            decimal deltaE50011 = this.CaleExpense(50011, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            decimal deltaE50016 = this.CaleExpense(50016, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);
            // The borrowing fee joins the deductions: E50027 subtracts the delta fee, tax and
            // borrowing fee from the delta net amount, and E50056 adds the same three.
            decimal deltaE50012 = this.CaleExpense(50012, this.TSE, this.BS, this.TradeId, this.TradeIdType, this.TradeIdSubType, 0, 0, (this.Qty - this.QtyDayTrade) * (decimal)this.Price);

            //6.交割款=交易淨收付-手續費-證交稅-借券費
            this.E50027 = deltaE50001 - deltaE50011 - deltaE50016 - deltaE50012;

            //7.平倉損益 = -沖抵融資資金+ 當沖損益
            this.E50050 = ((decimal)(-1) * this.E50026 + this.E50061);

            //8.交割總額=沖抵融資資金
            this.E50081 = this.E50026;

            //9.交割款(借方)=交易淨收付
            this.E50083 = deltaE50001;

            //10.交割手續費(借方)=手續費+證交稅+借券費
            this.E50056 = deltaE50011 + deltaE50016 + deltaE50012;
        }

        /// <summary>
        /// bs:"B":買 S：賣
        /// tradeIdType:"4":已融資擔保部分
        /// tradeIdType:"3":其它融券擔保品 已融資證券
        /// tradeIdType:"5":融資對應融券劃撥
        /// 
        /// 公式:
        /// int D("50012","借券費","0","數字","0");//= 庫存交易市值*借券費率
        /// int D("50021","沖抵融券保證金","0","數字","0");//= 庫存交易市值*融券保證成數 
        /// int D("50026","沖抵融資資金","0","數字","0");//= 庫存庫存交易市值*融資比例 
        /// int D("50027","交割款","0","數字","0");//= B：50001 – 50011 – 50036 – 50037 – 50012 ； S：50001 – 50011 – 50016 – 50031 – 50012 
        /// int D("50031","融資利息","0","數字","0");//= 50026 * 利息 * (庫存交割日－庫存成交日) / 365 
        /// int D("50036","借券利息","0","數字","0");//= 庫存交割市值 * 利息 * (其它融券回補日 ─ 其它融券成交日) / 365 
        /// int D("50037","商借歸墊值","0","數字","0");//= B：50100
        /// </summary>
        private decimal CaleExpense(int kind, int tse, string bs, string tradeId, string type, string subType, int bDate, int eDate, decimal data) {
            // Returns one amount of the given kind for the notional in data; unknown kinds return
            // 0. tse, bs, type and subType steer rate and rounding choices, and bDate and eDate
            // matter only for the interest kinds.
            decimal result = 0;
            decimal value = 0;
            decimal pct = 0;

            // The net amount uses no rate: a buy rounds the notional down and a sell rounds it up,
            // e.g. 1234.5 becomes 1234 for "B" and 1235 for "S"; any other bs yields 0.
            if (kind == 50001) {
                if (bs == "B") {
                    value = Math.Floor(data);
                } else if (bs == "S") {
                    value = Math.Ceiling(data);
                }
            } else if (kind == 50011) {
                pct = this.Portfolio.FEE;
                // The fee rounds up to a step of 1/PRECISION_MV, e.g. with PRECISION_MV of 1 a raw
                // fee of 71.01 becomes 72.
                value = Math.Ceiling(data * pct * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;
                // The minimum fee applies only to a positive notional, so a zero delta, with all
                // quantity day-traded, costs no fee rather than the minimum.
                if (data > 0) {
                    value = Math.Max(value, this.Portfolio.FEE_VALUE_MIN);
                }
            } else if (kind == 50016) {
                // The tax-rate lookup tries the most specific key first: type "4" with subType "1"
                // tries "4_1", then "4", then the empty key; an empty type makes the first and
                // third keys both empty. When no key is present the rate stays 0, and so does the
                // tax.
                string key = (string.IsNullOrEmpty(type)) ? $"" : $"{type}_{subType}";
                string key2 = $"{type}";
                string key3 = $"";
                if (this.Portfolio.TAXS.ContainsKey(key)) {
                    pct = this.Portfolio.TAXS[key];
                }
                else if (this.Portfolio.TAXS.ContainsKey(key2)) {
                    pct = this.Portfolio.TAXS[key2];
                }
                else if (this.Portfolio.TAXS.ContainsKey(key3)) {
                    pct = this.Portfolio.TAXS[key3];
                }
                // The tax rounds down to a step of 1/PRECISION_MV, the opposite direction from the
                // fee.
                value = Math.Floor(data * pct * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;
            } else if (kind == 60016) {
                string key = (string.IsNullOrEmpty(type)) ? $"" : $"{type}_{subType}";
                string key2 = $"{type}";
                string key3 = $"";
                if (this.Portfolio.TAXS.ContainsKey(key)) {
                    pct = this.Portfolio.TAXS[key];
                }
                else if (this.Portfolio.TAXS.ContainsKey(key2)) {
                    pct = this.Portfolio.TAXS[key2];
                }
                else if (this.Portfolio.TAXS.ContainsKey(key3)) {
                    pct = this.Portfolio.TAXS[key3];
                }
                // Same lookup as kind 50016, then the rate is halved before the same downward
                // rounding; a rate of 0.003 becomes 0.0015.
                pct /= 2;
                value = Math.Floor(data * pct * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;
            } else if (kind == 50021) {
                // The margin rate depends only on whether tse is 1; the product is floored to a
                // whole thousand, e.g. 111110.4 becomes 111000.
                pct = (tse == 1) ? this.Portfolio.CREDIT_RATE_TSE : this.Portfolio.CREDIT_RATE_OTC;
                value = data * pct;
                value = Math.Floor(value / 1000) * 1000;
            } else if (kind == 50026) {
                pct = this.Portfolio.DEBIT_RATE;
                value = data * pct;
                // The financing amount is rounded up to a whole hundred, e.g. 45678.9 becomes
                // 45700.
                value = Math.Ceiling(value / 100) * 100;
            } else if (kind == 50031) {
                pct = this.Portfolio.CREDIT_INTEREST;
                // Interest is computed only when both dates are positive, as notional times days
                // times rate/365, where days is the difference of the two DJDateInfo.GetDate
                // results, rounded to PRECISION decimals with halves away from zero. No call in
                // this class asks for kinds 50031 or 50036, and every call passes 0 for both
                // dates.
                if (bDate > 0 && eDate > 0) {
                    int bDate2 = DJDateInfo.GetDate(bDate.ToString());
                    int eDate2 = DJDateInfo.GetDate(eDate.ToString());
                    int days = eDate2 - bDate2;
                    value = Math.Round(data * days * (pct / 365), ALNOLIXPortfolioStock.PRECISION, MidpointRounding.AwayFromZero);
                }
            } else if (kind == 50036) {
                pct = this.Portfolio.DEBIT_INTEREST;
                if (bDate > 0 && eDate > 0) {
                    int bDate2 = DJDateInfo.GetDate(bDate.ToString());
                    int eDate2 = DJDateInfo.GetDate(eDate.ToString());
                    int days = eDate2 - bDate2;
                    value = Math.Round(data * days * (pct / 365), ALNOLIXPortfolioStock.PRECISION, MidpointRounding.AwayFromZero);
                }
            } else if (kind == 50012) {
                // The borrowing fee uses DEBIT_FEE and rounds down to a step of 1/PRECISION_MV,
                // like the tax.
                pct = this.Portfolio.DEBIT_FEE;
                value = Math.Floor(data * pct * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;
            }
            result = value;
            return result;
        }


    }
}

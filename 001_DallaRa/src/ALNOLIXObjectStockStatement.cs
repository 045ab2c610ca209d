/*
 * Models one stock fill (a matched trade) and the charges and settlement amounts derived from it.
 * A statement is built either from an XML row or from a match object, and is serialized back to a
 * `<Row>` element by GetRow. SetExpense chooses a calculation by OrderType and BS. Each
 * calculation calls CaleExpense once per charge kind and combines the results into the E5xxxx
 * fields. The Portfolio supplies the fee, tax and rate settings, so it must be set before any
 * expense is calculated. AddDayTradeQty and AddDayTradeProfit adjust the fill as day-trade offsets
 * are applied and keep the derived fields in step.
 */
using ZentaVio;
using System;
using System.Text;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// Class ALNOLIXObjectStockStatement.
    /// </summary>
    public class ALNOLIXObjectStockStatement
    {
        /// <summary>
        /// The row key
        /// </summary>
        public String RowKey = String.Empty;
        /// <summary>
        /// The tse
        /// </summary>
        public int TSE = 1;
        /// <summary>
        /// 成交日期
        /// </summary>
        public int TDate = 0;
        /// <summary>
        /// The tt
        /// </summary>
        public int TT = 0;
        /// <summary>
        /// The bid
        /// </summary>
        public String Bid = String.Empty;
        /// <summary>
        /// The aid
        /// </summary>
        public String Aid = String.Empty;
        /// <summary>
        /// The order no
        /// </summary>
        public String OrderNo = String.Empty;
        /// <summary>
        /// The match no
        /// </summary>
        public String MatchNo = String.Empty;
        /// <summary>
        /// The trade identifier type
        /// </summary>
        public String TradeIdType = String.Empty;
        /// <summary>
        /// The trade identifier sub type
        /// </summary>
        public String TradeIdSubType = String.Empty;
        /// <summary>
        /// The trade identifier
        /// </summary>
        public String TradeId = String.Empty;
        /// <summary>
        /// The bs
        /// </summary>
        public String BS = String.Empty;
        /// <summary>
        /// The qty
        /// </summary>
        public decimal Qty = 0;
        /// <summary>
        /// The price
        /// </summary>
        public double Price = 0;
        /// <summary>
        /// 日沖成交數量
        /// </summary>
        public decimal QtyDayTrade = 0;
        /// <summary>
        /// 委託類別 0：現股 1：融資 2：融券 3：現股賣出 4:借券賣出 5:專屬借券賣出 6:無券先賣 9:預借現股(當沖現股)
        /// </summary>
        public int OrderType = 0;
        /// <summary>
        /// 先現券 (1:先現券 2:先資券)
        /// </summary>
        public int DayTradeType = 0;
        /// <summary>
        /// 子帳號
        /// </summary>
        public String SubAccount = String.Empty;
        /// <summary>
        /// 成交時間刻度
        /// </summary>
        public long MatchTimTick = 0;
        /// <summary>
        /// 價金
        /// </summary>
        public decimal E50001 = 0;
        /// <summary>
        /// 手續費
        /// </summary>
        public decimal E50011 = 0;
        /// <summary>
        /// 融券費用
        /// </summary>
        public decimal E50012 = 0;
        /// <summary>
        /// 交易稅
        /// </summary>
        public decimal E50016 = 0;
        /// <summary>
        /// 借券賣出金額(借券追蹤)
        /// </summary>
        public decimal E50021 = 0;
        /// <summary>
        /// 融券保證金
        /// </summary>
        public decimal E50026 = 0;
        /// <summary>
        /// 融券超額保證金
        /// </summary>
        public decimal E50027 = 0;
        /// <summary>
        ///借券費率
        /// </summary>
        public decimal E50031 = 0;
        /// <summary>
        ///融券利息
        /// </summary>
        public decimal E50036 = 0;
        /// <summary>
        ///借券費用
        /// </summary>
        public decimal E50037 = 0;
        /// <summary>
        /// 交割金額
        /// </summary>
        public decimal E50050 = 0;
        /// <summary>
        /// 融資本息
        /// </summary>
        public decimal E50056 = 0;
        /// <summary>
        /// 當沖沖銷損益
        /// </summary>
        public decimal E50061 = 0;
        /// <summary>
        /// 融券費用
        /// </summary>
        public decimal E50081 = 0;
        /// <summary>
        /// 融資金額
        /// </summary>
        public decimal E50083 = 0;
        /// <summary>
        /// Gets or sets the portfolio.
        /// </summary>
        /// <value>The portfolio.</value>
        public ALNOLIXPortfolioStock Portfolio { get; set; }

        /// <summary>
        /// Creates a statement from the specified node.
        /// </summary>
        /// <param name="portfolio">The portfolio.</param>
        /// <param name="node">XmlNode.</param>
        /// <returns>ALNOLIXObjectStockStatement.</returns>
        public static ALNOLIXObjectStockStatement Create(ALNOLIXPortfolioStock portfolio, XmlNode node)
        {
            // Each field is read from the node by name, with the string passed here as the
            // fallback. DayTradeType falls back to "1" here, while the field itself starts at 0.
            // The E5xxxx values are taken as stored and are not recalculated. So the charge
            // formulas that read stored values (S1 uses E50021 and E50031; B2 uses E50026, E50027,
            // E50036 and E50037) get whatever the XML carried.
            return new ALNOLIXObjectStockStatement()
            {
                Portfolio = portfolio,
                RowKey = FenroDex.GetDataValue(node, "RowKey", string.Empty),
                TSE = FenroDex.GetDataValueInt(node, "TSE", "1"),
                TDate = FenroDex.GetDataValueInt(node, "TDate", "0"),
                TT = FenroDex.GetDataValueInt(node, "TT", "0"),
                Bid = FenroDex.GetDataValue(node, "Bid"),
                Aid = FenroDex.GetDataValue(node, "Aid"),
                OrderNo = FenroDex.GetDataValue(node, "OrderNo"),
                MatchNo = FenroDex.GetDataValue(node, "MatchNo"),
                TradeIdType = FenroDex.GetDataValue(node, "TradeIdType"),
                TradeIdSubType = FenroDex.GetDataValue(node, "TradeIdSubType"),
                TradeId = FenroDex.GetDataValue(node, "TradeId"),
                BS = FenroDex.GetDataValue(node, "BS"),
                Qty = FenroDex.GetDataValueDecimal(node, "Qty", "0"),
                Price = FenroDex.GetDataValueDouble(node, "Price", "0"),
                QtyDayTrade = FenroDex.GetDataValueDecimal(node, "QtyDayTrade", "0"),
                OrderType = FenroDex.GetDataValueInt(node, "OrderType", "0"),
                DayTradeType = FenroDex.GetDataValueInt(node, "DayTradeType", "1"),
                SubAccount = FenroDex.GetDataValue(node, "SubAccount"),
                MatchTimTick = FenroDex.GetDataValueLong(node, "MatchTimTick", "0"),
                E50001 = FenroDex.GetDataValueDecimal(node, "E50001", "0"),
                E50011 = FenroDex.GetDataValueDecimal(node, "E50011", "0"),
                E50012 = FenroDex.GetDataValueDecimal(node, "E50012", "0"),
                E50016 = FenroDex.GetDataValueDecimal(node, "E50016", "0"),
                E50021 = FenroDex.GetDataValueDecimal(node, "E50021", "0"),
                E50026 = FenroDex.GetDataValueDecimal(node, "E50026", "0"),
                E50027 = FenroDex.GetDataValueDecimal(node, "E50027", "0"),
                E50031 = FenroDex.GetDataValueDecimal(node, "E50031", "0"),
                E50036 = FenroDex.GetDataValueDecimal(node, "E50036", "0"),
                E50037 = FenroDex.GetDataValueDecimal(node, "E50037", "0"),
                E50050 = FenroDex.GetDataValueDecimal(node, "E50050", "0"),
                E50056 = FenroDex.GetDataValueDecimal(node, "E50056", "0"),
                E50061 = FenroDex.GetDataValueDecimal(node, "E50061", "0"),
                E50081 = FenroDex.GetDataValueDecimal(node, "E50081", "0"),
                E50083 = FenroDex.GetDataValueDecimal(node, "E50083", "0")
            };
        }

        /// <summary>
        /// Creates the specified portfolio.
        /// </summary>
        /// <param name="portfolio">The portfolio.</param>
        /// <param name="match">The match.</param>
        /// <returns>ALNOLIXObjectStockStatement.</returns>
        public static ALNOLIXObjectStockStatement Create(ALNOLIXPortfolioStock portfolio, ALNOLIXObjectStockMatch match)
        {
            // Only the identity and trade fields are copied. TradeIdType, TradeIdSubType,
            // QtyDayTrade and every E5xxxx field keep their defaults, so no charge is known until
            // SetExpense runs. With both trade id type fields empty, the tax lookup in CaleExpense
            // uses the empty key at every level. DayTradeType is derived rather than copied:
            // OrderType 0 or 16 gives 1, and any other OrderType (for example 1 or 2) gives 2.
            return new ALNOLIXObjectStockStatement()
            {
                Portfolio = portfolio,
                RowKey = match.RowKey,
                TSE = match.TSE,
                TDate = match.TDate,
                TT = match.TT,
                Bid = match.Bid,
                Aid = match.Aid,
                OrderNo = match.OrderNo,
                MatchNo = match.MatchNo,
                TradeId = match.TradeId,
                BS = match.BS,
                Qty = match.Qty,
                Price = match.Price,
                OrderType = match.OrderType,
                DayTradeType = ((match.OrderType == 0) || (match.OrderType == 16)) ? 1 : 2,
                SubAccount = match.SubAccount,
                MatchTimTick = match.MatchTimTick
            };
        }

        /// <summary>
        /// Gets the row.
        /// </summary>
        /// <param name="sb">The sb.</param>
        /// <param name="subSB">The sub sb.</param>
        public void GetRow(StringBuilder sb, StringBuilder subSB)
        {
            // Writes the statement as one element, with every field as a single-quoted attribute,
            // in a fixed order that mirrors the names read by the XML Create overload. Numbers go
            // through AppendFormat without a format provider, so decimals and the double Price are
            // formatted with the current culture.
            sb.Append("<Row ");
            sb.AppendFormat("RowKey='{0}' ", RowKey);
            sb.AppendFormat("TSE='{0}' ", TSE);
            sb.AppendFormat("TDate='{0}' ", TDate);
            sb.AppendFormat("TT='{0}' ", TT);
            sb.AppendFormat("Bid='{0}' ", Bid);
            sb.AppendFormat("Aid='{0}' ", Aid);
            sb.AppendFormat("OrderNo='{0}' ", OrderNo);
            sb.AppendFormat("MatchNo='{0}' ", MatchNo);
            sb.AppendFormat("TradeIdType='{0}' ", TradeIdType);
            sb.AppendFormat("TradeIdSubType='{0}' ", TradeIdSubType);
            sb.AppendFormat("TradeId='{0}' ", TradeId);
            sb.AppendFormat("BS='{0}' ", BS);
            sb.AppendFormat("Qty='{0}' ", Qty);
            sb.AppendFormat("Price='{0}' ", Price);
            sb.AppendFormat("QtyDayTrade='{0}' ", QtyDayTrade);
            sb.AppendFormat("OrderType='{0}' ", OrderType);
            sb.AppendFormat("DayTradeType='{0}' ", DayTradeType);
            sb.AppendFormat("SubAccount='{0}' ", SubAccount);
            sb.AppendFormat("MatchTimTick='{0}' ", MatchTimTick);
            sb.AppendFormat("E50001='{0}' ", E50001);
            sb.AppendFormat("E50011='{0}' ", E50011);
            sb.AppendFormat("E50012='{0}' ", E50012);
            sb.AppendFormat("E50016='{0}' ", E50016);
            sb.AppendFormat("E50021='{0}' ", E50021);
            sb.AppendFormat("E50026='{0}' ", E50026);
            sb.AppendFormat("E50027='{0}' ", E50027);
            sb.AppendFormat("E50031='{0}' ", E50031);
            sb.AppendFormat("E50036='{0}' ", E50036);
            sb.AppendFormat("E50037='{0}' ", E50037);
            sb.AppendFormat("E50050='{0}' ", E50050);
            sb.AppendFormat("E50056='{0}' ", E50056);
            sb.AppendFormat("E50061='{0}' ", E50061);
            sb.AppendFormat("E50081='{0}' ", E50081);
            sb.AppendFormat("E50083='{0}' ", E50083);
            sb.Append(">");

            // subSB is optional child content placed between the start and end tags. When it is
            // null, the element is still written with an explicit end tag and no children.
            if (subSB != null)
            {
                sb.AppendFormat("{0}", subSB);
            }

            // The end tag is always written, so sb receives a complete element even when there is
            // no child content.
            sb.Append("</Row>");
        }

        /// <summary>
        /// Ads the day trade qty.
        /// </summary>
        /// <param name="qty">The qty.</param>
        public void AddDayTradeQty(decimal qty)
        {
            // The quantity accumulates across calls, so offsetting 500 and then 1000 gives
            // QtyDayTrade 1500. SetExpense then recalculates every charge that depends on the
            // remaining quantity, Qty − QtyDayTrade.
            QtyDayTrade += qty;
            SetExpense();
        }

        /// <summary>
        /// Ads the day trade profit.
        /// </summary>
        /// <param name="profit">The profit.</param>
        public void AddDayTradeProfit(decimal profit)
        {
            // The profit goes into both the day-trade result and the settlement amount directly,
            // without a recalculation. Later SetExpense calls for B0, S16, B1 and S2 rebuild
            // E50050 from E50061, so the profit stays counted once. The S0, S1 and B2 formulas
            // rebuild E50050 without E50061, so for those cases a later SetExpense drops the
            // profit from settlement.
            E50061 += profit;
            E50050 += profit;
        }

        /// <summary>
        /// Sets the expense.
        /// </summary>
        public void SetExpense()
        {
            // The comparison is on exact, case-sensitive strings. Any other pairing leaves all
            // E5xxxx fields unchanged, including OrderType 16 with "B" and any BS other than "B"
            // or "S". SetExpenseS0Half is never chosen here.
            if (OrderType == 0 && BS == "B")
            {
                SetExpenseB0();
            }
            else if (OrderType == 0 && BS == "S")
            {
                SetExpenseS0();
            }
            else if (OrderType == 16 && BS == "S")
            {
                SetExpenseS16();
            }
            else if (OrderType == 1 && BS == "B")
            {
                SetExpenseB1();
            }
            else if (OrderType == 1 && BS == "S")
            {
                SetExpenseS1();
            }
            else if (OrderType == 2 && BS == "B")
            {
                SetExpenseB2();
            }
            else if (OrderType == 2 && BS == "S")
            {
                SetExpenseS2();
            }
        }

        /// <summary>
        /// Sets the expense b0.
        /// </summary>
        private void SetExpenseB0()
        {
            // E50001 and E50011 cover the whole fill. The delta values cover only the part not
            // closed by day trading, and settlement is built from that part. For example, Qty 2000,
            // QtyDayTrade 1500 and Price 10.5 give a trade value of 21000 but a remaining value of
            // 500 × 10.5 = 5250.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            var deltaE50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            // Settlement is the negated remaining trade value and remaining fee plus the day-trade
            // result. With a remaining value of 5250, a delta fee of 20 and E50061 of 300, E50050
            // = −5250 − 20 + 300 = −4970.
            E50050 = (-1 * deltaE50001) + (-1 * deltaE50011) + E50061;
            // When the whole fill is day-traded, the remaining value is 0. Both deltas are then 0,
            // because the minimum fee only applies to positive amounts, so these three fields
            // become 0.
            E50081 = deltaE50001 + deltaE50011;
            E50083 = deltaE50001;
            E50056 = deltaE50011;
        }

        /// <summary>
        /// Sets the expense s0.
        /// </summary>
        private void SetExpenseS0()
        {
            // This is the plain sale: value, fee and full-rate tax, all on the whole quantity.
            // QtyDayTrade plays no part here.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50016 = CaleExpense(50016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            // Proceeds less fee and tax. With a value of 21000, a fee of 30 and a tax of 63,
            // settlement is 21000 − 30 − 63 = 20907.
            E50050 = E50001 + (-1 * E50011) + (-1 * E50016);//S0-交割金額=50001+(-50011)+(-50016)
        }

        /// <summary>
        /// 賣出證交稅
        /// </summary>
        public void SetExpenseS0Half()
        {
            // Same as the S0 calculation, except that the tax uses kind 60016, which halves the
            // looked-up rate. It is public and is not reached through SetExpense, so a caller must
            // invoke it directly.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50016 = CaleExpense(60016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50050 = E50001 + (-1 * E50011) + (-1 * E50016);//S0-交割金額=50001+(-50011)+(-50016)
        }

        /// <summary>
        /// Sets the expense s16.
        /// </summary>
        private void SetExpenseS16()
        {
            // The tax uses the halved rate (kind 60016) both for the full fill and for the
            // remaining part.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50016 = CaleExpense(60016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            // The margin is based only on the part not offset by day trading. A remaining value of
            // 12301 with DEBIT_RATE 1 rounds up to 12400.
            E50026 = CaleExpense(50026, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50016 = CaleExpense(60016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            // The offset fee is fixed at 0 in this method, so it does not change E50027 or E50056.
            var dayTradeOffsetFee = 0;//當沖沖銷手續費
            // The excess margin is the remaining proceeds net of their fee and halved tax. For
            // example, 5250 − 20 − 7 = 5223.
            E50027 = deltaE50001 - deltaE50011 - deltaE50016 - dayTradeOffsetFee; //融券超額保證金=(50001) – (50011) – (60016) – (當沖沖銷手續費)
            E50050 = (-1 * E50026) + E50061;//交割金額= (-50026) + 當沖損益
            E50081 = E50026;//融券費用
            E50083 = deltaE50001;//融資金額
            E50056 = deltaE50011 + deltaE50016 + dayTradeOffsetFee;//融資本金
        }

        /// <summary>
        /// Sets the expense b1.
        /// </summary>
        private void SetExpenseB1()
        {
            // The fee and value are taken on the full fill for the record. The settlement and the
            // derived fields below use only the remaining quantity.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            // The amount is rounded down to whole thousands in CaleExpense. A remaining value of
            // 100000 at a rate of 0.6 gives 60000, while 0.61234 would give 61234 floored to
            // 61000.
            E50021 = CaleExpense(50021, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            // For example, a remaining value of 100000, a delta fee of 143, E50021 of 60000 and
            // E50061 of 0 give −100000 − 143 + 60000 = −40143.
            E50050 = (-1 * deltaE50001) + (-1 * deltaE50011) + E50021 + E50061;//交割金額= (-50001) + (-50011) + 50021 + 當沖損益
            // This is the portion paid beyond E50021. With the same numbers, 100000 + 143 − 60000
            // = 40143.
            E50081 = deltaE50001 + deltaE50011 - E50021;//融券費用
            E50083 = deltaE50001;//融資金額
            E50056 = deltaE50011;//融資本金
        }

        /// <summary>
        /// Sets the expense s1.
        /// </summary>
        private void SetExpenseS1()
        {
            // Value, fee and tax are recalculated over the whole fill. E50021 and E50031 are not
            // recalculated here and keep their loaded or default values.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50016 = CaleExpense(50016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            // Proceeds less fee, tax and the stored E50021 and E50031. On a statement created from
            // a match, those two are 0, so this equals the S0 result.
            E50050 = E50001 + (-1 * E50011) + (-1 * E50016) + (-1 * E50021) + (-1 * E50031);
        }

        /// <summary>
        /// Sets the expense b2.
        /// </summary>
        private void SetExpenseB2()
        {
            // Only value and fee are recalculated. The four credit-related amounts added below are
            // read as stored and are not computed in this method.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            // For example, a value of 21000, a fee of 30 and stored amounts of 12400, 5223, 15 and
            // 0 give −21000 − 30 + 12400 + 5223 + 15 + 0 = −3392.
            E50050 = (-1 * E50001) + (-1 * E50011) + E50026 + E50027 + E50036 + E50037;
        }

        /// <summary>
        /// Sets the expense s2.
        /// </summary>
        private void SetExpenseS2()
        {
            // Unlike S16, the tax here uses the full rate (kind 50016), and an extra charge E50012
            // is taken on the whole fill.
            E50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50016 = CaleExpense(50016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            E50012 = CaleExpense(50012, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, Qty * (decimal)Price);
            // As in S16, the margin and the deltas below cover only the quantity not offset by day
            // trading.
            E50026 = CaleExpense(50026, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50001 = CaleExpense(50001, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50011 = CaleExpense(50011, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50016 = CaleExpense(50016, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            var deltaE50012 = CaleExpense(50012, TSE, BS, TradeId, TradeIdType, TradeIdSubType, 0, 0, (Qty - QtyDayTrade) * (decimal)Price);
            // The excess margin is the remaining proceeds net of fee, full tax and the E50012
            // charge on the remaining part.
            E50027 = deltaE50001 - deltaE50011 - deltaE50016 - deltaE50012; //融券超額保證金
            E50050 = (-1 * E50026) + E50061;//交割金額(未調整)= (-50026) + 當沖損益
            E50081 = E50026;//融券費用
            E50083 = deltaE50001;//融資金額
            // The three remaining-part charges are summed, matching the three that E50027 deducts.
            E50056 = deltaE50011 + deltaE50016 + deltaE50012;//融資本金
        }

        /// <summary>
        /// Cales the expense.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <param name="tse">The tse.</param>
        /// <param name="bs">The bs.</param>
        /// <param name="tradeId">The trade identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="subType">Type of the sub.</param>
        /// <param name="bDate">The b date.</param>
        /// <param name="eDate">The e date.</param>
        /// <param name="data">The data.</param>
        /// <returns>decimal.</returns>
        private decimal CaleExpense(int kind, int tse, string bs, string tradeId, string type, string subType, int bDate, int eDate, decimal data)
        {
            // Any kind not handled below returns 0, as does kind 50001 when bs is neither "B" nor
            // "S".
            decimal result = 0;
            decimal r = 0;
            if (kind == 50001)//價金
            {
                if (bs == "B")
                {
                    // A buy value rounds down, so 333 × 10.5 = 3496.5 becomes 3496.
                    result = Math.Floor(data);//結果值以無條件捨去方式取到整數位
                }
                else if (bs == "S")
                {
                    // A sell value rounds up, so the same 3496.5 becomes 3497.
                    result = Math.Ceiling(data);//結果值以無條件進位方式取得整數位
                }
            }
            else if (kind == 50011)//手續費
            {
                r = Portfolio.FEE;
                // The fee is rounded up at the scale set by PRECISION_MV. With FEE 0.001 and
                // PRECISION_MV 1, a value of 5250 gives ceiling(5.25) = 6.
                result = Math.Ceiling(data * r * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;//結果值以無條件進位方式取至固定小數位
                // The minimum is applied only to a positive amount. A zero or negative base
                // (QtyDayTrade ≥ Qty) keeps the computed fee, and no fee is produced when nothing
                // remains.
                if (data > 0)
                {
                    result = Math.Max(result, Portfolio.FEE_VALUE_MIN); //最低手續費
                }
            }
            else if (kind == 50016)//交易稅
            {
                // The rate is looked up from the most specific key down: "type_subType", then
                // "type", then the empty key, and finally 0. For type "A" and subType "X", the
                // keys tried are "A_X", "A" and "". When type is empty, the first two keys are
                // also empty.
                var ty = !string.IsNullOrEmpty(type) ? $"{type}_{subType}" : string.Empty;
                var tp = $"{type}";
                var tn = string.Empty;

                if (!Portfolio.TAXS.ContainsKey(ty))
                {
                    if (!Portfolio.TAXS.ContainsKey(tp))
                    {
                        if (!Portfolio.TAXS.ContainsKey(tn))
                        {
                            r = 0;
                        }
                        else
                        {
                            r = Portfolio.TAXS[tn];
                        }
                    }
                    else
                    {
                        r = Portfolio.TAXS[tp];
                    }
                }
                else
                {
                    r = Portfolio.TAXS[ty];
                }

                // The tax rounds down at the PRECISION_MV scale. With a rate of 0.003 and
                // PRECISION_MV 1, a value of 21000 gives 63.
                result = Math.Floor(data * r * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;//結果值以無條件捨去方式取至固定小數位
            }
            else if (kind == 60016)//賣出證交稅
            {
                // The lookup order is the same as for kind 50016. The rate is halved only after a
                // match is found, so a missing rate stays 0.
                var ty = !string.IsNullOrEmpty(type) ? $"{type}_{subType}" : string.Empty;
                var tp = $"{type}";
                var tn = string.Empty;

                if (!Portfolio.TAXS.ContainsKey(ty))
                {
                    if (!Portfolio.TAXS.ContainsKey(tp))
                    {
                        if (!Portfolio.TAXS.ContainsKey(tn))
                        {
                            r = 0;
                        }
                        else
                        {
                            r = Portfolio.TAXS[tn];
                        }
                    }
                    else
                    {
                        r = Portfolio.TAXS[tp];
                    }
                }
                else
                {
                    r = Portfolio.TAXS[ty];
                }

                // With a looked-up rate of 0.003, the rate becomes 0.0015, and a value of 21000
                // gives 31.5 floored to 31 at PRECISION_MV 1.
                r = r / 2;
                result = Math.Floor(data * r * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV;//結果值以無條件捨去方式取至固定小數位
            }
            else if (kind == 50021)//借券賣出金額(借券追蹤)
            {
                // A tse of exactly 1 selects the TSE rate. Every other value, including 0, uses
                // the OTC rate.
                r = tse == 1 ? Portfolio.CREDIT_RATE_TSE : Portfolio.CREDIT_RATE_OTC;//借券費率
                result = data * r;
                // The amount is rounded down to whole thousands, so 123456 becomes 123000.
                result = Math.Floor(result / 1000) * 1000;//結果以無條件捨去取至千位
            }
            else if (kind == 50026)//融券保證金
            {
                r = Portfolio.DEBIT_RATE;
                result = data * r;
                // The amount is rounded up to whole hundreds, so 12301 becomes 12400 and 12300
                // stays 12300.
                result = Math.Ceiling(result / 100) * 100;//結果值以無條件進位方式取至「百」位
            }
            else if (kind == 50031)//借券費率
            {
                r = Portfolio.CREDIT_INTEREST;

                // Interest is computed only when both dates are positive; otherwise it returns 0.
                // No method in this class requests kind 50031 or 50036, and each call here passes
                // 0 for both dates.
                if ((bDate > 0) && (eDate > 0))
                {
                    var bdt = DJDateInfo.GetDate(bDate.ToString());
                    var edt = DJDateInfo.GetDate(eDate.ToString()) - bdt;
                    // The difference between the two converted dates is scaled by the annual rate
                    // over 365, then rounded half away from zero to PRECISION places.
                    result = Math.Round(data * edt * (r / 365), ALNOLIXPortfolioStock.PRECISION, MidpointRounding.AwayFromZero);
                }
            }
            else if (kind == 50036)//融券利息
            {
                r = Portfolio.DEBIT_INTEREST;

                if ((bDate > 0) && (eDate > 0))
                {
                    var bdt = DJDateInfo.GetDate(bDate.ToString());
                    var edt = DJDateInfo.GetDate(eDate.ToString()) - bdt;
                    // This uses the same period formula as kind 50031, but with the DEBIT_INTEREST
                    // rate.
                    result = Math.Round(data * edt * (r / 365), ALNOLIXPortfolioStock.PRECISION, MidpointRounding.AwayFromZero); //四捨五入
                }
            }
            else if (kind == 50012)//融券費用
            {
                r = Portfolio.DEBIT_FEE;
                // The charge rounds down at the PRECISION_MV scale, in the same way as the tax.
                result = Math.Floor(data * r * ALNOLIXPortfolioStock.PRECISION_MV) / ALNOLIXPortfolioStock.PRECISION_MV; //結果值以無條件捨去方式取至固定小數位
            }

            return result;
        }
    }
}

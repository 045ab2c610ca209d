/*
 * Keeps an in-memory stock book keyed by trade id. It holds fills, the statements built from them,
 * offset records that pair a closing quantity against open lots with its profit, the open lots
 * split by order type and side, and a snapshot of the lots carried in from the prior day. Fills
 * enter through SetMatch or SetMatchs: SetStatement turns each fill into statements and then
 * either opens a lot with AddPosition or consumes lots with OffsetPosition, and
 * SetDayTrade1/SetDayTrade2 then pair same-day opposite lots. SetPositions must load the carried
 * lots before any fills are replayed, because SetMatchs and SetStatementRedo rebuild today's lots
 * from that snapshot. SetConfigNode and GetRow move the whole state to and from one XML shape,
 * SetExpenseArgs overrides the fee fields, and the Test methods replay pipe-delimited files and
 * print mismatches to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    /// <summary>
    /// ALNOLIXPortfolio
    /// </summary>
    public class ALNOLIXPortfolioStock
    {
        /// <summary>
        /// 費用-費率
        /// </summary>
        public decimal FEE = (decimal)0.001425;
        /// <summary>
        /// 費用-費率最小收
        /// </summary>
        public decimal FEE_VALUE_MIN = 20;
        /// <summary>
        /// 費用-證交稅
        /// </summary>
        public Dictionary<string, decimal> TAXS = new Dictionary<string, decimal>()
        {
            { "1_1" , 0.001m },
            { "1_2" , 0.001m },
            { "1_3" , 0.001m },
            { "1_6" , 0.001m },
            { "1_7" , 0.001m },
            { "27" , 0.001m },
            { "1" , 0.003m },
            { string.Empty , 0.003m },
        };
        /// <summary>
        /// 費用-借券手續費
        /// </summary>
        public decimal DEBIT_FEE = (decimal)0.0008;
        /// <summary>
        /// 費用-信用收益率
        /// </summary>
        public decimal CREDIT_INTEREST = (decimal)0.06;
        /// <summary>
        /// 費用-借券費率/日
        /// </summary>
        public decimal DEBIT_INTEREST = (decimal)0.002;
        /// <summary>
        /// 費用-融資利率(上市)
        /// </summary>
        public decimal CREDIT_RATE_TSE = (decimal)0.6;
        /// <summary>
        /// 費用-融資利率(上櫃)
        /// </summary>
        public decimal CREDIT_RATE_OTC = (decimal)0.5;
        /// <summary>
        /// 費用-融券利率
        /// </summary>
        public decimal DEBIT_RATE = (decimal)0.9;

        /// <summary>
        /// 精度
        /// </summary>
        public static int PRECISION = 0;
        /// <summary>
        /// 精度倍數
        /// </summary>
        public static decimal PRECISION_MV = (decimal)Math.Pow(10, PRECISION);

        /// <summary>
        /// Raw expense-argument text exactly as last passed to SetExpenseArgs. GetRow writes it
        /// back verbatim, so SetConfigNode can later re-apply the same fee overrides from it.
        /// </summary>
        private string m_expenseArgs = string.Empty;
        /// <summary>
        /// Fills keyed by trade id. SetMatch sends order types 0 and 16 to m_match1s and every
        /// other order type to m_match2s. SetStatementRedo replays one of the two dictionaries for
        /// a single trade id when it rebuilds that id's book.
        /// </summary>
        private Dictionary<string, ALNOLIXStockMatchsInfo> m_match1s = new Dictionary<string, ALNOLIXStockMatchsInfo>();
        private Dictionary<string, ALNOLIXStockMatchsInfo> m_match2s = new Dictionary<string, ALNOLIXStockMatchsInfo>();
        /// <summary>
        /// Statements keyed by trade id. AddStatement puts a statement with DayTradeType 1 into
        /// m_statement1s and any other value into m_statement2s; GetStatements merges both, the
        /// first dictionary first.
        /// </summary>
        private Dictionary<string, ALNOLIXStockStatementsInfo> m_statement1s = new Dictionary<string, ALNOLIXStockStatementsInfo>();
        private Dictionary<string, ALNOLIXStockStatementsInfo> m_statement2s = new Dictionary<string, ALNOLIXStockStatementsInfo>();
        /// <summary>
        /// Offset records keyed by trade id, split by the DayTradeType that OffsetPosition copies
        /// from the consumed lot. GetProfit sums their Profit, and GetOffsetStatements looks them
        /// up by the row key of a statement.
        /// </summary>
        private Dictionary<string, ALNOLIXStockOffsetStatementsInfo> m_offsetStatement1s = new Dictionary<string, ALNOLIXStockOffsetStatementsInfo>();
        private Dictionary<string, ALNOLIXStockOffsetStatementsInfo> m_offsetStatement2s = new Dictionary<string, ALNOLIXStockOffsetStatementsInfo>();
        /// <summary>
        /// Carried-in lots per bucket. Only SetPositions, SetConfigNode and Clear(1) write these
        /// dictionaries, and OffsetPosition never consumes from them. SetMatchs and
        /// SetStatementRedo re-add Clone() results of these lots to reset today's lots.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0B_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        /// <summary>
        /// Today's open lots, consumed in place by OffsetPosition. 0B holds order-type-0 lots whose
        /// BS is "B", and 0S holds every other order-type-0 lot. 1B receives every order-type-1 lot
        /// and 2S every order-type-2 lot, whatever their BS says (see FindPositions).
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0S_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0S = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions1B_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions1B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions2S_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions2S = new Dictionary<string, ALNOLIXStockPositionsInfo>();

        /// <summary>
        /// 各項配置的資料結構
        /// </summary>
        /// <param name="node"></param>
        public void SetConfigNode(XmlNode node)
        {
            // GetRow writes the same id literal, so the two must be changed together or the
            // expense arguments stop round-tripping. The node passed in is expected to be the
            // Configs element that GetRow emits, with Config elements as its direct children.
            string id_expenseArgs = "expnseArgs";
            XmlNode dataNode = node.SelectSingleNode("Config[@id='" + id_expenseArgs + "']/Data");
            // When no Data element exists, an empty string is still passed on. That replaces
            // m_expenseArgs, while the fee fields change only if DJXmlConfig yields Row nodes from
            // it.
            string storeXml = dataNode != null ? dataNode.OuterXml : string.Empty;
            this.SetExpenseArgs(storeXml);

            string id_match1 = "match1";
            // Each Key child becomes one entry under its id, and a repeated id keeps the last one
            // read. The dictionaries are not emptied first, so entries whose keys are absent from
            // the XML survive from earlier state; call Clear(1) first for an exact restore.
            XmlNodeList nodeListMatch1 = node.SelectNodes("Config[@id='" + id_match1 + "']/Key");
            for (int i = 0; i < nodeListMatch1.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListMatch1[i], "id", string.Empty);
                this.m_match1s[key] = ALNOLIXStockMatchsInfo.Create(nodeListMatch1[i]);
            }

            string id_match2 = "match2";
            XmlNodeList nodeListMatch2 = node.SelectNodes("Config[@id='" + id_match2 + "']/Key");
            for (int i = 0; i < nodeListMatch2.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListMatch2[i], "id", string.Empty);
                this.m_match2s[key] = ALNOLIXStockMatchsInfo.Create(nodeListMatch2[i]);
            }

            string id_statement1 = "statement1";
            XmlNodeList nodeListStatement1 = node.SelectNodes("Config[@id='" + id_statement1 + "']/Key");
            for (int i = 0; i < nodeListStatement1.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListStatement1[i], "id", string.Empty);
                // Statement entries get this instance passed to Create, unlike the match, offset
                // and position entries, which are built from the XML node alone.
                this.m_statement1s[key] = ALNOLIXStockStatementsInfo.Create(this, nodeListStatement1[i]);
            }

            string id_statement2 = "statement2";
            XmlNodeList nodeListStatement2 = node.SelectNodes("Config[@id='" + id_statement2 + "']/Key");
            for (int i = 0; i < nodeListStatement2.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListStatement2[i], "id", string.Empty);
                this.m_statement2s[key] = ALNOLIXStockStatementsInfo.Create(this, nodeListStatement2[i]);
            }

            string id_offsetStatement1 = "offsetStatement1";
            XmlNodeList nodeListOffsetStatement1 = node.SelectNodes("Config[@id='" + id_offsetStatement1 + "']/Key");
            for (int i = 0; i < nodeListOffsetStatement1.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListOffsetStatement1[i], "id", string.Empty);
                this.m_offsetStatement1s[key] = ALNOLIXStockOffsetStatementsInfo.Create(nodeListOffsetStatement1[i]);
            }

            string id_offsetStatement2 = "offsetStatement2";
            XmlNodeList nodeListOffsetStatement2 = node.SelectNodes("Config[@id='" + id_offsetStatement2 + "']/Key");
            for (int i = 0; i < nodeListOffsetStatement2.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListOffsetStatement2[i], "id", string.Empty);
                this.m_offsetStatement2s[key] = ALNOLIXStockOffsetStatementsInfo.Create(nodeListOffsetStatement2[i]);
            }

            // The carried-in and today's lots are restored directly into the bucket named by the
            // Config id. They do not pass through SetPositions, so bucketing follows the XML and
            // not each lot's OrderType and BS.
            string id_positions0B_yesterday = "positions0B_yesterday";
            XmlNodeList nodeListPositions0B_yesterday = node.SelectNodes("Config[@id='" + id_positions0B_yesterday + "']/Key");
            for (int i = 0; i < nodeListPositions0B_yesterday.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions0B_yesterday[i], "id", string.Empty);
                this.m_positions0B_yesterday[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions0B_yesterday[i]);
            }

            string id_positions0B = "positions0B";
            XmlNodeList nodeListPositions0B = node.SelectNodes("Config[@id='" + id_positions0B + "']/Key");
            for (int i = 0; i < nodeListPositions0B.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions0B[i], "id", string.Empty);
                this.m_positions0B[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions0B[i]);
            }

            string id_positions0S_yesterday = "positions0S_yesterday";
            XmlNodeList nodeListPositions0S_yesterday = node.SelectNodes("Config[@id='" + id_positions0S_yesterday + "']/Key");
            for (int i = 0; i < nodeListPositions0S_yesterday.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions0S_yesterday[i], "id", string.Empty);
                this.m_positions0S_yesterday[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions0S_yesterday[i]);
            }

            string id_positions0S = "positions0S";
            XmlNodeList nodeListPositions0S = node.SelectNodes("Config[@id='" + id_positions0S + "']/Key");
            for (int i = 0; i < nodeListPositions0S.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions0S[i], "id", string.Empty);
                this.m_positions0S[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions0S[i]);
            }

            string id_positions1B_yesterday = "positions1B_yesterday";
            XmlNodeList nodeListPositions1B_yesterday = node.SelectNodes("Config[@id='" + id_positions1B_yesterday + "']/Key");
            for (int i = 0; i < nodeListPositions1B_yesterday.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions1B_yesterday[i], "id", string.Empty);
                this.m_positions1B_yesterday[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions1B_yesterday[i]);
            }

            string id_positions1B = "positions1B";
            XmlNodeList nodeListPositions1B = node.SelectNodes("Config[@id='" + id_positions1B + "']/Key");
            for (int i = 0; i < nodeListPositions1B.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions1B[i], "id", string.Empty);
                this.m_positions1B[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions1B[i]);
            }

            string id_positions2S_yesterday = "positions2S_yesterday";
            XmlNodeList nodeListPositions2S_yesterday = node.SelectNodes("Config[@id='" + id_positions2S_yesterday + "']/Key");
            for (int i = 0; i < nodeListPositions2S_yesterday.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions2S_yesterday[i], "id", string.Empty);
                this.m_positions2S_yesterday[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions2S_yesterday[i]);
            }

            string id_positions2S = "positions2S";
            XmlNodeList nodeListPositions2S = node.SelectNodes("Config[@id='" + id_positions2S + "']/Key");
            for (int i = 0; i < nodeListPositions2S.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodeListPositions2S[i], "id", string.Empty);
                this.m_positions2S[key] = ALNOLIXStockPositionsInfo.Create(nodeListPositions2S[i]);
            }
        }

        /// <summary>
        /// 各項配置的資料結構(Row)
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            // Emits one Configs root holding one Config element per dictionary, in the same fixed
            // order that SetConfigNode reads. Each entry becomes a Key element wrapping the
            // value's own GetRow output. Ids and keys are inserted without escaping inside
            // single-quoted attributes, so a round trip needs keys free of quotes, '<' and '&'. An
            // empty dictionary still writes an empty Config element, which SetConfigNode reads
            // back as no keys.
            sb.Append("<Configs>");

            string id_expenseArgs = "expnseArgs";
            sb.AppendFormat("<Config id='{0}' >", id_expenseArgs);
            // The stored arguments are appended raw. The output only parses if they are an XML
            // fragment or empty, and SetConfigNode later picks out their Data element.
            sb.AppendFormat("{0}", this.m_expenseArgs);
            sb.AppendFormat("</Config>");

            string id_match1 = "match1";
            sb.AppendFormat("<Config id='{0}' >", id_match1);
            // Dictionary enumeration supplies the order of the Key elements; SetConfigNode
            // rebuilds by key, so this order does not affect the restored state.
            foreach (KeyValuePair<string, ALNOLIXStockMatchsInfo> pair in this.m_match1s)
            {
                string key = pair.Key;
                ALNOLIXStockMatchsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_match2 = "match2";
            sb.AppendFormat("<Config id='{0}' >", id_match2);
            foreach (KeyValuePair<string, ALNOLIXStockMatchsInfo> pair in this.m_match2s)
            {
                string key = pair.Key;
                ALNOLIXStockMatchsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_statement1 = "statement1";
            sb.AppendFormat("<Config id='{0}' >", id_statement1);
            foreach (KeyValuePair<string, ALNOLIXStockStatementsInfo> pair in this.m_statement1s)
            {
                string key = pair.Key;
                ALNOLIXStockStatementsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_statement2 = "statement2";
            sb.AppendFormat("<Config id='{0}' >", id_statement2);
            foreach (KeyValuePair<string, ALNOLIXStockStatementsInfo> pair in this.m_statement2s)
            {
                string key = pair.Key;
                ALNOLIXStockStatementsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_offsetStatement1 = "offsetStatement1";
            sb.AppendFormat("<Config id='{0}' >", id_offsetStatement1);
            foreach (KeyValuePair<string, ALNOLIXStockOffsetStatementsInfo> pair in this.m_offsetStatement1s)
            {
                string key = pair.Key;
                ALNOLIXStockOffsetStatementsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_offsetStatement2 = "offsetStatement2";
            sb.AppendFormat("<Config id='{0}' >", id_offsetStatement2);
            foreach (KeyValuePair<string, ALNOLIXStockOffsetStatementsInfo> pair in this.m_offsetStatement2s)
            {
                string key = pair.Key;
                ALNOLIXStockOffsetStatementsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions0B_yesterday = "positions0B_yesterday";
            sb.AppendFormat("<Config id='{0}' >", id_positions0B_yesterday);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions0B_yesterday)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions0B = "positions0B";
            sb.AppendFormat("<Config id='{0}' >", id_positions0B);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions0B)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions0S_yesterday = "positions0S_yesterday";
            sb.AppendFormat("<Config id='{0}' >", id_positions0S_yesterday);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions0S_yesterday)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions0S = "positions0S";
            sb.AppendFormat("<Config id='{0}' >", id_positions0S);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions0S)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions1B_yesterday = "positions1B_yesterday";
            sb.AppendFormat("<Config id='{0}' >", id_positions1B_yesterday);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions1B_yesterday)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions1B = "positions1B";
            sb.AppendFormat("<Config id='{0}' >", id_positions1B);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions1B)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions2S_yesterday = "positions2S_yesterday";
            sb.AppendFormat("<Config id='{0}' >", id_positions2S_yesterday);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions2S_yesterday)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string id_positions2S = "positions2S";
            sb.AppendFormat("<Config id='{0}' >", id_positions2S);
            foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in this.m_positions2S)
            {
                string key = pair.Key;
                ALNOLIXStockPositionsInfo value = pair.Value;
                sb.AppendFormat("<Key id='{0}' >", key);
                value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            sb.Append("</Configs>");
        }

        /// <summary>
        /// 參數費用計算
        /// </summary>
        /// <param name="data"></param>
        public void SetExpenseArgs(string data)
        {
            // The raw text is stored before any parsing, so GetRow reproduces the input even when
            // it contains no usable rows.
            this.m_expenseArgs = data;
            DJXmlConfig conf = new DJXmlConfig();
            conf.SetConfigStr(data,null);
            // When DJXmlConfig yields no ConfNode, the fee fields keep their current values and
            // only the raw text has changed.
            if (conf.ConfNode != null)
            {
                // The Data lookup searches the whole document and only acts as a gate. Once any
                // Data element exists, the Row search below also spans the whole document, so Row
                // elements outside Data count too.
                XmlNode dataNode = conf.ConfNode.SelectSingleNode("//Data");
                if (dataNode != null)
                {
                    XmlNodeList rowNodeList = conf.ConfNode.SelectNodes("//Row");
                    foreach (XmlNode rowNode in rowNodeList)
                    {
                        // Each row's id picks the field it overrides. Ids that match no case are
                        // ignored, and a later row with the same id overrides an earlier one. For
                        // example, a FEE row with value 0.001 and a blank min sets FEE to 0.001
                        // and keeps FEE_VALUE_MIN at its current value, 20 by default.
                        string id = FenroDex.GetDataValue(rowNode, "id", string.Empty);
                        string key = FenroDex.GetDataValue(rowNode, "key", string.Empty);
                        string value = FenroDex.GetDataValue(rowNode, "value", string.Empty);
                        string min = FenroDex.GetDataValue(rowNode, "min", string.Empty);
                        switch (id)
                        {
                            case "FEE":// 手續費
                                // A blank value leaves the field untouched rather than zeroing it.
                                // The same guard appears in every case below.
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.FEE = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                if (!string.IsNullOrEmpty(min))
                                {
                                    this.FEE_VALUE_MIN = FenroDex.GetDataValueDecimal(min, "0");
                                }
                                break;
                            // The row's key selects the TAXS entry. A key not yet present adds a
                            // new entry, and built-in entries keep their rates unless some row
                            // names them.
                            case "TAX":// 證交稅
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.TAXS[key] = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;
                            case "DEBIT_FEE":// 借券手續費
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.DEBIT_FEE = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;
                            case "CREDIT_INTEREST":// 信用收益率
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.CREDIT_INTEREST = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;
                            case "DEBIT_INTEREST":// 借券費率/日
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.DEBIT_INTEREST = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;
                            case "CREDIT_RATE_TSE":// 融資利率(上市)
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.CREDIT_RATE_TSE = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;
                            case "CREDIT_RATE_OTC":// 融資利率(上櫃)
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.CREDIT_RATE_OTC = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;
                            case "DEBIT_RATE":// 融券利率
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.DEBIT_RATE = FenroDex.GetDataValueDecimal(value, "0");
                                }
                                break;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        /// <param name="yesterday"></param>
        public void Clear(int yesterday)
        {
            // Wipes today's fills, statements, offset records and lots. The carried-in snapshot is
            // also wiped only when yesterday is exactly 1; any other value keeps it. That is what
            // lets SetMatchs call Clear(0) and then rebuild today's lots from the snapshot. Fee
            // fields and m_expenseArgs are untouched.
            this.m_match1s.Clear();
            this.m_match2s.Clear();
            this.m_statement1s.Clear();
            this.m_statement2s.Clear();
            this.m_offsetStatement1s.Clear();
            this.m_offsetStatement2s.Clear();
            this.m_positions0B.Clear();
            this.m_positions0S.Clear();
            this.m_positions1B.Clear();
            this.m_positions2S.Clear();
            if (yesterday == 1)
            {
                this.m_positions0B_yesterday.Clear();
                this.m_positions0S_yesterday.Clear();
                this.m_positions1B_yesterday.Clear();
                this.m_positions2S_yesterday.Clear();
            }
        }
        /// <summary>
        /// 清算
        /// </summary>
        public void Clearing()
        {
            // GetPositions with kind 0 returns one Clone() result per open lot. Its key includes
            // the lot's own key, so lots are not merged, and lots at zero or negative quantity are
            // left out. Each clone runs Clearing(), and SetPositions with 1 then makes the results
            // both the new snapshot and today's set, replacing both wholesale.
            List<ALNOLIXObjectStockPosition> positions = this.GetPositions(0, string.Empty).Values.ToList();
            foreach (ALNOLIXObjectStockPosition position in positions)
            {
                position.Clearing();
            }
            this.SetPositions(positions, 1);

            // Lots are not cleared here because SetPositions has already replaced them. Matches,
            // statements and offset records start empty for the next cycle.
            this.m_match1s.Clear();
            this.m_match2s.Clear();
            this.m_statement1s.Clear();
            this.m_statement2s.Clear();
            this.m_offsetStatement1s.Clear();
            this.m_offsetStatement2s.Clear();
        }
        /// <summary>
        /// 設定庫存
        /// </summary>
        /// <param name="positions"></param>
        /// <param name="addToday"></param>
        public void SetPositions(List<ALNOLIXObjectStockPosition> positions, int addToday)
        {
            // Everything is built into fresh dictionaries and swapped in at the end. Earlier
            // contents are dropped, not merged, and a list that is partly processed never leaves
            // the fields half-updated.
            Dictionary<string, ALNOLIXStockPositionsInfo> positions0B_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions0S_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions1B_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions2S_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions0B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions0S = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions1B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions2S = new Dictionary<string, ALNOLIXStockPositionsInfo>();

            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = null;
            Dictionary<string, ALNOLIXStockPositionsInfo> positions_today = null;
            foreach (ALNOLIXObjectStockPosition pos in positions)
            {
                int orderType = pos.OrderType;
                string bs = pos.BS;
                string tradeId = pos.TradeId;
                positions_today = null;
                // Order type 0 splits on BS equal to "B" exactly, and any other BS text, lowercase
                // included, lands on the sell side. Types 1 and 2 ignore BS, matching
                // FindPositions.
                if (orderType == 0)
                {
                    if (bs == "B")
                    {
                        _positions = positions0B_yesterday;
                        positions_today = positions0B;
                    }
                    else
                    {
                        _positions = positions0S_yesterday;
                        positions_today = positions0S;
                    }
                }
                else if (orderType == 1)
                {
                    _positions = positions1B_yesterday;
                    positions_today = positions1B;
                }
                else if (orderType == 2)
                {
                    _positions = positions2S_yesterday;
                    positions_today = positions2S;
                }

                if (_positions != null)
                {
                    // Lots with the same trade id share one ALNOLIXStockPositionsInfo, created on
                    // first sight.
                    if (!_positions.ContainsKey(tradeId))
                    {
                        _positions[tradeId] = new ALNOLIXStockPositionsInfo();
                    }
                    // The snapshot and today's set each receive their own Clone() call rather than
                    // one shared object.
                    _positions[tradeId].Add(pos.Clone());
                }

                if (addToday == 1)
                {
                    if (positions_today != null)
                    {
                        if (!positions_today.ContainsKey(tradeId))
                        {
                            positions_today[tradeId] = new ALNOLIXStockPositionsInfo();
                        }
                        positions_today[tradeId].Add(pos.Clone());
                    }
                }
            }
            this.m_positions0B_yesterday = positions0B_yesterday;
            this.m_positions0S_yesterday = positions0S_yesterday;
            this.m_positions1B_yesterday = positions1B_yesterday;
            this.m_positions2S_yesterday = positions2S_yesterday;
            // When addToday is not 1, today's dictionaries are left as they were. The new snapshot
            // then takes effect only once SetMatchs or SetStatementRedo rebuilds today's lots from
            // it.
            if (addToday == 1)
            {
                this.m_positions0B = positions0B;
                this.m_positions0S = positions0S;
                this.m_positions1B = positions1B;
                this.m_positions2S = positions2S;
            }
        }
        /// <summary>
        /// 設定成交
        /// </summary>
        /// <param name="match"></param>
        /// <param name="doDayTrade">處理當沖</param>
        /// <returns>-1:失敗,0:未處理,1:已處理</returns>
        public int SetMatch(ALNOLIXObjectStockMatch match, int doDayTrade)
        {
            // Routes one fill and books it. The return is 0 when the match store's Add reports 0,
            // -1 when the booking step fails, and 1 otherwise.
            int result = 0;

            string rowKey = match.RowKey;
            string tradeId = match.TradeId;
            int orderType = match.OrderType;
            // Order types 0 and 16 map to type 1 and everything else to type 2. For example, 16
            // picks m_match1s and 2 picks m_match2s. The same split picks which group
            // SetStatementRedo rebuilds.
            int type = (orderType == 0 || orderType == 16) ? 1 : 2;
            Dictionary<string, ALNOLIXStockMatchsInfo> _match = type == 1 ? this.m_match1s : this.m_match2s;
            if (!_match.ContainsKey(tradeId))
            {
                _match[tradeId] = new ALNOLIXStockMatchsInfo();
            }
            // Add's result decides the path. With -1 the whole trade id for this type is rebuilt
            // by SetStatementRedo from every stored fill; with a positive value only this fill is
            // booked by SetStatement. Either way only -1 stays -1. A booking that returns 0, such
            // as an order-type-1 sell, still reports 1.
            int ret = _match[tradeId].Add(match);
            if (ret == 0)
            {
                result = 0;
            }
            else if (ret == -1)
            {
                ret = this.SetStatementRedo(tradeId, type, 1);
                result = (ret == -1) ? -1 : 1;
            }
            else if (ret > 0)
            {
                ret = this.SetStatement(match, 1);
                result = (ret == -1) ? -1 : 1;
            }
            return result;
        }
        /// <summary>
        /// 設定所有成交
        /// </summary>
        /// <param name="matchs"></param>
        /// <returns></returns>
        public int SetMatchs(List<ALNOLIXObjectStockMatch> matchs)
        {
            // Rebuilds today's book from the snapshot plus the whole fill list. The result stays 1
            // unless some SetMatch returns 0 or -1.
            int result = 1;

            // Clear(0) keeps the snapshot, which the loop below copies back into today's lots.
            this.Clear(0);

            int tdate = 0;
            // The two arrays are read pairwise, giving the buckets 0B, 0S, 1B and 2S. AddPosition
            // re-buckets each copy by its own OrderType and BS.
            int[] orderTypes = new int[] { 0, 0, 1, 2 };
            string[] bss = new string[] { "B", "S", "B", "S" };
            for (int i = 0; i < orderTypes.Length; i++)
            {
                int orderType = orderTypes[i];
                string bs = bss[i];
                Dictionary<string, ALNOLIXStockPositionsInfo> positions = this.FindPositionsYesterday(orderType, bs);
                foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in positions)
                {
                    ALNOLIXStockPositionsInfo positionInfo = pair.Value;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> positionPair in positionInfo.Positions)
                    {
                        ALNOLIXObjectStockPosition position = positionPair.Value;
                        // Clone() results are added rather than the snapshot's own entries, so the
                        // offsets that follow work on today's copies.
                        this.AddPosition(position.Clone());
                    }
                }
            }
            
            Dictionary<string,string> dayTradeIds = new Dictionary<string, string>();

            // Sort reorders the caller's list in place, using the match type's own comparison.
            // Fills are booked in this order, which decides which lots each closing fill consumes.
            matchs.Sort();
            foreach (ALNOLIXObjectStockMatch match in matchs)
            {
                string tradeId = match.TradeId;
                // The dictionary serves as a set of trade ids touched by this batch, with each
                // value equal to its key.
                dayTradeIds[tradeId] = tradeId;
                // After the loop, tdate holds the TDate of the last fill in sorted order, and the
                // final day-trade pass uses that one date for every trade id. An empty list leaves
                // tdate at 0 and runs no pass.
                tdate = match.TDate;
                int ok = this.SetMatch(match, 1);
                // A later success does not restore the result. For outcomes 1, 0, 1, -1, 1 the
                // method returns -1, and for 1, -1, 0 it returns 0.
                result = (ok < 1) ? ok : result;
            }

            // One more pairing pass runs per touched trade id after every fill is booked, on top
            // of the passes SetStatement already ran per fill. SetDayTrade1 runs before
            // SetDayTrade2.
            foreach (KeyValuePair<string, string> pair in dayTradeIds)
            {
                string tradeId = pair.Value;
                this.SetDayTrade1(tdate, tradeId);
                this.SetDayTrade2(tdate, tradeId);
            }

            return result;
        }

        /// <summary>
        /// 成交查詢
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public List<ALNOLIXObjectStockMatch> GetMatchs(string tradeId)
        {
            // A null or empty trade id returns every fill. Otherwise the fills for that id come
            // from both dictionaries, type 1 before type 2, and an unknown id gives an empty list.
            List<ALNOLIXObjectStockMatch> matchs = new List<ALNOLIXObjectStockMatch>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (this.m_match1s.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> pair in this.m_match1s[tradeId].Matchs)
                    {
                        matchs.Add(pair.Value);
                    }
                }
                if (this.m_match2s.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> pair in this.m_match2s[tradeId].Matchs)
                    {
                        matchs.Add(pair.Value);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXStockMatchsInfo> pair in this.m_match1s)
                {
                    ALNOLIXStockMatchsInfo matchInfo = pair.Value;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> pair2 in matchInfo.Matchs)
                    {
                        matchs.Add(pair2.Value);
                    }
                }
                foreach (KeyValuePair<string, ALNOLIXStockMatchsInfo> pair in this.m_match2s)
                {
                    ALNOLIXStockMatchsInfo matchInfo = pair.Value;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> pair2 in matchInfo.Matchs)
                    {
                        matchs.Add(pair2.Value);
                    }
                }
            }
            return matchs;
        }
        /// <summary>
        /// 交割查詢
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public List<ALNOLIXObjectStockStatement> GetStatements(string tradeId)
        {
            // Same selection rule as GetMatchs: null or empty means every statement, with
            // m_statement1s listed before m_statement2s.
            List<ALNOLIXObjectStockStatement> statements = new List<ALNOLIXObjectStockStatement>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (this.m_statement1s.ContainsKey(tradeId))
                {
                    ALNOLIXStockStatementsInfo statementInfo = this.m_statement1s[tradeId];
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> pair in statementInfo.Statements)
                    {
                        statements.Add(pair.Value);
                    }
                }
                if (this.m_statement2s.ContainsKey(tradeId))
                {
                    ALNOLIXStockStatementsInfo statementInfo = this.m_statement2s[tradeId];
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> pair in statementInfo.Statements)
                    {
                        statements.Add(pair.Value);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXStockStatementsInfo> pair in this.m_statement1s)
                {
                    ALNOLIXStockStatementsInfo statementInfo = pair.Value;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> pair2 in statementInfo.Statements)
                    {
                        statements.Add(pair2.Value);
                    }
                }
                foreach (KeyValuePair<string, ALNOLIXStockStatementsInfo> pair in this.m_statement2s)
                {
                    ALNOLIXStockStatementsInfo statementInfo = pair.Value;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> pair2 in statementInfo.Statements)
                    {
                        statements.Add(pair2.Value);
                    }
                }
            }
            return statements;

        }
        /// <summary>
        /// 交割沖銷查詢
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        public List<ALNOLIXObjectStockOffsetStatement> GetOffsetStatements(ALNOLIXObjectStockStatement statement)
        {
            // The statement's RowKey is the lookup key, the same value OffsetPosition stamps into
            // each record's StatementRowKey. Both dictionaries are searched, and a null statement
            // throws when its TradeId is read.
            List<ALNOLIXObjectStockOffsetStatement> offsetStatements = new List<ALNOLIXObjectStockOffsetStatement>();
            string tradeId = statement.TradeId;
            string statementRowKey = statement.RowKey;

            if (this.m_offsetStatement1s.ContainsKey(tradeId))
            {
                if (this.m_offsetStatement1s[tradeId].OffsetStatements.ContainsKey(statementRowKey))
                {
                    foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in this.m_offsetStatement1s[tradeId].OffsetStatements[statementRowKey])
                    {
                        offsetStatements.Add(offsetStatement);
                    }
                }
            }
            if (this.m_offsetStatement2s.ContainsKey(tradeId))
            {
                if (this.m_offsetStatement2s[tradeId].OffsetStatements.ContainsKey(statementRowKey))
                {
                    foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in this.m_offsetStatement2s[tradeId].OffsetStatements[statementRowKey])
                    {
                        offsetStatements.Add(offsetStatement);
                    }
                }
            }
            return offsetStatements;
        }
        /// <summary>
        /// 損益
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public decimal GetProfit(string tradeId)
        {
            // Sums Profit over the offset records of one trade id, or over all ids when tradeId is
            // null or empty. An id with no offsets yields 0.
            decimal totalProfit = 0;
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (this.m_offsetStatement1s.ContainsKey(tradeId))
                {
                    totalProfit += this.m_offsetStatement1s[tradeId].Profit;
                }
                if (this.m_offsetStatement2s.ContainsKey(tradeId))
                {
                    totalProfit += this.m_offsetStatement2s[tradeId].Profit;
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXStockOffsetStatementsInfo> pair in this.m_offsetStatement1s)
                {
                    totalProfit += pair.Value.Profit;
                }
                foreach (KeyValuePair<string, ALNOLIXStockOffsetStatementsInfo> pair in this.m_offsetStatement2s)
                {
                    totalProfit += pair.Value.Profit;
                }
            }
            return totalProfit;
        }
        /// <summary>
        /// 庫存查詢
        /// </summary>
        /// <param name="kind">model</param>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public Dictionary<string, ALNOLIXObjectStockPosition> GetPositions(int kind, string tradeId)
        {
            // Kind 0 yields one entry per lot, and kind 1 merges lots per trade id, order type and
            // side. Today's four buckets are read, the carried-in snapshot never. The returned
            // entries are Clone() results.
            Dictionary<string, ALNOLIXObjectStockPosition> positions = new Dictionary<string, ALNOLIXObjectStockPosition>();
            Dictionary<string, ALNOLIXStockPositionsInfo>[] posDatas = new Dictionary<string, ALNOLIXStockPositionsInfo>[]
                {this.m_positions0B, this.m_positions0S, this.m_positions1B, this.m_positions2S};
            foreach (Dictionary<string, ALNOLIXStockPositionsInfo> positionDatas in posDatas)
            {
                foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> pair in positionDatas)
                {
                    string tradeIdKey = pair.Key;
                    Dictionary<string, ALNOLIXObjectStockPosition> positionInfos = pair.Value.Positions;
                    // A non-empty tradeId filters on the dictionary key; an empty one keeps every
                    // trade id.
                    if (!string.IsNullOrEmpty(tradeId) && tradeId != tradeIdKey)
                        continue;
                    decimal tmpQty = decimal.Zero;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> info_pair in positionInfos)
                    {
                        string info_key = info_pair.Key;
                        ALNOLIXObjectStockPosition info = info_pair.Value;
                        string key = string.Empty;
                        tmpQty += info.Qty;
                        // Lots at zero or negative quantity are left out, so exhausted lots that
                        // are still stored do not show.
                        if (info.Qty <= 0M)
                        {
                            continue;
                        }
                        if (kind == 0)
                        {
                            // Kind 0 keys look like T_0_B_k, where k is the lot's own key inside
                            // its info. Kind 1 keys look like T_1_B, the form the Test methods
                            // build to compare. Any other kind leaves the key empty, so every lot
                            // folds into a single entry.
                            key = string.Format("{0}_{1}_{2}_{3}", tradeIdKey, info.OrderType, info.BS, info_key);
                        }
                        else if (kind == 1)
                        {
                            key = string.Format("{0}_{1}_{2}", info.TradeId, info.OrderType, info.BS);
                        }
                        // Merged entries sum Qty and E50081 and take Price 0, because the lots may
                        // differ in price; other fields keep the first lot's values. For example,
                        // lots of 1000 and 2000 give one entry with Qty 3000 and Price 0. The
                        // entry summed into is the stored Clone() result, not a book lot.
                        if (positions.ContainsKey(key))
                        {
                            ALNOLIXObjectStockPosition _info = positions[key];
                            _info.Price = 0;
                            _info.Qty += info.Qty;
                            _info.E50081 += info.E50081;
                        }
                        else
                        {
                            positions[key] = info.Clone();
                        }
                    }
                }
            }
            return positions;
        }

        /// <summary>
        /// 取得庫存
        /// </summary>
        /// <param name="orderType"></param>
        /// <param name="bs"></param>
        /// <returns></returns>
        private Dictionary<string, ALNOLIXStockPositionsInfo> FindPositions(int orderType, string bs)
        {
            // Maps an order type and side to today's bucket. Type 0 splits on BS being "B", types
            // 1 and 2 ignore BS, and any other type gives null. AddPosition, CheckOffsetPosition
            // and the statement overload of OffsetPosition handle null; SetDayTrade1/2 and
            // SetStatementRedo pass fixed types and use the result without a null test.
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = null;
            if (orderType == 0)
            {
                if (bs == "B")
                {
                    _positions = this.m_positions0B;
                }
                else
                {
                    _positions = this.m_positions0S;
                }
            }
            else if (orderType == 1)
            {
                _positions = this.m_positions1B;
            }
            else if (orderType == 2)
            {
                _positions = this.m_positions2S;
            }
            return _positions;
        }

        /// <summary>
        /// 取得昨日庫存
        /// </summary>
        /// <param name="orderType"></param>
        /// <param name="bs"></param>
        /// <returns></returns>
        private Dictionary<string, ALNOLIXStockPositionsInfo> FindPositionsYesterday(int orderType, string bs)
        {
            // The same mapping as FindPositions, but over the carried-in snapshot. It is used only
            // to read lots that are then re-added as clones.
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = null;
            if (orderType == 0)
            {
                if (bs == "B")
                {
                    _positions = this.m_positions0B_yesterday;
                }
                else
                {
                    _positions = this.m_positions0S_yesterday;
                }
            }
            else if (orderType == 1)
            {
                _positions = this.m_positions1B_yesterday;
            }
            else if (orderType == 2)
            {
                _positions = this.m_positions2S_yesterday;
            }
            return _positions;
        }

        /// <summary>
        /// 新增庫存
        /// </summary>
        /// <param name="position"></param>
        private void AddPosition(ALNOLIXObjectStockPosition position)
        {
            // Files the lot under its own OrderType and BS. When FindPositions yields null the lot
            // is not stored at all.
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = this.FindPositions(position.OrderType, position.BS);
            if (_positions != null)
            {
                string tradeId = position.TradeId;
                if (!_positions.ContainsKey(tradeId))
                {
                    _positions[tradeId] = new ALNOLIXStockPositionsInfo();
                }
                _positions[tradeId].Add(position);
            }
        }

        /// <summary>
        /// 新增交割
        /// </summary>
        /// <param name="statement"></param>
        private void AddStatement(ALNOLIXObjectStockStatement statement)
        {
            // The dictionary follows the statement's DayTradeType, not the fill type SetMatch used
            // to pick a match dictionary.
            Dictionary<string, ALNOLIXStockStatementsInfo> _statements = null;
            string tradeId = statement.TradeId;
            if (statement.DayTradeType == 1)
            {
                _statements = this.m_statement1s;
            }
            else
            {
                _statements = this.m_statement2s;
            }
            if (!_statements.ContainsKey(tradeId))
            {
                _statements[tradeId] = new ALNOLIXStockStatementsInfo();
            }
            _statements[tradeId].Add(statement);
        }

        /// <summary>
        /// 新增交割沖銷
        /// </summary>
        /// <param name="offsetStatement"></param>
        private void AddOffsetStatement(ALNOLIXObjectStockOffsetStatement offsetStatement)
        {
            // The record's DayTradeType, copied from the consumed lot, picks m_offsetStatement1s
            // or m_offsetStatement2s.
            Dictionary<string, ALNOLIXStockOffsetStatementsInfo> _offsetStatements = null;
            string tradeId = offsetStatement.TradeId;
            if (offsetStatement.DayTradeType == 1)
            {
                _offsetStatements = this.m_offsetStatement1s;
            }
            else
            {
                _offsetStatements = this.m_offsetStatement2s;
            }
            if (!_offsetStatements.ContainsKey(tradeId))
            {
                _offsetStatements[tradeId] = new ALNOLIXStockOffsetStatementsInfo();
            }
            _offsetStatements[tradeId].Add(offsetStatement);
        }

        /// <summary>
        /// 檢查沖銷
        /// </summary>
        /// <param name="direction">0:前日部位,1:今日部位,2:昨今日部位</param>
        /// <param name="tdate"></param>
        /// <param name="tradeId"></param>
        /// <param name="orderType"></param>
        /// <param name="bs">沖銷方向(B買庫存/S賣庫存)</param>
        /// <param name="qty"></param>
        /// <returns></returns>
        private decimal CheckOffsetPosition(int direction, int tdate, string tradeId, int orderType, string bs, decimal qty)
        {
            // Dry run that changes nothing. It returns how much of qty the chosen lots could not
            // cover. For example, asking 3000 against earlier lots totalling 2000 returns 1000. A
            // missing bucket or trade id, or an unknown direction, returns qty unchanged.
            decimal result = qty;
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = this.FindPositions(orderType, bs);
            if (_positions != null)
            {
                if (_positions.ContainsKey(tradeId))
                {
                    ALNOLIXStockPositionsInfo positionInfo = _positions[tradeId];
                    decimal offsetPosition = 0;
                    // Direction 0 counts lots dated before tdate and direction 1 counts lots dated
                    // on it, so lots dated after tdate count for neither. Direction 2 takes
                    // everything.
                    if (direction == 0)
                    {
                        foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionInfo.Positions)
                        {
                            ALNOLIXObjectStockPosition position = pair.Value;
                            if (position.TDate < tdate)
                            {
                                offsetPosition += position.Qty;
                            }
                        }
                    }
                    else if (direction == 1)
                    {
                        foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionInfo.Positions)
                        {
                            ALNOLIXObjectStockPosition position = pair.Value;
                            if (position.TDate == tdate)
                            {
                                offsetPosition += position.Qty;
                            }
                        }
                    }
                    else if (direction == 2)
                    {
                        // Direction 2 reads the info's running Qty, which DelSumQty keeps in step,
                        // instead of summing the lots.
                        offsetPosition = positionInfo.Qty;
                    }
                    // Min keeps the result from going below zero when the lots exceed the request.
                    decimal offsetByPosition = Math.Min(offsetPosition, result);
                    result -= offsetByPosition;
                }
            }
            return result;
        }

        /// <summary>
        /// 沖銷
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="orderType"></param>
        /// <param name="bs"></param>
        /// <param name="statementMaster">今買或今賣交割資訊</param>
        /// <returns>未沖銷數量</returns>
        private decimal OffsetPosition(int direction, string tradeId, int orderType, string bs, ALNOLIXObjectStockStatement statementMaster)
        {
            // Consumes lots from the given bucket to cover a closing statement. Each slice writes
            // an offset record with cost and profit, and the method returns the quantity left
            // uncovered. Lots are taken in the order the dictionary enumerates them. When a
            // remainder is returned, the lots already consumed and the records already written
            // stay in place; callers only hold back the statement.
            int tdateMaster = statementMaster.TDate;
            decimal qtyMaster = statementMaster.Qty;
            decimal netMaster = statementMaster.E50050;
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = this.FindPositions(orderType, bs);
            if (_positions != null)
            {
                if (_positions.ContainsKey(tradeId))
                {
                    ALNOLIXStockPositionsInfo positionInfo = _positions[tradeId];
                    List<string> sequence = new List<string>();
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionInfo.Positions)
                    {
                        string sequenceKey = pair.Key;
                        ALNOLIXObjectStockPosition position = pair.Value;
                        int doOffset = 0;
                        // Eligibility mirrors CheckOffsetPosition: earlier-dated lots for 0,
                        // same-date lots for 1, all lots for 2. That way the quantities checked
                        // and the quantities consumed agree.
                        if (direction == 0 && position.TDate < tdateMaster)
                        {
                            doOffset = 1;
                        }
                        else if (direction == 1 && position.TDate == tdateMaster)
                        {
                            doOffset = 1;
                        }
                        else if (direction == 2)
                        {
                            doOffset = 1;
                        }
                        if (doOffset == 1)
                        {
                            if (position.Qty > 0)
                            {
                                // Each slice is the smaller of what the lot holds and what the
                                // statement still needs.
                                decimal qty = Math.Min(position.Qty, qtyMaster);
                                decimal qty2 = qty;

                                // The lot's E fields are reduced in proportion, rounded to
                                // PRECISION decimals, which is 0 by default, with Math.Round's
                                // to-even rule on decimals. Lot Qty 3000 with E50081 10000 and a
                                // 1000 slice gives 3333 taken and 6667 left. A full take (rate 1)
                                // takes the exact remaining value, so a consumed lot ends at zero
                                // despite earlier rounding.
                                decimal rate = (qty2 / position.Qty);
                                decimal qty_statement = rate == 1 ? position.E50021 : Math.Round(rate * position.E50021, PRECISION);
                                decimal amt_statement = rate == 1 ? position.E50026 : Math.Round(rate * position.E50026, PRECISION);
                                decimal net_statement = rate == 1 ? position.E50027 : Math.Round(rate * position.E50027, PRECISION);
                                decimal cost_statement = rate == 1 ? position.E50081 : Math.Round(rate * position.E50081, PRECISION);

                                // The shares are computed before Qty is reduced. Reversing the
                                // order would base the rate on the reduced quantity.
                                position.Qty -= qty2;
                                position.E50021 -= qty_statement;
                                position.E50026 -= amt_statement;
                                position.E50027 -= net_statement;
                                position.E50081 -= cost_statement;
                                // Exhausted lots are only queued here, because removing from a
                                // Dictionary inside its own foreach throws
                                // InvalidOperationException. They are removed after the loop.
                                if (position.Qty == 0)
                                {
                                    sequence.Add(sequenceKey);
                                }

                                // Keeps the info's running Qty, which direction 2 reads, equal to
                                // the lot changes just made.
                                positionInfo.DelSumQty(position, qty2);


                                decimal qty3 = qty;
                                // The net is split against what remains of the statement, not its
                                // original size, so the last slice absorbs all rounding. Net 100
                                // over 3000 with slices of 1000 and 2000 gives 33, then 67.
                                decimal rate2 = (qty3 / qtyMaster);
                                decimal net = rate2 == 1 ? netMaster : Math.Round(rate2 * netMaster, PRECISION);
                                
                                qtyMaster -= qty3;
                                netMaster -= net;

                                // For long lots (bs "B") the cost is the lot's cost share and the
                                // profit is the net share minus that cost. For short lots the
                                // roles swap: the net share is the cost and the profit is the
                                // lot's cost share minus it. A cost share of 50000 against a net
                                // of 52000 gives 2000.
                                decimal net_cost = (bs == "B") ? cost_statement : net;
                                decimal net_profit = ((bs == "B") ? net : cost_statement) - net_cost;


                                // Identity fields come from the consumed lot and the *_Master
                                // fields from the closing statement, so each record names both
                                // sides of the pair.
                                ALNOLIXObjectStockOffsetStatement offsetStatement = new ALNOLIXObjectStockOffsetStatement();
                                offsetStatement.TDate = position.TDate;
                                offsetStatement.TT = position.TT;
                                offsetStatement.Bid = position.Bid;
                                offsetStatement.Aid = position.Aid;
                                offsetStatement.OrderNo = position.OrderNo;
                                offsetStatement.MatchNo = position.MatchNo;
                                offsetStatement.TradeId = position.TradeId;
                                offsetStatement.BS = position.BS;
                                offsetStatement.Qty = qty;
                                offsetStatement.Price = position.Price;
                                offsetStatement.Cost = cost_statement;
                                offsetStatement.Profit = net_profit;
                                offsetStatement.OrderType = position.OrderType;
                                offsetStatement.DayTradeType = position.DayTradeType;
                                offsetStatement.TDate_Master = statementMaster.TDate;
                                offsetStatement.OrderNo_Master = statementMaster.OrderNo;
                                offsetStatement.MatchNo_Master = statementMaster.MatchNo;
                                offsetStatement.BS_Master = statementMaster.BS;
                                offsetStatement.OrderType_Master = statementMaster.OrderType;
                                offsetStatement.Price_Master = statementMaster.Price;
                                offsetStatement.SubAccount = position.SubAccount;
                                // This link is what GetOffsetStatements looks up under the
                                // statement's RowKey.
                                offsetStatement.StatementRowKey = statementMaster.RowKey;
                                
                                this.AddOffsetStatement(offsetStatement);

                                // Stops as soon as the statement is covered; remaining lots stay
                                // untouched.
                                if (qtyMaster <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Exhausted lots leave the dictionary only now, after its enumeration has
                    // finished.
                    foreach (string sequenceKey in sequence)
                    {
                        if (positionInfo.Positions.ContainsKey(sequenceKey))
                        {
                            positionInfo.Positions.Remove(sequenceKey);
                        }
                    }
                }
            }
            // Zero means fully covered. SetStatement treats any positive remainder as failure.
            return qtyMaster;
        }

        /// <summary>
        /// 沖銷
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="orderType"></param>
        /// <param name="bs"></param>
        /// <param name="positionMaster">今買或今賣部位資訊</param>
        private void OffsetPosition(int direction, string tradeId, int orderType, string bs, ALNOLIXStockPositionsInfo positionInfoMaster, ALNOLIXObjectStockPosition positionMaster)
        {
            // Pairs one master lot against lots in another bucket. The lot side and the master
            // side are reduced by the same slice, both statements are credited with the day-trade
            // quantity, an offset record is written, and its profit goes to the master's
            // statement. Unlike the statement overload, the cost, net and tax shares come from
            // GetOffsetValue on each lot.
            int tdateMaster = positionMaster.TDate;
            decimal qtyMaster = positionMaster.Qty;
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = this.FindPositions(orderType, bs);
            if (_positions != null)
            {
                if (_positions.ContainsKey(tradeId))
                {
                    ALNOLIXStockPositionsInfo positionInfo = _positions[tradeId];
                    List<string> sequence = new List<string>();
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionInfo.Positions)
                    {
                        string sequenceKey = pair.Key;
                        ALNOLIXObjectStockPosition position = pair.Value;
                        int doOffset = 0;
                        if (direction == 0 && position.TDate < tdateMaster)
                        {
                            doOffset = 1;
                        }
                        else if (direction == 1 && position.TDate == tdateMaster)
                        {
                            doOffset = 1;
                        }
                        else if (direction == 2)
                        {
                            doOffset = 1;
                        }
                        if (doOffset == 1)
                        {
                            if (position.Qty > 0)
                            {
                                // Each slice is bounded by both the lot and the master quantity
                                // still unpaired.
                                decimal qty = Math.Min(position.Qty, qtyMaster);
                                
                                // The lot's shares are read before AddOffsetQty changes the lot.
                                decimal cost_statement1 = position.GetOffsetValue("E50081", qty);
                                decimal net_position1 = position.GetOffsetValue("E50083", qty);
                                decimal tax_position1 = position.GetOffsetValue("E50056", qty);

                                // The Qty check below is read after AddOffsetQty; a lot showing
                                // zero is queued for removal after the loop.
                                position.AddOffsetQty(qty);
                                positionInfo.DelSumQty(position, qty);

                                // Credits the paired quantity to the statement that produced this
                                // lot, through its StatementRowKey and DayTradeType.
                                this.AddStatementDayTradeQty(position, qty);

                                if (position.Qty == 0)
                                {
                                    sequence.Add(sequenceKey);
                                }

                                decimal qty2 = qty;

                                // The master's shares are likewise read before its AddOffsetQty.
                                // The master stays in its own bucket here; its caller removes it
                                // once it is exhausted.
                                decimal cost_statement2 = positionMaster.GetOffsetValue("E50081", qty);
                                decimal net_position2 = positionMaster.GetOffsetValue("E50083", qty);
                                decimal tax_position2 = positionMaster.GetOffsetValue("E50056", qty);

                                positionMaster.AddOffsetQty(qty2);
                                positionInfoMaster.DelSumQty(positionMaster, qty2);

                                this.AddStatementDayTradeQty(positionMaster, qty2);

                                // With bs "B" the master's net share minus the lot's, less both
                                // tax shares, is the profit. A master net of 10200, a lot net of
                                // 10000 and taxes of 0 and 30 give 170. With other bs values the
                                // lot and master nets swap roles.
                                decimal net_cost = (bs == "B") ? net_position1 : net_position2;
                                decimal net_profit = ((bs == "B") ? net_position2 : net_position1) - net_cost - tax_position1 - tax_position2;

                                // The recorded cost belongs to whichever side has the smaller
                                // MatchTimTick. A tie picks the master's.
                                decimal cost_statement = (position.MatchTimTick < positionMaster.MatchTimTick) ? cost_statement1 : cost_statement2;
                                ALNOLIXObjectStockOffsetStatement offsetStatement = new ALNOLIXObjectStockOffsetStatement();
                                offsetStatement.TDate = position.TDate;
                                offsetStatement.TT = position.TT;
                                offsetStatement.Bid = position.Bid;
                                offsetStatement.Aid = position.Aid;
                                offsetStatement.OrderNo = position.OrderNo;
                                offsetStatement.MatchNo = position.MatchNo;
                                offsetStatement.TradeId = position.TradeId;
                                offsetStatement.BS = position.BS;
                                offsetStatement.Qty = qty;
                                offsetStatement.Price = position.Price;
                                offsetStatement.Cost = cost_statement;
                                offsetStatement.Profit = net_profit;
                                offsetStatement.OrderType = position.OrderType;
                                offsetStatement.DayTradeType = position.DayTradeType;
                                offsetStatement.TDate_Master = positionMaster.TDate;
                                offsetStatement.OrderNo_Master = positionMaster.OrderNo;
                                offsetStatement.MatchNo_Master = positionMaster.MatchNo;
                                offsetStatement.BS_Master = positionMaster.BS;
                                offsetStatement.OrderType_Master = positionMaster.OrderType;
                                offsetStatement.Price_Master = positionMaster.Price;
                                offsetStatement.SubAccount = position.SubAccount;
                                // The record is filed under the master's statement row key, so
                                // GetOffsetStatements lists it under the master's statement.
                                offsetStatement.StatementRowKey = positionMaster.StatementRowKey;

                                this.AddOffsetStatement(offsetStatement);
                                
                                // Profit is credited only to the master's statement, not to the
                                // statement of the lot it was paired with.
                                this.SetStatementDayTradeProfit(positionMaster, net_profit);

                                qtyMaster -= qty2;

                                // Stops once the master is fully paired. Otherwise every eligible
                                // lot is tried.
                                if (qtyMaster <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    foreach (string sequenceKey in sequence)
                    {
                        if (positionInfo.Positions.ContainsKey(sequenceKey))
                        {
                            positionInfo.Positions.Remove(sequenceKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 設定當沖
        /// </summary>
        private void SetDayTrade1(int dayTrdateDate, string tradeId)
        {
            // Pairs each open order-type-0 sell lot against the order-type-0 buy lots of any date.
            // SetStatement calls this after booking a fill with result bit 1, and SetMatchs and
            // SetStatementRedo call it after a replay. The date argument is not read.
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = this.FindPositions(0, "S");
            if (_positions.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo positionInfo = _positions[tradeId];
                List<string> sequence = new List<string>();
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionInfo.Positions)
                {
                    string sequenceKey = pair.Key;
                    ALNOLIXObjectStockPosition position = pair.Value;
                    if (position.Qty > 0)
                    {
                        // The inner call removes entries only from the buy bucket, which this loop
                        // is not enumerating.
                        this.OffsetPosition(2, tradeId, 0, "B", positionInfo, position);
                        // A sell lot left with quantity means every eligible buy lot was used up,
                        // so later sell lots could not pair either and the loop stops.
                        if (position.Qty > 0)
                        {
                            break;
                        }
                        else// == 0
                        {
                            sequence.Add(sequenceKey);
                        }
                    }
                }
                // Sell lots paired to zero are removed only after the loop has finished
                // enumerating.
                foreach (string sequenceKey in sequence)
                {
                    if (positionInfo.Positions.ContainsKey(sequenceKey))
                    {
                        positionInfo.Positions.Remove(sequenceKey);
                    }
                }
            }
        }
        /// <summary>
        /// 設定當沖
        /// </summary>
        private void SetDayTrade2(int dayTrdateDate, string tradeId)
        {
            // Pairs order-type-2 lots dated dayTrdateDate against order-type-1 lots of that same
            // date (direction 1 matches the master's TDate). Runs after a fill with result bit 2,
            // or after a replay.
            Dictionary<string, ALNOLIXStockPositionsInfo> _positions = this.FindPositions(2, "S");
            if (_positions.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo positionInfo = _positions[tradeId];
                List<string> sequence = new List<string>();
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionInfo.Positions)
                {
                    string sequenceKey = pair.Key;
                    ALNOLIXObjectStockPosition position = pair.Value;
                    // Lots from other dates are skipped, so carried-in short lots never enter
                    // same-day pairing here.
                    if (position.TDate == dayTrdateDate && position.Qty > 0)
                    {
                        this.OffsetPosition(1, tradeId, 1, "B", positionInfo, position);
                        if (position.Qty > 0)
                        {
                            break;
                        }
                        else// == 0
                        {
                            sequence.Add(sequenceKey);
                        }
                    }
                }
                foreach (string sequenceKey in sequence)
                {
                    if (positionInfo.Positions.ContainsKey(sequenceKey))
                    {
                        positionInfo.Positions.Remove(sequenceKey);
                    }
                }
            }
        }

        /// <summary>
        /// 設定交割
        /// </summary>
        /// <param name="match"></param>
        /// <param name="doDayTrade">處理當沖</param>
        /// <returns>1:現股部位,2:信用部位,-1:沖銷失敗</returns>
        private int SetStatement(ALNOLIXObjectStockMatch match, int doDayTrade)
        {
            // Books one fill. Opening fills add a statement and a lot and return 1 for order type
            // 0 or 2 for order types 1 and 2. Closing fills consume lots and return 0, or -1 when
            // the lots fall short; order-type-0 sells return 1 only when part of the fill opens a
            // lot.
            int result = 0;
            int dayTrdateDate = 0;
            string tradeId = match.TradeId;
            // Order type 16 is treated as 0 only for picking a branch; the match object keeps its
            // own OrderType.
            int orderType = (match.OrderType == 16) ? 0 : match.OrderType;
            string bs = match.BS;
            if (orderType == 0 && bs == "B")//type 1 BS1
            {
                // Order-type-0 buy: the statement is stored and a lot is opened from it, which
                // dayTrdateDate and result 1 then hand to SetDayTrade1.
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                this.AddStatement(statement);

                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement);
                this.AddPosition(position);
                result = 1;
                dayTrdateDate = match.TDate;
            }
            else if (orderType == 0 && bs == "S")//type 1 BS2,3
            {
                // Order-type-0 sell, split three ways: qty1 covers earlier-dated buy lots, qty3
                // covers same-day buy lots, and qty2 is the uncovered rest. A 5000 sell with 2000
                // earlier and 1000 same-day gives 2000, 1000 and 2000.
                decimal qty3 = 0;
                decimal qty1 = 0;
                decimal qty2 = 0;
                Dictionary<string, ALNOLIXStockPositionsInfo> positions0B = this.m_positions0B;//type 1 BS1
                if (positions0B.ContainsKey(match.TradeId))
                {
                    //先檢查是否有足夠的前日部位
                    decimal offsetQty0 = match.Qty;
                    // Both dry runs finish before any lot is touched, so the split sizes are known
                    // up front.
                    decimal remainQty = this.CheckOffsetPosition(0, match.TDate, tradeId, orderType, "B", offsetQty0);// direction 0:前日部位
                    qty1 = offsetQty0 - remainQty;
                    //若不足，檢查是否有足夠的今日部位
                    if (remainQty > 0)
                    {
                        offsetQty0 = remainQty;
                        remainQty = this.CheckOffsetPosition(1, match.TDate, tradeId, orderType, "B", offsetQty0);// direction 1:今日部位
                        qty3 = offsetQty0 - remainQty;
                    }
                    qty2 = match.Qty - qty1 - qty3;
                }
                else
                {
                    // With no buy lots for this trade id, the whole fill becomes the uncovered
                    // part.
                    qty2 = match.Qty;
                }

                if (result != -1)
                {
                    if (qty1 > 0)
                    {
                        ALNOLIXObjectStockMatch match2 = match.Clone();
                        // Each slice gets its own RowKey suffix (_1, _2, _3 after the fill's
                        // RowKey), so the pieces of one fill do not share a key.
                        match2.RowKey = string.Format("{0}_{1}", match2.RowKey, 1);
                        match2.OrderType = 0;
                        match2.Qty = qty1;

                        ALNOLIXObjectStockStatement statement2 = ALNOLIXObjectStockStatement.Create(this, match2);
                        statement2.SetExpense();

                        // Consumes earlier-dated buy lots. A shortfall sets -1, which keeps this
                        // statement out and skips the later slices.
                        decimal qty = this.OffsetPosition(0, tradeId, orderType, "B", statement2);// direction 0:前日部位
                        if (qty > 0)
                        {
                            result = -1;
                        }
                        else
                        {
                            this.AddStatement(statement2);
                        }
                    }
                }
                if (result != -1)
                {   
                    if (qty3 > 0)
                    {
                        ALNOLIXObjectStockMatch match3 = match.Clone();
                        match3.RowKey = string.Format("{0}_{1}", match3.RowKey, 2);
                        match3.OrderType = 0;
                        match3.Qty = qty3;

                        ALNOLIXObjectStockStatement statement3 = ALNOLIXObjectStockStatement.Create(this, match3);
                        // The same-day slice is priced with SetExpenseS0Half instead of SetExpense
                        // before it consumes today's buy lots.
                        statement3.SetExpenseS0Half();

                        decimal qty = this.OffsetPosition(1, tradeId, orderType, "B", statement3);// direction 1:今日部位
                        if (qty > 0)
                        {
                            result = -1;
                        }
                        else
                        {
                            this.AddStatement(statement3);
                        }
                    }
                }
                if (result != -1)
                {   
                    if (qty2 > 0)
                    {
                        ALNOLIXObjectStockMatch match3 = match.Clone();
                        match3.RowKey = string.Format("{0}_{1}", match3.RowKey, 3);
                        // The uncovered rest is marked order type 16, stored, and opened as a lot.
                        // Result 1 then lets SetDayTrade1 pair it with same-day buys.
                        match3.OrderType = 16;
                        match3.Qty = qty2;

                        ALNOLIXObjectStockStatement statement3 = ALNOLIXObjectStockStatement.Create(this, match3);
                        statement3.SetExpense();
                        this.AddStatement(statement3);

                        ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement3);
                        this.AddPosition(position);
                        result = 1;
                    }
                }
            }
            else if (orderType == 1 && bs == "B")//type 2 BS1
            {
                // Order-type-1 buy opens a lot with result 2, which triggers SetDayTrade2.
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                this.AddStatement(statement);

                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement);
                this.AddPosition(position);
                result = 2;
                dayTrdateDate = match.TDate;
            }
            else if (orderType == 1 && bs == "S")//type 2 BS2
            {
                // Order-type-1 sell closes only earlier-dated order-type-1 lots. On success result
                // stays 0, so no day-trade pass runs.
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();

                decimal qty = this.OffsetPosition(0, tradeId, orderType, "B", statement);// direction 0:前日部位
                if (qty > 0)
                {
                    result = -1;
                }
                else
                {
                    this.AddStatement(statement);
                }
            }
            else if (orderType == 2 && bs == "B")//type 2 BS3(reverse)
            {
                // Order-type-2 buy closes earlier-dated lots in the order-type-2 bucket;
                // FindPositions ignores the "S" for type 2.
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();

                decimal qty = this.OffsetPosition(0, tradeId, orderType, "S", statement);// direction 0:前日部位
                if (qty > 0)
                {
                    result = -1;
                }
                else
                {
                    this.AddStatement(statement);
                }
            }
            else if (orderType == 2 && bs == "S")//type 2 BS4
            {
                // Order-type-2 sell opens a lot with result 2, which later pairs with same-day
                // order-type-1 lots in SetDayTrade2.
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                this.AddStatement(statement);

                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement);
                this.AddPosition(position);
                result = 2;
                dayTrdateDate = match.TDate;
            }
            // Bit 1 (value 1) runs SetDayTrade1 and bit 2 (value 2) runs SetDayTrade2. The result
            // > 0 guard is needed because -1 has every bit set and would otherwise trigger both.
            if (doDayTrade == 1 && result > 0)
            {
                if ((result & (int)Math.Pow(2, 0)) > 0)
                {
                    this.SetDayTrade1(dayTrdateDate, tradeId);
                }
                if ((result & (int)Math.Pow(2, 1)) > 0)
                {
                    this.SetDayTrade2(dayTrdateDate, tradeId);
                }
            }
            return result;
        }

        /// <summary>
        /// Redo 交割
        /// </summary>
        /// <param name="type">1:type 1;2:type 2</param>
        /// <param name="doDayTrade"></param>
        private int SetStatementRedo(string tradeId, int type, int doDayTrade)
        {
            // Rebuilds one trade id's book for one fill group. Its statements and offsets are
            // cleared, today's lots are reset from the snapshot, and every stored fill is replayed
            // in sorted order. Returns -1 if any replayed fill fails, else 1.
            int result = 1;

            int type0 = 0;
            int type1 = 0;

            int[] orderTypes = new int[0];
            string[] bss = new string[0];
            if (type == 1)
            {
                // Group 1 rebuilds buckets 0B and 0S, and empties this id's entries in
                // m_statement1s and m_offsetStatement1s. The infos are cleared in place, not
                // removed.
                orderTypes = new int[2] { 0,0 };
                bss = new string[2] { "B", "S" };

                if (this.m_statement1s.ContainsKey(tradeId)) { this.m_statement1s[tradeId].Clear(); }
                if (this.m_offsetStatement1s.ContainsKey(tradeId)) { this.m_offsetStatement1s[tradeId].Clear(); }
            }
            else if (type == 2)
            {
                // Group 2 rebuilds buckets 1B and 2S from the group-2 dictionaries; other trade
                // ids and the other group are untouched.
                orderTypes = new int[2] { 1, 2 };
                bss = new string[2] { "B", "S" };
                
                if (this.m_statement2s.ContainsKey(tradeId)) { this.m_statement2s[tradeId].Clear(); }
                if (this.m_offsetStatement2s.ContainsKey(tradeId)) { this.m_offsetStatement2s[tradeId].Clear(); }
            }

            for (int i = 0; i < orderTypes.Length; i++)
            {
                int orderType = orderTypes[i];
                string bs = bss[i];
                Dictionary<string, ALNOLIXStockPositionsInfo> positions = this.FindPositions(orderType, bs);
                // Today's lots for this id are dropped, then Clone() results of its snapshot lots
                // are re-added, so the replay starts from the carried-in state.
                if (positions.ContainsKey(tradeId))
                {
                    positions[tradeId].Clear();
                    positions.Remove(tradeId);
                }
                Dictionary<string, ALNOLIXStockPositionsInfo> positionYesterdays = this.FindPositionsYesterday(orderType, bs);
                if (positionYesterdays.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in positionYesterdays[tradeId].Positions)
                    {
                        ALNOLIXObjectStockPosition position = pair.Value;
                        this.AddPosition(position.Clone());
                    }
                }
            }

            Dictionary<string, ALNOLIXStockMatchsInfo> _match = type == 1 ? this.m_match1s : this.m_match2s;
            if (_match.ContainsKey(tradeId))
            {
                // A sorted copy is replayed; the stored match dictionary keeps its own order.
                List<ALNOLIXObjectStockMatch> matchs = new List<ALNOLIXObjectStockMatch>(_match[tradeId].Matchs.Values);
                matchs.Sort();
                int tdate2 = 0;
                foreach(ALNOLIXObjectStockMatch match in matchs)
                {
                    // Flag 0 suppresses per-fill pairing. The bits returned are collected instead,
                    // and tdate2 ends as the TDate of the last fill that opened a lot.
                    int hadStatement = this.SetStatement(match, 0);
                    //type0
                    if ((hadStatement & (int)Math.Pow(2, 0)) > 0) { tdate2 = match.TDate; type0 = 1; }
                    //type1
                    if ((hadStatement & (int)Math.Pow(2, 1)) > 0) { tdate2 = match.TDate; type1 = 1; }

                    // A failure is recorded but the remaining fills are still replayed.
                    if (hadStatement < 0)
                    {
                        result = -1;
                    }
                }
                // One pairing pass per collected bit runs after the replay, and only if no fill
                // failed.
                if (result > 0 && doDayTrade == 1)
                {
                    if (type0 == 1)
                    {
                        this.SetDayTrade1(tdate2, tradeId);
                    }
                    if (type1 == 1)
                    {
                        this.SetDayTrade2(tdate2, tradeId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 設定交割當沖數量
        /// </summary>
        /// <param name="position"></param>
        /// <param name="qty"></param>
        private int AddStatementDayTradeQty(ALNOLIXObjectStockPosition position, decimal qty)
        {
            // Finds the statement that produced the lot through its DayTradeType and
            // StatementRowKey and adds the paired quantity. Returns 1 if found, 0 if not;
            // OffsetPosition does not check the result, so pairing proceeds either way.
            int ok = 0;
            string tradeId = position.TradeId;
            Dictionary<string, ALNOLIXStockStatementsInfo> _statements = position.DayTradeType == 1 ? this.m_statement1s: this.m_statement2s;
            if (_statements.ContainsKey(tradeId) && _statements[tradeId].Statements.ContainsKey(position.StatementRowKey))
            {
                _statements[tradeId].Statements[position.StatementRowKey].AddDayTradeQty(qty);
                ok = 1;
            }
            return ok;
        }

        /// <summary>
        /// 設定交割當沖損益
        /// </summary>
        /// <param name="position"></param>
        /// <param name="profit"></param>
        private int SetStatementDayTradeProfit(ALNOLIXObjectStockPosition position, decimal profit)
        {
            // Same lookup as AddStatementDayTradeQty, adding profit instead of quantity. Only the
            // master lot's statement is passed here.
            int ok = 0;
            string tradeId = position.TradeId;
            Dictionary<string, ALNOLIXStockStatementsInfo> _statements = position.DayTradeType == 1 ? this.m_statement1s : this.m_statement2s;
            if (_statements.ContainsKey(tradeId) && _statements[tradeId].Statements.ContainsKey(position.StatementRowKey))
            {
                _statements[tradeId].Statements[position.StatementRowKey].AddDayTradeProfit(profit);
                ok = 1;
            }
            return ok;
        }

        /// <summary>
        /// TestPortfolioQty
        /// </summary>
        public void TestPortfolioQty()
        {
            // Checks the end-of-day lots per Aid. It loads prior lots, settlement fills and
            // expected lots from three pipe-delimited files, replays each Aid twice (per-fill
            // SetMatch, then SetMatchs), and compares kind-1 positions with the expected file.
            // Each pass stops at the first Aid with a mismatch. Aids in this list are left out
            // when prior lots are loaded.
            string tradeIds = "USER01-02,USER02-01,USER03-01,USER04-02,USER05-01,USER06-01";
            tradeIds += ",USER07-01,USER08-02,USER09-01,USER10-02,USER11-01";
            tradeIds += ",USER12-01,USER13-01,USER14-01,USER15-01,USER16-01";
            tradeIds += ",USER17-02,USER18-01,USER19-01,USER20-01,USER21-02,USER22-01";
            tradeIds += ",USER23-01,USER24-01";

            Dictionary<string, string> checks = new Dictionary<string, string>();

            // checks collects Aids to skip entirely; it is pre-seeded with one id and grows as the
            // files are read.
            checks["USER19-01"] = "USER19-01";

            // Empty filter strings disable their filter.
            string filterBid = string.Empty;
            string filterAid = string.Empty;
            string filterTradeId = string.Empty;
            // The three files hold prior lots, settlement fills and the expected lots after the
            // fills, in that order.
            string path_file1 = @"D:\DJCode\DallaRa\data\SJ00_cost_0422.txt";//init
            string path_file2 = @"D:\DJCode\DallaRa\data\SJ00_settlements_0423.txt";//settle
            string path_file3 = @"D:\DJCode\DallaRa\data\SJ00_cost_0423.txt";//recount

            int count_test = 0;
            int count_test2 = 0;

            //*.初始部位庫存
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positons = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();
            string[] ss_file1 = System.IO.File.ReadAllLines(path_file1);
            foreach (string row_file1 in ss_file1)
            {
                string[] row_values = row_file1.Split('|');

                // Prior-lot columns: 1 feeds Bid, 2 Aid, 3 TradeId, 4 the order type and 5 the
                // quantity.
                int orderType = FenroDex.GetDataValueInt(row_values[4], "0");// OrderType
                string bid = row_values[2];
                string tradeId = row_values[3];
                decimal qty = FenroDex.GetDataValueDecimal(row_values[5], "0");// Qty

                // Quantities that are not whole multiples of 1000 exclude the row and mark its
                // Aid. For example, 1500 % 1000 is 500, so that row fails.
                int checkFail = (qty % 1000) > 0 ? 1 : 0;

                // Here the tradeIds list excludes listed Aids. Contains on the comma-joined string
                // is a substring test, so any Aid that appears within the list text also matches.
                if ((string.IsNullOrEmpty(filterBid) || filterBid.Contains(bid.ToUpper())) &&
                        (string.IsNullOrEmpty(filterAid) || filterAid.Contains(tradeId.ToUpper())) &&
                        (string.IsNullOrEmpty(tradeIds) || !tradeIds.Contains(bid.ToUpper())) &&
                        (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(orderType.ToString())) &&
                        (checkFail == 0))
                {
                    ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition();
                    // Prior lots are dated the day before the current clock. Direction 0 then
                    // treats them as earlier than today's fills.
                    position.TDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(DateTime.Now.AddDays(-1), 10), "0");
                    position.TT = 0;
                    position.Bid = row_values[1];
                    position.Aid = bid;
                    position.TradeId = tradeId;
                    // Order types 16 and 2 become sell lots and 16 is stored as 0, so these lots
                    // land in 0S or 2S.
                    position.BS = (orderType == 16 || orderType == 2) ? "S" : "B";
                    position.Qty = qty;
                    position.OrderType = (orderType == 16) ? 0 : orderType;
                    if (!positons.ContainsKey(position.Aid))
                    {
                        positons[position.Aid] = new List<ALNOLIXObjectStockPosition>();
                    }
                    positons[position.Aid].Add(position);
                }
                else if (checkFail == 1)
                {
                    checks[bid] = bid;
                }
            }

            //*.交割檔內容
            Dictionary<string, List<ALNOLIXObjectStockMatch>> matchs = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();
            string[] ss_file2 = System.IO.File.ReadAllLines(path_file2);
            foreach (string row_file2 in ss_file2)
            {
                string[] row_values = row_file2.Split('|');

                // Column 10 holds a status; only "0" and "10" rows become fills, and any other
                // value marks the Aid as skipped.
                string msg = row_values[10];

                string bid = row_values[3];
                string tradeId = row_values[5];
                int orderType = FenroDex.GetDataValueInt(row_values[6], "0");
                int checkFail = (FenroDex.GetDataValueDecimal(row_values[9], "0") % 1000) > 0 ? 1 : 0;

                if ((string.IsNullOrEmpty(filterBid) || filterBid.Contains(bid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterAid) || filterAid.Contains(tradeId.ToUpper())) &&
                    (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(orderType.ToString())) &&
                    (checkFail == 0))
                {
                    if (msg == "0" || msg == "10")
                    {
                        ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
                        // Every fill is dated with the current date, so all fills of a run share
                        // one TDate.
                        match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0");
                        match.Bid = row_values[2];
                        match.Aid = row_values[3];
                        match.OrderNo = row_values[4];
                        match.MatchNo = row_values[1];
                        match.TradeId = tradeId;
                        match.BS = row_values[7];
                        match.Qty = FenroDex.GetDataValueDecimal(row_values[9], "0");
                        match.Price = FenroDex.GetDataValueDouble(row_values[8], "0");
                        match.OrderType = orderType;
                        // RowKey, SortKey and MatchTimTick all come from MatchNo, so sorting and
                        // the earlier-side cost choice in pairing both follow match numbers.
                        match.RowKey = match.MatchNo;
                        match.SortKey = FenroDex.GetDataValueLong(match.MatchNo, "0");
                        match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo, "0");

                        if (!matchs.ContainsKey(match.Aid))
                        {
                            matchs[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                        }
                        matchs[match.Aid].Add(match);
                    }
                }
                if (checkFail == 1)
                {
                    //不計費用
                    checks[bid] = bid;
                }

                if ((msg != "0" && msg != "10"))
                {
                    checks[bid] = bid;
                }
            }

            // Expected lots use the same columns and 16/2 mapping as the prior lots, so their keys
            // line up with GetPositions kind 1.
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positons2 = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();
            string[] ss_file3 = System.IO.File.ReadAllLines(path_file3);
            foreach (string row_file1 in ss_file3)
            {
                string[] row_values = row_file1.Split('|');

                int orderType = FenroDex.GetDataValueInt(row_values[4], "0");// OrderType
                string bid = row_values[2];
                string tradeId = row_values[3];
                decimal qty = FenroDex.GetDataValueDecimal(row_values[5], "0");// Qty

                int checkFail = (qty % 1000) > 0 ? 1 : 0;

                if ((string.IsNullOrEmpty(filterBid) || filterBid.Contains(bid.ToUpper())) &&
                        (string.IsNullOrEmpty(filterAid) || filterAid.Contains(tradeId.ToUpper())) &&
                        (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(orderType.ToString())) &&
                        (checkFail == 0))
                {
                    ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition();
                    position.TT = 0;
                    position.Bid = row_values[1];
                    position.Aid = bid;
                    position.TradeId = tradeId;
                    position.BS = (orderType == 16 || orderType == 2) ? "S" : "B";
                    position.Qty = qty;
                    position.OrderType = (orderType == 16) ? 0 : orderType;
                    if (!positons2.ContainsKey(position.Aid))
                    {
                        positons2[position.Aid] = new List<ALNOLIXObjectStockPosition>();
                    }
                    positons2[position.Aid].Add(position);
                }
                else if (checkFail == 1)
                {
                    checks[bid] = bid;
                }
            }


            //*
            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> pair in matchs)
            {
                string aid = pair.Key;
                if (!checks.ContainsKey(aid))
                {
                    // Each Aid gets a fresh portfolio with default fees, so nothing carries
                    // between Aids.
                    ALNOLIXPortfolioStock portfolio = new ALNOLIXPortfolioStock();

                    //加入前日部位
                    if (positons.ContainsKey(aid))
                    {
                        List<ALNOLIXObjectStockPosition> positions = positons[aid];
                        portfolio.SetPositions(positions,1);
                    }
                    foreach (ALNOLIXObjectStockMatch match in pair.Value)
                    {
                        // The first pass books fills in file order, unsorted, one SetMatch at a
                        // time.
                        portfolio.SetMatch(match, 1);
                    }
                    Dictionary<string, ALNOLIXObjectStockPosition> _positons = portfolio.GetPositions(1, string.Empty);

                    bool haveErr = false;
                    count_test2 += 1;

                    if (positons2.ContainsKey(aid))
                    {
                        foreach (ALNOLIXObjectStockPosition positionData in positons2[aid])
                        {
                            // Same key form as GetPositions kind 1: trade id, order type and side
                            // joined by underscores.
                            string key = string.Format("{0}_{1}_{2}", positionData.TradeId, positionData.OrderType, positionData.BS);
                            if (_positons.ContainsKey(key))
                            {
                                ALNOLIXObjectStockPosition positionCale = _positons[key];
                                // Matched keys are removed, so whatever remains afterwards is a
                                // computed lot with no expected counterpart.
                                _positons.Remove(key);

                                if (positionCale.Qty != positionData.Qty)
                                {
                                    Console.WriteLine("Error Qty , Aid=({0}) , StockId=({1}) , Qty Cale=({2}), Qty=({3}) , OrderType=({4})",
                                        aid, positionData.TradeId, positionCale.Qty, positionData.Qty, positionData.OrderType);
                                    haveErr = true;
                                }
                                else
                                {
                                    count_test += 1;
                                }
                            }
                            else
                            {
                                Console.WriteLine("Error Stock Not Exist , Aid=({0}) , StockId=({1}) , OrderType=({2})",
                                    aid, positionData.TradeId, positionData.OrderType);
                                haveErr = true;
                            }
                        }
                    }
                    if (_positons.Count > 0)
                    {
                        haveErr = true;
                        foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> kPair in _positons)
                        {
                            ALNOLIXObjectStockPosition position = kPair.Value;
                            Console.WriteLine("Error Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2})  , OrderType=({3}) , BS=({4})",
                                        aid, position.TradeId , position.Qty, position.OrderType, position.BS);
                        }
                    }

                    // The first Aid with any mismatch stops the pass.
                    if (haveErr)
                    {
                        break;
                    }
                }
            }

            // The counters keep running into the second pass; its summary includes first-pass
            // counts.
            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", matchs.Count, checks.Count, count_test2, count_test);



            //
            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> pair in matchs)
            {
                string aid = pair.Key;
                if (!checks.ContainsKey(aid))
                {
                    ALNOLIXPortfolioStock portfolio = new ALNOLIXPortfolioStock();

                    //加入前日部位
                    if (positons.ContainsKey(aid))
                    {
                        List<ALNOLIXObjectStockPosition> positions = positons[aid];
                        portfolio.SetPositions(positions, 1);
                    }
                    // The second pass uses SetMatchs, which clears today's state, replays from the
                    // snapshot, sorts the fills and runs a final pairing pass.
                    portfolio.SetMatchs(pair.Value);
                    Dictionary<string, ALNOLIXObjectStockPosition> _positons = portfolio.GetPositions(1,string.Empty);

                    bool haveErr = false;
                    count_test2 += 1;

                    if (positons2.ContainsKey(aid))
                    {
                        foreach (ALNOLIXObjectStockPosition positionData in positons2[aid])
                        {
                            string key = string.Format("{0}_{1}_{2}", positionData.TradeId, positionData.OrderType, positionData.BS);
                            if (_positons.ContainsKey(key))
                            {
                                ALNOLIXObjectStockPosition positionCale = _positons[key];
                                _positons.Remove(key);

                                if (positionCale.Qty != positionData.Qty)
                                {
                                    Console.WriteLine("Error All Qty , Aid=({0}) , StockId=({1}) , Qty Cale=({2}), Qty=({3}) , OrderType=({4})",
                                        aid, positionData.TradeId, positionCale.Qty, positionData.Qty, positionData.OrderType);
                                    haveErr = true;
                                }
                                else
                                {
                                    count_test += 1;
                                }
                            }
                            else
                            {
                                Console.WriteLine("Error All Stock Not Exist , Aid=({0}) , StockId=({1}) , OrderType=({2})",
                                    aid, positionData.TradeId, positionData.OrderType);
                                haveErr = true;
                            }
                        }
                    }
                    if (_positons.Count > 0)
                    {
                        haveErr = true;
                        foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> kPair in _positons)
                        {
                            ALNOLIXObjectStockPosition position = kPair.Value;
                            Console.WriteLine("Error All Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2})  , OrderType=({3}) , BS=({4})",
                                        aid, position.TradeId, position.Qty, position.OrderType, position.BS);
                        }
                    }

                    if (haveErr)
                    {
                        break;
                    }
                }
            }
            Console.WriteLine("Finish All!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", matchs.Count, checks.Count, count_test2, count_test);
        }
        /// <summary>
        /// TestPortfolioAmt
        /// </summary>
        public void TestPortfolioAmt()
        {
            // Checks the net that SetExpense computes on opening fills against column 11 of the
            // settlement file. A mismatched order-type-1 buy is retried with TSE 0; any other
            // mismatch stops the run.
            string tradeIds = string.Empty;
            Dictionary<string, string> checks = new Dictionary<string, string>();

            string filterBid = string.Empty;
            string filterAid = string.Empty;
            string filterTradeId = string.Empty;
            string path_file2 = @"D:\DJCode\DallaRa\data\SJ00_settlements_0423.txt";//settle

            int count_test = 0;
            int count_test2 = 0;

            //*.交割檔內容
            Dictionary<string, ALNOLIXObjectStockMatch> matchs = new Dictionary<string, ALNOLIXObjectStockMatch>();
            Dictionary<string, decimal> checks_match = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectStockMatch>> matchs2 = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();
            string[] ss_file2 = System.IO.File.ReadAllLines(path_file2);
            foreach (string row_file2 in ss_file2)
            {
                string[] row_values = row_file2.Split('|');

                string msg = row_values[10];
                decimal net = FenroDex.GetDataValueDecimal(row_values[11], "0");

                string bid = row_values[3];
                string tradeId = row_values[5];
                int orderType = FenroDex.GetDataValueInt(row_values[6], "0");
                string bs = FenroDex.GetDataValue(row_values[7], string.Empty, 0);
                string key = FenroDex.GetDataValue(row_values[1], string.Empty, 0);
                int checkFail = (FenroDex.GetDataValueDecimal(row_values[9], "0") % 1000) > 0 ? 1 : 0;

                if ((string.IsNullOrEmpty(filterBid) || filterBid.Contains(bid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterAid) || filterAid.Contains(tradeId.ToUpper())) &&
                    (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(orderType.ToString())) &&
                    (string.IsNullOrEmpty(tradeIds) || tradeIds.Contains(key)))
                {
                    if (msg == "0")
                    {
                        // Only the three combinations that SetStatement books as new lots are
                        // checked: order-type-0 buys, order-type-1 buys and order-type-2 sells.
                        if ((orderType == 0 && bs == "B") || (orderType == 1 && bs == "B") || (orderType == 2 && bs == "S"))
                        {
                            ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
                            // Every fill is first priced with TSE 1.
                            match.TSE = 1;
                            match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0");
                            match.Bid = row_values[2];
                            match.Aid = row_values[3];
                            match.OrderNo = row_values[4];
                            match.MatchNo = row_values[1];
                            match.TradeId = tradeId;
                            match.BS = row_values[7];
                            match.Qty = FenroDex.GetDataValueDecimal(row_values[9], "0");
                            match.Price = FenroDex.GetDataValueDouble(row_values[8], "0");
                            match.OrderType = orderType;
                            match.RowKey = match.MatchNo;
                            match.SortKey = FenroDex.GetDataValueLong(match.MatchNo, "0");
                            match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo, "0");
                            // The statement is built against this instance, not a fresh portfolio.
                            ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                            statement.SetExpense();

                            count_test2 += 1;
                            if (statement.E50050 != net)
                            {
                                // A mismatch on an order-type-1 buy is not treated as an error
                                // yet. The fill is queued with TSE 0 and its expected net for the
                                // retry below.
                                if (!(orderType == 1 && bs == "B"))
                                {
                                    Console.WriteLine("Error Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2}), Price=({3}) , OrderType=({4}), BS=({5}), RowKey=({6}), statement.E50050=({7}), net=({8})",
                                        statement.Aid, statement.TradeId, statement.Qty, statement.Price, statement.OrderType, statement.BS, statement.RowKey, net, statement.E50050);
                                    break;
                                }
                                match.TSE = 0;
                                matchs[match.MatchNo] = match;
                                checks_match[match.MatchNo] = net;
                            }
                        }
                    }
                }
                
            }

            // The retry loop prices each queued fill again with TSE 0 and stops at the first one
            // that still differs.
            foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> pair in matchs)
            {
                string key = pair.Key;
                ALNOLIXObjectStockMatch match = pair.Value;
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();

                decimal net = checks_match[key];

                count_test2 += 1;
                if (statement.E50050 != net)
                {
                    Console.WriteLine("Error 1 Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2}), Price=({3}) , OrderType=({4}), BS=({5}), RowKey=({6}), statement.E50050=({7}), net=({8})",
                        statement.Aid, statement.TradeId, statement.Qty, statement.Price, statement.OrderType, statement.BS, statement.RowKey, net, statement.E50050);

                    break;
                }
            }



            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", matchs2.Count, checks.Count, count_test, count_test2);
        }

        /// <summary>
        /// TestPortfolioNet0
        /// </summary>
        public void TestPortfolioNet0()
        {
            // Replays order-type-0 fills for one filtered Aid and trade id. It compares the summed
            // statement net (E50050) and offset profit per Aid_TradeId with columns 11 and 23 of
            // the settlement file.
            string tradeIds = "USER01-02,USER02-01,USER03-01,USER04-02,USER05-01,USER06-01";
            tradeIds += ",USER07-01,USER08-02,USER09-01,USER10-02,USER11-01";
            tradeIds += ",USER12-01,USER13-01,USER14-01,USER15-01,USER16-01";
            tradeIds += ",USER17-02,USER18-01,USER19-01,USER20-01,USER21-02,USER22-01";
            tradeIds += ",USER23-01,USER24-01";

            Dictionary<string, string> checks = new Dictionary<string, string>();
            checks["USER19-01"] = "USER19-01";

            // These filters narrow the run to one Aid and one trade id; empty strings would lift
            // them.
            string filterAid = "USER01-02";
            string filterTradeId = "2618";
            string filterOrderType = string.Empty;
            
            string path_file2 = @"D:\DJCode\DallaRa\data\SJ00_settlements_0423.txt";//settle

            int count_test = 0;
            int count_test2 = 0;

            //初始部位庫存
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positons = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();

            // dataMAP and dataMAP2 hold the expected net and profit from the file; dataMAP_nets
            // and dataMAP_profits hold the computed sums, all keyed Aid_TradeId.
            Dictionary<string, decimal> dataMAP2 = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP_profits = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP_nets = new Dictionary<string, decimal>();

            //*.交割檔內容
            Dictionary<string, List<ALNOLIXObjectStockMatch>> matchs2 = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();
            string[] ss_file2 = System.IO.File.ReadAllLines(path_file2);
            foreach (string row_file2 in ss_file2)
            {
                string[] row_values = row_file2.Split('|');

                string msg = row_values[10];
                string val_net = row_values[11];
                string val_profit = row_values[23];

                string aid = row_values[3];
                string tradeId = row_values[5];
                int orderType = FenroDex.GetDataValueInt(row_values[6], "0");
                int checkFail = (FenroDex.GetDataValueDecimal(row_values[9], "0") % 1000) > 0 ? 1 : 0;
                
                if ((string.IsNullOrEmpty(filterAid) || filterAid.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tradeIds) || tradeIds.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(tradeId.ToUpper())) &&
                    (string.IsNullOrEmpty(filterOrderType) || filterOrderType.Contains(orderType.ToString())))
                {
                    // Only whole-lot order-type-0 rows with status "0" become fills.
                    if (checkFail == 0 && orderType == 0 && msg == "0")
                    {
                        if (checks.ContainsKey(aid))
                        {
                            // An Aid already marked is skipped; continue also skips the marking
                            // lines below.
                            continue;
                        }

                        ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
                        match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0");
                        match.Bid = row_values[2];
                        match.Aid = row_values[3];
                        match.OrderNo = row_values[4];
                        match.MatchNo = row_values[1];
                        match.TradeId = tradeId;
                        match.BS = row_values[7];
                        match.Qty = FenroDex.GetDataValueDecimal(row_values[9], "0");
                        match.Price = FenroDex.GetDataValueDouble(row_values[8], "0");
                        match.OrderType = orderType;
                        match.RowKey = match.MatchNo;
                        match.SortKey = FenroDex.GetDataValueLong(match.MatchNo, "0");
                        match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo, "0");

                        if (!matchs2.ContainsKey(match.Aid))
                        {
                            matchs2[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                        }
                        matchs2[match.Aid].Add(match);

                        // Expected net and profit are added under the same key together, so
                        // dataMAP2 has every key that dataMAP has.
                        string key = string.Format("{0}_{1}", match.Aid, match.TradeId);
                        if (!dataMAP.ContainsKey(key))
                        {
                            dataMAP[key] = 0;
                        }
                        dataMAP[key] += FenroDex.GetDataValueDecimal(val_net, "0");

                        if (!dataMAP2.ContainsKey(key))
                        {
                            dataMAP2[key] = 0;
                        }
                        dataMAP2[key] += FenroDex.GetDataValueDecimal(val_profit, "0");
                        // A row used as a fill never reaches the marking lines.
                        continue;
                    }
                }
                // Rows that fail the filters still mark their Aid when the quantity or status is
                // bad.
                if (checkFail == 1)
                {
                    checks[aid] = aid;
                }
                if (msg != "0" && msg != "10")
                {
                    checks[aid] = aid;
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> pair in matchs2)
            {
                string aid = pair.Key;
                if (!checks.ContainsKey(aid))
                {
                    ALNOLIXPortfolioStock portfolio = new ALNOLIXPortfolioStock();

                    //加入前日部位
                    if (positons.ContainsKey(aid))
                    {
                        List<ALNOLIXObjectStockPosition> positions = positons[aid];
                        portfolio.SetPositions(positions, 1);
                    }
                    List<ALNOLIXObjectStockMatch> matchOs = pair.Value;
                    // Fills are sorted in place and then booked one by one with per-fill pairing.
                    matchOs.Sort();
                    foreach (ALNOLIXObjectStockMatch matchO in matchOs)
                    {
                        portfolio.SetMatch(matchO, 1);
                    }

                    List<ALNOLIXObjectStockStatement> statements = portfolio.GetStatements(string.Empty);
                    foreach (ALNOLIXObjectStockStatement statement in statements)
                    {
                        string key = string.Format("{0}_{1}", statement.Aid, statement.TradeId);
                        if (!dataMAP_nets.ContainsKey(key))
                        {
                            dataMAP_nets[key] = 0;
                        }
                        // Every statement adds its net to its Aid_TradeId key, including the split
                        // pieces of one sell.
                        dataMAP_nets[key] = dataMAP_nets[key] + statement.E50050;

                        // Offset records are gathered through each statement, so profit is summed
                        // over the records linked to it.
                        List<ALNOLIXObjectStockOffsetStatement> offsetStatements = portfolio.GetOffsetStatements(statement);
                        foreach(ALNOLIXObjectStockOffsetStatement offsetStatement in offsetStatements)
                        {
                            if (!dataMAP_profits.ContainsKey(key))
                            {
                                dataMAP_profits[key] = 0;
                            }
                            dataMAP_profits[key] = dataMAP_profits[key] + offsetStatement.Profit;
                        }
                    }
                    
                }
            }

            // Keys are compared in expected-file order, and the first net or profit mismatch stops
            // the loop. Matched computed keys are removed so leftovers can be reported.
            foreach (KeyValuePair<string, decimal> pair in dataMAP)
            {
                string key = pair.Key;
                decimal net = pair.Value;
                decimal profit = dataMAP2[key];

                decimal netCale = 0;
                decimal profit2 = 0;
                if (dataMAP_nets.ContainsKey(key))
                {
                    netCale = dataMAP_nets[key];
                    dataMAP_nets.Remove(key);
                }
                if (dataMAP_profits.ContainsKey(key))
                {
                    profit2 = dataMAP_profits[key];
                    dataMAP_profits.Remove(key);
                }

                if (net != netCale)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , net=({1}), netCale=({2})", key, net, netCale);
                    break;
                }
                if (profit != profit2)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profit=({1}), profitCale=({2})", key, profit, profit2);
                    break;
                }
                count_test2 += 1;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", matchs2.Count, checks.Count, count_test, count_test2);

            // Computed keys absent from the file are reported, the first of each kind only.
            if (dataMAP_nets.Count > 0)
            {
                foreach(KeyValuePair<string,decimal> pair in dataMAP_nets)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , netCale=({1})", pair.Key, pair.Value);
                    break;
                }

                foreach (KeyValuePair<string, decimal> pair in dataMAP_profits)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profitCale=({1})", pair.Key, pair.Value);
                    break;
                }
            }
        }
        /// <summary>
        /// TestPortfolioDayTrade1
        /// </summary>
        public void TestPortfolioDayTrade1()
        {
            // The same net-and-profit check as TestPortfolioNet0, over order types 0 and 16 with
            // status "0" or "10". Only Aids in the tradeIds list are included, with no single-Aid
            // filter.
            string tradeIds = "USER01-02,USER02-01,USER03-01,USER04-02,USER05-01,USER06-01";
            tradeIds += ",USER07-01,USER08-02,USER09-01,USER10-02,USER11-01";
            tradeIds += ",USER12-01,USER13-01,USER14-01,USER15-01,USER16-01";
            tradeIds += ",USER17-02,USER18-01,USER19-01,USER20-01,USER21-02,USER22-01";
            tradeIds += ",USER23-01,USER24-01";

            Dictionary<string, string> checks = new Dictionary<string, string>();
            checks["USER19-01"] = "USER19-01";

            string filterBid = string.Empty;
            string filterAid = string.Empty;
            string filterTradeId = string.Empty;
            
            string path_file2 = @"D:\DJCode\DallaRa\data\SJ00_settlements_0423.txt";//settle

            int count_test = 0;
            int count_test2 = 0;

            //初始部位庫存
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positons = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();

            Dictionary<string, decimal> dataMAP2 = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP_profits = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP_nets = new Dictionary<string, decimal>();

            //*.交割檔內容
            Dictionary<string, List<ALNOLIXObjectStockMatch>> matchs2 = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();
            string[] ss_file2 = System.IO.File.ReadAllLines(path_file2);
            foreach (string row_file2 in ss_file2)
            {
                string[] row_values = row_file2.Split('|');

                string msg = row_values[10];
                string val_net = row_values[11];
                string val_profit = row_values[23];

                string bid = row_values[3];
                // Bid and aid both come from column 3, so the list and Bid filters test the same
                // value as the skip set.
                string aid = row_values[3];
                string tradeId = row_values[5];
                int orderType = FenroDex.GetDataValueInt(row_values[6], "0");
                int checkFail = (FenroDex.GetDataValueDecimal(row_values[9], "0") % 1000) > 0 ? 1 : 0;

                // Here the list includes Aids rather than excluding them, again by substring
                // match.
                if ((string.IsNullOrEmpty(tradeIds) || tradeIds.Contains(bid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterBid) || filterBid.Contains(bid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterAid) || filterAid.Contains(tradeId.ToUpper())) &&
                    (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(orderType.ToString())) &&
                    (checkFail == 0))
                {
                    // Only order-type-0 and order-type-16 rows, that is, the group SetDayTrade1
                    // pairs, are used.
                    if (orderType == 0 || orderType == 16)
                    {
                        if (msg == "0" || msg == "10")
                        {
                            if (checks.ContainsKey(aid))
                            {
                                continue;
                            }

                            ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
                            match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0");
                            match.Bid = row_values[2];
                            match.Aid = row_values[3];
                            match.OrderNo = row_values[4];
                            match.MatchNo = row_values[1];
                            match.TradeId = tradeId;
                            match.BS = row_values[7];
                            match.Qty = FenroDex.GetDataValueDecimal(row_values[9], "0");
                            match.Price = FenroDex.GetDataValueDouble(row_values[8], "0");
                            match.OrderType = orderType;
                            match.RowKey = match.MatchNo;
                            match.SortKey = FenroDex.GetDataValueLong(match.MatchNo, "0");
                            match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo, "0");

                            if (!matchs2.ContainsKey(match.Aid))
                            {
                                matchs2[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                            }
                            matchs2[match.Aid].Add(match);
                            
                            string key = string.Format("{0}_{1}", match.Aid, match.TradeId);
                            if (!dataMAP.ContainsKey(key))
                            {
                                dataMAP[key] = 0;//net
                            }
                            dataMAP[key] = dataMAP[key] + FenroDex.GetDataValueDecimal(val_net, "0");
                            if (!dataMAP2.ContainsKey(key))
                            {
                                dataMAP2[key] = 0;//profit
                            }
                            dataMAP2[key] = dataMAP2[key] + FenroDex.GetDataValueDecimal(val_profit, "0");
                            continue;
                        }
                    }
                }
                if (checkFail == 1)
                {
                    checks[aid] = aid;
                }
                if (msg != "0" && msg != "10")
                {
                    checks[aid] = aid;
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> pair in matchs2)
            {
                string aid = pair.Key;
                if (!checks.ContainsKey(aid))
                {
                    ALNOLIXPortfolioStock portfolio = new ALNOLIXPortfolioStock();

                    //加入前日部位
                    if (positons.ContainsKey(aid))
                    {
                        List<ALNOLIXObjectStockPosition> positions = positons[aid];
                        portfolio.SetPositions(positions, 1);
                    }
                    List<ALNOLIXObjectStockMatch> matchOs = pair.Value;
                    matchOs.Sort();
                    foreach (ALNOLIXObjectStockMatch matchO in matchOs)
                    {
                        portfolio.SetMatch(matchO, 1);
                    }

                    List<ALNOLIXObjectStockStatement> statements = portfolio.GetStatements(string.Empty);
                    foreach (ALNOLIXObjectStockStatement statement in statements)
                    {
                        string key = string.Format("{0}_{1}", statement.Aid, statement.TradeId);
                        if (!dataMAP_nets.ContainsKey(key))
                        {
                            dataMAP_nets[key] = 0;
                        }
                        dataMAP_nets[key] = dataMAP_nets[key] + statement.E50050;

                        List<ALNOLIXObjectStockOffsetStatement> offsetStatements = portfolio.GetOffsetStatements(statement);
                        foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in offsetStatements)
                        {
                            if (!dataMAP_profits.ContainsKey(key))
                            {
                                dataMAP_profits[key] = 0;
                            }
                            dataMAP_profits[key] = dataMAP_profits[key] + offsetStatement.Profit;
                        }
                    }

                }
            }

            foreach (KeyValuePair<string, decimal> pair in dataMAP)
            {
                string key = pair.Key;
                decimal net = pair.Value;
                decimal profit = dataMAP2[key];

                decimal netCale = 0;
                decimal profit2 = 0;
                if (dataMAP_nets.ContainsKey(key))
                {
                    netCale = dataMAP_nets[key];
                    dataMAP_nets.Remove(key);
                }
                if (dataMAP_profits.ContainsKey(key))
                {
                    profit2 = dataMAP_profits[key];
                    dataMAP_profits.Remove(key);
                }

                if (net != netCale)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , net=({1}), netCale=({2})", key, net, netCale);
                    break;
                }
                if (profit != profit2)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profit=({1}), profitCale=({2})", key, profit, profit2);
                    break;
                }
                count_test2 += 1;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", matchs2.Count, checks.Count, count_test, count_test2);

            if (dataMAP_nets.Count > 0)
            {
                foreach (KeyValuePair<string, decimal> pair in dataMAP_nets)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , netCale=({1})", pair.Key, pair.Value);
                    break;
                }

                foreach (KeyValuePair<string, decimal> pair in dataMAP_profits)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profitCale=({1})", pair.Key, pair.Value);
                    break;
                }
            }
        }
        /// <summary>
        /// TestPortfolioDayTrade2
        /// </summary>
        public void TestPortfolioDayTrade2()
        {
            
            // The same net-and-profit check over order types 1 and 2, the group SetDayTrade2
            // pairs. Each fill's TSE comes from the map below.
            string tradeIds = "USER01-02,USER02-01,USER03-01,USER04-02,USER05-01,USER06-01";
            tradeIds += ",USER07-01,USER08-02,USER09-01,USER10-02,USER11-01";
            tradeIds += ",USER12-01,USER13-01,USER14-01,USER15-01,USER16-01";
            tradeIds += ",USER17-02,USER18-01,USER19-01,USER20-01,USER21-02,USER22-01";
            tradeIds += ",USER23-01,USER24-01";

            Dictionary<string, string> checks = new Dictionary<string, string>();
            checks["USER19-01"] = "USER19-01";

            string filterBid = string.Empty;
            string filterAid = string.Empty;
            string filterTradeId = string.Empty;
            
            string path_file2 = @"D:\DJCode\DallaRa\data\SJ00_settlements_0423.txt";//settle

            int count_test = 0;
            int count_test2 = 0;

            //初始部位庫存
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positons = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();

            Dictionary<string, decimal> dataMAP2 = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP_profits = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dataMAP_nets = new Dictionary<string, decimal>();

            // Trade ids in this map get TSE 0 and all others TSE 1. Assigning an existing key
            // through the indexer overwrites it, so a repeated entry changes nothing.
            Dictionary<string, string> tSEMaps = new Dictionary<string, string>();
            tSEMaps["6290"] = "6290";//6290:良維
            tSEMaps["8054"] = "8054";//8054:安國
            tSEMaps["6684"] = "6684";//6684:安格
            tSEMaps["2719"] = "2719";//2719:耀文
            tSEMaps["8936"] = "8936";//"肯特"為上櫃股票
            tSEMaps["3402"] = "3402";//3402:漢唐
            tSEMaps["5381"] = "5381";//5381:垣崐
            tSEMaps["3325"] = "3325";//3325旭德
            tSEMaps["4909"] = "4909";//4909:新杊
            tSEMaps["3287"] = "3287";//3287:廣寰科
            tSEMaps["6578"] = "6578";//6578:旭青
            tSEMaps["4513"] = "4513";//4513:智原
            tSEMaps["8088"] = "8088";//8088:品安
            tSEMaps["6264"] = "6264";//6264:富采
            tSEMaps["8097"] = "8097";//8097:超能
            tSEMaps["4726"] = "4726";//4726:永昕
            tSEMaps["8390"] = "8390";//8390:金益鼎
            tSEMaps["6462"] = "6462";//6462:神盾    
            tSEMaps["3666"] = "3666";
            tSEMaps["3529"] = "3529";//3529:力旺
            tSEMaps["6462"] = "6462";//6462:神盾
            tSEMaps["5439"] = "5439";//5439:高技*
            tSEMaps["3228"] = "3228";//3228:金麗科
            tSEMaps["5230"] = "5230";//5230:永裕

            //*.交割檔內容
            Dictionary<string, List<ALNOLIXObjectStockMatch>> matchs2 = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();
            string[] ss_file2 = System.IO.File.ReadAllLines(path_file2);
            foreach (string row_file2 in ss_file2)
            {
                string[] row_values = row_file2.Split('|');

                string msg = row_values[10];
                string val_net = row_values[11];
                string val_profit = row_values[23];

                string bid = row_values[3];
                string aid = row_values[3];
                string tradeId = row_values[5];
                int orderType = FenroDex.GetDataValueInt(row_values[6], "0");
                int checkFail = (FenroDex.GetDataValueDecimal(row_values[9], "0") % 1000) > 0 ? 1 : 0;

                if ((string.IsNullOrEmpty(tradeIds) || tradeIds.Contains(bid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterBid) || filterBid.Contains(bid.ToUpper())) &&
                    (string.IsNullOrEmpty(filterAid) || filterAid.Contains(tradeId.ToUpper())) &&
                    (string.IsNullOrEmpty(filterTradeId) || filterTradeId.Contains(orderType.ToString())) &&
                    (checkFail == 0))
                {
                    // Only order-type-1 and order-type-2 rows become fills.
                    if (orderType == 1 || orderType == 2)
                    {
                        if (msg == "0" || msg == "10")
                        {
                            if (checks.ContainsKey(aid))
                            {
                                continue;
                            }

                            ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch();
                            // TSE is set before the fill is booked, so the statements built during
                            // replay see it.
                            match.TSE = tSEMaps.ContainsKey(tradeId) ? 0 : 1;
                            match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0");
                            match.Bid = row_values[2];
                            match.Aid = row_values[3];
                            match.OrderNo = row_values[4];
                            match.MatchNo = row_values[1];
                            match.TradeId = tradeId;
                            match.BS = row_values[7];
                            match.Qty = FenroDex.GetDataValueDecimal(row_values[9], "0");
                            match.Price = FenroDex.GetDataValueDouble(row_values[8], "0");
                            match.OrderType = orderType;
                            match.RowKey = match.MatchNo;
                            match.SortKey = FenroDex.GetDataValueLong(match.MatchNo, "0");
                            match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo, "0");

                            if (!matchs2.ContainsKey(match.Aid))
                            {
                                matchs2[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                            }
                            matchs2[match.Aid].Add(match);
                            
                            string key = string.Format("{0}_{1}", match.Aid, match.TradeId);
                            if (!dataMAP.ContainsKey(key))
                            {
                                dataMAP[key] = 0;//net
                            }
                            dataMAP[key] = dataMAP[key] + FenroDex.GetDataValueDecimal(val_net, "0");
                            if (!dataMAP2.ContainsKey(key))
                            {
                                dataMAP2[key] = 0;//profit
                            }
                            dataMAP2[key] = dataMAP2[key] + FenroDex.GetDataValueDecimal(val_profit, "0");
                            continue;
                        }
                    }
                }
                if (checkFail == 1)
                {
                    checks[aid] = aid;
                }
                if (msg != "0" && msg != "10")
                {
                    checks[aid] = aid;
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> pair in matchs2)
            {
                string aid = pair.Key;
                if (!checks.ContainsKey(aid))
                {
                    ALNOLIXPortfolioStock portfolio = new ALNOLIXPortfolioStock();

                    //加入前日部位
                    if (positons.ContainsKey(aid))
                    {
                        List<ALNOLIXObjectStockPosition> positions = positons[aid];
                        portfolio.SetPositions(positions, 1);
                    }
                    List<ALNOLIXObjectStockMatch> matchOs = pair.Value;
                    matchOs.Sort();
                    foreach (ALNOLIXObjectStockMatch matchO in matchOs)
                    {
                        portfolio.SetMatch(matchO, 1);
                    }

                    List<ALNOLIXObjectStockStatement> statements = portfolio.GetStatements(string.Empty);
                    foreach (ALNOLIXObjectStockStatement statement in statements)
                    {
                        string key = string.Format("{0}_{1}", statement.Aid, statement.TradeId);
                        if (!dataMAP_nets.ContainsKey(key))
                        {
                            dataMAP_nets[key] = 0;
                        }
                        dataMAP_nets[key] = dataMAP_nets[key] + statement.E50050;

                        List<ALNOLIXObjectStockOffsetStatement> offsetStatements = portfolio.GetOffsetStatements(statement);
                        foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in offsetStatements)
                        {
                            if (!dataMAP_profits.ContainsKey(key))
                            {
                                dataMAP_profits[key] = 0;
                            }
                            dataMAP_profits[key] = dataMAP_profits[key] + offsetStatement.Profit;
                        }
                    }

                }
            }

            foreach (KeyValuePair<string, decimal> pair in dataMAP)
            {
                string key = pair.Key;
                decimal net = pair.Value;
                decimal profit = dataMAP2[key];

                decimal netCale = 0;
                decimal profit2 = 0;
                if (dataMAP_nets.ContainsKey(key))
                {
                    netCale = dataMAP_nets[key];
                    dataMAP_nets.Remove(key);
                }
                if (dataMAP_profits.ContainsKey(key))
                {
                    profit2 = dataMAP_profits[key];
                    dataMAP_profits.Remove(key);
                }

                if (net != netCale)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , net=({1}), netCale=({2})", key, net, netCale);
                    break;
                }
                if (profit != profit2)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profit=({1}), profitCale=({2})", key, profit, profit2);
                    break;
                }
                count_test2 += 1;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", matchs2.Count, checks.Count, count_test, count_test2);

            if (dataMAP_nets.Count > 0)
            {
                foreach (KeyValuePair<string, decimal> pair in dataMAP_nets)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , netCale=({1})", pair.Key, pair.Value);
                    break;
                }

                foreach (KeyValuePair<string, decimal> pair in dataMAP_profits)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profitCale=({1})", pair.Key, pair.Value);
                    break;
                }
            }
        }

    }
}

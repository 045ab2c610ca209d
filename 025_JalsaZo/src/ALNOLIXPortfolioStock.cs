/*
 * Tracks one portfolio's stock trades: fills (matches) become priced statements, open lots are
 * kept per trade id in separate dictionaries for each order type and side, and opposing quantities
 * are netted into offset statements that carry profit. Data enters through SetMatch or SetMatchs.
 * SetStatement picks a path by order type and side, opening lots through AddPosition or closing
 * them through OffsetPosition, and SetDayTrade1 and SetDayTrade2 then pair opposing lots for the
 * same trade id. A yesterday snapshot of lots, set by SetPositions, Clearing or SetConfigNode, is
 * what SetMatchs and SetStatementRedo rebuild the live lots from, so it must be loaded before
 * matches are replayed. Lots, matches, statements and the raw expense-argument text can be written
 * out by GetRow and read back by SetConfigNode, and the Test methods replay pipe-delimited exports
 * through fresh instances and print mismatches to the console.
 */
using ZentaVio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace JalsaZo
{
    /// <summary>
    /// Every field except PRECISION and PRECISION_MV belongs to the instance. The Test methods
    /// create a fresh instance per account, so one account's lots and statements never touch
    /// another's.
    /// </summary>
    public class ALNOLIXPortfolioStock
    {
        #region Field
        /// <summary>
        /// Number of decimal places passed to every Math.Round in the OffsetPosition overload that
        /// takes a statement. With 0, split amounts are rounded to whole units. Math.Round on a
        /// decimal rounds midpoints to even, so a share of 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static int PRECISION = 0;
        /// <summary>
        /// Evaluated once, when the class is first initialised, as 10 raised to PRECISION, which
        /// gives 1 while PRECISION is 0. Assigning PRECISION later does not recompute this value.
        /// </summary>
        public static decimal PRECISION_MV = (decimal)(Math.Pow(10, PRECISION));

        /// <summary>
        /// Public rate fields held per instance. SetExpenseArgs overwrites each one from a Row
        /// whose id equals the field name. The instance itself is what
        /// ALNOLIXObjectStockStatement.Create and ALNOLIXStockStatementsInfo.Create are given.
        /// </summary>
        public decimal FEE = 0.001425m;
        /// <summary>
        /// Set from the min attribute of the FEE row, separately from FEE itself, so a row may
        /// change either value or both.
        /// </summary>
        public decimal FEE_VALUE_MIN = 20;
        /// <summary>
        /// Tax rates keyed by string. A TAX row writes TAXS[key], so it can replace one of these
        /// entries or add a new key, including the empty key when the row has no key attribute. The
        /// keys are stored as given and are not interpreted in this class.
        /// </summary>
        public Dictionary<string,decimal> TAXS = new Dictionary<string,decimal>() 
        {
            {"1_1",0.001m},
            {"1_2",0.001m},
            {"1_3",0.001m},
            {"1_6",0.001m},
            {"1_7",0.001m},
            {"27",0.001m},
            {"1",0.003m},
            {string.Empty,0.003m},
        };
        /// <summary>
        /// Like the fields above, each of these six is replaced only by a Row whose id is exactly
        /// the field name and whose value attribute is non-empty. Otherwise the value from this
        /// initializer stays.
        /// </summary>
        public decimal DEBIT_FEE = 0.0008m;
        public decimal CREDIT_INTEREST = 0.06m;
        public decimal DEBIT_INTEREST = 0.002m;
        public decimal CREDIT_RATE_TSE = 0.6m;
        public decimal CREDIT_RATE_OTC = 0.5m;
        public decimal DEBIT_RATE= 0.9m;

        /// <summary>
        /// Raw text from the last SetExpenseArgs call, kept verbatim so GetRow can write it back
        /// inside the expnseArgs Config element.
        /// </summary>
        private string m_expenseArgs = string.Empty;
        /// <summary>
        /// Matches per trade id, split into two sets. SetMatch sends Normal and CoverSimple order
        /// types to set 1 and every other order type to set 2. SetStatementRedo replays a whole set
        /// for one trade id.
        /// </summary>
        private Dictionary<string, ALNOLIXStockMatchsInfo> m_match1s = new Dictionary<string,ALNOLIXStockMatchsInfo>();
        private Dictionary<string, ALNOLIXStockMatchsInfo> m_match2s = new Dictionary<string, ALNOLIXStockMatchsInfo>();
        /// <summary>
        /// Statements per trade id, split by the statement's DayTradeType: 1 goes to set 1 and any
        /// other value to set 2, as AddStatement decides.
        /// </summary>
        private Dictionary<string, ALNOLIXStockStatementsInfo> m_statement1s = new Dictionary<string, ALNOLIXStockStatementsInfo>();
        private Dictionary<string, ALNOLIXStockStatementsInfo> m_statement2s = new Dictionary<string, ALNOLIXStockStatementsInfo>();
        /// <summary>
        /// Offset statements per trade id, split by DayTradeType in the same way as statements.
        /// GetOffsetStatements looks inside each group by a statement's RowKey, and OffsetPosition
        /// records that key in StatementRowKey.
        /// </summary>
        private Dictionary<string, ALNOLIXStockOffsetStatementsInfo> m_offsetStatement1s = new Dictionary<string, ALNOLIXStockOffsetStatementsInfo>();
        private Dictionary<string, ALNOLIXStockOffsetStatementsInfo> m_offsetStatement2s = new Dictionary<string, ALNOLIXStockOffsetStatementsInfo>();
        /// <summary>
        /// Lot dictionaries come in pairs. A _yesterday member is the snapshot that SetPositions
        /// installs, and the plain member holds the live lots that matches open and offsets
        /// consume. Only SetPositions, SetConfigNode and Clear(1) change the snapshots.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0B_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        /// <summary>
        /// Live lots for the Normal order type, long side, grouped per trade id in an
        /// ALNOLIXStockPositionsInfo.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0S_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        /// <summary>
        /// Live lots for the Normal order type, short side. FindPositions sends any bs other than
        /// Long here.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions0S = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions1B_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        /// <summary>
        /// Live lots that SetPositions files for Sell1B, whatever their side. FindPositions returns
        /// this dictionary for order type 1 and ignores bs.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions1B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions2S_yesterday = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        /// <summary>
        /// Live lots that SetPositions files for Cover2S, whatever their side. FindPositions
        /// returns this dictionary for order type 2 and ignores bs.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> m_positions2S = new Dictionary<string, ALNOLIXStockPositionsInfo>();
        #endregion

        #region Method

        #region Config
        /// <summary>
        /// Loads state from the Configs element that GetRow produces. node must be that element,
        /// because every XPath here is relative to its Config children. Entries are added into the
        /// existing dictionaries without clearing them, so call Clear(1) first for a clean load. A
        /// Key whose id repeats replaces the earlier one, and a Key with no id falls back to the
        /// string.Empty default passed below.
        /// </summary>
        public void SetConfigNode(XmlNode node)
        {
            string key = string.Empty;
            // expnseArgs
            string expnseArgsKey = "expnseArgs";
            // The expense arguments are the Data element under the expnseArgs Config.
            key = "Config[@id='" + expnseArgsKey + "']/Data" ;
            XmlNode expnseArgsNode = node.SelectSingleNode(key);
            // Its OuterXml is handed on whole, so SetExpenseArgs can parse it and GetRow can write
            // it back unchanged. When there is no such element, SetExpenseArgs receives an empty
            // string and leaves the rates as they were.
            string expnseArgsStr = expnseArgsNode != null ? expnseArgsNode.OuterXml : string.Empty;
            SetExpenseArgs(expnseArgsStr);

            // match
            string match1Key = "match1";
            // Each Config section holds one Key element per trade id. The whole Key node is passed
            // to the entry type's Create, which rebuilds the entry's contents from it.
            XmlNodeList matchs1Nodes = node.SelectNodes("Config[@id='" + match1Key + "']/Key");
            for (int i = 0; i < matchs1Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(matchs1Nodes[i], "id", string.Empty);
                // Indexer assignment, so a trade id already in the dictionary from an earlier load
                // is replaced rather than causing an error.
                m_match1s[id] = ALNOLIXStockMatchsInfo.Create(matchs1Nodes[i]);
            }

            string match2Key = "match2";
            XmlNodeList matchs2Nodes = node.SelectNodes("Config[@id='" + match2Key + "']/Key");
            for (int i = 0; i < matchs2Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(matchs2Nodes[i], "id", string.Empty);
                m_match2s[id] = ALNOLIXStockMatchsInfo.Create(matchs2Nodes[i]);
            }

            // statement
            string statement1Key = "statement1";
            XmlNodeList statements1Nodes = node.SelectNodes("Config[@id='" + statement1Key + "']/Key");
            for (int i = 0; i < statements1Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(statements1Nodes[i], "id", string.Empty);
                // Statements are rebuilt with this instance passed in. Matches, offset statements
                // and lots are rebuilt from the node alone.
                m_statement1s[id] = ALNOLIXStockStatementsInfo.Create(this, statements1Nodes[i]);
            }

            string statement2Key = "statement2";
            XmlNodeList statements2Nodes = node.SelectNodes("Config[@id='" + statement2Key + "']/Key");
            for (int i = 0; i < statements2Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(statements2Nodes[i], "id", string.Empty);
                m_statement2s[id] = ALNOLIXStockStatementsInfo.Create(this, statements2Nodes[i]);
            }

            // offsetStatement
            string offsetStatement1Key = "offsetStatement1";
            XmlNodeList offsetStatements1Nodes = node.SelectNodes("Config[@id='" + offsetStatement1Key + "']/Key");
            for (int i = 0; i < offsetStatements1Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(offsetStatements1Nodes[i], "id", string.Empty);
                // Offset statements are restored directly. GetProfit and GetOffsetStatements read
                // them without re-running any offset.
                m_offsetStatement1s[id] = ALNOLIXStockOffsetStatementsInfo.Create(offsetStatements1Nodes[i]);
            }

            string offsetStatement2Key = "offsetStatement2";
            XmlNodeList offsetStatements2Nodes = node.SelectNodes("Config[@id='" + offsetStatement2Key + "']/Key");
            for (int i = 0; i < offsetStatements2Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(offsetStatements2Nodes[i], "id", string.Empty);
                m_offsetStatement2s[id] = ALNOLIXStockOffsetStatementsInfo.Create(offsetStatements2Nodes[i]);
            }

            // positions0B_yesterday
            string positions0Byesterday_Key = "positions0B_yesterday";
            // Yesterday snapshots are restored as they were stored. A load can therefore bring
            // back both the snapshot and the live lots without replaying any match.
            XmlNodeList positions0Byesterday_Nodes = node.SelectNodes("Config[@id='" + positions0Byesterday_Key + "']/Key");
            for (int i = 0; i < positions0Byesterday_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions0Byesterday_Nodes[i], "id", string.Empty);
                m_positions0B_yesterday[id] = ALNOLIXStockPositionsInfo.Create(positions0Byesterday_Nodes[i]);
            }

            // positions0B
            string positions0B_Key = "positions0B";
            XmlNodeList positions0B_Nodes = node.SelectNodes("Config[@id='" + positions0B_Key + "']/Key");
            for (int i = 0; i < positions0B_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions0B_Nodes[i], "id", string.Empty);
                // Live lots are restored independently of the snapshot loaded above. The two need
                // not agree until SetMatchs or SetStatementRedo re-seeds the live set from the
                // snapshot.
                m_positions0B[id] = ALNOLIXStockPositionsInfo.Create(positions0B_Nodes[i]);
            }

            // positions0S_yesterday
            string positions0Syesterday_Key = "positions0S_yesterday";
            XmlNodeList positions0Syesterday_Nodes = node.SelectNodes("Config[@id='" + positions0Syesterday_Key + "']/Key");
            for (int i = 0; i < positions0Syesterday_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions0Syesterday_Nodes[i], "id", string.Empty);
                m_positions0S_yesterday[id] = ALNOLIXStockPositionsInfo.Create(positions0Syesterday_Nodes[i]);
            }

            // positions0S
            string positions0S_Key = "positions0S";
            XmlNodeList positions0S_Nodes = node.SelectNodes("Config[@id='" + positions0S_Key + "']/Key");
            for (int i = 0; i < positions0S_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions0S_Nodes[i], "id", string.Empty);
                m_positions0S[id] = ALNOLIXStockPositionsInfo.Create(positions0S_Nodes[i]);
            }

            // positions1B_yesterday
            string positions1Byesterday_Key = "positions1B_yesterday";
            XmlNodeList positions1Byesterday_Nodes = node.SelectNodes("Config[@id='" + positions1Byesterday_Key + "']/Key");
            for (int i = 0; i < positions1Byesterday_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions1Byesterday_Nodes[i], "id", string.Empty);
                m_positions1B_yesterday[id] = ALNOLIXStockPositionsInfo.Create(positions1Byesterday_Nodes[i]);
            }

            // positions1B
            string positions1B_Key = "positions1B";
            XmlNodeList positions1B_Nodes = node.SelectNodes("Config[@id='" + positions1B_Key + "']/Key");
            for (int i = 0; i < positions1B_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions1B_Nodes[i], "id", string.Empty);
                m_positions1B[id] = ALNOLIXStockPositionsInfo.Create(positions1B_Nodes[i]);
            }

            // positions2S_yesterday
            string positions2Syesterday_Key = "positions2S_yesterday";
            XmlNodeList positions2Syesterday_Nodes = node.SelectNodes("Config[@id='" + positions2Syesterday_Key + "']/Key");
            for (int i = 0; i < positions2Syesterday_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions2Syesterday_Nodes[i], "id", string.Empty);
                m_positions2S_yesterday[id] = ALNOLIXStockPositionsInfo.Create(positions2Syesterday_Nodes[i]);
            }

            // positions2S
            string positions2S_Key = "positions2S";
            XmlNodeList positions2S_Nodes = node.SelectNodes("Config[@id='" + positions2S_Key + "']/Key");
            for (int i = 0; i < positions2S_Nodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positions2S_Nodes[i], "id", string.Empty);
                m_positions2S[id] = ALNOLIXStockPositionsInfo.Create(positions2S_Nodes[i]);
            }
        }

        /// <summary>
        /// Writes the state as one Configs element into sb, in the layout SetConfigNode reads back.
        /// There is one Config per dictionary, with the id that SetConfigNode selects on, one Key
        /// per trade id, and each entry's own GetRow output inside it. An empty dictionary still
        /// produces an empty Config element.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Configs>");

            // expnseArgs
            string expnseArgsKey = "expnseArgs";
            // The ids written here must stay identical to the XPath ids in SetConfigNode,
            // including the spelling expnseArgs, or the round trip loses that section.
            sb.AppendFormat("<Config id='{0}' >", expnseArgsKey);
            // m_expenseArgs is passed as a format argument, not as the format string, so braces
            // inside it are not read as format items. When it came from SetConfigNode it is the
            // Data element's OuterXml, which puts it back under Config/Data for the next load.
            sb.AppendFormat("{0}", m_expenseArgs);
            sb.AppendFormat("</Config>");

            // match1
            string match1Key = "match1";
            sb.AppendFormat("<Config id='{0}' >", match1Key);
            // Entries are written in dictionary enumeration order. SetConfigNode keys them by id,
            // so that order does not matter on load.
            foreach (var child in m_match1s)
            {
                // The trade id becomes the Key's id attribute, which SetConfigNode reads back as
                // the dictionary key.
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // match2
            string match2Key = "match2";
            sb.AppendFormat("<Config id='{0}' >", match2Key);
            foreach (var child in m_match2s)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                // Each entry writes its own body. Only the wrapping Config and Key elements are
                // produced here.
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // statement1
            string statement1Key = "statement1";
            sb.AppendFormat("<Config id='{0}' >", statement1Key);
            foreach (var child in m_statement1s)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // statement2
            string statement2Key = "statement2";
            sb.AppendFormat("<Config id='{0}' >", statement2Key);
            foreach (var child in m_statement2s)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // offsetStatement1
            string offsetStatement1Key = "offsetStatement1";
            sb.AppendFormat("<Config id='{0}' >", offsetStatement1Key);
            foreach (var child in m_offsetStatement1s)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // offsetStatement2
            string offsetStatement2Key = "offsetStatement2";
            sb.AppendFormat("<Config id='{0}' >", offsetStatement2Key);
            foreach (var child in m_offsetStatement2s)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions0B_yesterday
            string positions0Byesterday_Key = "positions0B_yesterday";
            // Snapshots are written before their live counterparts, but SetConfigNode selects each
            // section by id, so the order of Config sections does not matter on load.
            sb.AppendFormat("<Config id='{0}' >", positions0Byesterday_Key);
            foreach (var child in m_positions0B_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions0B
            string positions0B_Key = "positions0B";
            sb.AppendFormat("<Config id='{0}' >", positions0B_Key);
            foreach (var child in m_positions0B)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions0S_yesterday
            string positions0Syesterday_Key = "positions0S_yesterday";
            sb.AppendFormat("<Config id='{0}' >", positions0Syesterday_Key);
            foreach (var child in m_positions0S_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions0S
            string positions0S_Key = "positions0S";
            sb.AppendFormat("<Config id='{0}' >", positions0S_Key);
            foreach (var child in m_positions0S)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions1B_yesterday
            string positions1Byesterday_Key = "positions1B_yesterday";
            sb.AppendFormat("<Config id='{0}' >", positions1Byesterday_Key);
            foreach (var child in m_positions1B_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions1B
            string positions1B_Key = "positions1B";
            sb.AppendFormat("<Config id='{0}' >", positions1B_Key);
            foreach (var child in m_positions1B)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions2S_yesterday
            string positions2Syesterday_Key = "positions2S_yesterday";
            sb.AppendFormat("<Config id='{0}' >", positions2Syesterday_Key);
            foreach (var child in m_positions2S_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // positions2S
            string positions2S_Key = "positions2S";
            sb.AppendFormat("<Config id='{0}' >", positions2S_Key);
            foreach (var child in m_positions2S)
            {
                sb.AppendFormat("<Key id='{0}' >", child.Key);
                child.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");
            
            // Closing the outer element leaves sb holding one complete element that a later
            // SetConfigNode call can take as its node.
            sb.Append("</Configs>");
        }

        /// <summary>
        /// Stores data verbatim first, so GetRow echoes it back even when it does not parse, and
        /// then applies each Row to the rate fields. Rates are only ever overwritten and never
        /// reset to their defaults, so a value set by an earlier call survives a later call that
        /// has no Row for it.
        /// </summary>
        public void SetExpenseArgs(string data)
        {
            m_expenseArgs = data;

            DJXmlConfig xmlConfig = new DJXmlConfig();
            // The null-check below covers input that yields no ConfNode, such as an empty string.
            // In that case nothing is applied and the previous rates stay.
            xmlConfig.SetConfigStr(data, null);
            if (xmlConfig.ConfNode != null)
            {
                // Both //Data and //Row search the whole document. The Data node is only checked
                // for presence, and once it exists every Row anywhere in the document is applied.
                XmlNode dataNode = xmlConfig.ConfNode.SelectSingleNode("//Data");
                if (dataNode != null)
                {
                    XmlNodeList rowNodes = xmlConfig.ConfNode.SelectNodes("//Row");
                    foreach (XmlNode rowNode in rowNodes)
                    {
                        // All four attributes are read for every row. Each case uses only the ones
                        // it needs, and an absent attribute comes back as an empty string, which
                        // the cases treat as "leave unchanged".
                        string id = FenroDex.GetDataValue(rowNode, "id", string.Empty);
                        string key = FenroDex.GetDataValue(rowNode, "key", string.Empty);
                        string value = FenroDex.GetDataValue(rowNode, "value", string.Empty);
                        string min = FenroDex.GetDataValue(rowNode, "min", string.Empty);
                        // Ids that match no case are ignored. For example, a Row with id FEE,
                        // value 0.002 and min 10 sets FEE to 0.002 and FEE_VALUE_MIN to 10. A FEE
                        // row carrying only min changes FEE_VALUE_MIN and leaves FEE alone.
                        switch (id)
                        {
                            case "FEE":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    // The string "0" is the fallback argument given to
                                    // GetDataValueDecimal for every rate.
                                    this.FEE = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                if (!string.IsNullOrEmpty(min))
                                {
                                    this.FEE_VALUE_MIN = FenroDex.GetDataValueDecimal(min, "0");
                                }

                                break;
                            case "TAX":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    // The key attribute picks the TAXS entry. A TAX row without a
                                    // key writes the string.Empty entry, and a new key adds an
                                    // entry instead of replacing one.
                                    this.TAXS[key] = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                break;
                            case "DEBIT_FEE":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.DEBIT_FEE = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                break;
                            case "CREDIT_INTEREST":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.CREDIT_INTEREST = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                break;
                            case "DEBIT_INTEREST":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.DEBIT_INTEREST = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                break;
                            case "CREDIT_RATE_TSE":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.CREDIT_RATE_TSE = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                break;
                            case "CREDIT_RATE_OTC":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.CREDIT_RATE_OTC = FenroDex.GetDataValueDecimal(value, "0");
                                }

                                break;
                            case "DEBIT_RATE":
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
        /// Empties matches, statements, offset statements and live lots. The yesterday snapshots
        /// are emptied only when yesterday is 1. SetMatchs passes 0 so the snapshot survives and
        /// can re-seed the live lots. The rate fields and m_expenseArgs are left untouched.
        /// </summary>
        public void Clear(int yesterday)
        {
            m_match1s.Clear();
            m_match2s.Clear();

            m_statement1s.Clear();
            m_statement2s.Clear();

            m_offsetStatement1s.Clear();
            m_offsetStatement2s.Clear();

            m_positions0B.Clear();
            m_positions0S.Clear();
            m_positions1B.Clear();
            m_positions2S.Clear();

            // Any value other than 1 keeps the snapshots, so 0 and 2 behave the same.
            if (yesterday == 1)
            {
                m_positions0B_yesterday.Clear();
                m_positions0S_yesterday.Clear();
                m_positions1B_yesterday.Clear();
                m_positions2S_yesterday.Clear();
            }
        }

        /// <summary>
        /// End-of-day roll that turns the current live lots into the new base. GetPositions(0, ...)
        /// yields one cloned entry per live lot with Qty above 0, and each entry gets its own
        /// Clearing call. SetPositions with addToday 1 then installs them as both the new snapshot
        /// and the new live lots, so lots whose Qty reached 0 disappear.
        /// </summary>
        public void Clearing()
        {
            // Kind 0 keys include each lot's own key, so lots are not merged and every surviving
            // lot is carried forward on its own.
            Dictionary<string, ALNOLIXObjectStockPosition> positions = GetPositions(0,string.Empty);
            // Copied into a list because SetPositions takes a list. The dictionary keys are no
            // longer needed.
            List<ALNOLIXObjectStockPosition> newPositions = positions.Values.ToList();
            foreach (ALNOLIXObjectStockPosition position in newPositions)
            {
                position.Clearing();
            }
            // addToday 1 also replaces the live lots, so after this call the snapshot and the live
            // set hold the same lots.
            SetPositions(newPositions, 1);

            //清算後Match與Statement清空
            m_match1s.Clear();
            // Live lots are not emptied here because SetPositions has just replaced them with the
            // cleared ones.
            m_match2s.Clear();

            m_statement1s.Clear();
            m_statement2s.Clear();

            m_offsetStatement1s.Clear();
            m_offsetStatement2s.Clear();

        }

        #region Position
        /// <summary>
        /// Builds new snapshot dictionaries from positions and swaps them in. Each lot is routed by
        /// OrderType and BS: Normal long goes to 0B, Normal with any other BS to 0S, every Sell1B
        /// lot to 1B and every Cover2S lot to 2S. When addToday is 1, the live dictionaries are
        /// replaced as well. Any other addToday value leaves the live lots as they were.
        /// </summary>
        public void SetPositions(List<ALNOLIXObjectStockPosition> positions, int addToday)
        {
            // Fresh dictionaries are filled first and swapped in afterwards, so the old snapshot
            // stays readable while the list is walked.
            Dictionary<string, ALNOLIXStockPositionsInfo> positions0B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions0S = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions1B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> positions2S = new Dictionary<string, ALNOLIXStockPositionsInfo>();

            // These are filled only when addToday is 1. Otherwise they are built and discarded.
            Dictionary<string, ALNOLIXStockPositionsInfo> today_Positions0B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> today_Positions0S = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> today_Positions1B = new Dictionary<string, ALNOLIXStockPositionsInfo>();
            Dictionary<string, ALNOLIXStockPositionsInfo> today_Positions2S = new Dictionary<string, ALNOLIXStockPositionsInfo>();

            Dictionary<string, ALNOLIXStockPositionsInfo> currPositionsYesterday = null;
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositionsToday = null;

            foreach (ALNOLIXObjectStockPosition position in positions)
            {
                int orderType = position.OrderType;
                string bs = position.BS;
                string tradeId = position.TradeId;
                currPositionsToday = null;

                if (position.OrderType == (int)EnumStatementOrderType.Normal)
                {
                    if (position.BS == EnumBSType.Long)
                    {
                        currPositionsYesterday = positions0B;
                        currPositionsToday = today_Positions0B;
                    }
                    else
                    {
                        currPositionsYesterday = positions0S;
                        currPositionsToday = today_Positions0S;
                    }
                }
                else if (position.OrderType == (int)EnumStatementOrderType.Sell1B)
                {
                    currPositionsYesterday = positions1B;
                    currPositionsToday = today_Positions1B;
                }
                else if (position.OrderType == (int)EnumStatementOrderType.Cover2S)
                {
                    currPositionsYesterday = positions2S;
                    currPositionsToday = today_Positions2S;
                }

                if (currPositionsYesterday != null)
                {
                    // Lots are grouped by TradeId, and a group is created the first time its trade
                    // id appears in the list.
                    if (!currPositionsYesterday.ContainsKey(tradeId))
                    {
                        currPositionsYesterday[tradeId] = new ALNOLIXStockPositionsInfo();
                    }
                    ALNOLIXStockPositionsInfo positionInfo = currPositionsYesterday[tradeId];
                    // Each target dictionary receives its own Clone() of the lot, so the snapshot
                    // and the live set are filled from separate Clone calls.
                    positionInfo.Add(position.Clone());
                }

                if (addToday == 1)
                {
                    if (currPositionsToday != null)
                    {
                        if (!currPositionsToday.ContainsKey(tradeId))
                        {
                            currPositionsToday[tradeId] = new ALNOLIXStockPositionsInfo();
                        }
                        ALNOLIXStockPositionsInfo positionInfo = currPositionsToday[tradeId];
                        positionInfo.Add(position.Clone());
                    }
                }
            }

            // The snapshot dictionaries are replaced whole. Lots from the earlier snapshot are
            // dropped, including those of trade ids absent from positions.
            m_positions0B_yesterday = positions0B;
            m_positions0S_yesterday = positions0S;
            m_positions1B_yesterday = positions1B;
            m_positions2S_yesterday = positions2S;

            // With addToday 1 and an empty positions list, every live dictionary ends up empty.
            if (addToday == 1)
            {
                m_positions0B = today_Positions0B;
                m_positions0S = today_Positions0S;
                m_positions1B = today_Positions1B;
                m_positions2S = today_Positions2S;
            }
        }
        #endregion
        #endregion
        #region State
        /// <summary>
        /// Adds one match and updates statements and lots to match. The match goes to set 1 when
        /// its OrderType is Normal or CoverSimple and to set 2 otherwise, under its TradeId.
        /// ALNOLIXStockMatchsInfo.Add reports what to do: 0 means nothing to post, -1 rebuilds the
        /// whole set for this trade id through SetStatementRedo, and a positive value posts just
        /// this match through SetStatement. The method returns 0, 1, or -1 when posting could not
        /// offset everything it had to.
        /// </summary>
        public int SetMatch(ALNOLIXObjectStockMatch match, int doDayTrade)
        {
            int result = 0;
            string rowKey = match.RowKey;
            string tradeId = match.TradeId;
            // Example: a CoverSimple match is type 1 and shares set 1 with Normal matches. That is
            // why SetStatementRedo for type 1 rebuilds the order-type-0 lots.
            int type = (match.OrderType == (int)EnumStatementOrderType.Normal || match.OrderType == (int)EnumStatementOrderType.CoverSimple) ? 1 : 2;
            Dictionary<string, ALNOLIXStockMatchsInfo> matchs = type == 1 ? m_match1s : m_match2s;
            if (!matchs.ContainsKey(tradeId))
            {
                // A group is created on first use. Every later match for the trade id is added to
                // that same group.
                matchs[tradeId] = new ALNOLIXStockMatchsInfo();
            }
            int ret = matchs[tradeId].Add(match);
            if (ret == 0)
            {
                result = 0;
            }
            else if (ret == -1)//全取消
            {
                // Full rebuild with day-trade pairing at the end (argument 1). Only a -1 from the
                // rebuild is passed through; any other result becomes 1.
                ret = this.SetStatementRedo(tradeId, type, 1);
                result = (ret == -1 ? -1 : 1);
            }
            else if (ret > 0)
            {
                // Both posting paths ask for immediate day-trade pairing. A result of 0 from
                // SetStatement, such as a sell that closed its lots completely, is still reported
                // as 1.
                ret = this.SetStatement(match, 1);
                result = (ret == -1 ? -1 : 1);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds today's state from a full list of matches. Clear(0) empties everything except
        /// the yesterday snapshot, the live lots are re-seeded from clones of that snapshot, and
        /// the matches are then sorted in place and posted one by one, so the caller's list ends up
        /// reordered. The result is 1 unless some SetMatch returned less than 1, in which case it
        /// is the last such value: returns of 1, -1, 0, 1 give 0.
        /// </summary>
        public int SetMatchs(List<ALNOLIXObjectStockMatch> matchs)
        {
            int result = 1;
            this.Clear(0);

            // 昨日庫存
            int tdate = 0;
            // Parallel arrays that name the four snapshot dictionaries in FindPositionsYesterday
            // terms: (0, Long), (0, Short), (1, Long) and (2, Short). For order types 1 and 2 the
            // side does not affect the lookup.
            int[] orderTypes ={ 0, 0, 1, 2 };
            string[] bss ={ EnumBSType.Long, EnumBSType.Short, EnumBSType.Long, EnumBSType.Short };
            for (int i = 0; i < orderTypes.Length; i++)
            {
                int orderType = orderTypes[i];
                string bs = bss[i];
                Dictionary<string, ALNOLIXStockPositionsInfo> positionsInfos = this.FindPositionsYesterday(orderType, bs);
                foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> positionInfoP in positionsInfos)
                {
                    string tradeId = positionInfoP.Key;
                    ALNOLIXStockPositionsInfo positionInfo = positionInfoP.Value;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> positionP in positionInfo.Positions)
                    {
                        ALNOLIXObjectStockPosition position = positionP.Value;
                        // A clone is added rather than the snapshot's own lot, because offsetting
                        // changes a live lot's Qty and amounts in place.
                        AddPosition(position.Clone());
                    }
                }
            }

            // Holds each distinct TradeId seen. The dictionary is used only as a set.
            Dictionary<string, string> dayTradeTradeId = new Dictionary<string, string>();
            // Sorting uses the match type's own ordering. Offsets consume lots already open, so a
            // closing match must come after the match that opened what it closes.
            matchs.Sort();
            foreach (ALNOLIXObjectStockMatch match in matchs)
            {
                string tradeId = match.TradeId;
                dayTradeTradeId[tradeId] = tradeId;

                // 今日成交
                tdate = match.TDate; //最後交易日
                // SetMatch already pairs day trades after each posting. The loop below runs
                // SetDayTrade1 and SetDayTrade2 once more per trade id after all matches are in.
                int ret = this.SetMatch(match,1);
                // A non-positive return overwrites result and a later 1 never restores it, so any
                // failure or zero return shows in the final value.
                result = ret < 1 ? ret : result;
            }

            // 當沖
            foreach (KeyValuePair<string, string> kvp in dayTradeTradeId)
            {
                string tradeId = kvp.Value;
                // tdate is the TDate of the last match in sorted order. It is the same date for
                // every trade id, and SetDayTrade2 pairs only lots dated on it.
                this.SetDayTrade1(tdate, tradeId);
                this.SetDayTrade2(tdate, tradeId);
            }
            return result;
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns the matches of one trade id, or of all trade ids when tradeId is null or empty,
        /// with set 1 before set 2 in both cases. A new list is built on every call, and an unknown
        /// trade id gives an empty list.
        /// </summary>
        public List<ALNOLIXObjectStockMatch> GetMatchs(string tradeId)
        {
            List<ALNOLIXObjectStockMatch> matchs = new List<ALNOLIXObjectStockMatch>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_match1s.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> child in m_match1s[tradeId].Matchs)
                    {
                        matchs.Add(child.Value);
                    }
                }

                if (m_match2s.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> child in m_match2s[tradeId].Matchs)
                    {
                        matchs.Add(child.Value);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXStockMatchsInfo> sub in m_match1s)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> child in sub.Value.Matchs)
                    {
                        matchs.Add(child.Value);
                    }
                }

                foreach (KeyValuePair<string, ALNOLIXStockMatchsInfo> sub in m_match2s)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> child in sub.Value.Matchs)
                    {
                        matchs.Add(child.Value);
                    }
                }
            }
            return matchs;
        }

        /// <summary>
        /// Same lookup as GetMatchs, over the statement sets. Statements with DayTradeType 1 come
        /// first, then all others.
        /// </summary>
        public List<ALNOLIXObjectStockStatement> GetStatements(string tradeId)
        {
            List<ALNOLIXObjectStockStatement> statements = new List<ALNOLIXObjectStockStatement>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_statement1s.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> child in m_statement1s[tradeId].Statements)
                    {
                        statements.Add(child.Value);
                    }
                }
                if (m_statement2s.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> child in m_statement2s[tradeId].Statements)
                    {
                        statements.Add(child.Value);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXStockStatementsInfo> sub in m_statement1s)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> child in sub.Value.Statements)
                    {
                        statements.Add(child.Value);
                    }
                }

                foreach (KeyValuePair<string, ALNOLIXStockStatementsInfo> sub in m_statement2s)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> child in sub.Value.Statements)
                    {
                        statements.Add(child.Value);
                    }
                }
            }
            return statements;
        }

        /// <summary>
        /// Returns the offset statements recorded against one statement, found by its TradeId and
        /// RowKey in both offset sets. OffsetPosition stores the closing side's row key on each
        /// record, so a sell that consumed two lots yields two entries here. A statement that
        /// closed nothing gives an empty list.
        /// </summary>
        public List<ALNOLIXObjectStockOffsetStatement> GetOffsetStatements(ALNOLIXObjectStockStatement statement)
        {
            List<ALNOLIXObjectStockOffsetStatement> offsetStatements = new List<ALNOLIXObjectStockOffsetStatement>();
            // Both keys come from the statement, so a split sale piece with a suffixed RowKey
            // finds only the offsets made for that piece.
            string tradeId = statement.TradeId;
            string statementRowKey = statement.RowKey;
            if (m_offsetStatement1s.ContainsKey(tradeId))
            {
                if (m_offsetStatement1s[tradeId].OffsetStatements.ContainsKey(statementRowKey))
                {
                    foreach (ALNOLIXObjectStockOffsetStatement child in m_offsetStatement1s[tradeId].OffsetStatements[statementRowKey])
                    {
                        offsetStatements.Add(child);
                    }
                }
            }

            if (m_offsetStatement2s.ContainsKey(tradeId))
            {
                if (m_offsetStatement2s[tradeId].OffsetStatements.ContainsKey(statementRowKey))
                {
                    foreach (ALNOLIXObjectStockOffsetStatement child in m_offsetStatement2s[tradeId].OffsetStatements[statementRowKey])
                    {
                        offsetStatements.Add(child);
                    }
                }
            }
            return offsetStatements;
        }

        /// <summary>
        /// Sums the Profit totals of the offset groups for one trade id, or for every trade id when
        /// tradeId is null or empty. Both the statement-driven and the lot-pairing offsets are
        /// included, and a trade id with no offsets gives 0.
        /// </summary>
        public decimal GetProfit(string tradeId)
        {
            decimal result = 0;
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_offsetStatement1s.ContainsKey(tradeId))
                {
                    result += m_offsetStatement1s[tradeId].Profit;
                }
                if (m_offsetStatement2s.ContainsKey(tradeId))
                {
                    result += m_offsetStatement2s[tradeId].Profit;
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXStockOffsetStatementsInfo> sub in m_offsetStatement1s)
                {
                    result += sub.Value.Profit;
                }

                foreach (KeyValuePair<string, ALNOLIXStockOffsetStatementsInfo> sub in m_offsetStatement2s)
                {
                    result += sub.Value.Profit;
                }
            }
            return result;
        }

        /// <summary>
        /// Flattens the live lots of all four dictionaries into one dictionary of clones. Lots with
        /// Qty of 0 or less are skipped, and when tradeId is non-empty so are lots of other trade
        /// ids. Kind 0 keys each lot by dictionary trade id, OrderType, BS and its own lot key;
        /// kind 1 keys by TradeId, OrderType and BS and merges lots that share a key. Any other
        /// kind leaves the key empty, so every lot merges under the empty key.
        /// </summary>
        public Dictionary<string, ALNOLIXObjectStockPosition> GetPositions(int kind, string tradeId)
        {
            Dictionary<string, ALNOLIXObjectStockPosition> positions = new Dictionary<string, ALNOLIXObjectStockPosition>();
            // Fixed order: 0B, 0S, 1B, 2S. Under kind 1 this decides which lot is cloned first for
            // a merged key.
            Dictionary<string, ALNOLIXStockPositionsInfo>[] infos ={ m_positions0B, m_positions0S, m_positions1B, m_positions2S };
            for (int i = 0; i < infos.Length; i++)
            {
                foreach (KeyValuePair<string, ALNOLIXStockPositionsInfo> infoKVP in infos[i])
                {
                    string key = infoKVP.Key;
                    ALNOLIXStockPositionsInfo info = infoKVP.Value;
                    Dictionary<string, ALNOLIXObjectStockPosition> pts = info.Positions;
                    // The filter uses the dictionary key, while the kind-1 key below uses the
                    // lot's own TradeId.
                    if (string.IsNullOrEmpty(tradeId) || tradeId == key)
                    {
                        decimal temp = 0;
                        foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> ptsKvp in pts)
                        {
                            string positionKey = ptsKvp.Key;
                            ALNOLIXObjectStockPosition position = ptsKvp.Value;

                            string newKey = string.Empty;
                            temp += position.Qty;
                            // Lots already used up to zero stay out of the result even if they are
                            // still in the dictionary.
                            if (position.Qty > 0)
                            {
                                if (kind == 0)
                                {
                                    newKey = string.Format("{0}_{1}_{2}_{3}", key, position.OrderType, position.BS, positionKey);
                                }
                                else if (kind == 1)
                                {
                                    newKey = string.Format("{0}_{1}_{2}", position.TradeId, position.OrderType, position.BS);
                                }

                                // On a merge, Qty and E50081 are summed and Price is set to 0,
                                // because the merged entry no longer has a single price. Other
                                // fields keep the first lot's values. Example: lots of 1000 with
                                // E50081 50000 and 2000 with E50081 99000 merge into Qty 3000,
                                // E50081 149000, Price 0.
                                if (positions.ContainsKey(newKey))
                                {
                                    positions[newKey].Price = 0;
                                    positions[newKey].Qty += position.Qty;
                                    positions[newKey].E50081 += position.E50081;
                                }
                                else
                                {
                                    // The first lot under a key is cloned, so the summing above
                                    // changes the clone and not the live lot.
                                    positions[newKey] = position.Clone();
                                }
                            }
                        }
                    }
                }
            }
            return positions;
        }
        #endregion

        #region Other
        /// <summary>
        /// Maps an order type and side to a live lot dictionary. Normal uses bs: Long gives 0B and
        /// anything else 0S. Order type 1 gives 1B and 2 gives 2S, whatever bs is. Any other order
        /// type returns null, which AddPosition, CheckOffsetPosition and OffsetPosition treat as
        /// having no lots.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> FindPositions(int orderType, string bs)
        {
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositions = null;
            if (orderType == (int)EnumStatementOrderType.Normal)
            {
                if (bs == EnumBSType.Long)
                {
                    currPositions = m_positions0B;
                }
                else
                {
                    currPositions = m_positions0S;
                }
            }
            else if (orderType == 1)
            {
                currPositions = m_positions1B;
            }
            else if (orderType == 2)
            {
                currPositions = m_positions2S;
            }
            return currPositions;
        }

        /// <summary>
        /// Same mapping as FindPositions, but over the yesterday snapshots. SetMatchs and
        /// SetStatementRedo use it to re-seed live lots.
        /// </summary>
        private Dictionary<string, ALNOLIXStockPositionsInfo> FindPositionsYesterday(int orderType, string bs)
        {
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositions = null;
            if (orderType == (int)EnumStatementOrderType.Normal)
            {
                if (bs == EnumBSType.Long)
                {
                    currPositions = m_positions0B_yesterday;
                }
                else
                {
                    currPositions = m_positions0S_yesterday;
                }
            }
            else if (orderType == 1)
            {
                currPositions = m_positions1B_yesterday;
            }
            else if (orderType == 2)
            {
                currPositions = m_positions2S_yesterday;
            }
            return currPositions;
        }

        /// <summary>
        /// Files a lot under its TradeId in the dictionary FindPositions picks for its OrderType
        /// and BS, creating the trade's group on first use. A lot whose OrderType maps to no
        /// dictionary is dropped silently. The object passed in is stored as it is, so callers hand
        /// in clones when the source must stay unchanged.
        /// </summary>
        private void AddPosition(ALNOLIXObjectStockPosition position)
        {
            // 根據type,bs找相對應的positionsInfo
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositions = this.FindPositions(position.OrderType, position.BS);

            if (currPositions != null)
            {
                string tradeId = position.TradeId;
                if (!currPositions.ContainsKey(tradeId))
                {
                    currPositions[tradeId] = new ALNOLIXStockPositionsInfo();
                }
                ALNOLIXStockPositionsInfo positionInfo = currPositions[tradeId];
                positionInfo.Add(position);
            }
        }

        /// <summary>
        /// Files a statement by DayTradeType (1 to set 1, any other value to set 2) and then by
        /// TradeId, creating the group on first use. The group's own Add decides what happens to a
        /// repeated row key.
        /// </summary>
        private void AddStatement(ALNOLIXObjectStockStatement statement)
        {
            Dictionary<string, ALNOLIXStockStatementsInfo> currStatements = null;
            string tradeId = statement.TradeId;
            if (statement.DayTradeType == 1)
            {
                currStatements = m_statement1s;
            }
            else
            {
                currStatements = m_statement2s;
            }
            if (!currStatements.ContainsKey(tradeId))
            {
                currStatements[tradeId] = new ALNOLIXStockStatementsInfo();
            }
            ALNOLIXStockStatementsInfo statementInfo = currStatements[tradeId];
            statementInfo.Add(statement);
        }

        /// <summary>
        /// Files an offset statement by DayTradeType and TradeId in the same way as AddStatement.
        /// GetOffsetStatements and GetProfit read these groups.
        /// </summary>
        private void AddOffsetStatement(ALNOLIXObjectStockOffsetStatement offsetStatement)
        {
            Dictionary<string, ALNOLIXStockOffsetStatementsInfo> currOffsetStatements = null;
            string tradeId = offsetStatement.TradeId;

            if (offsetStatement.DayTradeType == 1)
            {
                currOffsetStatements = m_offsetStatement1s;
            }
            else
            {
                currOffsetStatements = m_offsetStatement2s;
            }
            if (!currOffsetStatements.ContainsKey(tradeId))
            {
                currOffsetStatements[tradeId] = new ALNOLIXStockOffsetStatementsInfo();
            }
            ALNOLIXStockOffsetStatementsInfo offsetStatementInfo = currOffsetStatements[tradeId];
            offsetStatementInfo.Add(offsetStatement);
        }

        //檢查放空或先買後賣扣抵倉位，回傳値最後剩餘的部份
        private decimal CheckOffsetPosition(int direction, int tdate, string tradeId, int orderType, string bs, decimal qty)
        {
            // Read-only: it sums the eligible Qty and subtracts it from qty without changing any
            // lot. direction 0 counts lots dated before tdate, 1 counts lots dated exactly tdate,
            // 2 takes the group's total Qty, and any other direction counts nothing. Example: qty
            // 5000 against earlier lots of 2000 returns 3000. With no group for tradeId, the full
            // 5000 comes back.
            decimal result = 0;
            decimal outQty = qty;
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositions = this.FindPositions(orderType, bs);
            if (currPositions != null && currPositions.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo currPosition = currPositions[tradeId];
                decimal currQty = 0;
                if (direction == 0)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child in currPosition.Positions)
                    {
                        ALNOLIXObjectStockPosition position = child.Value;
                        if (position.TDate < tdate)
                        {
                            currQty += position.Qty;
                        }
                    }

                }
                else if (direction == 1)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child in currPosition.Positions)
                    {
                        ALNOLIXObjectStockPosition position = child.Value;
                        if (position.TDate == tdate)
                        {
                            currQty += position.Qty;
                        }
                    }
                }
                else if (direction == 2)
                {
                    currQty = currPosition.Qty;
                }
                // Math.Min keeps the remainder from going below zero when holdings exceed qty:
                // 3000 held against a qty of 1000 returns 0.
                decimal offsetQty = Math.Min(currQty, outQty);
                outQty -= offsetQty;
            }
            result = outQty;
            return result;
        }

        //對沖倉位
        private decimal OffsetPosition(int direction, string tradeId, int orderType, string bs, ALNOLIXObjectStockStatement statementMaster)
        {
            // Consumes live lots of the given order type and side against statementMaster, in the
            // group's enumeration order, and returns the master quantity left uncovered (0 when
            // fully offset). Each slice lowers the lot's Qty and its E50021, E50026, E50027 and
            // E50081 in proportion, takes the same proportion of the master's E50050, and records
            // an offset statement carrying the profit.
            decimal result = 0;

            // qtyMaster and netMaster are local running balances. statementMaster itself is not
            // changed here, so the statement can still be added whole afterwards.
            int tdateMaster = statementMaster.TDate;
            decimal qtyMaster = statementMaster.Qty;
            decimal netMaster = statementMaster.E50050;
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositions = this.FindPositions(orderType, bs);
            if (currPositions != null && currPositions.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo currPositionInfo = currPositions[tradeId];
                List<string> removeKeys = new List<string>();
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child in currPositionInfo.Positions)
                {
                    string key = child.Key;
                    ALNOLIXObjectStockPosition position = child.Value;

                    // 只對沖當日及先前資料
                    int doOk = 0;
                    // direction picks eligible lots by date relative to the master's TDate: 0
                    // means earlier dates, 1 the same date, and 2 any date.
                    if (direction == 0 && position.TDate < tdateMaster)
                    {
                        doOk = 1;
                    }
                    else if (direction == 1 && position.TDate == tdateMaster)
                    {
                        doOk = 1;
                    }
                    else if (direction == 2)
                    {
                        doOk = 1;
                    }

                    if (doOk == 1 && position.Qty > 0)
                    {
                        // Example: a lot of 3000 with E50081 100000 against a master of 2000 with
                        // E50050 70000. currQty is 2000, queryRatio is 2/3, and net =
                        // Math.Round(66666.67, 0) = 66667, which leaves the lot at 1000 with
                        // 33333.
                        decimal currQty = Math.Min(position.Qty, qtyMaster);
                        decimal offsetQty = currQty;
                        decimal queryRatio = currQty / position.Qty;

                        // When a whole lot is taken (ratio exactly 1), the stored amounts are used
                        // instead of a rounded product. The last slice of a lot therefore takes
                        // the exact remainder, and its amounts end at 0 with no rounding drift.
                        decimal fee = queryRatio == 1 ? position.E50021 : Math.Round(queryRatio * position.E50021, PRECISION);
                        decimal tax = queryRatio == 1 ? position.E50026 : Math.Round(queryRatio * position.E50026, PRECISION);
                        decimal interest = queryRatio == 1 ? position.E50027 : Math.Round(queryRatio * position.E50027, PRECISION);
                        decimal net = queryRatio == 1 ? position.E50081 : Math.Round(queryRatio * position.E50081, PRECISION);

                        position.Qty -= offsetQty;
                        position.E50021 -= fee;
                        position.E50026 -= tax;
                        position.E50027 -= interest;
                        position.E50081 -= net;
                        // Spent lots are only noted here and removed after the loop, so the
                        // dictionary is not changed while it is being enumerated.
                        if (position.Qty == 0)
                        {
                            removeKeys.Add(key);
                        }

                        // The group is told the quantity taken from this lot, so its own totals
                        // stay in step with the lot.
                        currPositionInfo.DelSumQty(position, offsetQty);

                        // 結算扣庫存
                        decimal currQtyMaster = currQty;
                        decimal offsetQtyMaster = currQtyMaster;
                        // The master's share is measured against what it has left. In the example,
                        // 2000 of a remaining 2000 gives ratio 1 and the whole 70000. A master of
                        // 5000 with E50050 175000 would take Math.Round(0.4 × 175000, 0) = 70000
                        // and keep 105000 for later lots.
                        decimal queryRatioMaster = offsetQtyMaster / qtyMaster;
                        decimal netMaster_tmp = queryRatioMaster == 1 ? netMaster : Math.Round(queryRatioMaster * netMaster, PRECISION);

                        qtyMaster -= offsetQtyMaster;
                        netMaster -= netMaster_tmp;

                        // profit

                        decimal inBuy = bs == EnumBSType.Long ? net : netMaster_tmp;
                        decimal inSell = bs == EnumBSType.Long ? netMaster_tmp : net;

                        decimal profit = inSell - inBuy;

                        // 紀錄資料
                        ALNOLIXObjectStockOffsetStatement offsetStatement = new ALNOLIXObjectStockOffsetStatement();
                        // The plain fields describe the consumed lot, while the _Master fields and
                        // StatementRowKey tie the record to statementMaster, which is what
                        // GetOffsetStatements relies on. AddOffsetStatement files it by the lot's
                        // DayTradeType.
                        offsetStatement.TDate = position.TDate;
                        offsetStatement.TT = position.TT;
                        offsetStatement.Bid = position.Bid;
                        offsetStatement.Aid = position.Aid;
                        offsetStatement.OrderNo = position.OrderNo;
                        offsetStatement.MatchNo = position.MatchNo;
                        offsetStatement.TradeId = position.TradeId;
                        offsetStatement.BS = position.BS;
                        offsetStatement.Qty = offsetQty; // 不可改這邊的
                        offsetStatement.Price = position.Price;
                        offsetStatement.Cost = net;
                        offsetStatement.Profit = profit;
                        offsetStatement.OrderType = position.OrderType;
                        offsetStatement.DayTradeType = position.DayTradeType;
                        offsetStatement.TDate_Master = statementMaster.TDate;
                        offsetStatement.OrderNo_Master = statementMaster.OrderNo;
                        offsetStatement.MatchNo_Master = statementMaster.MatchNo;
                        offsetStatement.BS_Master = statementMaster.BS;
                        offsetStatement.OrderType_Master = statementMaster.OrderType;
                        offsetStatement.Price_Master = statementMaster.Price;
                        offsetStatement.SubAccount = position.SubAccount;
                        offsetStatement.StatementRowKey = statementMaster.RowKey;
                        this.AddOffsetStatement(offsetStatement);
                        // Stops once the master is fully covered, so the remaining lots are left
                        // untouched.
                        if (qtyMaster <= 0)
                        {
                            break;
                        }
                    }
                }

                // 清除倉位
                foreach (string removeKey in removeKeys)
                {
                    if (currPositionInfo.Positions.ContainsKey(removeKey))
                    {
                        currPositionInfo.Positions.Remove(removeKey);
                    }
                }
            }
            // A positive result tells SetStatement the lots fell short. The statement is then not
            // added, and dayTrade becomes -1.
            result = qtyMaster;
            return result;
        }

        //對沖倉位
        private void OffsetPosition(int direction, string tradeId, int orderType, string bs, ALNOLIXStockPositionsInfo positionInfoMaster, ALNOLIXObjectStockPosition positionMaster)
        {
            // Pairs positionMaster, an open lot, against opposing live lots of the given order
            // type and side. For each slice, GetOffsetValue gives each lot's share of E50081,
            // E50083 and E50056 for the quantity taken. Both lots are then reduced through
            // AddOffsetQty and their groups' DelSumQty, and both originating statements get the
            // quantity through AddStatementDayTradeQty. The master's statement also receives the
            // slice's profit.
            int tdateMaster = positionMaster.TDate;
            // qtyMaster is a local count that drives the loop. positionMaster's own quantity
            // changes only through AddOffsetQty.
            decimal qtyMaster = positionMaster.Qty;
            Dictionary<string, ALNOLIXStockPositionsInfo> currPositions = this.FindPositions(orderType, bs);
            if (currPositions != null && currPositions.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo currPositionInfo = currPositions[tradeId];
                List<string> removeKeys = new List<string>();
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child in currPositionInfo.Positions)
                {
                    string key = child.Key;
                    ALNOLIXObjectStockPosition position = child.Value;

                    // 只對沖當日及先前資料
                    int doOk = 0;
                    // Same date rule as the statement overload. SetDayTrade1 passes 2 (any date)
                    // and SetDayTrade2 passes 1 (same date).
                    if (direction == 0 && position.TDate < tdateMaster)
                    {
                        doOk = 1;
                    }
                    else if (direction == 1 && position.TDate == tdateMaster)
                    {
                        doOk = 1;
                    }
                    else if (direction == 2)
                    {
                        doOk = 1;
                    }

                    if (doOk == 1 && position.Qty > 0)
                    {
                        // Capped by what the master still has. A master lot of 3000 against
                        // opposing lots of 1000 and 5000 takes 1000 from the first and 2000 from
                        // the second.
                        decimal currQty = Math.Min(position.Qty, qtyMaster);
                        decimal offsetQty = currQty;
                        // The lot's shares are read before AddOffsetQty is applied to it, in the
                        // same order as for the master below.
                        decimal offsetFee = position.GetOffsetValue("E50081", offsetQty);
                        decimal offsetFeeBuy = position.GetOffsetValue("E50083", offsetQty);
                        decimal offsetFeeSell = position.GetOffsetValue("E50056", offsetQty);


                        position.AddOffsetQty(offsetQty);
                        currPositionInfo.DelSumQty(position, offsetQty);

                        // 結算扣庫存
                        this.AddStatementDayTradeQty(position, offsetQty);

                        // A lot counts as spent once its Qty is 0 after AddOffsetQty. It is
                        // removed after the loop, not during it.
                        if (position.Qty == 0)
                        {
                            removeKeys.Add(key);
                        }

                        decimal currQtyMaster = offsetQty;
                        // The master lot's shares for the same quantity, which the profit and cost
                        // below set against the opposing lot's.
                        decimal netMasterTemp = positionMaster.GetOffsetValue("E50081", offsetQty);
                        decimal feeBuy = positionMaster.GetOffsetValue("E50083", offsetQty);
                        decimal feeSell = positionMaster.GetOffsetValue("E50056", offsetQty);
                        positionMaster.AddOffsetQty(currQtyMaster);
                        // The master is reduced in its own group, which is the group that
                        // SetDayTrade1 or SetDayTrade2 is iterating.
                        positionInfoMaster.DelSumQty(positionMaster, currQtyMaster);

                        // 結算扣庫存
                        this.AddStatementDayTradeQty(positionMaster, currQtyMaster);

                        // The E50083 shares serve as the buy and sell amounts by side, and both
                        // lots' E50056 shares are subtracted. Example for long opposing lots: lot
                        // share 50000, master share 52000, E50056 shares 70 and 80 gives profit =
                        // 52000 − 50000 − 70 − 80 = 1850.
                        decimal inBuy = bs == EnumBSType.Long ? offsetFeeBuy : feeBuy;
                        decimal inSell = bs == EnumBSType.Long ? feeBuy : offsetFeeBuy;

                        decimal profit = inSell - inBuy - offsetFeeSell - feeSell;
                        // Cost is the E50081 share of whichever lot matched first by MatchTimTick.
                        // When the ticks are equal, the master's share is used.
                        decimal master = position.MatchTimTick < positionMaster.MatchTimTick ? offsetFee : netMasterTemp;

                        // 紀錄資料
                        ALNOLIXObjectStockOffsetStatement offsetStatement = new ALNOLIXObjectStockOffsetStatement();
                        offsetStatement.TDate = position.TDate;
                        offsetStatement.TT = position.TT;
                        offsetStatement.Bid = position.Bid;
                        offsetStatement.Aid = position.Aid;
                        offsetStatement.OrderNo = position.OrderNo;
                        offsetStatement.MatchNo = position.MatchNo;
                        offsetStatement.TradeId = position.TradeId;
                        offsetStatement.BS = position.BS;
                        offsetStatement.Qty = offsetQty; // 不可改這邊的
                        offsetStatement.Price = position.Price;
                        offsetStatement.Cost = master;
                        offsetStatement.Profit = profit;
                        offsetStatement.OrderType = position.OrderType;
                        offsetStatement.DayTradeType = position.DayTradeType;
                        offsetStatement.TDate_Master = positionMaster.TDate;
                        offsetStatement.OrderNo_Master = positionMaster.OrderNo;
                        offsetStatement.MatchNo_Master = positionMaster.MatchNo;
                        offsetStatement.BS_Master = positionMaster.BS;
                        offsetStatement.OrderType_Master = positionMaster.OrderType;
                        offsetStatement.Price_Master = positionMaster.Price;
                        offsetStatement.SubAccount = position.SubAccount;
                        // The master lot's StatementRowKey is used, so GetOffsetStatements on the
                        // master's statement lists this record.
                        offsetStatement.StatementRowKey = positionMaster.StatementRowKey;
                        this.AddOffsetStatement(offsetStatement);

                        // 收盤結算紀錄結算損益
                        this.SetStatementDayTradeProfit(positionMaster, profit);

                        // Only the local count decides when to stop. Once it reaches 0, the
                        // remaining opposing lots are left as they are.
                        qtyMaster -= currQtyMaster;

                        if (qtyMaster <= 0)
                        {
                            break;
                        }
                    }
                }

                // 清除倉位
                foreach (string removeKey in removeKeys)
                {
                    if (currPositionInfo.Positions.ContainsKey(removeKey))
                    {
                        currPositionInfo.Positions.Remove(removeKey);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs each live short lot that FindPositions gives for order type 0 with Normal long
        /// lots of any date (direction 2). Short lots are visited in enumeration order, and each
        /// one offsets as much long quantity as it can.
        /// </summary>
        private void SetDayTrade1(int dayTrdateDate, string tradeId)
        {
            // 先賣後買
            Dictionary<string, ALNOLIXStockPositionsInfo> positionInfos = this.FindPositions(0, EnumBSType.Short);
            if (positionInfos.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo positionInfo = positionInfos[tradeId];
                List<string> removeKeys = new List<string>();
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child in positionInfo.Positions)
                {
                    string key = child.Key;
                    ALNOLIXObjectStockPosition position = child.Value;

                    // Lots already at zero are passed over without being queued for removal.
                    if (position.Qty > 0)
                    {
                        this.OffsetPosition(2, tradeId, (int)EnumStatementOrderType.Normal, EnumBSType.Long, positionInfo, position);
                        // Leftover quantity on the short lot means OffsetPosition went through
                        // every eligible long lot without covering it. The long side is used up,
                        // so later short lots are not tried.
                        if (position.Qty > 0)
                        {
                            break;
                        }
                        // Fully paired short lots are removed after the loop so the enumeration is
                        // not disturbed.
                        removeKeys.Add(key);
                    }
                }

                // 清除倉位
                foreach (string removeKey in removeKeys)
                {
                    if (positionInfo.Positions.ContainsKey(removeKey))
                    {
                        positionInfo.Positions.Remove(removeKey);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs live lots of order type 2 dated dayTrdateDate with order-type-1 long lots dated
        /// the same day (direction 1). Only same-day opens are matched on both sides, and older
        /// lots on either side are left alone.
        /// </summary>
        private void SetDayTrade2(int dayTrdateDate, string tradeId)
        {
            // 先買後賣
            Dictionary<string, ALNOLIXStockPositionsInfo> positionInfos = this.FindPositions((int)EnumStatementOrderType.Cover2S, EnumBSType.Short);
            if (positionInfos.ContainsKey(tradeId))
            {
                ALNOLIXStockPositionsInfo positionInfo = positionInfos[tradeId];
                List<string> removeKeys = new List<string>();
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child in positionInfo.Positions)
                {
                    string key = child.Key;
                    ALNOLIXObjectStockPosition position = child.Value;

                    // 今日成交
                    if (position.TDate == dayTrdateDate && position.Qty > 0)
                    {
                        // Same stopping rule as SetDayTrade1: leftover quantity means no same-day
                        // order-type-1 lots remain to pair.
                        this.OffsetPosition(1, tradeId, (int)EnumStatementOrderType.Sell1B, EnumBSType.Long, positionInfo, position);
                        if (position.Qty > 0)
                        {
                            break;
                        }
                        removeKeys.Add(key);
                    }
                }

                // 清除倉位
                foreach (string removeKey in removeKeys)
                {
                    if (positionInfo.Positions.ContainsKey(removeKey))
                    {
                        positionInfo.Positions.Remove(removeKey);
                    }
                }
            }
        }

        /// <summary>
        /// Posts one match and returns the day-trade pairing it calls for. It returns 1 after a
        /// Normal buy, or after a Normal sell that leaves an uncovered remainder; 2 after an
        /// order-type-1 buy or an order-type-2 sell; 0 after a closing trade that was fully offset;
        /// and -1 when a close found too few lots. CoverSimple is handled as Normal. With
        /// doDayTrade 1 the matching SetDayTrade runs at once, while SetStatementRedo passes 0 and
        /// pairs once at the end.
        /// </summary>
        private int SetStatement(ALNOLIXObjectStockMatch match, int doDayTrade)
        {
            int result = 0;
            int dayTrade = 0;
            int tmpDdayTrdateDate = 0;

            string tradeId = match.TradeId;
            // Mapping CoverSimple to Normal lets a replayed CoverSimple match take the Normal
            // branches below.
            int orderType = match.OrderType == (int)EnumStatementOrderType.CoverSimple ? (int)EnumStatementOrderType.Normal : match.OrderType;
            string bs = match.BS;
            if (orderType == (int)EnumStatementOrderType.Normal && bs == EnumBSType.Long)
            {
                // 委託類別(0:現股;1:先買後賣/當沖現股;2:先賣後買/當沖融券)
                // 現股買進
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                // A buy opens a new lot built from its statement and consumes nothing.
                statement.SetExpense();
                this.AddStatement(statement);
                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement);
                this.AddPosition(position);
                dayTrade = 1;
                tmpDdayTrdateDate = match.TDate; //當日交易日
            }
            else if (orderType == (int)EnumStatementOrderType.Normal && bs == EnumBSType.Short)
            {
                // 委託類別(0:現股;1:先買後賣/當沖現股;2:先賣後買/當沖融券)
                // 現股賣出

                // 今日成交
                decimal buyReserve = 0;
                decimal convBuyReserve = 0;
                decimal buy = 0;
                // A Normal sale is split three ways. Example: selling 5000 with earlier long lots
                // of 2000 and same-day long lots of 1000. The first check leaves 3000, so
                // buyReserve is 2000; the second leaves 2000, so convBuyReserve is 1000; and buy
                // is 5000 − 2000 − 1000 = 2000. With no long group for the trade id, all 5000 goes
                // to buy.
                if (this.m_positions0B.ContainsKey(match.TradeId))
                {
                    decimal qty = match.Qty;
                    decimal qtySub;
                    qtySub = this.CheckOffsetPosition(0, match.TDate, tradeId, (int)EnumStatementOrderType.Normal, EnumBSType.Long, qty);
                    buyReserve = qty - qtySub; // 預購股票
                    // The same-day check runs only when earlier lots did not cover the whole sale.
                    if (qtySub > 0)
                    {
                        qty = qtySub;
                        qtySub = this.CheckOffsetPosition(1, match.TDate, tradeId, (int)EnumStatementOrderType.Normal, EnumBSType.Long, qty);
                        convBuyReserve = qty - qtySub;//變更可沖抵
                    }
                    buy = match.Qty - buyReserve - convBuyReserve; // 冲抵部分
                }
                else
                {
                    buy = match.Qty;
                }


                // 預購股票
                if (dayTrade != -1)
                {
                    if (buyReserve > 0)
                    {
                        // Each piece is a clone of the match with a suffixed RowKey (_1, _2 or
                        // _3), so up to three statements from one match stay distinct within their
                        // group.
                        ALNOLIXObjectStockMatch matchSell = match.Clone();
                        matchSell.RowKey = string.Format("{0}_{1}", matchSell.RowKey, 1);
                        matchSell.OrderType = (int)EnumStatementOrderType.Normal;
                        matchSell.Qty = buyReserve;
                        ALNOLIXObjectStockStatement statementSell = ALNOLIXObjectStockStatement.Create(this, matchSell);
                        statementSell.SetExpense();
                        // Piece 1 closes earlier-dated long lots. If they do not cover it, the
                        // statement is dropped and dayTrade -1 stops the later pieces.
                        decimal qtySubSell = this.OffsetPosition(0, tradeId, (int)EnumStatementOrderType.Normal, EnumBSType.Long, statementSell);
                        if (qtySubSell > 0)
                        {
                            dayTrade = -1;
                        }
                        else
                        {
                            this.AddStatement(statementSell);
                        }
                    }
                }

                // 變更可沖抵
                if (dayTrade != -1)
                {
                    if (convBuyReserve > 0)
                    {
                        ALNOLIXObjectStockMatch matchSell = match.Clone();
                        matchSell.RowKey = string.Format("{0}_{1}", matchSell.RowKey, 2);
                        matchSell.OrderType = (int)EnumStatementOrderType.Normal;
                        matchSell.Qty = convBuyReserve;
                        ALNOLIXObjectStockStatement statementSell = ALNOLIXObjectStockStatement.Create(this, matchSell);
                        // Piece 2 closes same-day long lots and is priced through SetExpenseS0Half
                        // instead of SetExpense.
                        statementSell.SetExpenseS0Half();
                        decimal qtySubSell = this.OffsetPosition(1, tradeId, (int)EnumStatementOrderType.Normal, EnumBSType.Long, statementSell);
                        if (qtySubSell > 0)
                        {
                            dayTrade = -1;
                        }
                        else
                        {
                            this.AddStatement(statementSell);
                        }
                    }
                }

                // 冲抵部分
                if (dayTrade != -1)
                {
                    if (buy > 0)
                    {
                        // 放空沖正
                        ALNOLIXObjectStockMatch matchSell = match.Clone();
                        matchSell.RowKey = string.Format("{0}_{1}", matchSell.RowKey, 3);
                        // The uncovered remainder is posted with OrderType CoverSimple and handed
                        // to AddPosition as a new lot. dayTrade 1 then asks SetDayTrade1 to pair
                        // it.
                        matchSell.OrderType = (int)EnumStatementOrderType.CoverSimple;
                        matchSell.Qty = buy;
                        ALNOLIXObjectStockStatement statementSell = ALNOLIXObjectStockStatement.Create(this, matchSell);
                        statementSell.SetExpense();
                        this.AddStatement(statementSell);
                        ALNOLIXObjectStockPosition PositionSell = ALNOLIXObjectStockPosition.Create(statementSell);
                        this.AddPosition(PositionSell);
                        dayTrade = 1;
                    }
                }
            }
            else if (orderType == (int)EnumStatementOrderType.Sell1B && bs == EnumBSType.Long)
            {
                // 委託類別(0:現股;1:先買後賣/當沖現股;2:先賣後買/當沖融券)
                // 先買後賣
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                // An order-type-1 buy opens a lot in the same way as a Normal buy, but asks for
                // SetDayTrade2.
                statement.SetExpense();
                this.AddStatement(statement);
                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement);
                this.AddPosition(position);
                dayTrade = 2;
                tmpDdayTrdateDate = match.TDate; //當日交易日
            }
            else if (orderType == (int)EnumStatementOrderType.Sell1B && bs == EnumBSType.Short)
            {
                // 委託類別(0:現股;1:先買後賣/當沖現股;2:先賣後買/當沖融券)
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                // An order-type-1 sale closes earlier-dated order-type-1 long lots (direction 0).
                // The statement is kept only when those lots cover its full quantity.
                decimal qtySub = this.OffsetPosition(0, tradeId, (int)EnumStatementOrderType.Sell1B, EnumBSType.Long, statement);
                if (qtySub > 0)
                {
                    dayTrade = -1;
                }
                else
                {
                    this.AddStatement(statement);
                }
            }
            else if (orderType == (int)EnumStatementOrderType.Cover2S && bs == EnumBSType.Long)
            {
                // 委託類別(0:現股;1:先買後賣/當沖現股;2:先賣後買/當沖融券)
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                // An order-type-2 buy closes earlier-dated order-type-2 short lots by the same
                // rule.
                decimal qtySub = this.OffsetPosition(0, tradeId, (int)EnumStatementOrderType.Cover2S, EnumBSType.Short, statement);
                if (qtySub > 0)
                {
                    dayTrade = -1;
                }
                else
                {
                    this.AddStatement(statement);
                }
            }
            else if (orderType == (int)EnumStatementOrderType.Cover2S && bs == EnumBSType.Short)
            {
                // 委託類別(0:現股;1:先買後賣/當沖現股;2:先賣後買/當沖融券)
                // 先賣後買
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                // An order-type-2 sale opens a short lot and asks for SetDayTrade2 on its trade
                // date.
                this.AddStatement(statement);
                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(statement);
                this.AddPosition(position);
                dayTrade = 2;
                tmpDdayTrdateDate = match.TDate; //當日交易日
            }

            // dayTrade is read as bit flags: bit 0 (value 1) runs SetDayTrade1 and bit 1 (value 2)
            // runs SetDayTrade2, since (int)Math.Pow(2.0, n) gives 1 and 2. The > 0 test keeps -1
            // out.
            if (doDayTrade == 1 && dayTrade > 0)
            {
                if ((dayTrade & (int)Math.Pow(2.0, 0)) > 0)
                {
                    this.SetDayTrade1(tmpDdayTrdateDate, tradeId);
                }
                if ((dayTrade & (int)Math.Pow(2.0, 1)) > 0)
                {
                    this.SetDayTrade2(tmpDdayTrdateDate, tradeId);
                }
            }

            result = dayTrade;
            return result;
        }

        /// <summary>
        /// Rebuilds one trade id's type-1 or type-2 side from scratch. The statements and offset
        /// statements of that set are cleared, the live lots of the matching order types are
        /// removed and re-seeded from clones of the yesterday snapshot, and the held matches are
        /// replayed in sorted order without pairing. Pairing then runs once, using the tdate of the
        /// last match that asked for it, unless some replay returned a negative value, which makes
        /// the result -1.
        /// </summary>
        private int SetStatementRedo(string tradeId, int type, int doDayTrade)
        {
            int result = 1;
            int dayTrade1 = 0;
            int dayTrade2 = 0;
            int[] orderTypes = new int[0];
            string[] bss = new string[0];
            if (type == 1)
            {
                // Type 1 rebuilds the lots that FindPositions gives for order type 0, on both the
                // long and the short side.
                orderTypes = new int[2] { 0, 0 };
                bss = new string[2] { EnumBSType.Long, EnumBSType.Short };

                if (m_statement1s.ContainsKey(tradeId))
                {
                    m_statement1s[tradeId].Clear();
                }

                if (m_offsetStatement1s.ContainsKey(tradeId))
                {
                    m_offsetStatement1s[tradeId].Clear();
                }
            }
            else if (type == 2)
            {
                // Type 2 rebuilds the lots for order types 1 and 2. The bs values do not affect
                // FindPositions for those types.
                orderTypes = new int[2] { 1, 2 };
                bss = new string[2] { EnumBSType.Long, EnumBSType.Short };
                if (m_statement2s.ContainsKey(tradeId))
                {
                    m_statement2s[tradeId].Clear();
                }

                if (m_offsetStatement2s.ContainsKey(tradeId))
                {
                    m_offsetStatement2s[tradeId].Clear();
                }
            }

            // 倉位清除
            for (int i = 0; i < orderTypes.Length; i++)
            {
                int orderType = orderTypes[i];
                string bs = bss[i];
                Dictionary<string, ALNOLIXStockPositionsInfo> positionsInfos = this.FindPositions(orderType, bs);
                if (positionsInfos.ContainsKey(tradeId))
                {
                    // The group is dropped so that re-seeding starts a new one. A trade id with no
                    // snapshot lots has no live group until a replayed match opens one.
                    positionsInfos[tradeId].Clear();
                    positionsInfos.Remove(tradeId);
                }
            }

            // 倉位清除 重設昨庫存
            for (int i = 0; i < orderTypes.Length; i++)
            {
                int orderType = orderTypes[i];
                string bs = bss[i];
                Dictionary<string, ALNOLIXStockPositionsInfo> positionsInfos = this.FindPositionsYesterday(orderType, bs);
                if (positionsInfos.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> positionP in positionsInfos[tradeId].Positions)
                    {
                        ALNOLIXObjectStockPosition position = positionP.Value;
                        // Snapshot lots are cloned for the same reason as in SetMatchs: replayed
                        // offsets change live lots in place.
                        this.AddPosition(position.Clone());
                    }
                }
            }

            Dictionary<string, ALNOLIXStockMatchsInfo> matchs = type == 1 ? m_match1s : m_match2s;
            if (matchs.ContainsKey(tradeId))
            {
                // The matches are copied into a list and sorted there, which leaves the stored set
                // as it is.
                List<ALNOLIXObjectStockMatch> matchList = new List<ALNOLIXObjectStockMatch>(matchs[tradeId].Matchs.Values);
                matchList.Sort();
                int tdate = 0;
                foreach (ALNOLIXObjectStockMatch match in matchList)
                {
                    int ret = this.SetStatement(match, 0);
                    // Flags are collected across the whole replay instead of acted on, because
                    // SetStatement was given 0 for doDayTrade.
                    if ((ret & (int)Math.Pow(2.0, 0)) > 0)
                    {
                        tdate = match.TDate;
                        dayTrade1 = 1;
                    }
                    if ((ret & (int)Math.Pow(2.0, 1)) > 0)
                    {
                        tdate = match.TDate;
                        dayTrade2 = 1;
                    }
                    // A single failed replay marks the result but does not stop the remaining
                    // matches from being posted.
                    if (ret < 0)
                    {
                        result = -1;
                    }
                }

                // 當沖
                if (result > 0)
                {
                    // Pairing is skipped entirely when any replay failed, so a trade id with a
                    // short close keeps its lots unpaired.
                    if (doDayTrade == 1)
                    {
                        if (dayTrade1 == 1)
                        {
                            this.SetDayTrade1(tdate, tradeId);
                        }
                        if (dayTrade2 == 1)
                        {
                            this.SetDayTrade2(tdate, tradeId);
                        }
                    }
                }

            }


            return result;
        }

        /// <summary>
        /// Finds the statement a lot came from, using the lot's DayTradeType, TradeId and
        /// StatementRowKey, and adds qty to that statement's day-trade quantity. Returns 1 when the
        /// statement is found and 0 when it is not; callers ignore the result.
        /// </summary>
        private int AddStatementDayTradeQty(ALNOLIXObjectStockPosition position, decimal qty)
        {
            int result = 0;
            int dayTradeType = position.DayTradeType;
            Dictionary<string, ALNOLIXStockStatementsInfo> infos = dayTradeType == 1 ? m_statement1s : m_statement2s;
            if (infos.ContainsKey(position.TradeId))
            {
                if (infos[position.TradeId].Statements.ContainsKey(position.StatementRowKey))
                {
                    ALNOLIXObjectStockStatement statement = infos[position.TradeId].Statements[position.StatementRowKey];
                    statement.AddDayTradeQty(qty);
                    result = 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as AddStatementDayTradeQty, but credits profit to the statement.
        /// OffsetPosition calls it only for the master lot, so each pair's profit is booked once.
        /// </summary>
        private int SetStatementDayTradeProfit(ALNOLIXObjectStockPosition position, decimal profit)
        {
            int result = 0;
            int dayTradeType = position.DayTradeType;
            Dictionary<string, ALNOLIXStockStatementsInfo> infos = dayTradeType == 1 ? m_statement1s : m_statement2s;
            if (infos.ContainsKey(position.TradeId))
            {
                if (infos[position.TradeId].Statements.ContainsKey(position.StatementRowKey))
                {
                    ALNOLIXObjectStockStatement statement = infos[position.TradeId].Statements[position.StatementRowKey];
                    statement.AddDayTradeProfit(profit);
                    result = 1;
                }
            }
            return result;
        }

        #endregion

        #endregion
        #region Test
        /// <summary>
        /// Consistency check for lot quantities. It reads a prior-day lot export, a settlement
        /// export and a current lot export, all pipe-delimited, replays each account through a
        /// fresh instance, and compares GetPositions(1, ...) quantities with the current export. It
        /// runs two passes, the first posting through SetMatch and the second through SetMatchs.
        /// Each pass stops at the first account with a difference, and counts are printed to the
        /// console.
        /// </summary>
        public void TestPortfolioQty()
        {
            string trdAcctNos = "USER001-02,USER002-01,USER003-01,USER004-02,USER005-01,USER006-01";
            trdAcctNos += ",USER007-01,USER008-02,USER009-01,USER010-02,USER011-01";
            trdAcctNos += ",USER012-01,USER013-01,USER014-01,USER015-01,USER016-01";
            trdAcctNos += ",USER017-02,USER018-01,USER019-01,USER020-01,USER021-02,USER022-01";
            trdAcctNos += ",USER023-01,USER024-01";

            // Accounts in notCheckAids are skipped in both passes. Reading adds more of them: any
            // account with a row whose quantity is not a whole multiple of 1000, or with a
            // settlement row whose type field is neither "0" nor "10".
            Dictionary<string, string> notCheckAids = new Dictionary<string, string>();
            notCheckAids["USER019-01"] = "USER019-01";

            // An empty filter string switches that filter off. A non-empty one keeps only rows
            // whose field appears in it as a substring.
            string firmIds = string.Empty;
            string brokerIds = string.Empty;
            string aids = string.Empty;

            string file_positionYesterday = @"D:\SJ00_cost_0422.txt";
            string file_settlement = @"D:\SJ00_settlements_0423.txt";
            string file_positionToday = @"D:\SJ00_cost_0423.txt";
            int aidCount = 0;
            int positionCount = 0;
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positionYesterday = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();

            // position yesterday
            string[] lines = System.IO.File.ReadAllLines(file_positionYesterday);
            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });
                // Fields are taken by position after splitting on '|'. In this file, field 2 is
                // the account, 3 the trade id, 4 the order type and 5 the quantity.
                int orderType = FenroDex.GetDataValueInt(datas[4], "0");

                string aid = datas[2];
                string tradeId = datas[3];
                decimal qty = FenroDex.GetDataValueDecimal(datas[5], "0");
                // 1 when qty is not a whole multiple of 1000, for example 1500. Such rows are not
                // loaded, and their account is excluded.
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                // For the prior-day file an account is kept only when it does not appear in
                // trdAcctNos, the reverse of the account filter in the other Test methods.
                if (
                    (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(trdAcctNos) || !trdAcctNos.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && orginalQty == 0)
                {
                    // Order type 16 or 2 becomes the short side, and 16 is stored as order type 0.
                    // TDate is set from the previous day's date, so these lots fall before the
                    // matches, which carry the current date.
                    ALNOLIXObjectStockPosition position = new ALNOLIXObjectStockPosition()
                    {
                        TDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(DateTime.Now.AddDays(-1), 10), "0"),
                        TT = 0,
                        Bid = datas[1],
                        Aid = aid,
                        TradeId = tradeId,
                        BS = (orderType == 16 || orderType == 2) ? EnumBSType.Short : EnumBSType.Long,
                        Qty = qty,
                        OrderType = orderType == 16 ? 0 : orderType
                    };

                    if (!positionYesterday.ContainsKey(position.Aid))
                    {
                        positionYesterday[position.Aid] = new List<ALNOLIXObjectStockPosition>();
                    }
                    positionYesterday[position.Aid].Add(position);
                }
                else
                {
                    if (orginalQty == 1)
                    {
                        notCheckAids[aid] = aid;
                    }
                }
            }

            // positionToday
            Dictionary<string, List<ALNOLIXObjectStockMatch>> positionMatchs = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();
            // Settlement rows become matches only for type "0" or "10". Any other type excludes
            // the whole account.
            lines = System.IO.File.ReadAllLines(file_settlement);

            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });

                string type = datas[10];
                string bid = datas[2];
                string aid = datas[3];
                string matchNo = datas[1];
                string tradeId = datas[5];
                string bs = datas[7];
                int orderType = FenroDex.GetDataValueInt(datas[6], "0");
                decimal qty = FenroDex.GetDataValueDecimal(datas[9], "0");
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                if (
                       (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && orginalQty == 0
                    && (type == "0" || type == "10"))
                {
                    // Matches carry the current date as TDate. The match number is used as RowKey,
                    // SortKey and MatchTimTick, so sorting and first-match ordering both follow
                    // it.
                    ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch()
                    {
                        TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0"),
                        Bid = datas[2],
                        Aid = datas[3],
                        OrderNo = datas[4],
                        MatchNo = datas[1],
                        TradeId = tradeId,
                        BS = datas[7],
                        Qty = FenroDex.GetDataValueDecimal(datas[9], "0"),
                        Price = FenroDex.GetDataValueDouble(datas[8], "0"),
                        OrderType = orderType,
                        RowKey = matchNo,
                        SortKey = FenroDex.GetDataValueLong(matchNo, "0"),
                        MatchTimTick = FenroDex.GetDataValueLong(matchNo, "0")
                    };

                    if (!positionMatchs.ContainsKey(match.Aid))
                    {
                        positionMatchs[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                    }

                    positionMatchs[match.Aid].Add(match);
                }
                else
                {
                    if (orginalQty == 1)
                    {
                        notCheckAids[aid] = aid;
                    }

                    if (type != "0" && type != "10")
                    {
                        notCheckAids[aid] = aid;
                    }
                }

            }

            // positionNow
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positions2 = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();
            lines = System.IO.File.ReadAllLines(file_positionToday);
            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });
                int orderType = FenroDex.GetDataValueInt(datas[4], "0");

                string aid = datas[2];
                string tradeId = datas[3];
                decimal qty = FenroDex.GetDataValueDecimal(datas[5], "0");
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                if (
                    (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && orginalQty == 0)
                {
                    // Current lots get no TDate. Only TradeId, OrderType, BS and Qty are used in
                    // the comparison.
                    ALNOLIXObjectStockPosition op = new ALNOLIXObjectStockPosition()
                    {
                        TT = 0,
                        Bid = datas[1],
                        Aid = aid,
                        TradeId = tradeId,
                        BS = (orderType == 16 || orderType == 2) ? EnumBSType.Short : EnumBSType.Long,
                        Qty = qty,
                        OrderType = orderType == 16 ? 0 : orderType
                    };

                    if (!positions2.ContainsKey(op.Aid))
                    {
                        positions2[op.Aid] = new List<ALNOLIXObjectStockPosition>();
                    }
                    positions2[op.Aid].Add(op);
                }
                else
                {
                    if (orginalQty == 1)
                    {
                        notCheckAids[aid] = aid;
                    }
                }
            }

            // check
            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> child in positionMatchs)
            {
                string key = child.Key;
                if (notCheckAids.ContainsKey(key))
                {
                    continue;
                }

                // A fresh instance per account keeps accounts apart. An account with no prior-day
                // lots starts empty.
                ALNOLIXPortfolioStock portfolioStock = new ALNOLIXPortfolioStock();

                if (positionYesterday.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> op = positionYesterday[key];
                    portfolioStock.SetPositions(op, 1);
                }

                foreach (ALNOLIXObjectStockMatch st in child.Value)
                {
                    // Matches are posted in file order in this pass, without sorting.
                    int ret = portfolioStock.SetMatch(st, 1);
                }

                // 重算
                Dictionary<string, ALNOLIXObjectStockPosition> positions = portfolioStock.GetPositions(1, string.Empty);
                bool error = false;

                aidCount++;

                if (positions2.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> positionTodays = positions2[key];
                    foreach (ALNOLIXObjectStockPosition positionToday in positionTodays)
                    {
                        // Same key format as GetPositions kind 1, so each expected row finds its
                        // computed entry. Matched entries are removed, which leaves only computed
                        // lots the export lacks.
                        string posKey = string.Format("{0}_{1}_{2}", positionToday.TradeId, positionToday.OrderType, positionToday.BS);
                        if (positions.ContainsKey(posKey))
                        {
                            ALNOLIXObjectStockPosition pCale = positions[posKey];
                            positions.Remove(posKey);
                            if (pCale.Qty != positionToday.Qty)
                            {
                                Console.WriteLine("Error Qty , Aid=({0}) , StockId=({1}) , Qty Cale=({2}), Qty=({3}) , OrderType=({4})", key, positionToday.TradeId, pCale.Qty, positionToday.Qty, positionToday.OrderType);
                                error = true;
                            }
                            else
                            {
                                positionCount++;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error Stock Not Exist , Aid=({0}) , StockId=({1}) , OrderType=({2})", key, positionToday.TradeId, positionToday.OrderType);
                            error = true;
                        }
                    }
                }

                // Whatever remains is a computed lot with no counterpart in the export.
                if (positions.Count > 0)
                {
                    error = true;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child2 in positions)
                    {
                        ALNOLIXObjectStockPosition pCale = child2.Value;
                        Console.WriteLine("Error Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2})  , OrderType=({3}) , BS=({4})", key, pCale.TradeId, pCale.Qty, pCale.OrderType, pCale.BS);
                    }
                }

                // The first account with any difference ends the pass.
                if (error)
                {
                    break;
                }
            }

            // aidCount and positionCount keep growing through the second pass, so its final line
            // shows totals for both passes.
            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", positionMatchs.Count, notCheckAids.Count, aidCount, positionCount);

            // check all
            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> child in positionMatchs)
            {
                string key = child.Key;
                if (notCheckAids.ContainsKey(key))
                {
                    continue;
                }

                ALNOLIXPortfolioStock portfolioStock = new ALNOLIXPortfolioStock();

                if (positionYesterday.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> op = positionYesterday[key];
                    portfolioStock.SetPositions(op, 1);
                }

                // Second pass: the same accounts through SetMatchs, which sorts the list and
                // rebuilds from the snapshot that SetPositions has just loaded.
                portfolioStock.SetMatchs(child.Value);

                // 重算
                Dictionary<string, ALNOLIXObjectStockPosition> positions = portfolioStock.GetPositions(1, string.Empty);
                bool error = false;

                aidCount++;

                if (positions2.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> positionTodays = positions2[key];
                    foreach (ALNOLIXObjectStockPosition positionToday in positionTodays)
                    {
                        string posKey = string.Format("{0}_{1}_{2}", positionToday.TradeId, positionToday.OrderType, positionToday.BS);
                        if (positions.ContainsKey(posKey))
                        {
                            ALNOLIXObjectStockPosition pCale = positions[posKey];
                            positions.Remove(posKey);
                            if (pCale.Qty != positionToday.Qty)
                            {
                                Console.WriteLine("Error All Qty , Aid=({0}) , StockId=({1}) , Qty Cale=({2}), Qty=({3}) , OrderType=({4})", key, positionToday.TradeId, pCale.Qty, positionToday.Qty, positionToday.OrderType);
                                error = true;
                            }
                            else
                            {
                                positionCount++;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error All Stock Not Exist , Aid=({0}) , StockId=({1}) , OrderType=({2})", key, positionToday.TradeId, positionToday.OrderType);
                            error = true;
                        }
                    }
                }

                if (positions.Count > 0)
                {
                    error = true;
                    foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> child2 in positions)
                    {
                        ALNOLIXObjectStockPosition pCale = child2.Value;
                        Console.WriteLine("Error All Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2})  , OrderType=({3}) , BS=({4})", key, pCale.TradeId, pCale.Qty, pCale.OrderType, pCale.BS);
                    }
                }

                if (error)
                {
                    break;
                }
            }

            Console.WriteLine("Finish All!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", positionMatchs.Count, notCheckAids.Count, aidCount, positionCount);
        }

        /// <summary>
        /// Checks statement amounts alone. Every settlement row of type "0" that is a Normal buy,
        /// an order-type-1 buy or an order-type-2 sell becomes a match, a statement is built with
        /// this instance's rates, and its E50050 is compared with field 11. Order-type-1 buys that
        /// differ are held for a second try with TSE set to 0; any other difference is printed and
        /// ends the first loop.
        /// </summary>
        public void TestPortfolioAmt()
        {
            string secIds = string.Empty;
            Dictionary<string, string> notCheckingFirmId = new Dictionary<string, string>();

            string firmIds = string.Empty;
            string brokerIds = string.Empty;
            string aids = string.Empty;

            string file_settlement = @"D:\SJ00_settlements_0423.txt";
            int aidCount = 0;
            int positionCount = 0;
            Dictionary<string, ALNOLIXObjectStockMatch> positionMatchs = new Dictionary<string, ALNOLIXObjectStockMatch>();
            Dictionary<string, decimal> cmsns = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectStockMatch>> allMatchs = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();

            // positionToday
            string[] lines = System.IO.File.ReadAllLines(file_settlement);
            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });

                string type = datas[10];
                decimal amt = FenroDex.GetDataValueDecimal(datas[11], "0");
                string aid = datas[3];
                string tradeId = datas[5];
                int orderType = FenroDex.GetDataValueInt(datas[6], "0");
                string bs = FenroDex.GetDataValue(datas[7], string.Empty);
                string matchNo = FenroDex.GetDataValue(datas[1], string.Empty);
                decimal qty = FenroDex.GetDataValueDecimal(datas[9], "0");
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                if (
                       (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && (string.IsNullOrEmpty(secIds) || secIds.Contains(matchNo))
                    && type == "0")
                {
                    if (
                            (orderType == 0 && bs == "B")
                        || (orderType == 1 && bs == "B")
                        || (orderType == 2 && bs == "S")
                    )
                    {
                        // TSE starts at 1 for the first try.
                        ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch()
                        {
                            TSE = 1,
                            TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0"),
                            Bid = datas[2],
                            Aid = datas[3],
                            OrderNo = datas[4],
                            MatchNo = datas[1],
                            TradeId = tradeId,
                            BS = datas[7],
                            Qty = FenroDex.GetDataValueDecimal(datas[9], "0"),
                            Price = FenroDex.GetDataValueDouble(datas[8], "0"),
                            OrderType = orderType,
                            RowKey = datas[1],
                            SortKey = FenroDex.GetDataValueLong(datas[1], "0"),
                            MatchTimTick = FenroDex.GetDataValueLong(datas[1], "0")
                        };

                        ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                        statement.SetExpense();
                        ++positionCount;

                        // 先買後賣不比對
                        if (statement.E50050 != amt)
                        {
                            if (orderType == 1 && bs == EnumBSType.Long)
                            {
                                match.TSE = 0;
                                // Keyed by MatchNo, so a repeated match number keeps only its last
                                // row and amount.
                                positionMatchs[match.MatchNo] = match;
                                cmsns[match.MatchNo] = amt;
                            }
                            else
                            {
                                Console.WriteLine("Error Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2}), Price=({3}) , OrderType=({4}), BS=({5}), RowKey=({6}), statement.E50050=({7}), net=({8})"
                                    , statement.Aid, statement.TradeId, statement.Qty, statement.Price, statement.OrderType, statement.BS, statement.RowKey, amt, statement.E50050);
                                break;
                            }
                        }
                    }
                }
            }

            // Second try: the held order-type-1 buys are priced again with TSE 0 and must now
            // equal their amounts.
            foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> kvp in positionMatchs)
            {
                string key = kvp.Key;
                ALNOLIXObjectStockMatch match = kvp.Value;
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(this, match);
                statement.SetExpense();
                decimal amt = cmsns[key];
                ++positionCount;

                if (statement.E50050 != amt)
                {
                    Console.WriteLine("Error 1 Cale Stock , Aid=({0}) , StockId=({1}) , Qty=({2}), Price=({3}) , OrderType=({4}), BS=({5}), RowKey=({6}), statement.E50050=({7}), net=({8})"
                                   , statement.Aid, statement.TradeId, statement.Qty, statement.Price, statement.OrderType, statement.BS, statement.RowKey, amt, statement.E50050);
                    break;
                }
            }
            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", allMatchs.Count, notCheckingFirmId.Count, aidCount, positionCount);
        }

        /// <summary>
        /// Checks totals per account and trade id for Normal trades. For settlement rows of order
        /// type 0 and type "0", it sums field 11 as the expected amount and field 23 as the
        /// expected profit. It then replays each account's matches through SetMatch, sums E50050
        /// over all statements and Profit over their offset statements, and compares the two sets
        /// of sums key by key.
        /// </summary>
        public void TestPortfolioNet0()
        {
            string trdAcctNos = "USER001-02,USER002-01,USER003-01,USER004-02,USER005-01,USER006-01";
            trdAcctNos += ",USER007-01,USER008-02,USER009-01,USER010-02,USER011-01";
            trdAcctNos += ",USER012-01,USER013-01,USER014-01,USER015-01,USER016-01";
            trdAcctNos += ",USER017-02,USER018-01,USER019-01,USER020-01,USER021-02,USER022-01";
            trdAcctNos += ",USER023-01,USER024-01";

            Dictionary<string, string> notCheckAids = new Dictionary<string, string>();
            notCheckAids["USER019-01"] = "USER019-01";

            // Unlike the other Test methods, the account and trade-id filters are set here, so
            // only rows for that account and that trade id are read.
            string firmIds = "USER001-02";
            string brokerIds = "2618";
            string aids = string.Empty;

            string file_positionYesterday = @"D:\SJ00_cost_0422.txt";

            string file_settlement = @"D:\SJ00_settlements_0423.txt";
            string file_positionToday = @"D:\SJ00_cost_0423.txt";
            int aidCount = 0;
            int positionCount = 0;
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positionYesterday = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();
            Dictionary<string, decimal> cmsns = new Dictionary<string, decimal>();
            Dictionary<string, decimal> profits = new Dictionary<string, decimal>();
            Dictionary<string, decimal> cmsnsO = new Dictionary<string, decimal>();
            Dictionary<string, decimal> profitsO = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectStockMatch>> allMatchs = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();

            string[] lines;

            // positionToday
            lines = System.IO.File.ReadAllLines(file_settlement);
            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });

                string type = datas[10];
                string amt = datas[11];
                string aid = datas[3];
                string tradeId = datas[5];
                int orderType = FenroDex.GetDataValueInt(datas[6], "0");
                decimal qty = FenroDex.GetDataValueDecimal(datas[9], "0");
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                string amtO50082 = datas[23];
                if (
                       (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(trdAcctNos) || trdAcctNos.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && (orginalQty == 0 && orderType == 0)
                    && type == "0"
                    )
                {
                    // Rows of accounts already excluded are skipped, even after they pass the
                    // filters.
                    if (notCheckAids.ContainsKey(aid))
                    {
                        continue;
                    }
                    ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch()
                    {
                        TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0"),
                        Bid = datas[2],
                        Aid = datas[3],
                        OrderNo = datas[4],
                        MatchNo = datas[1],
                        TradeId = tradeId,
                        BS = datas[7],
                        Qty = FenroDex.GetDataValueDecimal(datas[9], "0"),
                        Price = FenroDex.GetDataValueDouble(datas[8], "0"),
                        OrderType = orderType,
                        RowKey = datas[1],
                        SortKey = FenroDex.GetDataValueLong(datas[1], "0"),
                        MatchTimTick = FenroDex.GetDataValueLong(datas[1], "0")
                    };

                    // Expected sums are keyed as Aid_TradeId, the same form used for the computed
                    // sums below.
                    string key = string.Format("{0}_{1}", match.Aid, match.TradeId);
                    if (!cmsnsO.ContainsKey(key))
                    {
                        cmsnsO[key] = 0;
                    }
                    cmsnsO[key] += FenroDex.GetDataValueDecimal(amt, "0");

                    if (!profitsO.ContainsKey(key))
                    {
                        profitsO[key] = 0;
                    }
                    profitsO[key] += FenroDex.GetDataValueDecimal(amtO50082, "0");

                    if (!allMatchs.ContainsKey(match.Aid))
                    {
                        allMatchs[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                    }
                    allMatchs[match.Aid].Add(match);
                }
                else
                {
                    if (orginalQty == 1)
                    {
                        notCheckAids[aid] = aid;
                    }

                    if (type != "0" && type != "10")
                    {
                        notCheckAids[aid] = aid;
                    }
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> child in allMatchs)
            {
                string key = child.Key;
                if (notCheckAids.ContainsKey(key))
                {
                    continue;
                }

                ALNOLIXPortfolioStock portfolioStock = new ALNOLIXPortfolioStock();

                if (positionYesterday.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> op = positionYesterday[key];
                    portfolioStock.SetPositions(op, 1);
                }

                List<ALNOLIXObjectStockMatch> matches = child.Value;
                // Sorted before posting because offsets consume only lots that are already open.
                matches.Sort();
                foreach (ALNOLIXObjectStockMatch match in matches)
                {
                    int ret = portfolioStock.SetMatch(match, 1);
                }
                List<ALNOLIXObjectStockStatement> statements = portfolioStock.GetStatements(string.Empty);
                foreach (ALNOLIXObjectStockStatement Statement in statements)
                {
                    string Key = string.Format("{0}_{1}", Statement.Aid, Statement.TradeId);
                    if (!cmsns.ContainsKey(Key))
                    {
                        cmsns[Key] = 0;
                    }

                    cmsns[Key] += Statement.E50050;

                    /* calc offsetStatement */
                    List<ALNOLIXObjectStockOffsetStatement> offsetStatements = portfolioStock.GetOffsetStatements(Statement);
                    foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in offsetStatements)
                    {
                        if (!profits.ContainsKey(Key))
                        {
                            profits[Key] = 0;
                        }
                        profits[Key] += offsetStatement.Profit;
                    }
                }
            }
            // Each computed entry that is found is removed, so whatever remains afterwards was
            // computed with no expected counterpart. profitsO has every key of cmsnsO, since both
            // are filled together.
            foreach (KeyValuePair<string, decimal> kvp in cmsnsO)
            {
                string key = kvp.Key;
                decimal amt = kvp.Value;
                decimal profitOrigValue = profitsO[key];
                decimal cmsn = 0;
                decimal profit = 0;

                if (cmsns.ContainsKey(key))
                {
                    cmsn = cmsns[key];
                    cmsns.Remove(key);
                }

                if (profits.ContainsKey(key))
                {
                    profit = profits[key];
                    profits.Remove(key);
                }

                // The comparison is exact on decimal values, and the first mismatch ends the loop.
                if (amt != cmsn)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , net=({1}), netCale=({2})", key, amt, cmsn);
                    break;
                }

                if (profitOrigValue != profit)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profit=({1}), profitCale=({2})", key, profitOrigValue, profit);
                    break;
                }
                positionCount++;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", allMatchs.Count, notCheckAids.Count, aidCount, positionCount);

            // Only the first leftover of each kind is printed.
            if (cmsns.Count > 0)
            {
                foreach (KeyValuePair<string, decimal> kvp in cmsns)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , netCale=({1})", kvp.Key, kvp.Value);
                    break;
                }

                foreach (KeyValuePair<string, decimal> kvp in profits)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profitCale=({1})", kvp.Key, kvp.Value);
                    break;
                }
            }
        }

        /// <summary>
        /// Same totals check as TestPortfolioNet0, widened to order types 0 and 16 and to
        /// settlement types "0" and "10", with no account or trade-id filter beyond trdAcctNos.
        /// </summary>
        public void TestPortfolioDayTrade1()
        {
            string trdAcctNos = "USER001-02,USER002-01,USER003-01,USER004-02,USER005-01,USER006-01";
            trdAcctNos += ",USER007-01,USER008-02,USER009-01,USER010-02,USER011-01";
            trdAcctNos += ",USER012-01,USER013-01,USER014-01,USER015-01,USER016-01";
            trdAcctNos += ",USER017-02,USER018-01,USER019-01,USER020-01,USER021-02,USER022-01";
            trdAcctNos += ",USER023-01,USER024-01";

            Dictionary<string, string> notCheckAids = new Dictionary<string, string>();
            notCheckAids["USER019-01"] = "USER019-01";

            string firmIds = string.Empty;
            string brokerIds = string.Empty;
            string aids = string.Empty;

            string file_positionYesterday = @"D:\SJ00_cost_0422.txt";

            string file_settlement = @"D:\SJ00_settlements_0423.txt";
            string file_positionToday = @"D:\SJ00_cost_0423.txt";
            int aidCount = 0;
            int positionCount = 0;
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positionYesterday = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();
            Dictionary<string, decimal> cmsns = new Dictionary<string, decimal>();
            Dictionary<string, decimal> profits = new Dictionary<string, decimal>();
            Dictionary<string, decimal> cmsnsO = new Dictionary<string, decimal>();
            Dictionary<string, decimal> profitsO = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectStockMatch>> allMatchs = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();

            string[] lines;

            // positionToday
            lines = System.IO.File.ReadAllLines(file_settlement);
            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });

                string type = datas[10];
                string amt = datas[11];
                string aid = datas[3];
                string tradeId = datas[5];
                int orderType = FenroDex.GetDataValueInt(datas[6], "0");
                decimal qty = FenroDex.GetDataValueDecimal(datas[9], "0");
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                string amtO50082 = datas[23];
                if (
                       (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(trdAcctNos) || trdAcctNos.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && (orginalQty == 0 && (orderType == 0 || orderType == 16))
                    && (type == "0" || type == "10")
                    )
                {
                    if (notCheckAids.ContainsKey(aid))
                    {
                        continue;
                    }
                    // Order type 16 is kept as read, so SetMatch places these matches by that
                    // value.
                    ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch()
                    {
                        TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0"),
                        Bid = datas[2],
                        Aid = datas[3],
                        OrderNo = datas[4],
                        MatchNo = datas[1],
                        TradeId = tradeId,
                        BS = datas[7],
                        Qty = FenroDex.GetDataValueDecimal(datas[9], "0"),
                        Price = FenroDex.GetDataValueDouble(datas[8], "0"),
                        OrderType = orderType,
                        RowKey = datas[1],
                        SortKey = FenroDex.GetDataValueLong(datas[1], "0"),
                        MatchTimTick = FenroDex.GetDataValueLong(datas[1], "0")
                    };

                    string key = string.Format("{0}_{1}", match.Aid, match.TradeId);
                    if (!cmsnsO.ContainsKey(key))
                    {
                        cmsnsO[key] = 0;
                    }
                    cmsnsO[key] += FenroDex.GetDataValueDecimal(amt, "0");

                    if (!profitsO.ContainsKey(key))
                    {
                        profitsO[key] = 0;
                    }
                    profitsO[key] += FenroDex.GetDataValueDecimal(amtO50082, "0");

                    if (!allMatchs.ContainsKey(match.Aid))
                    {
                        allMatchs[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                    }
                    allMatchs[match.Aid].Add(match);
                }
                else
                {
                    if (orginalQty == 1)
                    {
                        notCheckAids[aid] = aid;
                    }

                    if (type != "0" && type != "10")
                    {
                        notCheckAids[aid] = aid;
                    }
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> child in allMatchs)
            {
                string key = child.Key;
                if (notCheckAids.ContainsKey(key))
                {
                    continue;
                }

                ALNOLIXPortfolioStock portfolioStock = new ALNOLIXPortfolioStock();

                if (positionYesterday.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> op = positionYesterday[key];
                    portfolioStock.SetPositions(op, 1);
                }

                List<ALNOLIXObjectStockMatch> matches = child.Value;
                matches.Sort();
                foreach (ALNOLIXObjectStockMatch match in matches)
                {
                    int ret = portfolioStock.SetMatch(match, 1);
                }
                List<ALNOLIXObjectStockStatement> statements = portfolioStock.GetStatements(string.Empty);
                foreach (ALNOLIXObjectStockStatement Statement in statements)
                {
                    string Key = string.Format("{0}_{1}", Statement.Aid, Statement.TradeId);
                    if (!cmsns.ContainsKey(Key))
                    {
                        cmsns[Key] = 0;
                    }

                    // Every statement of the account counts, including the split pieces of a
                    // Normal sale.
                    cmsns[Key] += Statement.E50050;

                    /* calc offsetStatement */
                    List<ALNOLIXObjectStockOffsetStatement> offsetStatements = portfolioStock.GetOffsetStatements(Statement);
                    foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in offsetStatements)
                    {
                        if (!profits.ContainsKey(Key))
                        {
                            profits[Key] = 0;
                        }
                        profits[Key] += offsetStatement.Profit;
                    }
                }
            }
            // Compared the same way as in TestPortfolioNet0, stopping at the first mismatch in
            // amount or profit.
            foreach (KeyValuePair<string, decimal> kvp in cmsnsO)
            {
                string key = kvp.Key;
                decimal amt = kvp.Value;
                decimal profitOrigValue = profitsO[key];
                decimal cmsn = 0;
                decimal profit = 0;

                if (cmsns.ContainsKey(key))
                {
                    cmsn = cmsns[key];
                    cmsns.Remove(key);
                }

                if (profits.ContainsKey(key))
                {
                    profit = profits[key];
                    profits.Remove(key);
                }

                if (amt != cmsn)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , net=({1}), netCale=({2})", key, amt, cmsn);
                    break;
                }

                if (profitOrigValue != profit)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profit=({1}), profitCale=({2})", key, profitOrigValue, profit);
                    break;
                }
                positionCount++;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", allMatchs.Count, notCheckAids.Count, aidCount, positionCount);

            if (cmsns.Count > 0)
            {
                foreach (KeyValuePair<string, decimal> kvp in cmsns)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , netCale=({1})", kvp.Key, kvp.Value);
                    break;
                }

                foreach (KeyValuePair<string, decimal> kvp in profits)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profitCale=({1})", kvp.Key, kvp.Value);
                    break;
                }
            }
        }

        /// <summary>
        /// Same totals check for order types 1 and 2. Trade ids listed in forceTSE get TSE 0 and
        /// all others TSE 1.
        /// </summary>
        public void TestPortfolioDayTrade2()
        {
            string trdAcctNos = "USER001-02,USER002-01,USER003-01,USER004-02,USER005-01,USER006-01";
            trdAcctNos += ",USER007-01,USER008-02,USER009-01,USER010-02,USER011-01";
            trdAcctNos += ",USER012-01,USER013-01,USER014-01,USER015-01,USER016-01";
            trdAcctNos += ",USER017-02,USER018-01,USER019-01,USER020-01,USER021-02,USER022-01";
            trdAcctNos += ",USER023-01,USER024-01";

            Dictionary<string, string> notCheckAids = new Dictionary<string, string>();
            notCheckAids["USER019-01"] = "USER019-01";
            // Used as a set of trade ids. A repeated entry simply overwrites itself.
            Dictionary<string, string> forceTSE = new Dictionary<string, string>();

            forceTSE["6290"] = "6290";
            forceTSE["8054"] = "8054";
            forceTSE["6684"] = "6684";
            forceTSE["2719"] = "2719";
            forceTSE["8936"] = "8936";
            forceTSE["3402"] = "3402";
            forceTSE["5381"] = "5381";
            forceTSE["3325"] = "3325";
            forceTSE["4909"] = "4909";
            forceTSE["3287"] = "3287";
            forceTSE["6578"] = "6578";
            forceTSE["4513"] = "4513";
            forceTSE["8088"] = "8088";
            forceTSE["6264"] = "6264";
            forceTSE["8097"] = "8097";
            forceTSE["4726"] = "4726";
            forceTSE["8390"] = "8390";
            forceTSE["6462"] = "6462";
            forceTSE["3666"] = "3666";
            forceTSE["3529"] = "3529";
            forceTSE["6462"] = "6462";
            forceTSE["5439"] = "5439";
            forceTSE["3228"] = "3228";
            forceTSE["5230"] = "5230";


            string firmIds = string.Empty;
            string brokerIds = string.Empty;
            string aids = string.Empty;

            string file_positionYesterday = @"D:\SJ00_cost_0422.txt";

            string file_settlement = @"D:\SJ00_settlements_0423.txt";
            string file_positionToday = @"D:\SJ00_cost_0423.txt";
            int aidCount = 0;
            int positionCount = 0;
            Dictionary<string, List<ALNOLIXObjectStockPosition>> positionYesterday = new Dictionary<string, List<ALNOLIXObjectStockPosition>>();
            Dictionary<string, decimal> cmsns = new Dictionary<string, decimal>();
            Dictionary<string, decimal> profits = new Dictionary<string, decimal>();
            Dictionary<string, decimal> cmsnsO = new Dictionary<string, decimal>();
            Dictionary<string, decimal> profitsO = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectStockMatch>> allMatchs = new Dictionary<string, List<ALNOLIXObjectStockMatch>>();

            string[] lines;

            // positionToday
            lines = System.IO.File.ReadAllLines(file_settlement);
            foreach (string line in lines)
            {
                string[] datas = line.Split(new char[] { '|' });

                string type = datas[10];
                string amt = datas[11];
                string aid = datas[3];
                // The trade id is read from the same field twice; this copy is used only for the
                // forceTSE lookup.
                string tseSecId = datas[5];
                string tradeId = datas[5];
                int orderType = FenroDex.GetDataValueInt(datas[6], "0");
                decimal qty = FenroDex.GetDataValueDecimal(datas[9], "0");
                int orginalQty = qty % 1000 > 0 ? 1 : 0;
                string amtO50082 = datas[23];
                if (
                       (string.IsNullOrEmpty(firmIds) || firmIds.Contains(aid.ToUpper()))
                    && (string.IsNullOrEmpty(trdAcctNos) || trdAcctNos.Contains(aid.ToUpper()))
                    && (orderType == 1 || orderType == 2)
                    && (string.IsNullOrEmpty(brokerIds) || brokerIds.Contains(tradeId.ToUpper()))
                    && (string.IsNullOrEmpty(aids) || aids.Contains(orderType.ToString()))
                    && orginalQty == 0
                    && (type == "0" || type == "10")
                    )
                {
                    if (notCheckAids.ContainsKey(aid))
                    {
                        continue;
                    }
                    ALNOLIXObjectStockMatch match = new ALNOLIXObjectStockMatch()
                    {
                        TSE = forceTSE.ContainsKey(tseSecId) ? 0 : 1,
                        TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(10), "0"),
                        Bid = datas[2],
                        Aid = datas[3],
                        OrderNo = datas[4],
                        MatchNo = datas[1],
                        TradeId = tradeId,
                        BS = datas[7],
                        Qty = FenroDex.GetDataValueDecimal(datas[9], "0"),
                        Price = FenroDex.GetDataValueDouble(datas[8], "0"),
                        OrderType = orderType,
                        RowKey = datas[1],
                        SortKey = FenroDex.GetDataValueLong(datas[1], "0"),
                        MatchTimTick = FenroDex.GetDataValueLong(datas[1], "0")
                    };

                    string key = string.Format("{0}_{1}", match.Aid, match.TradeId);
                    if (!cmsnsO.ContainsKey(key))
                    {
                        cmsnsO[key] = 0;
                    }
                    cmsnsO[key] += FenroDex.GetDataValueDecimal(amt, "0");

                    if (!profitsO.ContainsKey(key))
                    {
                        profitsO[key] = 0;
                    }
                    profitsO[key] += FenroDex.GetDataValueDecimal(amtO50082, "0");

                    if (!allMatchs.ContainsKey(match.Aid))
                    {
                        allMatchs[match.Aid] = new List<ALNOLIXObjectStockMatch>();
                    }
                    allMatchs[match.Aid].Add(match);
                }
                else
                {
                    if (orginalQty == 1)
                    {
                        notCheckAids[aid] = aid;
                    }

                    if (type != "0" && type != "10")
                    {
                        notCheckAids[aid] = aid;
                    }
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockMatch>> child in allMatchs)
            {
                string key = child.Key;
                if (notCheckAids.ContainsKey(key))
                {
                    continue;
                }

                ALNOLIXPortfolioStock portfolioStock = new ALNOLIXPortfolioStock();

                if (positionYesterday.ContainsKey(key))
                {
                    List<ALNOLIXObjectStockPosition> op = positionYesterday[key];
                    portfolioStock.SetPositions(op, 1);
                }

                List<ALNOLIXObjectStockMatch> matches = child.Value;
                matches.Sort();
                foreach (ALNOLIXObjectStockMatch match in matches)
                {
                    int ret = portfolioStock.SetMatch(match, 1);
                }
                List<ALNOLIXObjectStockStatement> statements = portfolioStock.GetStatements(string.Empty);
                foreach (ALNOLIXObjectStockStatement Statement in statements)
                {
                    string Key = string.Format("{0}_{1}", Statement.Aid, Statement.TradeId);
                    if (!cmsns.ContainsKey(Key))
                    {
                        cmsns[Key] = 0;
                    }

                    // Sums across both statement sets, since GetStatements with an empty id
                    // returns set 1 followed by set 2.
                    cmsns[Key] += Statement.E50050;

                    // calc offsetStatement
                    List<ALNOLIXObjectStockOffsetStatement> offsetStatements = portfolioStock.GetOffsetStatements(Statement);
                    foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in offsetStatements)
                    {
                        if (!profits.ContainsKey(Key))
                        {
                            profits[Key] = 0;
                        }
                        profits[Key] += offsetStatement.Profit;
                    }
                }
            }
            foreach (KeyValuePair<string, decimal> kvp in cmsnsO)
            {
                string key = kvp.Key;
                decimal amt = kvp.Value;
                decimal profitOrigValue = profitsO[key];
                decimal cmsn = 0;
                decimal profit = 0;

                if (cmsns.ContainsKey(key))
                {
                    cmsn = cmsns[key];
                    cmsns.Remove(key);
                }

                if (profits.ContainsKey(key))
                {
                    profit = profits[key];
                    profits.Remove(key);
                }

                // The first difference in amount or profit for any key ends the comparison.
                if (amt != cmsn)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , net=({1}), netCale=({2})", key, amt, cmsn);
                    break;
                }

                if (profitOrigValue != profit)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profit=({1}), profitCale=({2})", key, profitOrigValue, profit);
                    break;
                }
                positionCount++;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", allMatchs.Count, notCheckAids.Count, aidCount, positionCount);

            if (cmsns.Count > 0)
            {
                foreach (KeyValuePair<string, decimal> kvp in cmsns)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , netCale=({1})", kvp.Key, kvp.Value);
                    break;
                }

                foreach (KeyValuePair<string, decimal> kvp in profits)
                {
                    Console.WriteLine("Error Cale Stock , Key=({0}) , profitCale=({1})", kvp.Key, kvp.Value);
                    break;
                }
            }
        }
        #endregion
    }
}

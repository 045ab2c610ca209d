/*
 * Keeps a futures book in memory: matches, the statements built from them, offset statements tying
 * closed quantity to the statement that closed it, and today's and yesterday's buy and sell
 * positions, each dictionary keyed by a string id. SetMatch stores a match, then SetStatement
 * opens positions or consumes opposite-side ones through OffsetPosition; a -1 from the match store
 * makes SetStatementRedo rebuild that key by replay. SetConfigNode and GetRow read and write one
 * Configs XML layout, SetExpenseArgs overrides the fee and tax tables, and Clearing rolls
 * positions into yesterday's book. The Test methods replay pipe-separated files and print
 * mismatches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using ZentaVio;

namespace JalsaZo
{
    /// <summary>
    /// One instance holds one book. Every collection below is instance state and is changed in
    /// place by SetMatch, SetMatchs, Clearing and SetConfigNode, so two books need two instances,
    /// as the Test methods do by creating a new one per account. The fee and tax tables are public
    /// instance fields, while PRECISION is static and so shared by every instance.
    /// </summary>
    public class ALNOLIXPortfolioFuture
    {
        /// <summary>
        /// Raw XML text given to SetExpenseArgs, kept verbatim so GetRow writes back exactly what
        /// was loaded rather than rebuilding it from the FEES, TAXS and STRIKETAXS tables. It is
        /// stored before parsing, so text that yields no Row entries is still preserved.
        /// </summary>
        private string m_expenseArgs = string.Empty;
        /// <summary>
        /// Matches grouped by the key SetMatch takes from each match's AgsyId. GetMatchs and
        /// SetStatementRedo look this dictionary up with a trade id, and SetStatementRedo uses the
        /// same key for statements and positions, which are keyed by TradeId, so those paths line
        /// up only when a match's AgsyId equals its TradeId.
        /// </summary>
        private Dictionary<string, ALNOLIXFutureMatchsInfo> m_matchs = new Dictionary<string, ALNOLIXFutureMatchsInfo>();
        /// <summary>
        /// Statements grouped by their TradeId through AddStatement. An opening statement is added
        /// as soon as it is built; an offsetting one only after every leg it names was fully
        /// covered by positions.
        /// </summary>
        private Dictionary<string, ALNOLIXFutureStatementsInfo> m_statements = new Dictionary<string, ALNOLIXFutureStatementsInfo>();
        /// <summary>
        /// Offset statements grouped by the TradeId copied from the position each one consumed, so
        /// a second-leg offset lands under TradeId2. Within a group they are read by statement row
        /// key in GetOffsetStatements, and each group's Profit is summed in GetProfit.
        /// </summary>
        private Dictionary<string, ALNOLIXFutureOffsetStatementsInfo> m_offsetStatements = new Dictionary<string, ALNOLIXFutureOffsetStatementsInfo>();
        /// <summary>
        /// Yesterday's buy positions per trade id. Only SetPositions, SetConfigNode and Clear(1)
        /// change this map; SetMatchs and SetStatementRedo read it to seed today's book with
        /// clones, so it must still hold the start-of-day state when a replay happens.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsB_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Today's buy positions per trade id, the live book that OffsetPosition reduces and
        /// AddPosition grows. GetPositions reads only today's maps, never the yesterday ones.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsB = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Sell-side counterpart of m_positionsB_yesterday; FindPositionsYesterday returns it for
        /// any side value other than exactly "B".
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsS_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Today's sell positions. FindPositions returns this map for every side value that is not
        /// exactly "B", so a lowercase, empty or null side is booked here.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsS = new Dictionary<string, ALNOLIXFuturePositionsInfo>();

        /// <summary>
        /// Fee amounts keyed by string. SetExpenseArgs adds or overwrites entries from Row elements
        /// whose id is FEE and never removes one, so these initial entries stay unless a row
        /// replaces them.
        /// </summary>
        public Dictionary<string, decimal> FEES = new Dictionary<string, decimal>()
        {
            { "0",new decimal(50)},
            { "0_MX1",new decimal(30)},
            { "0_MX2",new decimal(30)},
            { "0_MX3",new decimal(30)},
            { "0_MX4",new decimal(30)},
            { "0_MX5",new decimal(30)},
            { "0_MXF",new decimal(30)},
            { "1",new decimal(50)},
            { string.Empty,new decimal(50)},
        };

        /// <summary>
        /// Tax rates keyed like FEES. new decimal(double) rounds the double to at most 15
        /// significant digits, so each rate becomes the exact decimal written here rather than a
        /// binary approximation. SetExpenseArgs overwrites entries from rows whose id is TAX.
        /// </summary>
        public Dictionary<string, decimal> TAXS = new Dictionary<string, decimal>()
        {
            { "0",new decimal(0.00002)},
            { "0_GBF",new decimal(0.00000125)},
            { "0_GDF",new decimal(0.0000025)},
            { "0_RHF",new decimal(0.000001)},
            { "0_RTF",new decimal(0.000001)},
            { "0_TGF",new decimal(0.0000025)},
            { "0_XAF",new decimal(0.000001)},
            { "0_XBF",new decimal(0.000001)},
            { "0_XEF",new decimal(0.000001)},
            { "0_XJF",new decimal(0.000001)},
            { "1",new decimal(0.001)},
            { string.Empty,new decimal(0.00002)},
        };

        /// <summary>
        /// Starts with the same keys and values as TAXS but is a separate dictionary, so a
        /// STRIKETAX row in SetExpenseArgs changes only this table and a TAX row only TAXS.
        /// </summary>
        public Dictionary<string, decimal> STRIKETAXS = new Dictionary<string, decimal>()
        {
            { "0",new decimal(0.00002)},
            { "0_GBF",new decimal(0.00000125)},
            { "0_GDF",new decimal(0.0000025)},
            { "0_RHF",new decimal(0.000001)},
            { "0_RTF",new decimal(0.000001)},
            { "0_TGF",new decimal(0.0000025)},
            { "0_XAF",new decimal(0.000001)},
            { "0_XBF",new decimal(0.000001)},
            { "0_XEF",new decimal(0.000001)},
            { "0_XJF",new decimal(0.000001)},
            { "1",new decimal(0.001)},
            { string.Empty,new decimal(0.00002)},
        };

        /// <summary>
        /// Number of decimal places used by every Math.Round in OffsetPosition when a share of an
        /// amount is split off. It is static, so changing it affects all instances. With 0 the
        /// shares are whole numbers: a third of 100 is 33.33, which rounds to 33. Math.Round
        /// without a mode rounds halves to even, so a share of 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static int PRECISION = 0;
        /// <summary>
        /// Evaluated once when the type is initialized: Math.Pow(10, 0) is 1, cast from double to
        /// decimal. A later assignment to PRECISION does not recompute it.
        /// </summary>
        public static decimal PRECISION_MV = (decimal)Math.Pow(10, PRECISION);

        #region Row
        /// <summary>
        /// Loads state from an XML node laid out as GetRow writes it: one Config element per
        /// collection, selected by its id, with Key children whose id becomes the dictionary key.
        /// Existing entries are not cleared first, so loading merges into the current state, and a
        /// repeated key id overwrites the earlier entry. A Config missing from the node contributes
        /// nothing. Today's and yesterday's position maps are filled from their own sections, each
        /// with separately created objects.
        /// </summary>
        public void SetConfigNode(XmlNode node)
        {
            // The tag text must stay identical to the one GetRow writes, spelling included, or a
            // round trip loses the expense arguments.
            string tag = "expnseArgs";
            // The Data child is taken as OuterXml, so SetExpenseArgs receives a complete element
            // with Data as its root, which its //Data check finds. Without a matching node an
            // empty string is passed, which empties m_expenseArgs while leaving earlier fee and
            // tax overrides in place.
            XmlNode tmpNode = node.SelectSingleNode(string.Format("Config[@id='{0}']/Data", tag));
            string data = tmpNode != null ? tmpNode.OuterXml : string.Empty;
            SetExpenseArgs(data);

            tag = "match";
            // SelectNodes with a relative path searches below node only, one Config per tag. The
            // loop indexes the XmlNodeList, and the key id and the created info come from the same
            // Key child.
            XmlNodeList chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                m_matchs[tmpRowKey] = ALNOLIXFutureMatchsInfo.Create(chlidNodeList[j]);
            }

            tag = "statement";
            chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                // Statements are the only entries created with a reference to this portfolio,
                // matching ALNOLIXObjectFutureStatement.Create(this, match) in SetStatement.
                m_statements[tmpRowKey] = ALNOLIXFutureStatementsInfo.Create(this, chlidNodeList[j]);
            }

            tag = "offsetStatement";
            chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                m_offsetStatements[tmpRowKey] = ALNOLIXFutureOffsetStatementsInfo.Create(chlidNodeList[j]);
            }

            // Yesterday's positions are loaded from their own section rather than copied from
            // today's, so after a round trip the two books stay as they were written, even when
            // today's had already moved away from yesterday's.
            tag = "positionsB_yesterday";
            chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                m_positionsB_yesterday[tmpRowKey] = ALNOLIXFuturePositionsInfo.Create(chlidNodeList[j]);
            }

            tag = "positionsB";
            chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                m_positionsB[tmpRowKey] = ALNOLIXFuturePositionsInfo.Create(chlidNodeList[j]);
            }

            tag = "positionsS_yesterday";
            chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                m_positionsS_yesterday[tmpRowKey] = ALNOLIXFuturePositionsInfo.Create(chlidNodeList[j]);
            }

            tag = "positionsS";
            chlidNodeList = node.SelectNodes(string.Format("Config[@id='{0}']/Key", tag));
            for (int j = 0; j < chlidNodeList.Count; j++)
            {
                string tmpRowKey = FenroDex.GetDataValue(chlidNodeList[j], "id", string.Empty);
                m_positionsS[tmpRowKey] = ALNOLIXFuturePositionsInfo.Create(chlidNodeList[j]);
            }
        }

        /// <summary>
        /// Writes all state into sb as one Configs element whose Config sections use the tags and
        /// Key id layout that SetConfigNode reads, in the same order. Keys are written as they are,
        /// so a round trip needs keys that are valid inside a single-quoted XML attribute. Each
        /// value appends its own content through its GetRow, and Key elements appear in dictionary
        /// enumeration order.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Configs>");

            string tag = "expnseArgs";
            sb.AppendFormat("<Config id='{0}' >", tag);
            // Passing the text as an argument to "{0}" keeps braces inside it from being read as
            // format items. Because the text is the Data element itself, the output nests
            // Config/Data, which is the path SetConfigNode selects.
            sb.AppendFormat(@"{0}", m_expenseArgs);
            // AppendFormat with a brace-free string and no arguments appends the text unchanged.
            sb.AppendFormat("</Config>");

            tag = "match";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFutureMatchsInfo> pair in m_matchs)
            {
                // Each entry becomes a Key element whose id attribute is the dictionary key;
                // SetConfigNode reads that id back as the key.
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            tag = "statement";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFutureStatementsInfo> pair in m_statements)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            tag = "offsetStatement";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFutureOffsetStatementsInfo> pair in m_offsetStatements)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            // For each side yesterday's section comes before today's, matching the load order in
            // SetConfigNode; order does not affect reading, since each section is selected by id.
            tag = "positionsB_yesterday";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in m_positionsB_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            tag = "positionsB";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in m_positionsB)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            tag = "positionsS_yesterday";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in m_positionsS_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            tag = "positionsS";
            sb.AppendFormat("<Config id='{0}' >", tag);
            foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in m_positionsS)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                pair.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            sb.Append("</Configs>");
        }

        /// <summary>
        /// Stores the raw text, then applies its Row elements to the fee and tax tables. A row's id
        /// picks the table, its key the entry and its value the amount; ids other than FEE, TAX and
        /// STRIKETAX are ignored. For example a row with id TAX, key 1 and value 0.002 sets
        /// TAXS["1"] to 0.002. Rows only add or overwrite, so calling this again with other text
        /// keeps overrides from the earlier call.
        /// </summary>
        public void SetExpenseArgs(string data)
        {
            m_expenseArgs = data;
            DJXmlConfig xmlConfig = new DJXmlConfig();
            xmlConfig.SetConfigStr(data);
            // If the text does not yield a configuration node nothing is applied, but
            // m_expenseArgs already holds the text, so GetRow still writes it back.
            if (xmlConfig.ConfNode != null)
            {
                // The // prefix searches the whole document, so Data may be the root or nested; it
                // only gates the loop. Rows are then gathered from the whole document as well, not
                // only from under that Data element.
                XmlNode primaryNode = xmlConfig.ConfNode.SelectSingleNode("//Data");
                if (primaryNode != null)
                {
                    XmlNodeList chlidNodeList = xmlConfig.ConfNode.SelectNodes("//Row");
                    foreach (XmlNode node in chlidNodeList)
                    {
                        string id = FenroDex.GetDataValue(node, "id", string.Empty);
                        string key = FenroDex.GetDataValue(node, "key", string.Empty);
                        string tmpValue = FenroDex.GetDataValue(node, "value", string.Empty);
                        string tmpMin = FenroDex.GetDataValue(node, "min", string.Empty);

                        switch (id)
                        {
                            case "FEE":
                                // A row with an empty value is skipped, leaving the table's
                                // current amount for that key; a non-empty value is converted with
                                // "0" given as the default.
                                if (!string.IsNullOrEmpty(tmpValue))
                                {
                                    FEES[key] = FenroDex.GetDataValueDecimal(tmpValue, "0");
                                }
                                break;
                            case "TAX":
                                if (!string.IsNullOrEmpty(tmpValue))
                                {
                                    TAXS[key] = FenroDex.GetDataValueDecimal(tmpValue, "0");
                                }
                                break;
                            case "STRIKETAX":
                                if (!string.IsNullOrEmpty(tmpValue))
                                {
                                    STRIKETAXS[key] = FenroDex.GetDataValueDecimal(tmpValue, "0");
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties today's collections: matches, statements, offset statements and both position
        /// maps. Only yesterday == 1 also empties yesterday's maps; any other value keeps them,
        /// which SetMatchs relies on when it calls Clear(0) and then seeds today's book from
        /// yesterday's.
        /// </summary>
        public void Clear(int yesterday)
        {
            m_matchs.Clear();
            m_statements.Clear();
            m_offsetStatements.Clear();
            m_positionsB.Clear();
            m_positionsS.Clear();
            if (yesterday == 1)
            {
                m_positionsB_yesterday.Clear();
                m_positionsS_yesterday.Clear();
            }
        }

        /// <summary>
        /// Day-end rollover: positions are snapshot by their own key, each one's own Clearing step
        /// is run, and the results become both yesterday's and today's book. The day's matches
        /// and statements are dropped as well.
        /// </summary>
        public void Clearing()
        {
            // Kind 0 keys every stored position separately, so no two positions are merged;
            // positions with Qty of zero or less are left out and so do not survive the rollover.
            // The values are Clone() results rather than the objects stored in today's book.
            Dictionary<string, ALNOLIXObjectFuturePosition> positionMain = GetPositions(0, string.Empty);
            List<ALNOLIXObjectFuturePosition> posisionList = positionMain.Values.ToList();

            foreach (ALNOLIXObjectFuturePosition position in posisionList)
            {
                // Each position's own Clearing runs before SetPositions, so both books receive the
                // values it leaves behind.
                position.Clearing();
            }

            // Today's collections are emptied only after the positions were collected, since
            // GetPositions reads today's maps; emptying first would leave nothing to roll over.
            m_matchs.Clear();
            m_statements.Clear();
            m_offsetStatements.Clear();
            m_positionsB.Clear();
            m_positionsS.Clear();

            // With addToday 1 the same list fills yesterday's and today's maps, each position
            // cloned once for each, and the previous contents of both are replaced, not merged.
            SetPositions(posisionList, 1);
        }

        /// <summary>
        /// Rebuilds the position books from a flat list, grouping by side and then by TradeId. New
        /// dictionaries are filled and assigned at the end, so yesterday's maps are always replaced
        /// as a whole; today's maps are replaced only when addToday is 1, and any other value
        /// leaves today's book untouched. Every position is added as a Clone, a separate one for
        /// each book. An empty list empties yesterday's book.
        /// </summary>
        public void SetPositions(List<ALNOLIXObjectFuturePosition> positions, int addToday)
        {
            Dictionary<string, ALNOLIXFuturePositionsInfo> tmp_positionsB_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
            Dictionary<string, ALNOLIXFuturePositionsInfo> tmp_positionsS_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();

            Dictionary<string, ALNOLIXFuturePositionsInfo> tmp_positionsB = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
            Dictionary<string, ALNOLIXFuturePositionsInfo> tmp_positionsS = new Dictionary<string, ALNOLIXFuturePositionsInfo>();

            Dictionary<string, ALNOLIXFuturePositionsInfo> target = null;
            Dictionary<string, ALNOLIXFuturePositionsInfo> targetToday = null;
            foreach (ALNOLIXObjectFuturePosition position in positions)
            {
                string bs = position.BS;
                string tradeId = position.TradeId;
                targetToday = null;

                // Only an exact "B" selects the buy maps; every other side value, null included,
                // goes to the sell maps. Both branches set target, so the null checks below always
                // pass.
                if (position.BS == "B")
                {
                    target = tmp_positionsB_yesterday;
                    targetToday = tmp_positionsB;
                }
                else
                {
                    target = tmp_positionsS_yesterday;
                    targetToday = tmp_positionsS;
                }

                if (target != null)
                {
                    if (!target.ContainsKey(tradeId))
                        target[tradeId] = new ALNOLIXFuturePositionsInfo();
                    ALNOLIXFuturePositionsInfo info = target[tradeId];
                    info.Add(position.Clone());
                }

                // The today map is filled in the same pass but only kept when addToday is 1;
                // otherwise the filled temporary is discarded at the end.
                if (addToday == 1)
                {
                    if (targetToday != null)
                    {
                        if (!targetToday.ContainsKey(tradeId))
                            targetToday[tradeId] = new ALNOLIXFuturePositionsInfo();
                        ALNOLIXFuturePositionsInfo info = targetToday[tradeId];
                        info.Add(position.Clone());
                    }
                }
            }

            m_positionsB_yesterday = tmp_positionsB_yesterday;
            m_positionsS_yesterday = tmp_positionsS_yesterday;

            if (addToday == 1)
            {
                m_positionsB = tmp_positionsB;
                m_positionsS = tmp_positionsS;
            }
        }

        /// <summary>
        /// Stores a match and turns it into statements and position changes. The result of the
        /// store's Add picks the path: 0 stops with result 0; -1 rebuilds the whole key through
        /// SetStatementRedo; a positive value processes just this match through SetStatement. The
        /// path taken returns -1 on failure and 1 otherwise, so Add returning 2 followed by
        /// SetStatement returning 0 gives 1. An Add result below -1 matches no branch and returns
        /// 0.
        /// </summary>
        public int SetMatch(ALNOLIXObjectFutureMatch match)
        {
            int result = 0;
            string rowKey = match.RowKey;
            string aid = match.AgsyId;
            // The group is created on first use, keyed by AgsyId; the same key is passed to
            // SetStatementRedo.
            if (!m_matchs.ContainsKey(aid))
            {
                m_matchs[aid] = new ALNOLIXFutureMatchsInfo();
            }
            int ret = m_matchs[aid].Add(match);

            if (ret == 0)
            {
                result = 0;
            }
            else if (ret == -1)
            {
                ret = SetStatementRedo(aid);
                result = (ret == -1 ? -1 : 1);
            }
            else if (ret > 0)
            {
                ret = SetStatement(match);
                result = (ret == -1 ? -1 : 1);
            }
            return result;
        }

        /// <summary>
        /// Replays a whole day from the start of day. Clear(0) empties today's collections
        /// including m_matchs, then today's books are refilled with clones of yesterday's, buy side
        /// first, before every match is applied in sorted order. The result starts at 1 and any
        /// call returning below 1 overwrites it, so the last such value wins: returns of 1, -1, 0
        /// and 1 end with 0.
        /// </summary>
        public int SetMatchs(List<ALNOLIXObjectFutureMatch> matchs)
        {
            int result = 1;
            Clear(0);

            foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in m_positionsB_yesterday)
            {
                foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pPair in pair.Value.Positions)
                {
                    ALNOLIXObjectFuturePosition position = pPair.Value;
                    AddPosition(position.Clone());
                }
            }

            foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in m_positionsS_yesterday)
            {
                foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pPair in pair.Value.Positions)
                {
                    ALNOLIXObjectFuturePosition position = pPair.Value;
                    AddPosition(position.Clone());
                }
            }

            Dictionary<string, string> tmpTradeIds = new Dictionary<string, string>();

            // List.Sort sorts in place, so the caller's list is reordered. Matches are applied in
            // this order because each one changes the positions a later one may offset.
            matchs.Sort();
            foreach (ALNOLIXObjectFutureMatch match in matchs)
            {
                string tradeId = match.TradeId;
                tmpTradeIds[tradeId] = tradeId;
                int ret = SetMatch(match);
                result = (ret < 1 ? ret : result);
            }

            return result;
        }

        /// <summary>
        /// Returns the stored matches for one key, or for all keys when tradeId is null or empty;
        /// an unknown key gives an empty list. The list is new, but its elements are the objects
        /// held in m_matchs.
        /// </summary>
        public List<ALNOLIXObjectFutureMatch> GetMatchs(string tradeId)
        {
            List<ALNOLIXObjectFutureMatch> result = new List<ALNOLIXObjectFutureMatch>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_matchs.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFutureMatch> pair in m_matchs[tradeId].Matchs)
                    {
                        result.Add(pair.Value);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXFutureMatchsInfo> pair in m_matchs)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFutureMatch> pPair in pair.Value.Matchs)
                    {
                        result.Add(pPair.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup rules as GetMatchs, over m_statements: one trade id, all of them when null
        /// or empty, and an empty list for an unknown id.
        /// </summary>
        public List<ALNOLIXObjectFutureStatement> GetStatements(string tradeId)
        {
            List<ALNOLIXObjectFutureStatement> result = new List<ALNOLIXObjectFutureStatement>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_statements.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFutureStatement> pair in m_statements[tradeId].Statements)
                    {
                        result.Add(pair.Value);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXFutureStatementsInfo> pair in m_statements)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFutureStatement> pPair in pair.Value.Statements)
                    {
                        result.Add(pPair.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the offset statements written while this statement closed positions: first by the
        /// statement's TradeId, then by its RowKey, which OffsetPosition stored in each offset
        /// statement as StatementRowKey. Offsets for a second leg are filed under the trade id of
        /// the position they consumed, so they appear here only when that equals the statement's
        /// TradeId. Either key missing gives an empty list.
        /// </summary>
        public List<ALNOLIXObjectFutureOffsetStatement> GetOffsetStatements(ALNOLIXObjectFutureStatement statement)
        {
            List<ALNOLIXObjectFutureOffsetStatement> result = new List<ALNOLIXObjectFutureOffsetStatement>();
            string tradeId = statement.TradeId;
            string statementRowKey = statement.RowKey;
            if (m_offsetStatements.ContainsKey(tradeId))
            {
                if (m_offsetStatements[tradeId].OffsetStatements.ContainsKey(statementRowKey))
                {
                    foreach (ALNOLIXObjectFutureOffsetStatement offsetStatement in m_offsetStatements[tradeId].OffsetStatements[statementRowKey])
                    {
                        result.Add(offsetStatement);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the Profit of offset statement groups: one trade id's group, or every group when
        /// tradeId is null or empty. An id with no offsets gives 0.
        /// </summary>
        public decimal GetProfit(string tradeId)
        {
            decimal result = 0;

            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_offsetStatements.ContainsKey(tradeId))
                {
                    result += m_offsetStatements[tradeId].Profit;
                }
            }
            else
            {
                foreach (KeyValuePair<string, ALNOLIXFutureOffsetStatementsInfo> pair in m_offsetStatements)
                {
                    result += pair.Value.Profit;
                }
            }

            return result;
        }

        /// <summary>
        /// Flattens today's buy and sell books into one dictionary, filtered to one trade id when
        /// tradeId is not empty and to positions with Qty above zero. kind picks the key: 0 gives
        /// trade id, side and stored key, so every position stays separate; 1 gives TradeId_BS, so
        /// all positions of one trade and side merge; any other kind leaves the key empty and
        /// merges everything into one entry. The first position of a key is cloned; later ones add
        /// their Qty and E50081 to that clone.
        /// </summary>
        public Dictionary<string, ALNOLIXObjectFuturePosition> GetPositions(int kind, string tradeId)
        {
            Dictionary<string, ALNOLIXObjectFuturePosition> result = new Dictionary<string, ALNOLIXObjectFuturePosition>();

            Dictionary<string, ALNOLIXFuturePositionsInfo>[] target = { m_positionsB, m_positionsS };
            for (int i = 0; i < target.Length; i++)
            {
                foreach (KeyValuePair<string, ALNOLIXFuturePositionsInfo> pair in target[i])
                {
                    string k = pair.Key;
                    ALNOLIXFuturePositionsInfo v = pair.Value;
                    Dictionary<string, ALNOLIXObjectFuturePosition> posistions = v.Positions;

                    // The filter compares the dictionary key, while kind 1 builds its key from the
                    // position's own TradeId; AddPosition and SetPositions file positions under
                    // their TradeId, so the two agree for positions added through them.
                    if (string.IsNullOrEmpty(tradeId) || tradeId == k)
                    {
                        decimal tmpQty = 0;

                        foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pPair in posistions)
                        {
                            string key = pPair.Key;
                            ALNOLIXObjectFuturePosition position = pPair.Value;

                            string posKey = string.Empty;
                            tmpQty += position.Qty;
                            if (position.Qty > 0)
                            {
                                if (kind == 0)
                                {
                                    posKey = string.Format("{0}_{1}_{2}", k, position.BS, key);
                                }
                                else if (kind == 1)
                                {
                                    posKey = string.Format("{0}_{1}", position.TradeId, position.BS);
                                }
                                
                                // A merged entry carries Price 0, while its other fields stay
                                // those of the first position. Example with kind 1: buy positions
                                // of 2 at 100 and 3 at 105 under trade X give one X_B entry with
                                // Qty 5 and Price 0.
                                if (result.ContainsKey(posKey))
                                {
                                    ALNOLIXObjectFuturePosition posTmp = result[posKey];
                                    posTmp.Price = 0;
                                    posTmp.Qty += position.Qty;
                                    posTmp.E50081 += position.E50081;
                                }
                                else
                                {
                                    result[posKey] = position.Clone();
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a side to today's book: exactly "B" gives the buy map and any other value the sell
        /// map. It never returns null, so the null checks in its callers always pass.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> FindPositions(string bs)
        {
            Dictionary<string, ALNOLIXFuturePositionsInfo> target = null;
            if (bs == "B")
            {
                target = m_positionsB;
            }
            else
            {
                target = m_positionsS;
            }

            return target;
        }

        /// <summary>
        /// Same side rule as FindPositions, for yesterday's maps; SetStatementRedo uses it to
        /// reseed one trade id.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> FindPositionsYesterday(string bs)
        {
            Dictionary<string, ALNOLIXFuturePositionsInfo> target = null;
            if (bs == "B")
            {
                target = m_positionsB_yesterday;
            }
            else
            {
                target = m_positionsS_yesterday;
            }

            return target;
        }

        /// <summary>
        /// Adds the given object itself to today's book under its side and TradeId, creating the
        /// group on first use. Callers that take positions from yesterday's book pass a Clone, so
        /// the yesterday object is not the one later reduced by OffsetPosition.
        /// </summary>
        private void AddPosition(ALNOLIXObjectFuturePosition position)
        {
            Dictionary<string, ALNOLIXFuturePositionsInfo> target = FindPositions(position.BS);
            if (target != null)
            {
                string tradeId = position.TradeId;
                if (!target.ContainsKey(tradeId))
                    target[tradeId] = new ALNOLIXFuturePositionsInfo();
                ALNOLIXFuturePositionsInfo info = target[tradeId];
                info.Add(position);
            }
        }

        /// <summary>
        /// Files a statement under its TradeId, creating the group on first use. A statement is
        /// always filed by its first-leg trade id, even when it also offsets a second leg.
        /// </summary>
        private void AddStatement(ALNOLIXObjectFutureStatement statement)
        {
            Dictionary<string, ALNOLIXFutureStatementsInfo> target = m_statements;
            string tradeId = statement.TradeId;
            if (!target.ContainsKey(tradeId))
                target[tradeId] = new ALNOLIXFutureStatementsInfo();
            ALNOLIXFutureStatementsInfo info = target[tradeId];
            info.Add(statement);
        }

        /// <summary>
        /// Files an offset statement under its TradeId, which OffsetPosition copies from the
        /// consumed position, creating the group on first use.
        /// </summary>
        private void AddOffsetStatement(ALNOLIXObjectFutureOffsetStatement offsetStatement)
        {
            Dictionary<string, ALNOLIXFutureOffsetStatementsInfo> target = m_offsetStatements;
            string tradeId = offsetStatement.TradeId;
            if (!target.ContainsKey(tradeId))
                target[tradeId] = new ALNOLIXFutureOffsetStatementsInfo();
            ALNOLIXFutureOffsetStatementsInfo info = target[tradeId];
            info.Add(offsetStatement);
        }

        /// <summary>
        /// Dry run of OffsetPosition: returns how much of qty the positions on side bs for tradeId
        /// could not cover, changing nothing. direction chooses which positions count, with the
        /// same rules as OffsetPosition: 0 only those dated before tdate, 1 only those dated tdate,
        /// 2 all of them through info.Qty. For example qty 5 against 3 available returns 2, and
        /// against 7 available returns 0. A trade id with no group, or an unknown direction,
        /// returns qty unchanged.
        /// </summary>
        private decimal CheckOffsetPosition(int direction, int tdate, string tradeId, string bs, decimal qty)
        {
            decimal result = 0;
            decimal qty_pos = qty;
            Dictionary<string, ALNOLIXFuturePositionsInfo> targetPos = FindPositions(bs);
            if (targetPos != null && targetPos.ContainsKey(tradeId))
            {
                ALNOLIXFuturePositionsInfo info = targetPos[tradeId];
                decimal tmpQtyCanOffsetPos = 0;
                if (direction == 0)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pair in info.Positions)
                    {
                        ALNOLIXObjectFuturePosition position = pair.Value;
                        if (position.TDate < tdate)
                        {
                            tmpQtyCanOffsetPos += position.Qty;
                        }
                    }
                }
                else if (direction == 1)
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pair in info.Positions)
                    {
                        ALNOLIXObjectFuturePosition position = pair.Value;
                        if (position.TDate == tdate)
                        {
                            tmpQtyCanOffsetPos += position.Qty;
                        }
                    }
                }
                else if (direction == 2)
                {
                    // Direction 2 reads the group's running total rather than summing positions,
                    // so it depends on that total being kept in step; OffsetPosition does this
                    // through DelSumQty.
                    tmpQtyCanOffsetPos = info.Qty;
                }
                // The covered amount is capped at what is available, so the remainder never goes
                // below zero.
                decimal tmpQtyOffsetPos = Math.Min(tmpQtyCanOffsetPos, qty_pos);
                qty_pos -= tmpQtyOffsetPos;
            }

            result = qty_pos;


            return result;
        }

        /// <summary>
        /// Reduces positions of one side and trade id, oldest first by the positions' sort order,
        /// and writes one offset statement per position it touches. The return value is the
        /// quantity of the statement that no position could cover.
        /// </summary>
        private decimal OffsetPosition(int direction, int leg, string tradeId, string bs, ALNOLIXObjectFutureStatement statementMaster)
        {
            decimal result = 0;

            // The master's quantity and the leg's two amounts are copied into locals and reduced
            // as positions absorb them, so the last position used receives exactly what remains.
            // leg 1 reads the _1 amounts and any other value the _2 amounts.
            int tdate = statementMaster.TDate;
            decimal qty = statementMaster.Qty;
            decimal e50001 = leg == 1 ? statementMaster.E50001_1 : statementMaster.E50001_2;
            decimal e50056 = leg == 1 ? statementMaster.E50056_1 : statementMaster.E50056_2;

            Dictionary<string, ALNOLIXFuturePositionsInfo> targetPos = FindPositions(bs);
            if (targetPos != null && targetPos.ContainsKey(tradeId))
            {
                ALNOLIXFuturePositionsInfo info = targetPos[tradeId];
                List<string> removerKeys = new List<string>();
                // Positions are copied into a list and sorted with their own comparison, which
                // decides the order they are consumed in. Iterating the copy lets the loop change
                // positions freely; emptied ones are removed from the group only after the loop.
                List<ALNOLIXObjectFuturePosition> positions = info.Positions.Values.ToList();
                positions.Sort();
                foreach (ALNOLIXObjectFuturePosition position in positions)
                {
                    string infoKey = position.InfoKey;
                    // These scope rules must match CheckOffsetPosition's, since SetStatement sizes
                    // the offset part of a match with that check and then expects this method to
                    // cover it.
                    int inScope = 0;
                    if (direction == 0 && position.TDate < tdate)
                    {
                        inScope = 1;
                    }
                    else if (direction == 1 && position.TDate == tdate)
                    {
                        inScope = 1;
                    }
                    else if (direction == 2)
                    {
                        inScope = 1;
                    }

                    // Positions out of scope or already at zero are passed over without writing
                    // anything.
                    if (inScope == 1 && position.Qty > 0)
                    {
                        // The position gives up a share of E50083 and E50056 in proportion to the
                        // quantity taken. When the whole position is taken the full remaining
                        // amount is used instead of a rounded share, so nothing is left over.
                        // Example with PRECISION 0: Qty 3 and E50083 100, taking 1 gives a third
                        // of 100 rounded to 33, leaving 2 and 67; taking those 2 then gives the
                        // full 67, for 100 in total.
                        decimal offsetQty = Math.Min(position.Qty, qty);
                        decimal offsetPerc = offsetQty / position.Qty;
                        decimal offsetMargin = (offsetPerc == 1 ? position.E50083 : Math.Round(offsetPerc * position.E50083, PRECISION));
                        decimal offsetTax7 = (offsetPerc == 1 ? position.E50056 : Math.Round(offsetPerc * position.E50056, PRECISION));
                        position.Qty -= offsetQty;
                        position.E50083 -= offsetMargin;
                        position.E50056 -= offsetTax7;
                        // Keeps the group's total quantity in step with the position, which
                        // CheckOffsetPosition reads for direction 2.
                        info.DelSumQty(position, offsetQty);
                        // A position reduced to zero has its key recorded here and is removed from
                        // the group after the loop.
                        if (position.Qty == 0)
                        {
                            removerKeys.Add(infoKey);
                        }

                        // The master's side is split the same way, but against the quantity still
                        // open on the master, which shrinks each round, so the final piece gets
                        // the remainder. Example: master Qty 5 and E50001 1000; a position
                        // covering 2 gives 2/5, that is 400, leaving 3 and 600; one covering the
                        // other 3 gives 3/3, so the full 600.
                        decimal offsetQty2 = offsetQty;
                        decimal offsetPerc2 = offsetQty2 / qty;
                        decimal offsetE50001 = (offsetPerc2 == 1 ? e50001 : Math.Round(offsetPerc2 * e50001, PRECISION));
                        decimal offsetE50056 = (offsetPerc2 == 1 ? e50056 : Math.Round(offsetPerc2 * e50056, PRECISION));

                        qty -= offsetQty2;
                        e50001 -= offsetE50001;
                        e50056 -= offsetE50056;

                        // Which amount is cost depends on the side consumed: when buy positions
                        // are closed the position's offsetMargin share is the cost and the
                        // master's E50001 share the income, and for sell positions the two swap.
                        // Profit2 also subtracts both E50056 shares. Example on the buy side:
                        // offsetMargin 400, offsetE50001 450, offsetTax7 3 and offsetE50056 4 give
                        // Profit 50 and Profit2 43.
                        decimal cost = (bs == "B" ? offsetMargin : offsetE50001);
                        decimal income = (bs == "B" ? offsetE50001 : offsetMargin);
                        decimal tmpProfit = income - cost;
                        decimal tmpProfit2 = tmpProfit - offsetTax7 - offsetE50056;

                        // Identity fields come from the consumed position, and the _Master fields
                        // from the statement that closed it; StatementRowKey is what
                        // GetOffsetStatements matches on. Qty is the quantity taken from this
                        // position, not the master's total.
                        ALNOLIXObjectFutureOffsetStatement offsetStatement = new ALNOLIXObjectFutureOffsetStatement();
                        offsetStatement.TDate = position.TDate;
                        offsetStatement.TT = position.TT;
                        offsetStatement.Bid = position.Bid;
                        offsetStatement.Aid = position.Aid;
                        offsetStatement.OrderNo = position.OrderNo;
                        offsetStatement.MatchNo = position.MatchNo;
                        offsetStatement.TradeId = position.TradeId;
                        offsetStatement.BS = position.BS;
                        offsetStatement.Qty = offsetQty;
                        offsetStatement.Price = position.Price;
                        offsetStatement.Cost = cost;
                        offsetStatement.Profit = tmpProfit;
                        offsetStatement.Profit2 = tmpProfit2;
                        offsetStatement.TDate_Master = statementMaster.TDate;
                        offsetStatement.OrderNo_Master = statementMaster.OrderNo;
                        offsetStatement.MatchNo_Master = statementMaster.MatchNo;
                        offsetStatement.BS_Master = statementMaster.BS;
                        offsetStatement.Price_Master = statementMaster.Price;
                        offsetStatement.SubAccount = position.SubAccount;
                        offsetStatement.StatementRowKey = statementMaster.RowKey;

                        AddOffsetStatement(offsetStatement);

                        // Once the master is fully covered, later positions in the sorted order
                        // are left untouched.
                        if (qty <= 0)
                        {
                            break;
                        }
                    }
                }

                foreach (string key in removerKeys)
                {
                    if (info.Positions.ContainsKey(key))
                    {
                        info.Positions.Remove(key);
                    }
                }
            }

            // A positive result means positions ran out. Changes already made are kept: positions
            // consumed before the shortfall stay reduced and their offset statements stay filed,
            // and SetStatement then returns -1 without filing the master statement.
            result = qty;
            return result;
        }

        /// <summary>
        /// Applies one match to the books by its OrderType and returns 0 on success or -1 when an
        /// offset could not be fully covered; an OrderType outside 0, 1, 2 and 4 does nothing and
        /// returns 0. Type 0 files a statement and adds the positions created from it. Type 1
        /// offsets opposite-side positions for each leg and files the statement only if both were
        /// fully covered. Types 2 and 4 split the quantity into an offset part sized by
        /// CheckOffsetPosition and an opening part for the rest.
        /// </summary>
        private int SetStatement(ALNOLIXObjectFutureMatch match)
        {
            int result = 0;
            int otype = match.OrderType;
            if (otype == 0) // 開倉
            {
                // SetExpense runs before ALNOLIXObjectFuturePosition.Create reads the statement,
                // so the positions are created from a statement whose expenses are already set.
                ALNOLIXObjectFutureStatement statement = ALNOLIXObjectFutureStatement.Create(this, match);
                statement.SetExpense();
                AddStatement(statement);
                // Create returns a list, so one statement can open several positions; each is
                // added to today's book as returned, without a Clone.
                List<ALNOLIXObjectFuturePosition> tmpPositions = ALNOLIXObjectFuturePosition.Create(statement);
                foreach (ALNOLIXObjectFuturePosition position in tmpPositions)
                {
                    AddPosition(position);
                }
            }
            else if (otype == 1) //沖銷
            {
                // The statement is built from a Clone of the match rather than from the object
                // stored in m_matchs.
                ALNOLIXObjectFutureMatch tmpMatch = match.Clone();

                ALNOLIXObjectFutureStatement statement = ALNOLIXObjectFutureStatement.Create(this, tmpMatch);
                statement.SetExpense();

                if (result >= 0)
                {
                    if (!string.IsNullOrEmpty(statement.TradeId))
                    {
                        string tradeId = statement.TradeId;
                        string bs = match.BS;
                        // Closing takes positions from the opposite side; any side other than
                        // exactly "B" counts as a sell, so its opposite is "B". Direction 2
                        // consumes positions of any date.
                        string oppositeBs = (bs == "B" ? "S" : "B");
                        decimal qtyLeft = OffsetPosition(2, 1, tradeId, oppositeBs, statement);
                        if (qtyLeft > 0)
                        {
                            result = -1;
                        }
                    }
                }
                // The second leg is tried only when the first was fully covered and TradeId2 is
                // set. If the second leg falls short, the first leg's consumption is already done
                // and stays in place.
                if (result >= 0)
                {
                    if (!string.IsNullOrEmpty(statement.TradeId2))
                    {
                        string tradeId2 = statement.TradeId2;
                        string bs2 = match.BS2;
                        string oppositeBs2 = (bs2 == "B" ? "S" : "B");

                        decimal qtyLeft2 = OffsetPosition(2, 2, tradeId2, oppositeBs2, statement);
                        if (qtyLeft2 > 0)
                        {
                            result = -1;
                        }
                    }
                }

                // The statement is filed only when every leg it names was fully covered.
                if (result >= 0)
                {
                    AddStatement(statement);
                }
            }
            else if (otype == 2 || otype == 4) // 1.先沖銷 2開倉
            {
                decimal qtyOffset = 0;
                decimal qtyNew = 0;
                decimal qty = match.Qty;
                decimal qtyLeft = 0;
                decimal qtyLeftExt1 = 0;
                decimal qtyLeftExt2 = 0;
                if (!string.IsNullOrEmpty(match.TradeId))
                {
                    string tradeId = match.TradeId;
                    string bs = match.BS;
                    string oppositeBs = (bs == "B" ? "S" : "B");
                    // Each leg is checked against its own opposite side without changing anything.
                    // A leg whose trade id is empty keeps 0 as its uncovered quantity, so it does
                    // not limit the split.
                    qtyLeftExt1 = CheckOffsetPosition(2, match.TDate, tradeId, oppositeBs, qty);
                }
                if (!string.IsNullOrEmpty(match.TradeId2))
                {
                    string tradeId2 = match.TradeId2;
                    string bs2 = match.BS2;
                    string oppositeBs2 = (bs2 == "B" ? "S" : "B");
                    qtyLeftExt2 = CheckOffsetPosition(2, match.TDate, tradeId2, oppositeBs2, qty);
                }

                // Both legs must close the same quantity, so the larger uncovered amount limits
                // the offset part. Example: qty 5, leg 1 uncovered 0 and leg 2 uncovered 2 give
                // qtyOffset 3 and qtyNew 2. With no matching positions at all, qtyOffset is 0 and
                // the whole quantity opens.
                qtyLeft = Math.Max(qtyLeftExt1, qtyLeftExt2);
                qtyOffset = qty - qtyLeft;
                // qtyNew always equals qtyLeft, the quantity no leg could close.
                qtyNew = qty - qtyOffset;

                if (result >= 0)
                {
                    if (qtyOffset > 0)
                    {
                        ALNOLIXObjectFutureMatch tmpMatch = match.Clone();
                        // The _1 and _2 suffixes give the two statements made from one match
                        // distinct row keys, so offset statements linked through StatementRowKey
                        // point at the offset part only.
                        tmpMatch.RowKey = string.Format("{0}_{1}", tmpMatch.RowKey, "1");
                        // OrderType 1 and the reduced Qty make this clone a plain offset of
                        // qtyOffset, applied the same way as the type 1 branch above.
                        tmpMatch.OrderType = 1;
                        tmpMatch.Qty = qtyOffset;
                        ALNOLIXObjectFutureStatement statement = ALNOLIXObjectFutureStatement.Create(this, tmpMatch);
                        statement.SetExpense();

                        if (result >= 0)
                        {
                            if (!string.IsNullOrEmpty(statement.TradeId))
                            {
                                string tradeId = statement.TradeId;
                                string bs = match.BS;
                                string oppositeBs = (bs == "B" ? "S" : "B");

                                decimal qtyLeft2 = OffsetPosition(2, 1, tradeId, oppositeBs, statement);
                                if (qtyLeft2 > 0)
                                {
                                    result = -1;
                                }
                            }
                        }
                        if (result >= 0)
                        {
                            if (!string.IsNullOrEmpty(statement.TradeId2))
                            {
                                string tradeId2 = statement.TradeId2;
                                string bs2 = match.BS2;
                                string oppositeBs2 = (bs2 == "B" ? "S" : "B");

                                decimal qtyLeftT = OffsetPosition(2, 2, tradeId2, oppositeBs2, statement);
                                if (qtyLeftT > 0)
                                {
                                    result = -1;
                                }
                            }
                        }
                        if (result >= 0)
                        {
                            AddStatement(statement);
                        }
                    }
                }

                // The opening part runs only if the offset part succeeded or was not needed; after
                // a shortfall nothing opens and -1 is returned.
                if (result >= 0)
                {
                    if (qtyNew > 0)
                    {
                        ALNOLIXObjectFutureMatch tmpMatch = match.Clone();
                        tmpMatch.RowKey = string.Format("{0}_{1}", tmpMatch.RowKey, "2");
                        // A type 4 match keeps OrderType 4 on its opening part, while type 2
                        // becomes 0; the positions are then created from this statement.
                        tmpMatch.OrderType = (otype == 4 ? 4 : 0);
                        tmpMatch.Qty = qtyNew;
                        ALNOLIXObjectFutureStatement statement = ALNOLIXObjectFutureStatement.Create(this, tmpMatch);
                        statement.SetExpense();

                        AddStatement(statement);
                        List<ALNOLIXObjectFuturePosition> tmpPositions = ALNOLIXObjectFuturePosition.Create(statement);
                        foreach (ALNOLIXObjectFuturePosition position in tmpPositions)
                        {
                            AddPosition(position);
                        }

                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Rebuilds one trade id from scratch after a match reports -1. Its statements, offset
        /// statements and today's positions are dropped, today's positions are seeded again from
        /// yesterday's, then every stored match for it is replayed in sorted order.
        /// </summary>
        private int SetStatementRedo(string tradeId)
        {
            // Starts at 1 and drops to -1 if any replayed match fails; replay continues past a
            // failure, so the remaining matches are still applied.
            int result = 1;

            // Offset statements for this trade id are cleared too, so a replay does not add its
            // entries to the old ones.
            if (m_statements.ContainsKey(tradeId))
            {
                // The statement group is emptied but kept as a key, while the offset group and the
                // position groups below are removed outright; either way the replay starts with no
                // statements for this trade id.
                m_statements[tradeId].Clear();
            }
            if (m_offsetStatements.ContainsKey(tradeId))
            {
                m_offsetStatements.Remove(tradeId);
            }

            // Both sides' groups for this trade id are emptied and removed before reseeding, so
            // the replay begins from yesterday's state alone.
            Dictionary<string, ALNOLIXFuturePositionsInfo> targetPos = FindPositions("S");
            if (targetPos.ContainsKey(tradeId))
            {
                targetPos[tradeId].Clear();
                targetPos.Remove(tradeId);
            }

            targetPos = FindPositions("B");
            if (targetPos.ContainsKey(tradeId))
            {
                targetPos[tradeId].Clear();
                targetPos.Remove(tradeId);
            }

            // Today's books are seeded again from yesterday's for this trade id, as SetMatchs does.
            foreach (string bs in new string[] { "B", "S" })
            {
                Dictionary<string, ALNOLIXFuturePositionsInfo> yesterdayPos = FindPositionsYesterday(bs);
                if (yesterdayPos.ContainsKey(tradeId))
                {
                    foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pPair in yesterdayPos[tradeId].Positions)
                    {
                        AddPosition(pPair.Value.Clone());
                    }
                }
            }

            // The replay reads the matches stored under tradeId; when no group exists nothing is
            // replayed and today's book for this id stays as reseeded.
            Dictionary<string, ALNOLIXFutureMatchsInfo> targetMatch = m_matchs;
            if (targetMatch.ContainsKey(tradeId))
            {
                List<ALNOLIXObjectFutureMatch> matchs = new List<ALNOLIXObjectFutureMatch>(targetMatch[tradeId].Matchs.Values);
                // Sorting a copy leaves the stored group unchanged; the order matters because each
                // match can offset positions opened by an earlier one.
                matchs.Sort();
                foreach (ALNOLIXObjectFutureMatch match in matchs)
                {
                    // SetStatement is called directly, not SetMatch, so the matches are not stored
                    // again and a failure here cannot start another redo.
                    int ret = SetStatement(match);
                    if (ret < 0)
                        result = -1;
                }
            }

            return result;
        }

        #endregion

        #region Test

        /// <summary>
        /// Replays one day per account from three pipe-separated files and checks the resulting
        /// positions. The first file gives the starting positions, the second the day's matches,
        /// the third the positions expected afterwards. The check runs twice, once applying matches
        /// one at a time through SetMatch and once through SetMatchs. Each pass stops at the first
        /// account with a difference, and counts are printed at the end.
        /// </summary>
        public void TestPortfolioQty()
        {
            // Accounts in this list are left out of the starting positions only; match rows are
            // not filtered by it. The test is a substring check on the whole comma-joined text.
            string tmpAids = "ACCTA-01,ACCTB-02,ACCTC-02,ACCTD-01,ACCTE-01" +
            ",ACCTF-01,ACCTG-01,ACCTB-01,ACCTH-01,ACCTI-02,ACCTJ-02" +
            ",ACCTK-02,ACCTL-01,ACCTM-02,ACCTM-01";

            // Accounts collected here are skipped in both passes; reading the matches adds every
            // account that has a row of a type other than 0 or 10.
            Dictionary<string, string> ignoreFuturesId = new Dictionary<string, string>();
            ignoreFuturesId[""] = "";

            // An empty tmpAid or tmpAidSub turns that filter off; a non-empty one keeps only
            // accounts or trade ids contained in it, compared after upper-casing the value read
            // from the file.
            string tmpAid = "";

            string tmpAidSub = string.Empty;

            string fileMechine_cost = @"D:\SJ00_fcost_0513.txt";
            string fileMechine_statement = @"D:\SJ00_fsettlements_0514.txt";
            string fileStatement_save = @"D:\SJ00_fcost_0514.txt";

            int cnt = 0;
            int cnt2 = 0;

            Dictionary<string, List<ALNOLIXObjectFuturePosition>> dict_aid_fpostionYesterday_master = new Dictionary<string, List<ALNOLIXObjectFuturePosition>>();
            string[] dataMechine_aidprices = File.ReadAllLines(fileMechine_cost);
            foreach (string data_statement in dataMechine_aidprices)
            {
                var valuesTmp = data_statement.Split('|');

                string aid = valuesTmp[2];
                string futureId = valuesTmp[4];

                // Column 7 is read into avgP and becomes the position's Qty; column 8 fills both
                // E50001 and E50083.
                decimal avgP = FenroDex.GetDataValueDecimal(valuesTmp[7], "0");

                if ((string.IsNullOrEmpty(tmpAid) || tmpAid.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAidSub) || tmpAidSub.Contains(futureId.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAids) || !tmpAids.Contains(aid.ToUpper())))
                {
                    ALNOLIXObjectFuturePosition fpostionYesterday = new ALNOLIXObjectFuturePosition();
                    // Starting positions are dated the day before today, formatted through
                    // DJDateInfo.GetDateInfo and parsed as an int.
                    fpostionYesterday.TDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(DateTime.Now.AddDays(-1), 10), "0");
                    fpostionYesterday.TT = FenroDex.GetDataValueInt(valuesTmp[3], "0");
                    // ProductType comes from TT modulo 10000: a TT of 20003 leaves 3 and gives
                    // "0", while 20004 leaves 4 and gives "1".
                    fpostionYesterday.ProductType = (fpostionYesterday.TT % 10000) == 3 ? "0" : "1";

                    fpostionYesterday.Bid = valuesTmp[1];
                    fpostionYesterday.Aid = aid;
                    fpostionYesterday.TradeId = futureId;
                    fpostionYesterday.BS = valuesTmp[6];
                    fpostionYesterday.Qty = avgP;
                    fpostionYesterday.E50001 = FenroDex.GetDataValueDecimal(valuesTmp[8], "0");
                    fpostionYesterday.E50083 = FenroDex.GetDataValueDecimal(valuesTmp[8], "0");

                    if (!dict_aid_fpostionYesterday_master.ContainsKey(fpostionYesterday.Aid))
                    {
                        dict_aid_fpostionYesterday_master[fpostionYesterday.Aid] = new List<ALNOLIXObjectFuturePosition>();
                    }

                    dict_aid_fpostionYesterday_master[fpostionYesterday.Aid].Add(fpostionYesterday);
                }
            }

            Dictionary<string, List<ALNOLIXObjectFutureMatch>> dict_aid_match_master = new Dictionary<string, List<ALNOLIXObjectFutureMatch>>();
            string[] dataMechine_statements = File.ReadAllLines(fileMechine_statement);
            foreach (string data_statement in dataMechine_statements)
            {
                var valuesTmp = data_statement.Split('|');
                string tmpType = valuesTmp[6];
                string tmpOrderType = valuesTmp[5];
                string aid = valuesTmp[3];
                string futureId = valuesTmp[9];
                string futureId2 = valuesTmp[12];

                string bs = valuesTmp[10];
                string bs2 = valuesTmp[13];
                decimal qty = FenroDex.GetDataValueDecimal(valuesTmp[15], "0");

                bool tmpCheck = false;
                if ((string.IsNullOrEmpty(tmpAid) || tmpAid.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAidSub) || tmpAidSub.Contains(futureId.ToUpper())))
                {
                    // Only rows of type 0 or 10 become matches; any other type marks the whole
                    // account as ignored through the else branch, even when it also has type 0
                    // rows.
                    if (tmpType == "0" || tmpType == "10")
                    {
                        tmpCheck = true;
                    }
                }

                if (tmpCheck)
                {
                    ALNOLIXObjectFutureMatch model = new ALNOLIXObjectFutureMatch();
                    // Matches take the current date from FenroDex.GetCurrentDate; SetStatement
                    // always offsets with direction 2, which does not compare dates.
                    model.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(), "0");

                    model.TT = FenroDex.GetDataValueInt(valuesTmp[8], "0");
                    model.ProductType = (model.TT % 10000) == 3 ? "0" : "1"; //-- 0：期貨 1：選擇權

                    model.Bid = valuesTmp[2];
                    model.Aid = valuesTmp[3];
                    model.OrderNo = valuesTmp[4];
                    model.MatchNo = valuesTmp[1];

                    model.TradeId = futureId;
                    model.TradeId2 = futureId2;
                    model.BS = bs;
                    model.BS2 = bs2;
                    model.Qty = qty;

                    model.Price = FenroDex.GetDataValueDouble(valuesTmp[11], "0");
                    model.Price2 = FenroDex.GetDataValueDouble(valuesTmp[14], "0");
                    model.OrderType = FenroDex.GetDataValueInt(tmpOrderType, "0");
                    // MatchNo serves as RowKey and is parsed as a long for both SortKey and
                    // MatchTimTick.
                    model.RowKey = model.MatchNo;

                    model.SortKey = FenroDex.GetDataValueLong(model.MatchNo, "0");
                    model.MatchTimTick = FenroDex.GetDataValueLong(model.MatchNo, "0");

                    if (!dict_aid_match_master.ContainsKey(model.Aid))
                    {
                        dict_aid_match_master[model.Aid] = new List<ALNOLIXObjectFutureMatch>();
                    }

                    dict_aid_match_master[model.Aid].Add(model);
                }
                else
                {
                    // The type check repeats because the else branch also runs for rows rejected
                    // by the account and trade id filters; those rows do not mark the account.
                    if (tmpType != "0" && tmpType != "10")
                    {
                        ignoreFuturesId[aid] = aid;
                    }
                }
            }

            Dictionary<string, List<ALNOLIXObjectFuturePosition>> dict_aid_fpostion_master = new Dictionary<string, List<ALNOLIXObjectFuturePosition>>();
            // The expected-positions file uses the same column layout as the starting file, with
            // column 7 read into Qty.
            string[] dataMechine_aidpostions = File.ReadAllLines(fileStatement_save);
            foreach (string data_statement in dataMechine_aidpostions)
            {
                var valuesTmp = data_statement.Split('|');
                string aid = valuesTmp[2];
                string futureId = valuesTmp[4];
                decimal qtyT = FenroDex.GetDataValueDecimal(valuesTmp[7], "0");

                if ((string.IsNullOrEmpty(tmpAid) || tmpAid.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAidSub) || tmpAidSub.Contains(futureId.ToUpper())))
                {
                    ALNOLIXObjectFuturePosition fpostion = new ALNOLIXObjectFuturePosition();
                    fpostion.TDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(DateTime.Now.AddDays(-1), 10), "0");
                    fpostion.TT = FenroDex.GetDataValueInt(valuesTmp[3], "0");
                    fpostion.ProductType = (fpostion.TT % 10000) == 3 ? "0" : "1";

                    fpostion.Bid = valuesTmp[1];
                    fpostion.Aid = aid;
                    fpostion.TradeId = futureId;
                    fpostion.BS = valuesTmp[6];
                    fpostion.Qty = qtyT;
                    fpostion.E50001 = FenroDex.GetDataValueDecimal(valuesTmp[8], "0");
                    fpostion.E50083 = FenroDex.GetDataValueDecimal(valuesTmp[8], "0");

                    if (!dict_aid_fpostion_master.ContainsKey(fpostion.Aid))
                    {
                        dict_aid_fpostion_master[fpostion.Aid] = new List<ALNOLIXObjectFuturePosition>();
                    }

                    dict_aid_fpostion_master[fpostion.Aid].Add(fpostion);
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectFutureMatch>> pair in dict_aid_match_master)
            {
                string tmpKey = pair.Key;

                if (ignoreFuturesId.ContainsKey(tmpKey))
                    continue;

                // A new portfolio per account keeps accounts from sharing positions; its starting
                // positions fill both yesterday's and today's books.
                ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();

                if (dict_aid_fpostionYesterday_master.ContainsKey(tmpKey))
                {
                    List<ALNOLIXObjectFuturePosition> positions = dict_aid_fpostionYesterday_master[tmpKey];
                    portfolio.SetPositions(positions, 1);
                }

                List<ALNOLIXObjectFutureMatch> matchs = pair.Value;
                matchs.Sort();
                foreach (ALNOLIXObjectFutureMatch match in matchs)
                {
                    portfolio.SetMatch(match);
                }

                // Kind 1 merges each trade and side into one TradeId_BS entry, the same key built
                // from the expected rows below, so quantities compare directly.
                Dictionary<string, ALNOLIXObjectFuturePosition> positionTargetCale = portfolio.GetPositions(1, string.Empty);
                bool hasError = false;
                cnt++;
                if (dict_aid_fpostion_master.ContainsKey(tmpKey))
                {
                    List<ALNOLIXObjectFuturePosition> positionTargetMaster = dict_aid_fpostion_master[tmpKey];
                    foreach (ALNOLIXObjectFuturePosition pos in positionTargetMaster)
                    {
                        string k = string.Format("{0}_{1}", pos.TradeId, pos.BS);
                        if (positionTargetCale.ContainsKey(k))
                        {
                            ALNOLIXObjectFuturePosition posCale = positionTargetCale[k];
                            // Matched entries are removed, so whatever remains afterwards was
                            // computed but not expected.
                            positionTargetCale.Remove(k);
                            if (posCale.Qty != pos.Qty)
                            {
                                Console.WriteLine("Error Qty , Aid=({0}) , FutureId=({1}) , Qty Cale=({2}), Qty=({3}) ", tmpKey, pos.TradeId, posCale.Qty, pos.Qty);
                                hasError = true;
                            }
                            else
                            {
                                cnt2++;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error Future Not Exist , Aid=({0}) , FutureId=({1})", tmpKey, pos.TradeId);
                            hasError = true;
                        }
                    }
                }

                // Computed entries left over have no expected row, which counts as an error even
                // when every expected row matched.
                if (positionTargetCale.Count > 0)
                {
                    hasError = true;
                    foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pPair in positionTargetCale)
                    {
                        ALNOLIXObjectFuturePosition posCale = pPair.Value;
                        Console.WriteLine("Error Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2})  , BS=({3})", tmpKey, posCale.TradeId, posCale.Qty, posCale.BS);
                    }
                }

                if (hasError)
                {
                    // The first account with any difference ends the pass, so later accounts are
                    // not checked.
                    break;
                }
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", dict_aid_match_master.Count, ignoreFuturesId.Count, cnt, cnt2);

            // Second pass over the same data through SetMatchs, which goes through Clear(0) and
            // the reseed from yesterday's book. cnt and cnt2 are not reset, so the final line
            // counts both passes.
            foreach (KeyValuePair<string, List<ALNOLIXObjectFutureMatch>> pair in dict_aid_match_master)
            {
                string tmpKey = pair.Key;

                if (ignoreFuturesId.ContainsKey(tmpKey))
                    continue;

                ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();

                if (dict_aid_fpostionYesterday_master.ContainsKey(tmpKey))
                {
                    List<ALNOLIXObjectFuturePosition> positions = dict_aid_fpostionYesterday_master[tmpKey];
                    portfolio.SetPositions(positions, 1);
                }

                // SetMatchs sorts pair.Value in place; the first pass already sorted this list.
                portfolio.SetMatchs(pair.Value);

                Dictionary<string, ALNOLIXObjectFuturePosition> positionTargetCale = portfolio.GetPositions(1, string.Empty);
                bool hasError = false;
                cnt++;
                if (dict_aid_fpostion_master.ContainsKey(tmpKey))
                {
                    List<ALNOLIXObjectFuturePosition> positionTargetMaster = dict_aid_fpostion_master[tmpKey];
                    foreach (ALNOLIXObjectFuturePosition pos in positionTargetMaster)
                    {
                        string k = string.Format("{0}_{1}", pos.TradeId, pos.BS);
                        if (positionTargetCale.ContainsKey(k))
                        {
                            ALNOLIXObjectFuturePosition posCale = positionTargetCale[k];
                            positionTargetCale.Remove(k);
                            if (posCale.Qty != pos.Qty)
                            {
                                Console.WriteLine("Error All Qty , Aid=({0}) , FutureId=({1}) , Qty Cale=({2}), Qty=({3})", tmpKey, pos.TradeId, posCale.Qty, pos.Qty);
                                hasError = true;
                            }
                            else
                            {
                                cnt2++;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error All Future Not Exist , Aid=({0}) , FutureId=({1})", tmpKey, pos.TradeId);
                            hasError = true;
                        }
                    }
                }

                if (positionTargetCale.Count > 0)
                {
                    hasError = true;
                    foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> pPair in positionTargetCale)
                    {
                        ALNOLIXObjectFuturePosition posCale = pPair.Value;
                        Console.WriteLine("Error All Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2}) , BS=({3})", tmpKey, posCale.TradeId, posCale.Qty, posCale.BS);
                    }
                }

                if (hasError)
                {
                    break;
                }
            }

            Console.WriteLine("Finish All!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", dict_aid_match_master.Count, ignoreFuturesId.Count, cnt, cnt2);
        }

        /// <summary>
        /// Checks the expense amounts of single statements against a settlement file. Each selected
        /// row of type 0 becomes a match, a statement is built from it with this instance's fee and
        /// tax tables, and its E50011 and E50016 are compared with columns 16 and 17. The first
        /// mismatch is printed and ends the loop; no positions or replay are involved.
        /// </summary>
        public void TestPortfolioAmt()
        {
            // Selection by match number is a substring test on this text: a matchNo contained in
            // it passes, and so does an empty one.
            string tmpMatchNo = "400051";

            Dictionary<string, string> ignoreFuturesId = new Dictionary<string, string>();

            string tmpAid = string.Empty;

            string tmpAidSub = string.Empty;

            string fileMechine_statement = @"D:\SJ00_fsettlements_0514.txt";

            int cnt = 0;
            int cnt2 = 0;

            Dictionary<string, ALNOLIXObjectFutureMatch> stagents = new Dictionary<string, ALNOLIXObjectFutureMatch>();
            Dictionary<string, decimal> dict_amt = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectFutureMatch>> dict_aid_match_master = new Dictionary<string, List<ALNOLIXObjectFutureMatch>>();
            string[] dataMechine_statements = File.ReadAllLines(fileMechine_statement);
            foreach (string data_statement in dataMechine_statements)
            {
                var valuesTmp = data_statement.Split('|');
                decimal fee = FenroDex.GetDataValueDecimal(valuesTmp[16], "0");
                decimal tax = FenroDex.GetDataValueDecimal(valuesTmp[17], "0");
                string matchNo = FenroDex.GetDataValue(valuesTmp[1], string.Empty);
                string tmpType = valuesTmp[6];
                string tmpOrderType = valuesTmp[5];
                string aid = valuesTmp[3];
                string futureId = valuesTmp[9];
                string futureId2 = valuesTmp[12];

                string bs = valuesTmp[10];
                string bs2 = valuesTmp[13];
                decimal qty = FenroDex.GetDataValueDecimal(valuesTmp[15], "0");

                if ((string.IsNullOrEmpty(tmpAid) || tmpAid.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAidSub) || tmpAidSub.Contains(futureId.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpMatchNo) || tmpMatchNo.Contains(matchNo)))
                {
                    if (tmpType == "0")
                    {
                        ALNOLIXObjectFutureMatch model = new ALNOLIXObjectFutureMatch();
                        model.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(), "0");

                        model.TT = FenroDex.GetDataValueInt(valuesTmp[8], "0");
                        model.ProductType = (model.TT % 10000) == 3 ? "0" : "1"; //-- 0：期貨 1：選擇權

                        model.Bid = valuesTmp[2];
                        model.Aid = valuesTmp[3];
                        model.OrderNo = valuesTmp[4];
                        model.MatchNo = valuesTmp[1];
                        // Symbol is the first three characters of the trade id, so a trade id
                        // shorter than three characters makes Substring throw.
                        model.Symbol = futureId.Substring(0, 3);
                        model.TradeId = futureId;
                        model.TradeId2 = futureId2;
                        model.BS = bs;
                        model.BS2 = bs2;
                        model.Qty = qty;

                        model.Price = FenroDex.GetDataValueDouble(valuesTmp[11], "0");
                        model.Price2 = FenroDex.GetDataValueDouble(valuesTmp[14], "0");
                        model.OrderType = FenroDex.GetDataValueInt(tmpOrderType, "0");
                        // ContractValue is looked up by trade id prefix through GetContractValue.
                        model.ContractValue = GetContractValue(model.ProductType, model.TradeId);

                        model.RowKey = model.MatchNo;

                        model.SortKey = FenroDex.GetDataValueLong(model.MatchNo, "0");
                        model.MatchTimTick = FenroDex.GetDataValueLong(model.MatchNo, "0");

                        // Create receives this instance, as in SetStatement, and SetExpense runs
                        // before the two amounts are read.
                        ALNOLIXObjectFutureStatement tmpStatement = ALNOLIXObjectFutureStatement.Create(this, model);
                        tmpStatement.SetExpense();

                        cnt2++;

                        if (tmpStatement.E50011 != fee)
                        {
                            Console.WriteLine("Error Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2}), Price=({3}), BS=({4}), RowKey=({5}), statement.E50011=({6}), fee=({7})", tmpStatement.Aid, tmpStatement.TradeId, tmpStatement.Qty, tmpStatement.Price, tmpStatement.BS, tmpStatement.RowKey, tmpStatement.E50011, fee);
                            break;
                        }

                        if (tmpStatement.E50016 != tax)
                        {
                            Console.WriteLine("Error Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2}), Price=({3}), BS=({4}), RowKey=({5}), statement.E50016=({6}), tax=({7})", tmpStatement.Aid, tmpStatement.TradeId, tmpStatement.Qty, tmpStatement.Price, tmpStatement.BS, tmpStatement.RowKey, tmpStatement.E50016, tax);
                            break;
                        }
                    }
                }
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", dict_aid_match_master.Count, ignoreFuturesId.Count, cnt, cnt2);
        }

        /// <summary>
        /// Checks realized profit. Type 0 rows for the accounts in tmpAids are replayed through
        /// SetMatch, and the Profit and Profit2 of the offset statements of every resulting
        /// statement are summed per account and trade id, then compared with the sums of columns 18
        /// and 19 from the same rows. The first differing key is printed and ends the check.
        /// </summary>
        public void TestPortfolioNet0()
        {
            // Unlike in TestPortfolioQty, this list selects accounts: only accounts contained in
            // it are read.
            string tmpAids = "ACCTA-01,ACCTB-02,ACCTC-02,ACCTD-01,ACCTE-01" +
            ",ACCTF-01,ACCTG-01,ACCTB-01,ACCTH-01,ACCTI-02,ACCTJ-02" +
            ",ACCTK-02,ACCTL-01,ACCTM-02,ACCTM-01";

            Dictionary<string, string> ignoreFuturesId = new Dictionary<string, string>();
            ignoreFuturesId[""] = "";

            string tmpAid = "";

            string tmpAidSub = string.Empty;

            string fileMechine_statement = @"D:\SJ00_fsettlements_0514.txt";

            int cnt = 0;
            int cnt2 = 0;

            // Nothing fills this map here, so each portfolio starts with empty books and only
            // positions opened within the file can be offset.
            Dictionary<string, List<ALNOLIXObjectFuturePosition>> dict_aid_fpostionYesterday_master = new Dictionary<string, List<ALNOLIXObjectFuturePosition>>();

            Dictionary<string, decimal> dict_profitTarget = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dict_profitCale = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dict_profit2Target = new Dictionary<string, decimal>();
            Dictionary<string, decimal> dict_profit2Cale = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectFutureMatch>> dict_aid_match_master = new Dictionary<string, List<ALNOLIXObjectFutureMatch>>();
            string[] dataMechine_statements = File.ReadAllLines(fileMechine_statement);
            foreach (string data_statement in dataMechine_statements)
            {
                var valuesTmp = data_statement.Split('|');
                string profit = valuesTmp[18];
                string profit2 = valuesTmp[19];
                string tmpType = valuesTmp[6];
                string tmpOrderType = valuesTmp[5];
                string aid = valuesTmp[3];
                string futureId = valuesTmp[9];
                string futureId2 = valuesTmp[12];

                string bs = valuesTmp[10];
                string bs2 = valuesTmp[13];
                decimal qty = FenroDex.GetDataValueDecimal(valuesTmp[15], "0");

                if ((string.IsNullOrEmpty(tmpAid) || tmpAid.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAids) || tmpAids.Contains(aid.ToUpper())) &&
                    (string.IsNullOrEmpty(tmpAidSub) || tmpAidSub.Contains(futureId.ToUpper())))
                {
                    if (tmpType == "0")
                    {
                        if (ignoreFuturesId.ContainsKey(aid))
                            continue;

                        ALNOLIXObjectFutureMatch model = new ALNOLIXObjectFutureMatch();
                        model.TT = FenroDex.GetDataValueInt(valuesTmp[8], "0");
                        model.ProductType = (model.TT % 10000) == 3 ? "0" : "1"; //-- 0：期貨 1：選擇權

                        model.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate(), "0");
                        model.Bid = valuesTmp[2];
                        model.Aid = valuesTmp[3];
                        model.OrderNo = valuesTmp[4];
                        model.MatchNo = valuesTmp[1];
                        model.Symbol = futureId.Substring(0, 3);
                        model.TradeId = futureId;
                        model.TradeId2 = futureId2;
                        model.BS = bs;
                        model.BS2 = bs2;
                        model.Qty = qty;

                        model.Price = FenroDex.GetDataValueDouble(valuesTmp[11], "0");
                        model.Price2 = FenroDex.GetDataValueDouble(valuesTmp[14], "0");
                        model.OrderType = FenroDex.GetDataValueInt(tmpOrderType, "0");
                        model.ContractValue = GetContractValue(model.ProductType, model.TradeId);

                        model.RowKey = model.MatchNo;

                        model.SortKey = FenroDex.GetDataValueLong(model.MatchNo, "0");
                        model.MatchTimTick = FenroDex.GetDataValueLong(model.MatchNo, "0");

                        if (!dict_aid_match_master.ContainsKey(model.Aid))
                        {
                            dict_aid_match_master[model.Aid] = new List<ALNOLIXObjectFutureMatch>();
                        }

                        dict_aid_match_master[model.Aid].Add(model);

                        // Expected sums are keyed Aid_TradeId by the first-leg trade id, matching
                        // the key built from each statement below.
                        string k1 = string.Format("{0}_{1}", model.Aid, model.TradeId);

                        if (!dict_profitTarget.ContainsKey(k1))
                        {
                            dict_profitTarget[k1] = 0;
                        }

                        dict_profitTarget[k1] = dict_profitTarget[k1] + FenroDex.GetDataValueDecimal(profit, "0");

                        if (!dict_profit2Target.ContainsKey(k1))
                        {
                            dict_profit2Target[k1] = 0;
                        }

                        dict_profit2Target[k1] = dict_profit2Target[k1] + FenroDex.GetDataValueDecimal(profit2, "0");
                    }
                }
            }

            foreach (KeyValuePair<string, List<ALNOLIXObjectFutureMatch>> pair in dict_aid_match_master)
            {
                string tmpKey = pair.Key;

                if (ignoreFuturesId.ContainsKey(tmpKey))
                    continue;

                ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();

                if (dict_aid_fpostionYesterday_master.ContainsKey(tmpKey))
                {
                    List<ALNOLIXObjectFuturePosition> positions = dict_aid_fpostionYesterday_master[tmpKey];
                    portfolio.SetPositions(positions, 1);
                }

                List<ALNOLIXObjectFutureMatch> matchs = pair.Value;
                matchs.Sort();
                foreach (ALNOLIXObjectFutureMatch match in matchs)
                {
                    portfolio.SetMatch(match);
                }

                List<ALNOLIXObjectFutureStatement> statements = portfolio.GetStatements(string.Empty);
                foreach (ALNOLIXObjectFutureStatement st in statements)
                {
                    // Statements are keyed by their own Aid and TradeId; their offsets come from
                    // GetOffsetStatements, which looks them up by this statement's TradeId and
                    // RowKey.
                    string k = string.Format("{0}_{1}", st.Aid, st.TradeId);

                    List<ALNOLIXObjectFutureOffsetStatement> offsetStatements = portfolio.GetOffsetStatements(st);
                    foreach (ALNOLIXObjectFutureOffsetStatement oss in offsetStatements)
                    {
                        if (!dict_profitCale.ContainsKey(k))
                        {
                            dict_profitCale[k] = 0;
                        }

                        dict_profitCale[k] = dict_profitCale[k] + oss.Profit;


                        if (!dict_profit2Cale.ContainsKey(k))
                        {
                            dict_profit2Cale[k] = 0;
                        }

                        dict_profit2Cale[k] = dict_profit2Cale[k] + oss.Profit2;
                    }
                }
            }

            // Only expected keys are walked, so a computed key with no expected row is not
            // reported. Both expected maps were filled together, so the Profit2 lookup always
            // finds its key, and a missing computed key counts as 0.
            foreach (KeyValuePair<string, decimal> pair in dict_profitTarget)
            {
                string k = pair.Key;
                decimal v = pair.Value;
                decimal v2 = dict_profit2Target[k];

                decimal tmpv1 = 0;
                decimal tmpv2 = 0;

                if (dict_profitCale.ContainsKey(k))
                {
                    tmpv1 = dict_profitCale[k];
                    dict_profitCale.Remove(k);
                }

                if (dict_profit2Cale.ContainsKey(k))
                {
                    tmpv2 = dict_profit2Cale[k];
                    dict_profit2Cale.Remove(k);
                }

                if (v != tmpv1)
                {
                    Console.WriteLine("Error Cale Future , Key=({0}) , profit=({1}), profitCale=({2})", k, v, tmpv1);
                    break;
                }

                if (v2 != tmpv2)
                {
                    Console.WriteLine("Error Cale Future , Key=({0}) , profit2=({1}), profit2Cale=({2})", k, v2, tmpv2);
                    break;
                }

                cnt2++;

            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", dict_aid_match_master.Count, ignoreFuturesId.Count, cnt, cnt2);
        }

        #endregion

        /// <summary>
        /// Returns the table value for a trade id, looked up by the first three characters of
        /// tradeId, or the whole id when it is shorter. A prefix not in the table gives 0; for
        /// example an id starting with MXF returns 50. The table is rebuilt on every call, and pt
        /// takes no part in the lookup.
        /// </summary>
        public double GetContractValue(string pt, string tradeId)
        {
            double result = 0;

            Dictionary<string, double> target = new Dictionary<string, double>();
            target[""] = 2000;

            target["BRF"] = 200;
            target["BTF"] = 50;
            target["CAA"] = 2000;
            target["CAF"] = 2000;
            target["CAO"] = 2000;
            target["CBA"] = 2000;
            target["CBF"] = 2000;
            target["CBO"] = 2000;
            target["CC1"] = 1400;
            target["CCA"] = 2000;
            target["CCF"] = 2000;
            target["CCO"] = 2000;
            target["CDA"] = 2000;
            target["CDB"] = 2000;
            target["CDF"] = 2000;
            target["CDO"] = 2000;
            target["CE1"] = 2100;
            target["CEA"] = 2000;
            target["CEB"] = 2000;
            target["CEF"] = 2000;
            target["CEO"] = 2000;
            target["CF1"] = 2100;
            target["CFA"] = 2000;
            target["CFF"] = 2000;
            target["CFO"] = 2000;
            target["CG1"] = 2000;
            target["CGA"] = 2000;
            target["CGF"] = 2000;
            target["CGO"] = 2000;
            target["CH1"] = 1600;
            target["CHA"] = 2000;
            target["CHF"] = 2000;
            target["CHO"] = 2000;
            target["CJ1"] = 2068;
            target["CJA"] = 2000;
            target["CJF"] = 2000;
            target["CJO"] = 2000;
            target["CK1"] = 2000;
            target["CKA"] = 2000;
            target["CKF"] = 2000;
            target["CKO"] = 2000;
            target["CL1"] = 2000;
            target["CL2"] = 2016;
            target["CLA"] = 2000;
            target["CLF"] = 2000;
            target["CLO"] = 2000;
            target["CM1"] = 2084;
            target["CMA"] = 2000;
            target["CMF"] = 2000;
            target["CMO"] = 2000;
            target["CN1"] = 2160;
            target["CNA"] = 2000;
            target["CNB"] = 2000;
            target["CNF"] = 2000;
            target["CNO"] = 2000;
            target["CQA"] = 2000;
            target["CQF"] = 2000;
            target["CQO"] = 2000;
            target["CRA"] = 2000;
            target["CRF"] = 2000;
            target["CRO"] = 2000;
            target["CS1"] = 2000;
            target["CSA"] = 2000;
            target["CSF"] = 2000;
            target["CSO"] = 2000;
            target["CT1"] = 2000;
            target["CTA"] = 2000;
            target["CTF"] = 2000;
            target["CTO"] = 2000;
            target["CU1"] = 1880;
            target["CUF"] = 2000;
            target["CVA"] = 2000;
            target["CVF"] = 2000;
            target["CVO"] = 2000;
            target["CWF"] = 2000;
            target["CXF"] = 2000;
            target["CXO"] = 2000;
            target["CYF"] = 2000;
            target["CZ1"] = 800;
            target["CZ2"] = 2100;
            target["CZA"] = 2000;
            target["CZF"] = 2000;
            target["CZO"] = 2000;
            target["DAF"] = 2000;
            target["DAO"] = 2000;
            target["DBF"] = 2000;
            target["DC1"] = 2050;
            target["DCA"] = 2000;
            target["DCF"] = 2000;
            target["DCO"] = 2000;
            target["DD1"] = 2000;
            target["DD2"] = 2000;
            target["DDF"] = 2000;
            target["DDO"] = 2000;
            target["DE1"] = 2040;
            target["DEA"] = 2000;
            target["DEF"] = 2000;
            target["DEO"] = 2000;
            target["DF1"] = 2199;
            target["DFA"] = 2000;
            target["DFF"] = 2000;
            target["DFO"] = 2000;
            target["DGA"] = 2000;
            target["DGF"] = 2000;
            target["DGO"] = 2000;
            target["DH1"] = 1600;
            target["DHA"] = 2000;
            target["DHF"] = 2000;
            target["DHO"] = 2000;
            target["DIF"] = 2000;
            target["DJA"] = 2000;
            target["DJF"] = 2000;
            target["DJO"] = 2000;
            target["DKA"] = 2000;
            target["DKF"] = 2000;
            target["DKO"] = 2000;
            target["DL1"] = 1800;
            target["DLA"] = 2000;
            target["DLF"] = 2000;
            target["DLO"] = 2000;
            target["DN1"] = 2075;
            target["DN2"] = 2075;
            target["DNA"] = 2000;
            target["DNF"] = 2000;
            target["DNO"] = 2000;
            target["DO1"] = 2030;
            target["DOA"] = 2000;
            target["DOB"] = 2000;
            target["DOF"] = 2000;
            target["DOO"] = 2000;
            target["DP1"] = 2060;
            target["DPA"] = 2000;
            target["DPF"] = 2000;
            target["DPO"] = 2000;
            target["DQ1"] = 1900;
            target["DQA"] = 2000;
            target["DQF"] = 2000;
            target["DQO"] = 2000;
            target["DSA"] = 2000;
            target["DSF"] = 2000;
            target["DSO"] = 2000;
            target["DUA"] = 2000;
            target["DUF"] = 2000;
            target["DUO"] = 2000;
            target["DVA"] = 2000;
            target["DVF"] = 2000;
            target["DVO"] = 2000;
            target["DW1"] = 2000;
            target["DWA"] = 2000;
            target["DWF"] = 2000;
            target["DWO"] = 2000;
            target["DX1"] = 2058;
            target["DXA"] = 2000;
            target["DXF"] = 2000;
            target["DXO"] = 2000;
            target["DYF"] = 2000;
            target["DZ1"] = 2100;
            target["DZF"] = 2000;
            target["E4F"] = 100;
            target["EC1"] = 2040;
            target["ECF"] = 2000;
            target["ED1"] = 2040;
            target["EDF"] = 2000;
            target["EE1"] = 2000;
            target["EEF"] = 2000;
            target["EG1"] = 2000;
            target["EGF"] = 2000;
            target["EHF"] = 2000;
            target["EIF"] = 2000;
            target["EKF"] = 2000;
            target["EMF"] = 2000;
            target["ENF"] = 2000;
            target["EP1"] = 2000;
            target["EPF"] = 2000;
            target["ERF"] = 2000;
            target["ESF"] = 2000;
            target["EUF"] = 2000;
            target["EV1"] = 2100;
            target["EVF"] = 2000;
            target["EW1"] = 2060;
            target["EWF"] = 2000;
            target["EXF"] = 4000;
            target["EY1"] = 2080;
            target["EYF"] = 2000;
            target["EZF"] = 2000;
            target["F1F"] = 50;
            target["FAF"] = 2000;
            target["FB1"] = 1340;
            target["FBF"] = 2000;
            target["FCF"] = 2000;
            target["FE1"] = 2400;
            target["FE2"] = 2040;
            target["FEF"] = 2000;
            target["FF1"] = 2000;
            target["FFF"] = 2000;
            target["FG1"] = 1000;
            target["FG2"] = 50;
            target["FGF"] = 2000;
            target["FKF"] = 2000;
            target["FL1"] = 2040;
            target["FLF"] = 2000;
            target["FM1"] = 1800;
            target["FMF"] = 2000;
            target["FN1"] = 2000;
            target["FNF"] = 2000;
            target["FQ1"] = 2009;
            target["FQF"] = 2000;
            target["FRF"] = 2000;
            target["FSF"] = 2000;
            target["FTF"] = 2000;
            target["FVF"] = 2000;
            target["FW1"] = 1840;
            target["FWF"] = 2000;
            target["FXF"] = 1000;
            target["FY1"] = 1700;
            target["FYF"] = 2000;
            target["FZ1"] = 2000;
            target["FZF"] = 2000;
            target["G2F"] = 50;
            target["GA1"] = 2100;
            target["GAF"] = 2000;
            target["GBF"] = 50000;
            target["GC1"] = 2020;
            target["GCF"] = 2000;
            target["GDF"] = 10;
            target["GEF"] = 2000;
            target["GGF"] = 2000;
            target["GHF"] = 2000;
            target["GIA"] = 2000;
            target["GIF"] = 2000;
            target["GIO"] = 2000;
            target["GJF"] = 2000;
            target["GK1"] = 2010;
            target["GKF"] = 2000;
            target["GLF"] = 2000;
            target["GMF"] = 2000;
            target["GNF"] = 2000;
            target["GO1"] = 1600;
            target["GOF"] = 2000;
            target["GPF"] = 2000;
            target["GRF"] = 2000;
            target["GTF"] = 4000;
            target["GTO"] = 1000;
            target["GU1"] = 1500;
            target["GUF"] = 2000;
            target["GVF"] = 2000;
            target["GW1"] = 1400;
            target["GWF"] = 2000;
            target["GXA"] = 2000;
            target["GXF"] = 2000;
            target["GXO"] = 2000;
            target["GYF"] = 2000;
            target["GZF"] = 2000;
            target["HA1"] = 1897;
            target["HAF"] = 2000;
            target["HBF"] = 2000;
            target["HCA"] = 2000;
            target["HCF"] = 2000;
            target["HCO"] = 2000;
            target["HDF"] = 2000;
            target["HHF"] = 2000;
            target["HI1"] = 2200;
            target["HIF"] = 2000;
            target["HJF"] = 2000;
            target["HL1"] = 2200;
            target["HLF"] = 2000;
            target["HMF"] = 2000;
            target["HNF"] = 2000;
            target["HOF"] = 2000;
            target["HPF"] = 2000;
            target["HQF"] = 2000;
            target["HS1"] = 2059;
            target["HS2"] = 2059;
            target["HSA"] = 2000;
            target["HSF"] = 2000;
            target["HSO"] = 2000;
            target["HVF"] = 2000;
            target["HW1"] = 2034;
            target["HWF"] = 2000;
            target["HY1"] = 2080;
            target["HYF"] = 2000;
            target["I5F"] = 50;
            target["IA1"] = 2048;
            target["IAF"] = 2000;
            target["IB1"] = 2040;
            target["IBF"] = 2000;
            target["IFF"] = 2000;
            target["IHF"] = 2000;
            target["IIF"] = 2000;
            target["IJ1"] = 2000;
            target["IJA"] = 2000;
            target["IJF"] = 2000;
            target["IJO"] = 2000;
            target["IMF"] = 2000;
            target["IN1"] = 1200;
            target["INF"] = 2000;
            target["IOF"] = 2000;
            target["IP1"] = 2000;
            target["IPF"] = 2000;
            target["IQ1"] = 2000;
            target["IQF"] = 2000;
            target["IRA"] = 2000;
            target["IRF"] = 2000;
            target["IRO"] = 2000;
            target["ISF"] = 2000;
            target["ITF"] = 2000;
            target["IV1"] = 1600;
            target["IVF"] = 2000;
            target["IXF"] = 2000;
            target["IY1"] = 2000;
            target["IYF"] = 2000;
            target["IZF"] = 2000;
            target["JBF"] = 2000;
            target["JCF"] = 2000;
            target["JD1"] = 2000;
            target["JDF"] = 2000;
            target["JEF"] = 2000;
            target["JF1"] = 2000;
            target["JFF"] = 2000;
            target["JGF"] = 2000;
            target["JI1"] = 2780;
            target["JI2"] = 2340;
            target["JIF"] = 2000;
            target["JM1"] = 2199;
            target["JMF"] = 2000;
            target["JNF"] = 2000;
            target["JP1"] = 1840;
            target["JPF"] = 2000;
            target["JRF"] = 2000;
            target["JSF"] = 2000;
            target["JTF"] = 2000;
            target["JWF"] = 2000;
            target["JXF"] = 2000;
            target["JZ1"] = 2000;
            target["JZF"] = 2000;
            target["KAF"] = 2000;
            target["KB1"] = 2000;
            target["KBF"] = 2000;
            target["KCF"] = 2000;
            target["KD1"] = 2600;
            target["KDF"] = 2000;
            target["KEF"] = 2000;
            target["KF1"] = 2000;
            target["KFF"] = 2000;
            target["KG1"] = 2000;
            target["KGF"] = 2000;
            target["KI1"] = 2040;
            target["KIF"] = 2000;
            target["KKF"] = 2000;
            target["KLF"] = 2000;
            target["KOF"] = 2000;
            target["KP1"] = 1800;
            target["KPF"] = 2000;
            target["KRF"] = 2000;
            target["KS1"] = 2000;
            target["KSF"] = 2000;
            target["KTF"] = 2000;
            target["KUF"] = 2000;
            target["KWF"] = 2000;
            target["LBF"] = 2000;
            target["LCF"] = 2000;
            target["LDF"] = 2000;
            target["LE1"] = 2000;
            target["LEF"] = 2000;
            target["LHF"] = 2000;
            target["LI1"] = 2099;
            target["LIF"] = 2000;
            target["LKF"] = 2000;
            target["LLF"] = 2000;
            target["LMF"] = 2000;
            target["LO1"] = 2100;
            target["LOA"] = 2000;
            target["LOF"] = 2000;
            target["LOO"] = 2000;
            target["LP1"] = 2080;
            target["LPF"] = 2000;
            target["LQF"] = 2000;
            target["LRF"] = 2000;
            target["LSF"] = 2000;
            target["LTF"] = 2000;
            target["LU1"] = 400;
            target["LUF"] = 2000;
            target["LV1"] = 2040;
            target["LVF"] = 2000;
            target["LW1"] = 2040;
            target["LWF"] = 2000;
            target["LX1"] = 1591;
            target["LXF"] = 2000;
            target["LYF"] = 2000;
            target["LZF"] = 2000;
            target["MAF"] = 2000;
            target["MBF"] = 2000;
            target["MCF"] = 2000;
            target["MDF"] = 2000;
            target["MEF"] = 2000;
            target["MFF"] = 2000;
            target["MHF"] = 2000;
            target["MIF"] = 2000;
            target["MJF"] = 2000;
            target["MK1"] = 2000;
            target["MKF"] = 2000;
            target["ML1"] = 2050;
            target["MLF"] = 2000;
            target["MMF"] = 2000;
            target["MOF"] = 2000;
            target["MPF"] = 2000;
            target["MQ1"] = 2000;
            target["MQF"] = 2000;
            target["MRF"] = 2000;
            target["MUF"] = 2000;
            target["MVF"] = 2000;
            target["MX1"] = 50;
            target["MX2"] = 50;
            target["MX3"] = 50;
            target["MX4"] = 50;
            target["MX5"] = 50;
            target["MXF"] = 50;
            target["MYF"] = 2000;
            target["NA1"] = 1389;
            target["NAF"] = 2000;
            target["NBF"] = 2000;
            target["NCF"] = 2000;
            target["ND1"] = 2000;
            target["NDF"] = 2000;
            target["NE1"] = 2020;
            target["NEF"] = 2000;
            target["NFF"] = 2000;
            target["NG1"] = 2000;
            target["NGF"] = 2000;
            target["NHF"] = 2000;
            target["NI1"] = 2198;
            target["NIF"] = 2000;
            target["NJ1"] = 2080;
            target["NJF"] = 2000;
            target["NKF"] = 2000;
            target["NLF"] = 2000;
            target["NM1"] = 1600;
            target["NMF"] = 2000;
            target["NNF"] = 2000;
            target["NOF"] = 2000;
            target["NPF"] = 2000;
            target["NQ1"] = 1200;
            target["NQF"] = 2000;
            target["NR1"] = 2019;
            target["NRF"] = 2000;
            target["NSF"] = 2000;
            target["NT1"] = 2000;
            target["NTF"] = 2000;
            target["NU1"] = 2000;
            target["NUF"] = 2000;
            target["NVF"] = 2000;
            target["NWF"] = 2000;
            target["NX1"] = 2200;
            target["NXF"] = 2000;
            target["NYA"] = 10000;
            target["NYF"] = 10000;
            target["NYO"] = 10000;
            target["NZ1"] = 15000;
            target["NZA"] = 10000;
            target["NZF"] = 10000;
            target["NZO"] = 10000;
            target["OAF"] = 10000;
            target["OAO"] = 10000;
            target["OBF"] = 10000;
            target["OBO"] = 10000;
            target["OCF"] = 10000;
            target["OCO"] = 10000;
            target["OD1"] = 2099;
            target["ODF"] = 2000;
            target["OEF"] = 2000;
            target["OFF"] = 2000;
            target["OGF"] = 2000;
            target["OH1"] = 2050;
            target["OHF"] = 2000;
            target["OI1"] = 2100;
            target["OIF"] = 2000;
            target["OJF"] = 10000;
            target["OJO"] = 10000;
            target["OKF"] = 10000;
            target["OKO"] = 10000;
            target["OL1"] = 100;
            target["OLF"] = 100;
            target["OM1"] = 110;
            target["OMF"] = 100;
            target["ON1"] = 110;
            target["ONF"] = 100;
            target["OOF"] = 10000;
            target["OOO"] = 10000;
            target["OPF"] = 2000;
            target["OQ1"] = 2000;
            target["OQF"] = 2000;
            target["OR1"] = 2000;
            target["ORF"] = 2000;
            target["OS1"] = 2000;
            target["OSF"] = 2000;
            target["OT1"] = 100;
            target["OTF"] = 2000;
            target["OU1"] = 90;
            target["OUF"] = 2000;
            target["OV1"] = 90;
            target["OVF"] = 2000;
            target["OWF"] = 2000;
            target["OXF"] = 2000;
            target["OY1"] = 70;
            target["OYF"] = 100;
            target["OZ1"] = 1000;
            target["OZA"] = 2000;
            target["OZF"] = 2000;
            target["OZO"] = 2000;
            target["PAF"] = 2000;
            target["PBF"] = 100;
            target["PCF"] = 2000;
            target["PD1"] = 110;
            target["PDF"] = 2000;
            target["PEF"] = 2000;
            target["PFF"] = 10000;
            target["PGF"] = 2000;
            target["PH1"] = 3300;
            target["PHA"] = 0;
            target["PHF"] = 2000;
            target["PHO"] = 2000;
            target["PI1"] = 165;
            target["PIF"] = 2000;
            target["PJF"] = 2000;
            target["PK1"] = 1000;
            target["PKA"] = 2000;
            target["PKF"] = 2000;
            target["PKO"] = 2000;
            target["PL1"] = 2000;
            target["PLF"] = 2000;
            target["PM1"] = 2297;
            target["PM2"] = 50;
            target["PMA"] = 2000;
            target["PMF"] = 2000;
            target["PNF"] = 100;
            target["POF"] = 2000;
            target["PPF"] = 2000;
            target["PQF"] = 2000;
            target["PRF"] = 2000;
            target["PS1"] = 2240;
            target["PSF"] = 2000;
            target["PTF"] = 2000;
            target["PUF"] = 100;
            target["PVF"] = 2000;
            target["PWF"] = 100;
            target["PX1"] = 4000;
            target["PXF"] = 2000;
            target["PY1"] = 200;
            target["PYF"] = 100;
            target["PZ1"] = 2200;
            target["PZF"] = 2000;
            target["QA1"] = 110;
            target["QAF"] = 100;
            target["QB1"] = 1000;
            target["QB2"] = 550;
            target["QBA"] = 2000;
            target["QBF"] = 2000;
            target["QBO"] = 2000;
            target["QCF"] = 2000;
            target["QDF"] = 2000;
            target["QE1"] = 79;
            target["QEF"] = 100;
            target["QFF"] = 100;
            target["QGF"] = 100;
            target["QHF"] = 100;
            target["QIF"] = 100;
            target["QJF"] = 100;
            target["QKF"] = 2000;
            target["QLF"] = 2000;
            target["QM1"] = 100;
            target["QMF"] = 100;
            target["QNF"] = 100;
            target["QO1"] = 1900;
            target["QOF"] = 2000;
            target["QPF"] = 2000;
            target["QQF"] = 2000;
            target["QRF"] = 100;
            target["QSF"] = 100;
            target["QTF"] = 2000;
            target["QUF"] = 2000;
            target["QVF"] = 2000;
            target["QWF"] = 2000;
            target["QX1"] = 2300;
            target["QXF"] = 2000;
            target["QY1"] = 2965;
            target["QYF"] = 2000;
            target["QZF"] = 2000;
            target["RA1"] = 2000;
            target["RAF"] = 2000;
            target["RBF"] = 2000;
            target["RCF"] = 2000;
            target["RD1"] = 2192;
            target["RDF"] = 2000;
            target["REF"] = 2000;
            target["RF1"] = 100;
            target["RFF"] = 100;
            target["RGF"] = 100;
            target["RHF"] = 100000;
            target["RHO"] = 100000;
            target["RIF"] = 10000;
            target["RJ1"] = 2019;
            target["RJF"] = 2000;
            target["RKF"] = 2000;
            target["RL1"] = 2000;
            target["RLF"] = 2000;
            target["RM1"] = 2200;
            target["RMF"] = 2000;
            target["RN1"] = 2275;
            target["RNF"] = 2000;
            target["RO1"] = 2120;
            target["ROF"] = 2000;
            target["RP1"] = 2020;
            target["RPF"] = 2000;
            target["RQ1"] = 110;
            target["RQF"] = 100;
            target["RR1"] = 101;
            target["RRF"] = 100;
            target["RSF"] = 100;
            target["RTF"] = 20000;
            target["RTO"] = 20000;
            target["RUF"] = 2000;
            target["RVF"] = 100;
            target["RWF"] = 100;
            target["RXF"] = 10000;
            target["RYF"] = 10000;
            target["RZF"] = 10000;
            target["SAF"] = 2000;
            target["SBF"] = 2000;
            target["SCF"] = 100;
            target["SDF"] = 2000;
            target["SEF"] = 100;
            target["SFF"] = 100;
            target["SGF"] = 10000;
            target["SHF"] = 1000;
            target["SIF"] = 10000;
            target["SJF"] = 2000;
            target["SKF"] = 2000;
            target["SLF"] = 100;
            target["SMF"] = 10000;
            target["SNF"] = 10000;
            // Two-character keys such as SO, ZE and UF can match only a trade id of exactly two
            // characters, since longer ids are cut to three characters before the lookup.
            target["SO"] = 0;
            target["SOF"] = 50;
            target["SPF"] = 200;
            target["SQF"] = 10000;
            target["SXF"] = 80;
            target["T5F"] = 100;
            target["TEO"] = 1000;
            target["TFO"] = 250;
            target["TGF"] = 100;
            target["TGO"] = 50;
            target["TJF"] = 200;
            target["TVF"] = 100;
            target["TX1"] = 50;
            target["TX2"] = 50;
            target["TX3"] = 50;
            target["TX4"] = 50;
            target["TX5"] = 50;
            target["TXF"] = 200;
            target["TXO"] = 50;
            target["UDF"] = 20;
            target["UF"] = 50;
            target["UNF"] = 50;
            target["XAF"] = 25000;
            target["XBF"] = 20000;
            target["XEF"] = 20000;
            target["XIF"] = 100;
            target["XIO"] = 25;
            target["XJF"] = 20000;
            target["ZE"] = 0;
            target["ZEF"] = 500;
            target["ZFF"] = 250;

            // Substring(0, 3) needs at least three characters, hence the length check; a null
            // tradeId fails at Length.
            string s = tradeId.Length >= 3 ? tradeId.Substring(0, 3) : tradeId;

            // The lookup is exact and case-sensitive, so a lowercase prefix falls through to 0.
            if (target.ContainsKey(s))
            {
                result = target[s];
            }

            return result;
        }

    }
}

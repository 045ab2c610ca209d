/*
 * Keeps a futures portfolio: trade matches, the statements built from them, offset statements that
 * pair a closing statement with the positions it uses up, and buy and sell position books for
 * today and for yesterday. Matches come in through SetMatch or SetMatchs and go to SetStatement.
 * SetStatement either opens positions or offsets positions on the opposite side through
 * OffsetPosition, recording profit as it goes. A -1 from the match store makes SetStatementRedo
 * rebuild one key from yesterday's books. SetConfigNode and GetRow load and write the whole state
 * as XML, and three test methods replay data files against expected results.
 */
namespace DallaRa
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.IO;
    using ZentaVio;

    /// <summary>
    /// Each instance owns its own books, its expense arguments and its FEES, TAXS and STRIKETAXS
    /// tables; only PRECISION and PRECISION_MV are static. The instance passes itself to
    /// ALNOLIXObjectFutureStatement.Create and ALNOLIXFutureStatementsInfo.Create, so statements
    /// are built against this portfolio. The shown members take no locks.
    /// </summary>
    public class ALNOLIXPortfolioFuture
    {
        /// <summary>
        /// Loads state from an element whose direct children are Config elements, the shape GetRow
        /// writes inside Configs. Expense arguments are applied first, then the seven sections are
        /// read one after another. Entries are added or replaced by id and nothing is cleared
        /// first, so keys already held but absent from the XML stay; Clear(1) beforehand gives a
        /// clean load. Within one section a repeated id keeps the last node read.
        /// </summary>
        public void SetConfigNode(XmlNode node)
        {
            string expseKey = "expnseArgs";
            // The Data element's whole OuterXml is kept, so GetRow can write it back unchanged
            // inside the same Config and the next load reads the same element. When no such
            // element exists an empty string is passed on, and SetExpenseArgs then leaves every
            // rate as it was.
            string expnseArgs = node.SelectSingleNode(string.Format("Config[@id='{0}']/Data", expseKey))?.OuterXml ?? string.Empty;
            this.SetExpenseArgs(expnseArgs);

            string matchKey = "match";
            XmlNodeList matchNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", matchKey));
            for (int i = 0; i < matchNodes.Count; i++)
            {
                // The value named id on each Key becomes the dictionary key; it is the same id
                // GetRow writes on its Key elements, so a round trip keeps the keys.
                string id = FenroDex.GetDataValue(matchNodes[i], "id");
                m_matchs[id] = ALNOLIXFutureMatchsInfo.Create(matchNodes[i]);
            }

            string statementKey = "statement";
            XmlNodeList statementNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", statementKey));
            for (int i = 0; i < statementNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(statementNodes[i], "id");
                // Statement infos are the only section created with this portfolio passed in; the
                // other six are built from the node alone.
                m_statements[id] = ALNOLIXFutureStatementsInfo.Create(this, statementNodes[i]);
            }

            string offsetStatementKey = "offsetStatement";
            XmlNodeList offsetStatementNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", offsetStatementKey));
            for (int i = 0; i < offsetStatementNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(offsetStatementNodes[i], "id");
                m_offsetStatements[id] = ALNOLIXFutureOffsetStatementsInfo.Create(offsetStatementNodes[i]);
            }

            // Yesterday's books load the same way as today's. They are the baseline that SetMatchs
            // and SetStatementRedo clone back into today's books, so they should be loaded
            // whenever matches will be replayed.
            string positionsB_yesterdayKey = "positionsB_yesterday";
            XmlNodeList positionsB_yesterdayNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", positionsB_yesterdayKey));
            for (int i = 0; i < positionsB_yesterdayNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positionsB_yesterdayNodes[i], "id");
                m_positionsB_yesterday[id] = ALNOLIXFuturePositionsInfo.Create(positionsB_yesterdayNodes[i]);
            }

            string positionsBKey = "positionsB";
            XmlNodeList positionsBNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", positionsBKey));
            for (int i = 0; i < positionsBNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positionsBNodes[i], "id");
                m_positionsB[id] = ALNOLIXFuturePositionsInfo.Create(positionsBNodes[i]);
            }

            string positionsS_yesterdayKey = "positionsS_yesterday";
            XmlNodeList positionsS_yesterdayNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", positionsS_yesterdayKey));
            for (int i = 0; i < positionsS_yesterdayNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positionsS_yesterdayNodes[i], "id");
                m_positionsS_yesterday[id] = ALNOLIXFuturePositionsInfo.Create(positionsS_yesterdayNodes[i]);
            }

            string positionsSKey = "positionsS";
            XmlNodeList positionsSNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Key", positionsSKey));
            for (int i = 0; i < positionsSNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(positionsSNodes[i], "id");
                m_positionsS[id] = ALNOLIXFuturePositionsInfo.Create(positionsSNodes[i]);
            }
        }
        /// <summary>
        /// Appends the XML that SetConfigNode reads: one Configs element with a Config per section,
        /// in the same order as the load, and a Key element per dictionary entry whose body that
        /// entry's own GetRow writes. An empty section still produces an empty Config. Ids go into
        /// the attribute as they are, so they must already be valid there.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Configs>");

            string expseKey = "expnseArgs";
            sb.AppendFormat("<Config id='{0}' >", expseKey);
            // m_expenseArgs holds the Data element's raw OuterXml captured on load, so this
            // reproduces Config/Data for the next SetConfigNode; an empty value leaves this Config
            // with no body.
            sb.AppendFormat("{0}", this.m_expenseArgs);
            sb.AppendFormat("</Config>");

            string matchKey = "match";
            sb.AppendFormat("<Config id='{0}' >", matchKey);
            // Entries come out in the dictionary's enumeration order, which is not sorted by key.
            foreach(var kvp in m_matchs)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string statementKey = "statement";
            sb.AppendFormat("<Config id='{0}' >", statementKey);
            foreach (var kvp in m_statements)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string offsetStatementKey = "offsetStatement";
            sb.AppendFormat("<Config id='{0}' >", offsetStatementKey);
            foreach (var kvp in m_offsetStatements)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string positionsB_yesterdayKey = "positionsB_yesterday";
            sb.AppendFormat("<Config id='{0}' >", positionsB_yesterdayKey);
            foreach (var kvp in m_positionsB_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string positionsBKey = "positionsB";
            sb.AppendFormat("<Config id='{0}' >", positionsBKey);
            foreach (var kvp in m_positionsB)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string positionsS_yesterdayKey = "positionsS_yesterday";
            sb.AppendFormat("<Config id='{0}' >", positionsS_yesterdayKey);
            foreach (var kvp in m_positionsS_yesterday)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            string positionsSKey = "positionsS";
            sb.AppendFormat("<Config id='{0}' >", positionsSKey);
            foreach (var kvp in m_positionsS)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Config>");

            sb.Append("</Configs>");
        }
        /// <summary>
        /// Stores the raw string for GetRow, then merges its rows into the fee and tax tables. Each
        /// Row names a table in id, an entry in key and a decimal in value. Rows can only add or
        /// overwrite entries: defaults that no row names keep their values, and nothing is removed.
        /// A row with an empty value, or with an id other than the three handled, changes nothing.
        /// </summary>
        public void SetExpenseArgs(string data)
        {
            m_expenseArgs = data;
            DJXmlConfig xConf = new DJXmlConfig();
            xConf.SetConfigStr(data);
            // Parsing runs only when a configuration node exists and has a Data element somewhere
            // below it; otherwise the raw string is still stored but no rate changes.
            if ((xConf.ConfNode != null) && (xConf.ConfNode.SelectSingleNode("//Data") != null))
            {
                // //Row searches the whole document, so Row elements at any depth are read, not
                // only those directly under Data.
                XmlNodeList rows = xConf.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in rows)
                {
                    string id = FenroDex.GetDataValue(node, "id");
                    string key = FenroDex.GetDataValue(node, "key");
                    string value = FenroDex.GetDataValue(node, "value");
                    string min = FenroDex.GetDataValue(node, "min");

                    // The string comparison is ordinal and case-sensitive, so an id written as fee
                    // or Fee falls through every branch and its row is ignored.
                    if (id == "FEE")
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The key is used exactly as given: a row with id FEE and key 0_MX1
                            // replaces that entry's default, and a key not yet present is added as
                            // a new entry.
                            FEES[key] = FenroDex.GetDataValueDecimal(value);
                        }
                    }
                    else if (id == "TAX")
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            TAXS[key] = FenroDex.GetDataValueDecimal(value);
                        }
                    }
                    else if (id == "STRIKETAX")
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            STRIKETAXS[key] = FenroDex.GetDataValueDecimal(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties today's matches, statements, offset statements and positions. Yesterday's two
        /// books are emptied only when yesterday is exactly 1. SetMatchs passes 0 so that
        /// yesterday's books survive as the source it copies back. The fee and tax tables and the
        /// expense arguments are never touched here.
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
        /// End-of-day roll. All of today's matches, statements, offset statements and positions
        /// are dropped, and today's open positions are carried into both yesterday and today.
        /// </summary>
        public void Clearing()
        {
            // Kind 0 keys each entry by trade id, side and the position's own key, so nothing is
            // merged and each position keeps its identity. Only positions with a quantity above
            // zero come back, and they are clones, so emptying the books below leaves them intact.
            var positions = GetPositions(0, string.Empty).Values.ToList();
            foreach (var pst in positions)
            {
                // Runs on the clones before they are stored, so both of the rebuilt books receive
                // the positions as changed by this call.
                pst.Clearing();
            }
            m_matchs.Clear();
            m_statements.Clear();
            m_offsetStatements.Clear();
            m_positionsB.Clear();
            m_positionsS.Clear();

            // Passing 1 makes SetPositions fill both yesterday and today, after today was emptied
            // above, so both keep the carried positions.
            SetPositions(positions, 1);
        }

        /// <summary>
        /// Replaces yesterday's buy and sell books with new books built from the given positions,
        /// grouped by side and trade id. When addToday is 1 it also replaces today's books with a
        /// second, separate set of clones; any other value leaves today's books as they were. The
        /// locals whose names end in _yesterday become today's books, and the others become
        /// yesterday's. Each book gets its own clones because OffsetPosition lowers quantities in
        /// today's books while yesterday's must stay as loaded.
        /// </summary>
        public void SetPositions(List<ALNOLIXObjectFuturePosition> positions, int addToday)
        {
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositionsB = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositionsS = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositionsB_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositionsS_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions = null;
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions_yesterday = null;

            foreach (var pst in positions)
            {
                string bs = pst.BS;
                string tradeId = pst.TradeId;
                kvpPositions_yesterday = null;
                // Only the exact string "B" goes to the buy side. Any other value, including an
                // empty or lower-case one, goes to the sell side, the same rule FindPositions
                // applies.
                if (pst.BS == "B")
                {
                    kvpPositions = kvpPositionsB;
                    kvpPositions_yesterday = kvpPositionsB_yesterday;
                }
                else
                {
                    kvpPositions = kvpPositionsS;
                    kvpPositions_yesterday = kvpPositionsS_yesterday;
                }
                if (kvpPositions != null)
                {
                    if (!kvpPositions.ContainsKey(tradeId))
                    {
                        kvpPositions[tradeId] = new ALNOLIXFuturePositionsInfo();
                    }
                    // Each position enters as a clone, so the objects in the caller's list never
                    // end up inside a book and later offsets cannot change them.
                    kvpPositions[tradeId].Add(pst.Clone());
                }
                // The second set is filled only for addToday 1, and again from a separate clone,
                // so today's and yesterday's books never share a position object.
                if ((addToday == 1) && (kvpPositions_yesterday != null))
                {
                    if (!kvpPositions_yesterday.ContainsKey(tradeId))
                    {
                        kvpPositions_yesterday[tradeId] = new ALNOLIXFuturePositionsInfo();
                    }
                    kvpPositions_yesterday[tradeId].Add(pst.Clone());
                }
            }

            // Yesterday's books are replaced on every call, even with an empty list, which leaves
            // them empty.
            m_positionsB_yesterday = kvpPositionsB;
            m_positionsS_yesterday = kvpPositionsS;

            // With addToday other than 1, the second set of dictionaries stays empty and is
            // dropped, and today's books keep what they held.
            if (addToday == 1)
            {
                m_positionsB = kvpPositionsB_yesterday;
                m_positionsS = kvpPositionsS_yesterday;

            }
        }

        /// <summary>
        /// Stores one match under its AgsyId, then turns it into statements and positions. The
        /// result of the match store's Add chooses the path. 0 stops there and returns 0. -1
        /// rebuilds that key from yesterday's books and all of its stored matches through
        /// SetStatementRedo. A positive value processes only this match through SetStatement. Both
        /// of the last two paths return -1 on failure and 1 otherwise. Any other negative result
        /// from Add returns 0.
        /// </summary>
        public int SetMatch(ALNOLIXObjectFutureMatch match)
        {
            int retValue = 0;

            string matchNo = match.RowKey;
            string aid = match.AgsyId;
            var kvpMatchs = m_matchs;
            // The first match for a key creates its ALNOLIXFutureMatchsInfo, so every key in
            // m_matchs has an entry to add to.
            if (!kvpMatchs.ContainsKey(aid))
            {
                kvpMatchs[aid] = new ALNOLIXFutureMatchsInfo();
            }
            int tmpValue = kvpMatchs[aid].Add(match);
            if (tmpValue == 0)
            {
                retValue = 0;
            }
            else if (tmpValue == -1)
            {
                // The rebuild is called with the AgsyId key. SetStatementRedo uses that same
                // string to look up statements, offset statements, positions and stored matches.
                tmpValue = SetStatementRedo(aid);
                retValue = (tmpValue == -1) ? -1 : 1;
            }
            else if (tmpValue > 0)
            {
                // Only this match goes through SetStatement; earlier matches for the key are not
                // replayed on this path.
                tmpValue = SetStatement(match);
                retValue = (tmpValue == -1) ? -1 : 1;
            }
            return retValue;
        }

        /// <summary>
        /// Rebuilds today's state from a full list of matches. Today's books are emptied, refilled
        /// with clones of yesterday's positions, and every match is replayed in sorted order
        /// through SetMatch. The result starts at 1 and each result below 1 replaces it, so the
        /// last non-positive result wins: results 1, -1, 0 return 0, while 1, 0, 1, -1, 1 return
        /// -1. The caller's list is sorted in place.
        /// </summary>
        public int SetMatchs(List<ALNOLIXObjectFutureMatch> matchs)
        {
            int retValue = 1;

            // Passing 0 keeps yesterday's books, which the two loops below need as their source.
            Clear(0);

            foreach (var kvpPositionsInfo in m_positionsB_yesterday)
            {
                foreach (var kvpPositon in kvpPositionsInfo.Value.Positions)
                {
                    var pst = kvpPositon.Value;
                    // Clones keep yesterday's objects unchanged when OffsetPosition later lowers
                    // the quantities of today's copies.
                    AddPosition(pst.Clone());
                }
            }
            foreach (var kvpPositionsInfo in m_positionsS_yesterday)
            {
                foreach (var kvpPositon in kvpPositionsInfo.Value.Positions)
                {
                    var pst = kvpPositon.Value;
                    AddPosition(pst.Clone());
                }
            }

            Dictionary<string, string> dicTradeId = new Dictionary<string, string>();
            // List.Sort uses the match type's own comparison, so that comparison fixes the replay
            // order. Order matters because a close can only offset positions opened by matches
            // replayed before it.
            matchs.Sort();
            foreach (var match in matchs)
            {
                var tradeId = match.TradeId;
                dicTradeId[tradeId] = tradeId;

                int tmpValue = SetMatch(match);
                // Example: a result of 0 sets the return to 0, and a later 1 leaves it at 0,
                // because only results below 1 are copied.
                retValue = (tmpValue < 1) ? tmpValue : retValue;
            }
            return retValue;
        }

        public List<ALNOLIXObjectFutureMatch> GetMatchs(string tradeId)
        {
            List<ALNOLIXObjectFutureMatch> matchs = new List<ALNOLIXObjectFutureMatch>();
            // A null or empty id returns every stored match across all keys. Any other id returns
            // only that key's matches, or an empty list when the key is unknown.
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_matchs.ContainsKey(tradeId))
                {
                    foreach (var kvp in m_matchs[tradeId].Matchs)
                    {
                        matchs.Add(kvp.Value);
                    }
                }
            }
            else
            {
                foreach (var kvpMatchsInfo in m_matchs)
                {
                    foreach (var kvp in kvpMatchsInfo.Value.Matchs)
                    {
                        matchs.Add(kvp.Value);
                    }
                }
            }
            return matchs;
        }

        /// <summary>
        /// Uses the same lookup rule as GetMatchs, applied to statements grouped by their first-leg
        /// TradeId; an empty or null id gathers every group.
        /// </summary>
        public List<ALNOLIXObjectFutureStatement> GetStatements(string tradeId)
        {
            List<ALNOLIXObjectFutureStatement> statements = new List<ALNOLIXObjectFutureStatement>();
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_statements.ContainsKey(tradeId))
                {
                    foreach (var kvp in m_statements[tradeId].Statements)
                    {
                        statements.Add(kvp.Value);
                    }
                }
            }
            else
            {
                foreach (var kvpStatementsInfo in m_statements)
                {
                    foreach (var kvp in kvpStatementsInfo.Value.Statements)
                    {
                        statements.Add(kvp.Value);
                    }
                }
            }
            return statements;
        }

        /// <summary>
        /// Finds the offset statements recorded against one statement. The first lookup uses the
        /// statement's TradeId, and the second uses its RowKey inside that entry's
        /// OffsetStatements. If either lookup misses, the result is an empty list.
        /// </summary>
        public List<ALNOLIXObjectFutureOffsetStatement> GetOffsetStatements(ALNOLIXObjectFutureStatement statement)
        {
            List<ALNOLIXObjectFutureOffsetStatement> offsetStatements = new List<ALNOLIXObjectFutureOffsetStatement>();

            string tradeId = statement.TradeId;
            string matchNo = statement.RowKey;
            if (m_offsetStatements.ContainsKey(tradeId))
            {
                // OffsetPosition stores the closing statement's RowKey on every offset statement
                // it creates, which is the value this inner lookup uses.
                if (m_offsetStatements[tradeId].OffsetStatements.ContainsKey(matchNo))
                {
                    foreach (var offstmt in m_offsetStatements[tradeId].OffsetStatements[matchNo])
                    {
                        offsetStatements.Add(offstmt);
                    }
                }
            }
            return offsetStatements;
        }

        public decimal GetProfit(string tradeId)
        {
            decimal retValue;
            retValue = 0;
            // A null or empty id sums the Profit of every group; otherwise only one group counts,
            // and an unknown id gives 0. Statements that only open positions create no offset
            // statements, so they add nothing here.
            if (!string.IsNullOrEmpty(tradeId))
            {
                if (m_offsetStatements.ContainsKey(tradeId))
                {
                    retValue += m_offsetStatements[tradeId].Profit;
                }
            }
            else
            {
                foreach (var kvpStatementsInfo in m_offsetStatements)
                {
                    retValue += kvpStatementsInfo.Value.Profit;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns clones of today's buy and sell positions with quantity above zero, for one trade
        /// id or for all when the id is empty or null. Kind 0 keeps each position separate under
        /// tradeId_side_key. Kind 1 merges by TradeId and side: the first position is cloned, and
        /// later ones add their Qty and E50081. Example: buy positions of 2 and 3 on one trade id
        /// give one entry with Qty 5 and Price 0.
        /// </summary>
        public Dictionary<string, ALNOLIXObjectFuturePosition> GetPositions(int kind, string tradeId)
        {
            Dictionary<string, ALNOLIXObjectFuturePosition> positions = new Dictionary<string, ALNOLIXObjectFuturePosition>();

            foreach (Dictionary<string, ALNOLIXFuturePositionsInfo> kvpInfos in new Dictionary<string, ALNOLIXFuturePositionsInfo>[] { m_positionsB, m_positionsS })
            {
                foreach (var kvpInfo in kvpInfos)
                {
                    string tmpTradeId = kvpInfo.Key;
                    var infoPositions = kvpInfo.Value.Positions;
                    // The filter compares against the book key, while kind 1 builds its key from
                    // the position's own TradeId.
                    if (string.IsNullOrEmpty(tradeId) || (tradeId == tmpTradeId))
                    {
                        decimal totQty;
                        totQty = 0;
                        foreach (var kvpInfoPosition in infoPositions)
                        {
                            string key = kvpInfoPosition.Key;
                            var infoPosition = kvpInfoPosition.Value;
                            string strKey = string.Empty;

                            totQty += infoPosition.Qty;

                            // Positions at zero or below are left out, so an emptied position not
                            // yet removed from a book does not appear.
                            if (infoPosition.Qty > 0)
                            {
                                if (kind == 0)
                                {
                                    // The book key and the position's inner key together keep kind
                                    // 0 entries distinct, and the side keeps a buy and a sell on
                                    // the same id apart.
                                    strKey = string.Format("{0}_{1}_{2}", tmpTradeId, infoPosition.BS, key);
                                }
                                else if (kind == 1)
                                {
                                    strKey = string.Format("{0}_{1}", infoPosition.TradeId, infoPosition.BS);
                                }

                                if (positions.ContainsKey(strKey))
                                {
                                    var position = positions[strKey];

                                    // A merged entry has Price 0, so a nonzero Price means the
                                    // entry stands for a single position. Fields other than Qty,
                                    // E50081 and Price still carry the first position's values.
                                    position.Price = 0;
                                    position.Qty += infoPosition.Qty;
                                    position.E50081 += infoPosition.E50081;
                                }
                                else
                                {
                                    // Storing a clone means later merges into this entry change
                                    // the copy, not the position held in the book.
                                    positions[strKey] = infoPosition.Clone();
                                }
                            }
                        }
                    }
                }
            }

            return positions;
        }

        private Dictionary<string, ALNOLIXFuturePositionsInfo> FindPositions(string bs)
        {
            // Maps a side to today's book: exactly "B" gives the buy book, and any other string
            // gives the sell book.
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions = null;
            if (bs == "B")
            {
                kvpPositions = m_positionsB;
            }
            else
            {
                kvpPositions = m_positionsS;
            }
            return kvpPositions;
        }

        private Dictionary<string, ALNOLIXFuturePositionsInfo> FindPositionsYesterday(string bs)
        {
            // Applies the same side rule to yesterday's books; SetStatementRedo is the only
            // caller.
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions = null;
            if (bs == "B")
            {
                kvpPositions = m_positionsB_yesterday;
            }
            else
            {
                kvpPositions = m_positionsS_yesterday;
            }
            return kvpPositions;
        }
        private void AddPosition(ALNOLIXObjectFuturePosition position)
        {
            // Files a position in today's book for its own side under its TradeId, creating the
            // entry on first use. Callers clone anything taken from yesterday's books before
            // passing it here.
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions = FindPositions(position.BS);
            if (kvpPositions != null)
            {
                var kvpPositions1 = kvpPositions;
                string tradeId = position.TradeId;
                if (!kvpPositions1.ContainsKey(tradeId))
                {
                    kvpPositions1[tradeId] = new ALNOLIXFuturePositionsInfo();
                }
                kvpPositions1[tradeId].Add(position);
            }
        }
        private void AddStatement(ALNOLIXObjectFutureStatement statement)
        {
            // A two-legged statement is filed only under its first leg's TradeId, which is also
            // the id GetStatements and GetOffsetStatements use for it.
            var kvpStatementsInfo = m_statements;
            string tradeId = statement.TradeId;
            if (!kvpStatementsInfo.ContainsKey(tradeId))
            {
                kvpStatementsInfo[tradeId] = new ALNOLIXFutureStatementsInfo();
            }
            kvpStatementsInfo[tradeId].Add(statement);
        }
        private void AddOffsetStatement(ALNOLIXObjectFutureOffsetStatement offsetStatement)
        {
            // Offset statements are grouped by their own TradeId. OffsetPosition copies that id
            // from the consumed position, so a second-leg record lands under the second leg's id.
            var kvpStatementsInfo = m_offsetStatements;
            string tradeId = offsetStatement.TradeId;
            if (!kvpStatementsInfo.ContainsKey(tradeId))
            {
                kvpStatementsInfo[tradeId] = new ALNOLIXFutureOffsetStatementsInfo();
            }
            kvpStatementsInfo[tradeId].Add(offsetStatement);
        }

        /// <summary>
        /// Works out how much of qty the book for side bs and trade id could cover, without
        /// changing anything, and returns the part left uncovered. Example: asking 5 against 3
        /// available returns 2, asking 3 against 7 returns 0, and a trade id missing from the book
        /// returns qty unchanged.
        /// </summary>
        private decimal CheckOffsetPosition(int direction, int tdate, string tradeId, string bs, decimal qty)
        {
            decimal leftQty = qty;
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions = FindPositions(bs);
            if ((kvpPositions != null) && (kvpPositions.ContainsKey(tradeId)))
            {
                var positionsInfo = kvpPositions[tradeId];
                decimal posQty;
                posQty = 0;
                // Direction 0 counts only positions dated before tdate, 1 only those dated on
                // tdate, and 2 the entry's whole running total; any other direction counts
                // nothing, which leaves qty fully uncovered.
                if (direction == 0)
                {
                    //取小于tdate
                    foreach (var kvpPosition in positionsInfo.Positions)
                    {
                        var position = kvpPosition.Value;
                        if (position.TDate < tdate)
                        {
                            posQty += position.Qty;
                        }
                    }
                }
                else if (direction == 1)
                {
                    //只取等于tdate
                    foreach (var kvpPosition in positionsInfo.Positions)
                    {
                        var position = kvpPosition.Value;
                        if (position.TDate == tdate)
                        {
                            posQty += position.Qty;
                        }
                    }
                }
                else if (direction == 2)
                {
                    // Direction 2 reads the entry's running total instead of summing positions,
                    // which is why OffsetPosition lowers that total through DelSumQty.
                    posQty = positionsInfo.Qty;
                }

                decimal tmpQty;
                // Capping at leftQty keeps the result from going below zero when more is held than
                // asked.
                tmpQty = Math.Min(posQty, leftQty);
                leftQty = leftQty - tmpQty;
            }

            return leftQty;
        }

        private decimal OffsetPosition(int direction, int leg, string tradeId, string bs, ALNOLIXObjectFutureStatement statementMaster)
        {
            decimal retValue;
            retValue = 0;

            // Everything is measured against the closing statement. Its Qty is shared by both
            // legs, and its amounts for the chosen leg are split across the positions consumed.
            int tdate_master = statementMaster.TDate;
            decimal qty_master = statementMaster.Qty;
            // Leg 1 takes the master's _1 amounts and any other leg value takes the _2 amounts.
            decimal e50001_master = (leg == 1) ? statementMaster.E50001_1 : statementMaster.E50001_2;
            decimal e50056_master = (leg == 1) ? statementMaster.E50056_1 : statementMaster.E50056_2;

            // Takes the book for the side being closed against. The callers pass the side opposite
            // to the match's, so a buy closes against the sell book.
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions = FindPositions(bs);
            if ((kvpPositions != null) && (kvpPositions.ContainsKey(tradeId)))
            {
                var positionsInfo = kvpPositions[tradeId];

                List<string> posRemoveKeys = new List<string>();
                List<ALNOLIXObjectFuturePosition> positions = positionsInfo.Positions.Values.ToList();
                // The positions are walked from a sorted copy. This fixes the consumption order
                // and lets positions be emptied without changing the dictionary being read.
                positions.Sort();

                foreach (var position in positions)
                {
                    // InfoKey is the key later used to remove a position that reaches zero, so it
                    // must match the key the position is held under.
                    string key = position.InfoKey;
                    int isUse = 0;
                    if (direction == 0)
                    {
                        //取小于tdate
                        if (position.TDate < tdate_master)
                        {
                            isUse = 1;
                        }
                    }
                    else if (direction == 1)
                    {
                        //只取等于tdate
                        if (position.TDate == tdate_master)
                        {
                            isUse = 1;
                        }
                    }
                    else if (direction == 2)
                    {
                        isUse = 1;
                    }
                    // The date filter follows the rules of CheckOffsetPosition, and positions
                    // already at zero are skipped.
                    if ((isUse == 1) && (position.Qty > 0))
                    {
                        decimal useQty;
                        // Example: a master Qty of 3 against positions of 1 and then 5. The first
                        // gives useQty 1, the second gives min(5, 2) = 2, and then the loop stops.
                        useQty = Math.Min(position.Qty, qty_master);

                        decimal useRate;
                        // useRate is the share of this position consumed. At exactly 1 the whole
                        // amounts move unrounded, so a position closed in one piece leaves nothing
                        // behind.
                        useRate = useQty / position.Qty;

                        decimal useE50083;
                        // Math.Round on a decimal with no mode rounds half to even, and PRECISION
                        // 0 gives whole units. Example: useRate 0.4 on E50083 500 takes 200 and
                        // leaves 300 on a position cut from 5 to 3.
                        useE50083 = useRate == decimal.One ? position.E50083 : Math.Round(useRate * position.E50083, PRECISION);

                        decimal useE50056;
                        useE50056 = useRate == decimal.One ? position.E50056 : Math.Round(useRate * position.E50056, PRECISION);

                        // The position is reduced in place because it is the book's own object;
                        // the list copy holds the same references.
                        position.Qty -= useQty;
                        position.E50083 -= useE50083;
                        position.E50056 -= useE50056;
                        // Keeps the entry's running quantity in step with its positions, since
                        // CheckOffsetPosition direction 2 reads that total.
                        positionsInfo.DelSumQty(position, useQty);
                        // A fully used position is only marked here; it is removed by its InfoKey
                        // after the walk.
                        if (position.Qty == 0)
                        {
                            posRemoveKeys.Add(key);
                        }

                        decimal matchRate;
                        // matchRate divides by what is still open on the master, not by its
                        // original quantity, so a slice that finishes the master takes the exact
                        // remainder. Example: E50001 1000 on Qty 3. A first slice of 1 takes
                        // round(333.33) = 333 and leaves 667 on Qty 2. The next slice of 2 has
                        // rate 1 and takes all 667, so the slices sum to 1000.
                        matchRate = useQty / qty_master;

                        decimal matchE50001;
                        matchE50001 = matchRate == decimal.One ? e50001_master : Math.Round(matchRate * e50001_master, PRECISION);

                        decimal matchE50056;
                        matchE50056 = matchRate == decimal.One ? e50056_master : Math.Round(matchRate * e50056_master, PRECISION);

                        // Lowering the master's remaining amounts here is what lets the next
                        // slice's matchRate apply to the remainder.
                        qty_master -= useQty;
                        e50001_master -= matchE50001;
                        e50056_master -= matchE50056;

                        // For the buy book, the position's share of E50083 is the cost and the
                        // master's share of E50001 the proceeds; for the sell book the roles swap.
                        // Example: buy book, useE50083 200, matchE50001 250, useE50056 10 and
                        // matchE50056 12 give Profit 50 and Profit2 28.
                        decimal cost = bs == "B" ? useE50083 : matchE50001;
                        decimal profit1 = (bs == "B" ? matchE50001 : useE50083) - cost;
                        decimal profit2 = profit1 - useE50056 - matchE50056;

                        // Trade fields come from the consumed position and the _Master fields from
                        // the closing statement. Cost records the position's share of E50083
                        // whichever side is closed.
                        var offsetStatement = new ALNOLIXObjectFutureOffsetStatement();
                        offsetStatement.TDate = position.TDate;
                        offsetStatement.TT = position.TT;
                        offsetStatement.Bid = position.Bid;
                        offsetStatement.Aid = position.Aid;
                        offsetStatement.OrderNo = position.OrderNo;
                        offsetStatement.MatchNo = position.MatchNo;
                        offsetStatement.TradeId = position.TradeId;
                        offsetStatement.BS = position.BS;
                        offsetStatement.Qty = useQty;
                        offsetStatement.Price = position.Price;
                        offsetStatement.Cost = useE50083;
                        offsetStatement.Profit = profit1;
                        offsetStatement.Profit2 = profit2;
                        offsetStatement.TDate_Master = statementMaster.TDate;
                        offsetStatement.OrderNo_Master = statementMaster.OrderNo;
                        offsetStatement.MatchNo_Master = statementMaster.MatchNo;
                        offsetStatement.BS_Master = statementMaster.BS;
                        offsetStatement.Price_Master = statementMaster.Price;
                        offsetStatement.SubAccount = position.SubAccount;
                        // StatementRowKey carries the master's RowKey, the same value
                        // GetOffsetStatements uses as its inner key.
                        offsetStatement.StatementRowKey = statementMaster.RowKey;
                        AddOffsetStatement(offsetStatement);
                        // The walk stops once the master is fully covered, so later positions stay
                        // untouched.
                        if (qty_master <= 0)
                        {
                            break;
                        }
                    }
                }
                // The ContainsKey check skips any marked key that is not in the dictionary.
                foreach (var key in posRemoveKeys)
                {
                    if (positionsInfo.Positions.ContainsKey(key))
                    {
                        positionsInfo.Positions.Remove(key);
                    }
                }
            }

            // Returns the quantity no position could cover, which the "> 0" checks of callers test.
            retValue = qty_master;
            return retValue;
        }

        /// <summary>
        /// Turns one match into statements and position changes, returning 0 on success and -1 when
        /// a closing leg cannot be fully covered. OrderType 0 opens positions. OrderType 1 closes
        /// against the opposite books. OrderTypes 2 and 4 split into a closing part sized by what
        /// can be covered and an opening part for the rest. Any other order type changes nothing
        /// and returns 0.
        /// </summary>
        private int SetStatement(ALNOLIXObjectFutureMatch match)
        {
            int retValue = 0;
            int orderType = match.OrderType;
            if (orderType == 0)
            {
                //開擋
                ALNOLIXObjectFutureStatement statement = ALNOLIXObjectFutureStatement.Create(this, match);
                statement.SetExpense();
                AddStatement(statement);
                // Each position built from the statement goes through AddPosition, which files it
                // by its own side and trade id, so one statement can add to both legs' books.
                foreach (var position in ALNOLIXObjectFuturePosition.Create(statement))
                {
                    AddPosition(position);
                }
            }
            else if (orderType == 1)
            {
                //回補
                ALNOLIXObjectFutureMatch matchLeg1 = match.Clone();
                ALNOLIXObjectFutureStatement statementLeg1 = ALNOLIXObjectFutureStatement.Create(this, matchLeg1);
                statementLeg1.SetExpense();
                // Each leg is offset only when it has a trade id, so a single-leg match skips the
                // second block.
                if ((retValue >= 0) && (!string.IsNullOrEmpty(statementLeg1.TradeId)))
                {
                    string tradeId = statementLeg1.TradeId;
                    // A buy closes against the sell book and a sell against the buy book; only an
                    // exact "B" counts as a buy.
                    string bs = (match.BS == "B") ? "S" : "B";
                    // Any uncovered quantity marks failure, and the second leg is then skipped.
                    // Positions already consumed and offset statements already recorded for this
                    // match stay where they are; SetStatementRedo is the path that rebuilds a key
                    // from scratch.
                    if (OffsetPosition(2, 1, tradeId, bs, statementLeg1) > 0)
                    {
                        retValue = -1;
                    }
                }
                if ((retValue >= 0) && (!string.IsNullOrEmpty(statementLeg1.TradeId2)))
                {
                    string tradeId2 = statementLeg1.TradeId2;
                    string bs2 = (match.BS2 == "B") ? "S" : "B";
                    if (OffsetPosition(2, 2, tradeId2, bs2, statementLeg1) > 0)
                    {
                        retValue = -1;
                    }
                }

                // The closing statement is stored only when every leg it names was fully covered.
                if (retValue >= 0)
                {
                    AddStatement(statementLeg1);
                }
            }
            else if ((orderType == 2) || (orderType == 4))
            {
                //平倉
                decimal qty1;
                qty1 = 0;
                decimal qty2;
                qty2 = 0;
                // qty is the full match quantity, asked of each leg separately.
                decimal qty = match.Qty;
                decimal leftQty = 0;

                decimal qty1Left = 0;
                decimal qty2Left = 0;
                // CheckOffsetPosition changes nothing, so both checks see the books as they stood
                // before this match.
                if (!string.IsNullOrEmpty(match.TradeId))
                {
                    //平倉取 Leg1 的對立部位
                    string tradeId = match.TradeId;
                    string bs = (match.BS == "B") ? "S" : "B";
                    qty1Left = CheckOffsetPosition(2, match.TDate, tradeId, bs, qty);
                }

                if (!string.IsNullOrEmpty(match.TradeId2))
                {
                    //平倉取 Leg2 的對立部位
                    string tradeId2 = match.TradeId2;
                    string bs2 = (match.BS2 == "B") ? "S" : "B";
                    qty2Left = CheckOffsetPosition(2, match.TDate, tradeId2, bs2, qty);
                }

                // The larger uncovered amount of the two legs decides the split, so the closing
                // part is one both legs can cover. Example: qty 5, leg 1's opposite book holds 3,
                // and there is no second leg. Then qty1Left is 2 and qty2Left 0, so 3 closes and 2
                // opens. With no trade id on either leg both checks are skipped, and the whole
                // quantity is treated as closing.
                leftQty = Math.Max(qty1Left, qty2Left);

                qty1 = qty - leftQty;
                // qty2 always equals leftQty, the part no leg could close.
                qty2 = qty - qty1;

                if ((retValue >= 0) && (qty1 > 0))
                {
                    var matchLeg1 = match.Clone();
                    // The _1 and _2 suffixes give the two parts distinct row keys. Offset
                    // statements carry these keys as StatementRowKey, and GetOffsetStatements
                    // looks them up by them.
                    matchLeg1.RowKey = string.Format("{0}_{1}", matchLeg1.RowKey, "1");
                    // The closing part is recorded with order type 1, the same as a plain close,
                    // and goes through the same two leg offsets.
                    matchLeg1.OrderType = 1;
                    matchLeg1.Qty = qty1;
                    var statementLeg1 = ALNOLIXObjectFutureStatement.Create(this, matchLeg1);
                    statementLeg1.SetExpense();
                    if ((retValue >= 0) && (!string.IsNullOrEmpty(statementLeg1.TradeId)))
                    {
                        string tradeId = statementLeg1.TradeId;
                        string bs = (match.BS == "B") ? "S" : "B";
                        if (OffsetPosition(2, 1, tradeId, bs, statementLeg1) > 0)
                        {
                            retValue = -1;
                        }
                    }
                    if ((retValue >= 0) && (!string.IsNullOrEmpty(statementLeg1.TradeId2)))
                    {
                        string tradeId2 = statementLeg1.TradeId2;
                        string bs2 = (match.BS2 == "B") ? "S" : "B";
                        if (OffsetPosition(2, 2, tradeId2, bs2, statementLeg1) > 0)
                        {
                            retValue = -1;
                        }
                    }
                    if (retValue >= 0)
                    {
                        AddStatement(statementLeg1);
                    }
                }
                // The opening part runs only if the closing part succeeded. Its statement and
                // positions are stored with no coverage check.
                if ((retValue >= 0) && (qty2 > 0))
                {
                    var matchLeg2 = match.Clone();
                    matchLeg2.RowKey = string.Format("{0}_{1}", matchLeg2.RowKey, "2");
                    // Type 4 keeps its order type on the opening part, and type 2 becomes 0, an
                    // ordinary open.
                    matchLeg2.OrderType = (orderType == 4) ? 4 : 0;
                    matchLeg2.Qty = qty2;
                    var statementLeg2 = ALNOLIXObjectFutureStatement.Create(this, matchLeg2);
                    statementLeg2.SetExpense();
                    AddStatement(statementLeg2);
                    foreach (var position in ALNOLIXObjectFuturePosition.Create(statementLeg2))
                    {
                        AddPosition(position);
                    }
                }
            }


            return retValue;
        }

        /// <summary>
        /// Rebuilds one key from scratch. It clears its statements and offset statements, resets it
        /// in both of today's position books from yesterday's, then replays its stored matches in
        /// sorted order. Returns -1 if any replayed match fails and 1 otherwise. Yesterday's books
        /// are not touched.
        /// </summary>
        private int SetStatementRedo(string tradeId)
        {
            int retValue = 1;

            // The statement group is emptied but its key stays in m_statements, while the
            // offset-statement group below is removed outright. GetProfit and GetOffsetStatements
            // treat a missing key as empty.
            if (m_statements.ContainsKey(tradeId))
            {
                m_statements[tradeId].Clear();
            }
            if (m_offsetStatements.ContainsKey(tradeId))
            {
                m_offsetStatements.Remove(tradeId);
            }

            Dictionary<string, ALNOLIXFutureMatchsInfo> kvpMatchsInfo;
            Dictionary<string, ALNOLIXFuturePositionsInfo> kvpPositions;
            // Both of today's books drop this key entirely, so positions opened by earlier runs of
            // its matches are not counted twice after the replay.
            kvpPositions = FindPositions("S");
            if (kvpPositions.ContainsKey(tradeId))
            {
                kvpPositions[tradeId].Clear();
                kvpPositions.Remove(tradeId);
            }
            kvpPositions = FindPositions("B");
            if (kvpPositions.ContainsKey(tradeId))
            {
                kvpPositions[tradeId].Clear();
                kvpPositions.Remove(tradeId);
            }
            // Yesterday's positions for the key, from both sides, become today's starting state
            // before any match is replayed.
            foreach (var bsYdy in new string[] { "B", "S" })
            {
                var kvpPositionsYdy = FindPositionsYesterday(bsYdy);
                if (kvpPositionsYdy.ContainsKey(tradeId))
                {
                    foreach (var kvpPositon in kvpPositionsYdy[tradeId].Positions)
                    {
                        // Clones are added so yesterday's quantities stay as loaded while the
                        // replay offsets today's copies; each lands in today's book for its own
                        // side.
                        AddPosition(kvpPositon.Value.Clone());
                    }
                }
            }
            kvpMatchsInfo = m_matchs;
            // With no stored matches for the key, the rebuild ends with today's books equal to
            // yesterday's for that key, and the result is 1.
            if (kvpMatchsInfo.ContainsKey(tradeId))
            {
                List<ALNOLIXObjectFutureMatch> matchs = new List<ALNOLIXObjectFutureMatch>(kvpMatchsInfo[tradeId].Matchs.Values);
                // The replay uses the same sort order as SetMatchs, so positions are opened and
                // closed in the same sequence.
                matchs.Sort();
                foreach (var match in matchs)
                {
                    int tmpValue = SetStatement(match);
                    // A failing match sets -1, but the matches after it are still replayed.
                    if (tmpValue < 0)
                    {
                        retValue = -1;
                    }
                }

            }

            return retValue;
        }
        /// <summary>
        /// Checks position quantities end to end from three pipe-delimited files: starting
        /// positions, the day's settlement rows, and expected positions. Each account with matches
        /// gets a fresh portfolio. It is loaded with its starting positions, replayed, and compared
        /// by trade id and side against the expected list. The first pass feeds matches one at a
        /// time through SetMatch and the second uses SetMatchs. Each pass prints the first account
        /// that fails and stops there.
        /// </summary>
        public void TestPortfolioQty()
        {
            // Accounts in this list are left out of the starting positions read below. The test is
            // a plain substring search of the joined string, so any account id found inside it
            // also drops out.
            string aids = "ACCT01-01,ACCT02-02,ACCT03-02,ACCT04-01,ACCT05-01";
            aids += ",ACCT06-01,ACCT07-01,ACCT02-01,ACCT08-01,ACCT09-02,ACCT10-02";
            aids += ",ACCT11-02,ACCT12-01,ACCT13-02,ACCT13-01";
            Dictionary<string, string> dicErrorAids = new Dictionary<string, string>();
            // The empty account is marked in advance, so rows without an account are skipped, and
            // the printed NotCheckCount starts at 1.
            dicErrorAids[""] = "";

            // aid and symbol are empty, so those filters pass every row. Setting either limits the
            // run to accounts or trade ids contained in it.
            var aid = string.Empty;
            string symbol = string.Empty;

            string fileCost = "D:\\DJCode\\DallaRa\\data\\SJ00_fcost_0513.txt";
            string fileSett = "D:\\DJCode\\DallaRa\\data\\SJ00_fsettlements_0514.txt";
            string fileCostYdy = "D:\\DJCode\\DallaRa\\data\\SJ00_fcost_0514.txt";

            // checkCount counts expected positions whose quantity matched, and posCount counts the
            // accounts checked.
            int checkCount = 0;
            int posCount = 0;

            Dictionary<string, List<ALNOLIXObjectFuturePosition>> kvpPositions = new Dictionary<string, List<ALNOLIXObjectFuturePosition>>();
            string[] lines;

            lines = File.ReadAllLines(fileCost);
            foreach (string line in lines)
            {
                // Fields are read by index after splitting on '|'. A line with fewer fields than
                // the highest index used throws IndexOutOfRangeException.
                string[] items = line.Split(new char[] { '|' });
                string tableNo = items[2];
                string tradeId = items[4];
                decimal qty = FenroDex.GetDataValueDecimal(items[7]);
                if ((string.IsNullOrEmpty(aid) || aid.Contains(tableNo.ToUpper())) && (string.IsNullOrEmpty(symbol) || symbol.Contains(tradeId.ToUpper())) && (string.IsNullOrEmpty(aids) || !aids.Contains(tableNo.ToUpper())))
                {
                    ALNOLIXObjectFuturePosition position = new ALNOLIXObjectFuturePosition();
                    // Starting positions are dated the day before the run. The closes here use
                    // direction 2, which ignores dates, so this date does not change the result.
                    position.TDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(DateTime.Now.AddDays(-1), 10));
                    position.TT = FenroDex.GetDataValueInt(items[3]);
                    // ProductType is "0" when TT modulo 10000 is 3 and "1" otherwise; these are
                    // the same two strings that begin the keys of FEES and TAXS.
                    position.ProductType = position.TT % 10000 == 3 ? "0" : "1";
                    position.Bid = items[1];
                    position.Aid = tableNo;
                    position.TradeId = tradeId;
                    position.BS = items[6];
                    position.Qty = qty;
                    // The same field fills both E50001 and E50083.
                    position.E50001 = FenroDex.GetDataValueDecimal(items[8]);
                    position.E50083 = FenroDex.GetDataValueDecimal(items[8]);

                    if (!kvpPositions.ContainsKey(position.Aid))
                    {
                        kvpPositions[position.Aid] = new List<ALNOLIXObjectFuturePosition>();
                    }
                    kvpPositions[position.Aid].Add(position);
                }
            }


            Dictionary<string, List<ALNOLIXObjectFutureMatch>> kvpMatchs = new Dictionary<string, List<ALNOLIXObjectFutureMatch>>();
            // Settlement rows become the day's matches, grouped per account for replay.
            lines = File.ReadAllLines(fileSett);
            foreach (string line in lines)
            {
                string[] items = line.Split(new char[] { '|' });
                string printOn = items[6];
                string ortId = items[5];
                string tableNo = items[3];
                string symbol1 = items[9];
                string symbol2 = items[12];
                string BS1 = items[10];
                string BS2 = items[13];
                decimal qty = FenroDex.GetDataValueDecimal(items[15]);
                if ((string.IsNullOrEmpty(aid) || aid.Contains(tableNo.ToUpper())) && (string.IsNullOrEmpty(symbol) || symbol.Contains(symbol1.ToUpper())))
                {
                    // Only rows with printOn "0" or "10" become matches. Any other row marks its
                    // account as failed below, and that account is then skipped entirely.
                    if ((printOn == "0") || (printOn == "10"))
                    {
                        ALNOLIXObjectFutureMatch match = new ALNOLIXObjectFutureMatch();
                        match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate());
                        match.TT = FenroDex.GetDataValueInt(items[8]);
                        match.ProductType = match.TT % 10000 == 3 ? "0" : "1";
                        match.Bid = items[2];
                        match.Aid = items[3];
                        match.OrderNo = items[4];
                        match.MatchNo = items[1];
                        match.TradeId = symbol1;
                        match.TradeId2 = symbol2;
                        match.BS = BS1;
                        match.BS2 = BS2;
                        match.Qty = qty;
                        match.Price = FenroDex.GetDataValueDouble(items[11]);
                        match.Price2 = FenroDex.GetDataValueDouble(items[14]);
                        match.OrderType = FenroDex.GetDataValueInt(ortId);
                        // MatchNo is reused as row key, and its numeric value as both sort key and
                        // time tick.
                        match.RowKey = match.MatchNo;
                        match.SortKey = FenroDex.GetDataValueLong(match.MatchNo);
                        match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo);

                        if (!kvpMatchs.ContainsKey(match.Aid))
                        {
                            kvpMatchs[match.Aid] = new List<ALNOLIXObjectFutureMatch>();
                        }
                        kvpMatchs[match.Aid].Add(match);
                        // continue skips the error check; rows dropped by the aid or symbol
                        // filters still reach it.
                        continue;
                    }
                }
                // A single rejected row is enough to leave its whole account unchecked.
                if ((printOn != "0") && (printOn != "10"))
                {
                    if (!dicErrorAids.ContainsKey(tableNo))
                    {
                        dicErrorAids[tableNo] = tableNo;
                    }
                }
            }


            Dictionary<string, List<ALNOLIXObjectFuturePosition>> kvpPositionsYdy = new Dictionary<string, List<ALNOLIXObjectFuturePosition>>();
            // Expected positions are filtered only by aid and symbol, not by the exclusion list
            // used for starting positions.
            lines = File.ReadAllLines(fileCostYdy);
            foreach (string line in lines)
            {
                string[] items = line.Split(new char[] { '|' });
                string tableNo = items[2];
                string tradeId = items[4];
                decimal qty = FenroDex.GetDataValueDecimal(items[7]);
                if ((string.IsNullOrEmpty(aid) || aid.Contains(tableNo.ToUpper())) && (string.IsNullOrEmpty(symbol) || symbol.Contains(tradeId.ToUpper())))
                {
                    ALNOLIXObjectFuturePosition position = new ALNOLIXObjectFuturePosition();
                    position.TDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(DateTime.Now.AddDays(-1), 10));
                    position.TT = FenroDex.GetDataValueInt(items[3]);
                    position.ProductType = position.TT % 10000 == 3 ? "0" : "1";
                    position.Bid = items[1];
                    position.Aid = tableNo;
                    position.TradeId = tradeId;
                    position.BS = items[6];
                    position.Qty = qty;
                    position.E50001 = FenroDex.GetDataValueDecimal(items[8]);
                    position.E50083 = FenroDex.GetDataValueDecimal(items[8]);

                    if (!kvpPositionsYdy.ContainsKey(position.Aid))
                    {
                        kvpPositionsYdy[position.Aid] = new List<ALNOLIXObjectFuturePosition>();
                    }
                    kvpPositionsYdy[position.Aid].Add(position);
                }
            }

            // Only accounts with at least one accepted match are checked; accounts that appear
            // only in the position files never are.
            foreach (var kvpInfo in kvpMatchs)
            {
                string acntId = kvpInfo.Key;
                if (!dicErrorAids.ContainsKey(acntId))
                {
                    ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();
                    //先設定舊倉
                    if (kvpPositions.ContainsKey(acntId))
                    {
                        List<ALNOLIXObjectFuturePosition> positios = kvpPositions[acntId];
                        // With addToday 1, the starting positions become both yesterday's baseline
                        // and today's books, the state SetMatch expects before any match is
                        // replayed.
                        portfolio.SetPositions(positios, 1);
                    }
                    //再設定當日撮合
                    List<ALNOLIXObjectFutureMatch> matchs = kvpInfo.Value;
                    matchs.Sort();
                    // The sorted order matches what SetMatchs uses. Return values are not examined
                    // here, so a failing match does not stop the pass; only the position
                    // comparison does.
                    foreach (var match in matchs)
                    {
                        portfolio.SetMatch(match);
                    }

                    //檢查今天結果
                    Dictionary<string, ALNOLIXObjectFuturePosition> calPositionsAll = new Dictionary<string, ALNOLIXObjectFuturePosition>();
                    // Kind 1 merges positions into one entry per trade id and side, the same
                    // TradeId_BS key built below for each expected row.
                    calPositionsAll = portfolio.GetPositions(1, string.Empty);
                    bool isError = false;

                    posCount++;
                    // An account with no expected positions skips this loop, so any position it
                    // still holds is caught by the leftover check further down.
                    if (kvpPositionsYdy.ContainsKey(acntId))
                    {
                        foreach (var position in kvpPositionsYdy[acntId])
                        {
                            string key = string.Format("{0}_{1}", position.TradeId, position.BS);
                            if (calPositionsAll.ContainsKey(key))
                            {
                                var promptPosition = calPositionsAll[key];
                                // Each matched entry is removed, so whatever remains afterwards
                                // was computed but not expected.
                                calPositionsAll.Remove(key);
                                // Decimal comparison is exact, so any difference in quantity
                                // counts as an error.
                                if (promptPosition.Qty != position.Qty)
                                {
                                    Console.WriteLine("Error Qty , Aid=({0}) , FutureId=({1}) , Qty Cale=({2}), Qty=({3}) ", acntId, position.TradeId, promptPosition.Qty, position.Qty);
                                    isError = true;
                                }
                                else
                                {
                                    checkCount++;
                                }
                            }
                            else
                            {
                                Console.WriteLine("Error Future Not Exist , Aid=({0}) , FutureId=({1})", acntId, position.TradeId);
                                isError = true;
                            }
                        }
                    }

                    // Leftover computed positions mean the replay holds positions the expected
                    // file lacks.
                    if (calPositionsAll.Count > 0)
                    {
                        isError = true;
                        foreach (var kvpPromptPosition in calPositionsAll)
                        {
                            var promptPosition = kvpPromptPosition.Value;
                            Console.WriteLine("Error Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2})  , BS=({3})", acntId, promptPosition.TradeId, promptPosition.Qty, promptPosition.BS);
                        }
                    }

                    if (isError == true)
                    {
                        // The first failing account ends the pass.
                        break;
                    }

                }
            }
            // AidCount prints the number of accounts checked and PositionCount the number of
            // expected positions whose quantity matched.
            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", kvpMatchs.Count, dicErrorAids.Count, posCount, checkCount);

            //測試所有
            foreach (var kvpInfo in kvpMatchs)
            {
                string acntId = kvpInfo.Key;
                if (!dicErrorAids.ContainsKey(acntId))
                {
                    ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();
                    //先設定舊倉
                    if (kvpPositions.ContainsKey(acntId))
                    {
                        List<ALNOLIXObjectFuturePosition> positios = kvpPositions[acntId];
                        // SetMatchs, called next, clears today's books and reloads them from the
                        // yesterday books set here, so this pass tests the full rebuild path
                        // instead of the one-at-a-time path.
                        portfolio.SetPositions(positios, 1);
                    }
                    //再設定當日撮合
                    portfolio.SetMatchs(kvpInfo.Value);

                    //檢查今天結果
                    Dictionary<string, ALNOLIXObjectFuturePosition> calPositionsAll = portfolio.GetPositions(1, string.Empty);
                    bool isError = false;
                    // posCount and checkCount carry on from the first pass, so the second summary
                    // prints totals across both passes.
                    posCount++;
                    if (kvpPositionsYdy.ContainsKey(acntId))
                    {
                        foreach (var position in kvpPositionsYdy[acntId])
                        {
                            string key = string.Format("{0}_{1}", position.TradeId, position.BS);
                            if (calPositionsAll.ContainsKey(key))
                            {
                                var promptPosition = calPositionsAll[key];
                                calPositionsAll.Remove(key);
                                if (promptPosition.Qty != position.Qty)
                                {
                                    Console.WriteLine("Error All Qty , Aid=({0}) , FutureId=({1}) , Qty Cale=({2}), Qty=({3})", acntId, position.TradeId, promptPosition.Qty, position.Qty);
                                    isError = true;
                                }
                                else
                                {
                                    checkCount++;
                                }
                            }
                            else
                            {
                                Console.WriteLine("Error All Future Not Exist , Aid=({0}) , FutureId=({1})", acntId, position.TradeId);
                                isError = true;
                            }
                        }
                    }

                    if (calPositionsAll.Count > 0)
                    {
                        isError = true;
                        foreach (var kvpPromptPosition in calPositionsAll)
                        {
                            var promptPosition = kvpPromptPosition.Value;
                            Console.WriteLine("Error All Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2}) , BS=({3})", acntId, promptPosition.TradeId, promptPosition.Qty, promptPosition.BS);
                        }
                    }

                    if (isError == true)
                    {
                        break;
                    }

                }
            }
            Console.WriteLine("Finish All!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", kvpMatchs.Count, dicErrorAids.Count, posCount, checkCount);
        }
        /// <summary>
        /// Checks expense amounts one settlement row at a time, without building positions. Each
        /// row with printOn "0" becomes a match. A statement is built from it against this instance
        /// and SetExpense is run. E50011 and E50016 are then compared with the fee and tax fields
        /// of that row, and the first mismatch is printed and ends the loop.
        /// </summary>
        public void TestPortfolioAmt()
        {
            string matchNos = "";
            Dictionary<string, string> dicErrorAids = new Dictionary<string, string>();
            string aids = string.Empty;
            string symbol = string.Empty;
            string fileSett = "D:\\DJCode\\DallaRa\\data\\SJ00_fsettlements_0514.txt";

            int checkCount = 0;
            int posCount = 0;

            Dictionary<string, ALNOLIXObjectFutureMatch> dicMatch = new Dictionary<string, ALNOLIXObjectFutureMatch>();
            Dictionary<string, decimal> dicRef = new Dictionary<string, decimal>();

            Dictionary<string, List<ALNOLIXObjectFutureMatch>> kvpMatchs = new Dictionary<string, List<ALNOLIXObjectFutureMatch>>();
            string[] lines = File.ReadAllLines(fileSett);
            foreach (string line in lines)
            {
                string[] items = line.Split(new char[] { '|' });
                decimal fee = FenroDex.GetDataValueDecimal(items[16]);
                decimal tax = FenroDex.GetDataValueDecimal(items[17]);

                string matchNo = FenroDex.GetDataValue(items[1]);
                string printOn = items[6];
                string ortId = items[5];
                string tableNo = items[3];
                string symbol1 = items[9];
                string symbol2 = items[12];
                string BS1 = items[10];
                string BS2 = items[13];
                decimal qty = FenroDex.GetDataValueDecimal(items[15]);
                // All three filters are empty, so every row passes; matchNos is tested with a
                // substring search on each row's match number.
                if ((string.IsNullOrEmpty(aids) || aids.Contains(tableNo.ToUpper())) && (string.IsNullOrEmpty(symbol) || symbol.Contains(symbol1.ToUpper())) && (string.IsNullOrEmpty(matchNos) || matchNos.Contains(matchNo)))
                {
                    // Only "0" is accepted here; rows with "10", which the quantity test also
                    // replays, are not checked.
                    if (printOn == "0")
                    {
                        ALNOLIXObjectFutureMatch match = new ALNOLIXObjectFutureMatch();
                        match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate());
                        match.TT = FenroDex.GetDataValueInt(items[8]);
                        match.ProductType = match.TT % 10000 == 3 ? "0" : "1";
                        match.Bid = items[2];
                        match.Aid = items[3];
                        match.OrderNo = items[4];
                        match.MatchNo = items[1];
                        // Substring(0, 3) throws ArgumentOutOfRangeException for a trade id
                        // shorter than three characters; that same prefix is what GetContractValue
                        // looks up.
                        match.Symbol = symbol1.Substring(0, 3);
                        match.TradeId = symbol1;
                        match.TradeId2 = symbol2;
                        match.BS = BS1;
                        match.BS2 = BS2;
                        match.Qty = qty;
                        match.Price = FenroDex.GetDataValueDouble(items[11]);
                        match.Price2 = FenroDex.GetDataValueDouble(items[14]);
                        match.OrderType = FenroDex.GetDataValueInt(ortId);
                        // The contract value comes from the prefix table, so a trade id whose
                        // prefix is not listed gets 0.
                        match.ContractValue = GetContractValue(match.ProductType, match.TradeId);
                        match.RowKey = match.MatchNo;
                        match.SortKey = FenroDex.GetDataValueLong(match.MatchNo);
                        match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo);

                        // Create receives this test instance, not a fresh portfolio.
                        var statement = ALNOLIXObjectFutureStatement.Create(this, match);
                        statement.SetExpense();
                        checkCount++;
                        // Decimal comparison is exact, so a result that differs only by rounding
                        // still fails.
                        if (statement.E50011 != fee)
                        {
                            Console.WriteLine("Error Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2}), Price=({3}), BS=({4}), RowKey=({5}), statement.E50011=({6}), fee=({7})", statement.Aid, statement.TradeId, statement.Qty, statement.Price, statement.BS, statement.RowKey, statement.E50011, fee);
                            break;
                        }
                        if (statement.E50016 != tax)
                        {
                            Console.WriteLine("Error Cale Future , Aid=({0}) , FutureId=({1}) , Qty=({2}), Price=({3}), BS=({4}), RowKey=({5}), statement.E50016=({6}), tax=({7})", statement.Aid, statement.TradeId, statement.Qty, statement.Price, statement.BS, statement.RowKey, statement.E50016, tax);
                            break;
                        }
                    }
                }
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", kvpMatchs.Count, dicErrorAids.Count, posCount, checkCount);
        }
        /// <summary>
        /// Checks realised profit per account and trade id. Rows for accounts in the list with
        /// printOn "0" are replayed, and the Profit and Profit2 of the resulting offset statements
        /// are summed per Aid_TradeId. Those sums are compared with the sums of two numeric fields
        /// from the same rows, and the first mismatch is printed and ends the check.
        /// </summary>
        public void TestPortfolioNet0()
        {
            string aids = "ACCT01-01,ACCT02-02,ACCT03-02,ACCT04-01,ACCT05-01";
            aids += ",ACCT06-01,ACCT07-01,ACCT02-01,ACCT08-01,ACCT09-02,ACCT10-02";
            aids += ",ACCT11-02,ACCT12-01,ACCT13-02,ACCT13-01";
            Dictionary<string, string> dicErrorAids = new Dictionary<string, string>();
            dicErrorAids[""] = "";

            string aid = string.Empty;
            string symbol = string.Empty;
            string fileSett = "D:\\DJCode\\DallaRa\\data\\SJ00_fsettlements_0514.txt";

            int checkCount = 0;
            int posCount = 0;

            Dictionary<string, List<ALNOLIXObjectFuturePosition>> kvpPositions = new Dictionary<string, List<ALNOLIXObjectFuturePosition>>();
            Dictionary<string, decimal> kvpEffectQty = new Dictionary<string, decimal>();
            Dictionary<string, decimal> kvpProfit1 = new Dictionary<string, decimal>();
            Dictionary<string, decimal> kvpEffectProfit2 = new Dictionary<string, decimal>();
            Dictionary<string, decimal> kvpProfit2 = new Dictionary<string, decimal>();
            Dictionary<string, List<ALNOLIXObjectFutureMatch>> kvpMatchs = new Dictionary<string, List<ALNOLIXObjectFutureMatch>>();
            // Only the settlement file is read here, with no starting or expected position files.
            string[] lines = File.ReadAllLines(fileSett);
            foreach (string line in lines)
            {
                string[] items = line.Split(new char[] { '|' });
                string effectQty1 = items[18];
                string effectQty2 = items[19];

                string printOn = items[6];
                string ortId = items[5];
                string tableNo = items[3];
                string symbol1 = items[9];
                string symbol2 = items[12];
                string BS1 = items[10];
                string BS2 = items[13];
                decimal qty = FenroDex.GetDataValueDecimal(items[15]);
                // Unlike TestPortfolioQty, this keeps only accounts contained in the list, not
                // those outside it.
                if ((string.IsNullOrEmpty(aid) || aid.Contains(tableNo.ToUpper())) && (string.IsNullOrEmpty(aids) || aids.Contains(tableNo.ToUpper())) && (string.IsNullOrEmpty(symbol) || symbol.Contains(symbol1.ToUpper())))
                {
                    // Rows with any other printOn value are dropped silently instead of marking
                    // their account.
                    if ((printOn == "0") && !dicErrorAids.ContainsKey(tableNo))
                    {
                        ALNOLIXObjectFutureMatch match = new ALNOLIXObjectFutureMatch();
                        match.TT = FenroDex.GetDataValueInt(items[8]);
                        match.ProductType = match.TT % 10000 == 3 ? "0" : "1";
                        match.TDate = FenroDex.GetDataValueInt(FenroDex.GetCurrentDate());
                        match.Bid = items[2];
                        match.Aid = items[3];
                        match.OrderNo = items[4];
                        match.MatchNo = items[1];
                        match.Symbol = symbol1.Substring(0, 3);
                        match.TradeId = symbol1;
                        match.TradeId2 = symbol2;
                        match.BS = BS1;
                        match.BS2 = BS2;
                        match.Qty = qty;
                        match.Price = FenroDex.GetDataValueDouble(items[11]);
                        match.Price2 = FenroDex.GetDataValueDouble(items[14]);
                        match.OrderType = FenroDex.GetDataValueInt(ortId);
                        match.ContractValue = GetContractValue(match.ProductType, match.TradeId);
                        match.RowKey = match.MatchNo;
                        match.SortKey = FenroDex.GetDataValueLong(match.MatchNo);
                        match.MatchTimTick = FenroDex.GetDataValueLong(match.MatchNo);

                        if (!kvpMatchs.ContainsKey(match.Aid))
                        {
                            kvpMatchs[match.Aid] = new List<ALNOLIXObjectFutureMatch>();
                        }
                        kvpMatchs[match.Aid].Add(match);

                        // Expected values are summed per Aid_TradeId from every accepted row,
                        // opening rows included, so they must add up to the realised totals.
                        string keyKVP = string.Format("{0}_{1}", match.Aid, match.TradeId);
                        if (!kvpEffectQty.ContainsKey(keyKVP))
                        {
                            kvpEffectQty[keyKVP] = decimal.Zero;
                        }
                        kvpEffectQty[keyKVP] = kvpEffectQty[keyKVP] + FenroDex.GetDataValueDecimal(effectQty1);

                        if (!kvpEffectProfit2.ContainsKey(keyKVP))
                        {
                            kvpEffectProfit2[keyKVP] = decimal.Zero;
                        }
                        kvpEffectProfit2[keyKVP] = kvpEffectProfit2[keyKVP] + FenroDex.GetDataValueDecimal(effectQty2);

                    }
                }
            }

            foreach (var kvpInfo in kvpMatchs)
            {
                string acntId = kvpInfo.Key;
                if (!dicErrorAids.ContainsKey(acntId))
                {
                    ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();

                    // Nothing is ever added to kvpPositions here, so each portfolio starts with no
                    // positions, and a close can only offset positions opened earlier in the same
                    // replay.
                    if (kvpPositions.ContainsKey(acntId))
                    {
                        List<ALNOLIXObjectFuturePosition> positios = kvpPositions[acntId];
                        portfolio.SetPositions(positios, 1);
                    }

                    //設定交易單
                    List<ALNOLIXObjectFutureMatch> matchs = kvpInfo.Value;
                    // The sorted list is replayed through SetMatch one match at a time, as in the
                    // first pass of TestPortfolioQty.
                    matchs.Sort();
                    foreach (var match in matchs)
                    {
                        portfolio.SetMatch(match);
                    }

                    // An empty id gathers every statement in the portfolio, opening and closing
                    // alike; opening ones find no offset statements and add nothing.
                    var statements = portfolio.GetStatements(string.Empty);
                    foreach (var statement in statements)
                    {
                        // Offset statements are found through the statement's first-leg TradeId
                        // and RowKey, and their amounts are summed under that statement's
                        // Aid_TradeId.
                        string keyKVP = string.Format("{0}_{1}", statement.Aid, statement.TradeId);
                        var offsetStatements = portfolio.GetOffsetStatements(statement);
                        foreach (var offsetStatement in offsetStatements)
                        {
                            if (!kvpProfit1.ContainsKey(keyKVP))
                            {
                                kvpProfit1[keyKVP] = decimal.Zero;
                            }
                            kvpProfit1[keyKVP] = kvpProfit1[keyKVP] + offsetStatement.Profit;

                            if (!kvpProfit2.ContainsKey(keyKVP))
                            {
                                kvpProfit2[keyKVP] = decimal.Zero;
                            }
                            kvpProfit2[keyKVP] = kvpProfit2[keyKVP] + offsetStatement.Profit2;
                        }
                    }
                }
            }
            // Only keys with expected values are compared. A key missing from the computed sums
            // compares against 0, and each compared key is removed from the computed dictionaries.
            foreach (var kvpInfo in kvpEffectQty)
            {
                string key = kvpInfo.Key;
                decimal qty = kvpInfo.Value;
                // Both expected dictionaries get every key together, so this lookup always finds
                // one.
                decimal profit2 = kvpEffectProfit2[key];
                decimal profit1 = decimal.Zero;
                decimal profit2Cal = decimal.Zero;
                if (kvpProfit1.ContainsKey(key))
                {
                    profit1 = kvpProfit1[key];
                    kvpProfit1.Remove(key);
                }
                if (kvpProfit2.ContainsKey(key))
                {
                    profit2Cal = kvpProfit2[key];
                    kvpProfit2.Remove(key);
                }
                // The variable named qty holds the summed expected Profit, read from field 18 of
                // each row.
                if (qty != profit1)
                {
                    Console.WriteLine("Error Cale Future , Key=({0}) , profit=({1}), profitCale=({2})", key, qty, profit1);
                    break;
                }
                if (profit2 != profit2Cal)
                {
                    Console.WriteLine("Error Cale Future , Key=({0}) , profit2=({1}), profit2Cale=({2})", key, profit2, profit2Cal);
                    break;
                }
                checkCount++;
            }

            Console.WriteLine("Finish!! TotalCount:{0} NotCheckCount:{1} AidCount:{2} PositionCount:{3}", kvpMatchs.Count, dicErrorAids.Count, posCount, checkCount);
        }
        /// <summary>
        /// 依期貨代碼前三碼取得契約值，查無對照時為0
        /// </summary>
        public double GetContractValue(string pt, string tradeId)
        {
            // The whole table is rebuilt on every call, and only the lookup by three-character
            // prefix is used from it.
            double contractValue = 0;
            Dictionary<string, double> kvpContractValue = new Dictionary<string, double>();
            // Entries are set through the indexer, so a key written twice keeps its last value
            // instead of throwing as Add would.
            kvpContractValue[""] = 2000f;
            kvpContractValue["BRF"] = 200d;             //上市櫃巴西幣期貨 
            kvpContractValue["BTF"] = 50d;              //上市櫃比特幣期貨
            kvpContractValue["CAA"] = 2000d;               //黃金期貨-選擇權
            kvpContractValue["CAF"] = 2000d;               //黃金期貨
            kvpContractValue["CAO"] = 2000d;               //黃金期貨-標準型選擇權
            kvpContractValue["CBA"] = 2000d;               //白銀期貨-選擇權
            kvpContractValue["CBF"] = 2000d;               //白銀期貨
            kvpContractValue["CBO"] = 2000d;               //白銀期貨-標準型選擇權
            kvpContractValue["CC1"] = 1400d;              //原油期貨(mini)
            kvpContractValue["CCA"] = 2000d;               //原油期貨-選擇權
            kvpContractValue["CCF"] = 2000d;               //原油期貨
            kvpContractValue["CCO"] = 2000d;               //原油期貨-標準型選擇權
            kvpContractValue["CDA"] = 2000d;               //銅期貨-選擇權
            kvpContractValue["CDB"] = 2000d;               //銅期貨(mini)
            kvpContractValue["CDF"] = 2000d;               //銅期貨
            kvpContractValue["CDO"] = 2000d;               //銅期貨-標準型選擇權
            kvpContractValue["CE1"] = 2100d;              //天然氣期貨(mini)
            kvpContractValue["CEA"] = 2000d;               //天然氣期貨-選擇權
            kvpContractValue["CEB"] = 2000d;               //天然氣期貨(mini)
            kvpContractValue["CEF"] = 2000d;               //天然氣期貨
            kvpContractValue["CEO"] = 2000d;               //天然氣期貨-標準型選擇權
            kvpContractValue["CF1"] = 2100d;              //高粱期貨(mini)
            kvpContractValue["CFA"] = 2000d;               //高粱期貨-選擇權
            kvpContractValue["CFF"] = 2000d;               //高粱期貨
            kvpContractValue["CFO"] = 2000d;               //高粱期貨-標準型選擇權
            kvpContractValue["CG1"] = 2000d;              //黃豆期貨(mini)
            kvpContractValue["CGA"] = 2000d;               //黃豆期貨-選擇權
            kvpContractValue["CGF"] = 2000d;               //黃豆期貨
            kvpContractValue["CGO"] = 2000d;               //黃豆期貨-標準型選擇權
            kvpContractValue["CH1"] = 1600d;              //玉米期貨(mini)
            kvpContractValue["CHA"] = 2000d;               //玉米期貨-選擇權
            kvpContractValue["CHF"] = 2000d;               //玉米期貨
            kvpContractValue["CHO"] = 2000d;               //玉米期貨-標準型選擇權
            kvpContractValue["CJ1"] = 2068d;              //小麥期貨(mini)
            kvpContractValue["CJA"] = 2000d;               //小麥期貨-選擇權
            kvpContractValue["CJF"] = 2000d;               //小麥期貨
            kvpContractValue["CJO"] = 2000d;               //小麥期貨-標準型選擇權
            kvpContractValue["CK1"] = 2000d;              //可可期貨(mini)
            kvpContractValue["CKA"] = 2000d;               //可可期貨-選擇權
            kvpContractValue["CKF"] = 2000d;               //可可期貨
            kvpContractValue["CKO"] = 2000d;               //可可期貨-標準型選擇權
            kvpContractValue["CL1"] = 2000d;              //棉花期貨(mini)
            kvpContractValue["CL2"] = 2016d;              //棉花期貨(mini)
            kvpContractValue["CLA"] = 2000d;               //棉花期貨-選擇權
            kvpContractValue["CLF"] = 2000d;               //棉花期貨
            kvpContractValue["CLO"] = 2000d;               //棉花期貨-標準型選擇權
            kvpContractValue["CM1"] = 2084d;              //鈀金期貨(mini)
            kvpContractValue["CMA"] = 2000d;               //鈀金期貨-選擇權
            kvpContractValue["CMF"] = 2000d;               //鈀金期貨
            kvpContractValue["CMO"] = 2000d;               //鈀金期貨-標準型選擇權
            kvpContractValue["CN1"] = 2160d;              //鉑金期貨(mini)
            kvpContractValue["CNA"] = 2000d;               //鉑金期貨-選擇權
            kvpContractValue["CNB"] = 2000d;               //鉑金期貨(mini)
            kvpContractValue["CNF"] = 2000d;               //鉑金期貨
            kvpContractValue["CNO"] = 2000d;               //鉑金期貨-標準型選擇權
            kvpContractValue["CQA"] = 2000d;               //輕原油期貨-選擇權
            kvpContractValue["CQF"] = 2000d;               //輕原油期貨
            kvpContractValue["CQO"] = 2000d;               //輕原油期貨-標準型選擇權
            kvpContractValue["CRA"] = 2000d;               //美麗蝦夷扇貝期貨-選擇權
            kvpContractValue["CRF"] = 2000d;               //美麗蝦夷扇貝期貨
            kvpContractValue["CRO"] = 2000d;               //美麗蝦夷扇貝期貨-標準型選擇權
            kvpContractValue["CS1"] = 2000d;              //大豆期貨(mini)
            kvpContractValue["CSA"] = 2000d;               //大豆期貨-選擇權
            kvpContractValue["CSF"] = 2000d;               //大豆期貨
            kvpContractValue["CSO"] = 2000d;               //大豆期貨-標準型選擇權
            kvpContractValue["CT1"] = 2000d;              //糖期貨(mini)
            kvpContractValue["CTA"] = 2000d;               //糖期貨-選擇權
            kvpContractValue["CTF"] = 2000d;               //糖期貨
            kvpContractValue["CTO"] = 2000d;               //糖期貨-標準型選擇權
            kvpContractValue["CU1"] = 1880d;              //豬肉期貨(mini)
            kvpContractValue["CUF"] = 2000d;               //豬肉期貨
            kvpContractValue["CVA"] = 2000d;               //燃料油期貨-選擇權
            kvpContractValue["CVF"] = 2000d;               //燃料油期貨
            kvpContractValue["CVO"] = 2000d;               //燃料油期貨-標準型選擇權
            kvpContractValue["CWF"] = 2000d;               //巴拿馬黃金咖啡期貨
            kvpContractValue["CXF"] = 2000d;               //芝加哥小麥期貨
            kvpContractValue["CXO"] = 2000d;               //芝加哥小麥期貨- 標準型選擇權
            kvpContractValue["CYF"] = 2000d;               //迷你芝加哥小麥期貨
            kvpContractValue["CZ1"] = 800d;               //玉米期貨(mini)
            kvpContractValue["CZ2"] = 2100d;              //玉米期貨(mini)
            kvpContractValue["CZA"] = 2000d;               //玉米期貨-選擇權
            kvpContractValue["CZF"] = 2000d;               //玉米期貨
            kvpContractValue["CZO"] = 2000d;               //玉米期貨-標準型選擇權
            kvpContractValue["DAF"] = 2000d;               //迷你小牛期貨
            kvpContractValue["DAO"] = 2000d;               //迷你小牛期貨-標準型選擇權
            kvpContractValue["DBF"] = 2000d;               //中車鋼材期貨
            kvpContractValue["DC1"] = 2050d;              //大豆粕期貨(mini)
            kvpContractValue["DCA"] = 2000d;               //大豆粕期貨-選擇權
            kvpContractValue["DCF"] = 2000d;               //大豆粕期貨
            kvpContractValue["DCO"] = 2000d;               //大豆粕期貨-標準型選擇權
            kvpContractValue["DD1"] = 2000d;              //豆油期貨(mini)
            kvpContractValue["DD2"] = 2000d;              //豆油期貨(mini)
            kvpContractValue["DDF"] = 2000d;               //豆油期貨
            kvpContractValue["DDO"] = 2000d;               //豆油期貨-標準型選擇權
            kvpContractValue["DE1"] = 2040d;              //稻米期貨(mini)
            kvpContractValue["DEA"] = 2000d;               //稻米期貨-選擇權
            kvpContractValue["DEF"] = 2000d;               //稻米期貨
            kvpContractValue["DEO"] = 2000d;               //稻米期貨-標準型選擇權
            kvpContractValue["DF1"] = 2199d;              //燕麥期貨(mini)
            kvpContractValue["DFA"] = 2000d;               //燕麥期貨-選擇權
            kvpContractValue["DFF"] = 2000d;               //燕麥期貨
            kvpContractValue["DFO"] = 2000d;               //燕麥期貨-標準型選擇權
            kvpContractValue["DGA"] = 2000d;               //大宗穀物指數期貨-選擇權
            kvpContractValue["DGF"] = 2000d;               //大宗穀物指數期貨
            kvpContractValue["DGO"] = 2000d;               //大宗穀物指數期貨-標準型選擇權
            kvpContractValue["DH1"] = 1600d;              //菜籽粕期貨(mini)
            kvpContractValue["DHA"] = 2000d;               //菜籽粕期貨-選擇權
            kvpContractValue["DHF"] = 2000d;               //菜籽粕期貨
            kvpContractValue["DHO"] = 2000d;               //菜籽粕期貨-標準型選擇權
            kvpContractValue["DIF"] = 2000d;               //可可期貨
            kvpContractValue["DJA"] = 2000d;               //歐洲氣煤期貨-選擇權
            kvpContractValue["DJF"] = 2000d;               //歐洲氣煤期貨
            kvpContractValue["DJO"] = 2000d;               //歐洲氣煤期貨-標準型選擇權
            kvpContractValue["DKA"] = 2000d;               //棉花期貨-選擇權
            kvpContractValue["DKF"] = 2000d;               //棉花期貨
            kvpContractValue["DKO"] = 2000d;               //棉花期貨-標準型選擇權
            kvpContractValue["DL1"] = 1800d;              //菜籽油期貨(mini)
            kvpContractValue["DLA"] = 2000d;               //菜籽油期貨-選擇權
            kvpContractValue["DLF"] = 2000d;               //菜籽油期貨
            kvpContractValue["DLO"] = 2000d;               //菜籽油期貨-標準型選擇權
            kvpContractValue["DN1"] = 2075d;              //天然橡膠期貨(mini)
            kvpContractValue["DN2"] = 2075d;              //天然橡膠期貨(mini)
            kvpContractValue["DNA"] = 2000d;               //天然橡膠期貨-選擇權
            kvpContractValue["DNF"] = 2000d;               //天然橡膠期貨
            kvpContractValue["DNO"] = 2000d;               //天然橡膠期貨-標準型選擇權
            kvpContractValue["DO1"] = 2030d;              //黑小麥期貨(mini)
            kvpContractValue["DOA"] = 2000d;               //黑小麥期貨-選擇權
            kvpContractValue["DOB"] = 2000d;               //豆油期貨-選擇權
            kvpContractValue["DOF"] = 2000d;               //黑小麥期貨
            kvpContractValue["DOO"] = 2000d;               //黑小麥期貨-標準型選擇權
            kvpContractValue["DP1"] = 2060d;              //毛豬期貨(mini)
            kvpContractValue["DPA"] = 2000d;               //毛豬期貨-選擇權
            kvpContractValue["DPF"] = 2000d;               //毛豬期貨
            kvpContractValue["DPO"] = 2000d;               //毛豬期貨-標準型選擇權
            kvpContractValue["DQ1"] = 1900d;              //玉米期貨(mini)
            kvpContractValue["DQA"] = 2000d;               //玉米期貨-選擇權
            kvpContractValue["DQF"] = 2000d;               //玉米期貨
            kvpContractValue["DQO"] = 2000d;               //玉米期貨-標準型選擇權
            kvpContractValue["DSA"] = 2000d;               //砂糖期貨-選擇權
            kvpContractValue["DSF"] = 2000d;               //砂糖期貨
            kvpContractValue["DSO"] = 2000d;               //砂糖期貨-標準型選擇權
            kvpContractValue["DUA"] = 2000d;               //深圳糖期貨-選擇權
            kvpContractValue["DUF"] = 2000d;               //深圳糖期貨
            kvpContractValue["DUO"] = 2000d;               //深圳糖期貨-標準型選擇權
            kvpContractValue["DVA"] = 2000d;               //玉米澱粉期貨-選擇權
            kvpContractValue["DVF"] = 2000d;               //玉米澱粉期貨
            kvpContractValue["DVO"] = 2000d;               //玉米澱粉期貨-標準型選擇權
            kvpContractValue["DW1"] = 2000d;              //棕櫚油期貨(mini)
            kvpContractValue["DWA"] = 2000d;               //棕櫚油期貨-選擇權
            kvpContractValue["DWF"] = 2000d;               //棕櫚油期貨
            kvpContractValue["DWO"] = 2000d;               //棕櫚油期貨-標準型選擇權
            kvpContractValue["DX1"] = 2058d;              //線形低密度聚乙烯(mini)
            kvpContractValue["DXA"] = 2000d;               //線形低密度聚乙烯-選擇權
            kvpContractValue["DXF"] = 2000d;               //線形低密度聚乙烯
            kvpContractValue["DXO"] = 2000d;               //線形低密度聚乙烯-標準型選擇權
            kvpContractValue["DYF"] = 2000d;               //高密度聚乙烯期貨
            kvpContractValue["DZ1"] = 2100d;              //鐵礦砂期貨(mini)
            kvpContractValue["DZF"] = 2000d;               //鐵礦砂期貨
            kvpContractValue["E4F"] = 100d;               //三十年美國公債期貨
            kvpContractValue["EC1"] = 2040d;              //歐盟碳排期貨(mini)
            kvpContractValue["ECF"] = 2000d;               //歐盟碳排期貨
            kvpContractValue["ED1"] = 2040d;              //歐盟碳排期貨(mini)
            kvpContractValue["EDF"] = 2000d;               //歐盟碳排期貨
            kvpContractValue["EE1"] = 2000d;              //電力期貨(mini)
            kvpContractValue["EEF"] = 2000d;               //電力期貨
            kvpContractValue["EG1"] = 2000d;              //用電量期貨(mini)
            kvpContractValue["EGF"] = 2000d;              //用電量期貨(mini)
            kvpContractValue["EHF"] = 2000d;               //乙烯/東北亞期貨
            kvpContractValue["EIF"] = 2000d;               //歐洲液化石油氣(FEI)期貨
            kvpContractValue["EKF"] = 2000d;               //箱型聚乙烯/東北亞期貨
            kvpContractValue["EMF"] = 2000d;               //佈蘭特原油期貨
            kvpContractValue["ENF"] = 2000d;               //萘/歐洲期貨
            kvpContractValue["EP1"] = 2000d;              //ICE碳排放期貨(mini版)
            kvpContractValue["EPF"] = 2000d;               //ICE碳排放期貨
            kvpContractValue["ERF"] = 2000d;               //乙烯/美國期貨
            kvpContractValue["ESF"] = 2000d;               //ICE高硫燃料油期貨
            kvpContractValue["EUF"] = 2000d;               //迷你型乙烯/歐洲期貨
            kvpContractValue["EV1"] = 2100d;              //苯/東北亞期貨(mini)
            kvpContractValue["EVF"] = 2000d;               //苯/東北亞期貨
            kvpContractValue["EW1"] = 2060d;              //苯/美國期貨(mini)
            kvpContractValue["EWF"] = 2000d;               //苯/美國期貨
            kvpContractValue["EXF"] = 4000d;               //對二甲苯/亞洲期貨
            kvpContractValue["EY1"] = 2080d;              //箱型聚乙烯/美國期貨(mini)
            kvpContractValue["EYF"] = 2000d;               //箱型聚乙烯/美國期貨
            kvpContractValue["EZF"] = 2000d;               //丙烯/美國期貨
            kvpContractValue["F1F"] = 50d;               //FTSE中國A50期貨
            kvpContractValue["FAF"] = 2000d;               //螢光燈原料(2號石油)期貨
            kvpContractValue["FB1"] = 1340d;             //芝加哥大麥期貨(mini) v
            kvpContractValue["FBF"] = 2000d;               //芝加哥大麥期貨 v
            kvpContractValue["FCF"] = 2000d;               //芝加哥-葛拉絲菜籽期貨
            kvpContractValue["FE1"] = 2400d;              //雲標低硫燃料油期貨-mini
            kvpContractValue["FE2"] = 2040d;              //雲標低硫燃料油期貨(mini)
            kvpContractValue["FEF"] = 2000d;               //雲標低硫燃料油期貨
            kvpContractValue["FF1"] = 2000d;              //西德州輕質原油期貨
            kvpContractValue["FFF"] = 2000d;               //Argus 液化石油氣/遠東期貨
            kvpContractValue["FG1"] = 1000d;             //5號鮮乳期貨(mini) v
            kvpContractValue["FG2"] = 50d;              //麵粉
            kvpContractValue["FGF"] = 2000d;               //5號鮮乳期貨 v
            kvpContractValue["FKF"] = 2000d;               //富士苹果期貨
            kvpContractValue["FL1"] = 2040d;              //富士蘋果期貨(mini)
            kvpContractValue["FLF"] = 2000d;               //富士蘋果期貨
            kvpContractValue["FM1"] = 1800d;              //豐年蝦期貨(mini)
            kvpContractValue["FMF"] = 2000d;               //豐年蝦期貨
            kvpContractValue["FN1"] = 2000d;              //煤期貨(mini)
            kvpContractValue["FNF"] = 2000d;               //煤期貨
            kvpContractValue["FQ1"] = 2009d;              //燒鹼期貨(mini)
            kvpContractValue["FQF"] = 2000d;               //燒鹼期貨
            kvpContractValue["FRF"] = 2000d;               //大宗乾貨期貨
            kvpContractValue["FSF"] = 2000d;               //淨化對苯二甲酸期貨
            kvpContractValue["FTF"] = 2000d;               //Argus Mt Belvieu 丙烷期貨
            kvpContractValue["FVF"] = 2000d;               //進口螢光燈原料(2號石油)期貨
            kvpContractValue["FW1"] = 1840d;              //堪薩斯小麥期貨(mini)
            kvpContractValue["FWF"] = 2000d;               //堪薩斯小麥期貨
            kvpContractValue["FXF"] = 1000d;               //標準普爾500E-mini-期貨
            kvpContractValue["FY1"] = 1700d;              //芝加哥標準化高嶺土期貨(mini)
            kvpContractValue["FYF"] = 2000d;               //芝加哥標準化高嶺土期貨
            kvpContractValue["FZ1"] = 2000d;              //普萊坦鋁期貨(mini)
            kvpContractValue["FZF"] = 2000d;               //普萊坦鋁期貨
            kvpContractValue["G2F"] = 50d;                // 乙二醇期貨
            kvpContractValue["GA1"] = 2100d;              //辛烷期貨(mini)
            kvpContractValue["GAF"] = 2000d;               //辛烷期貨
            kvpContractValue["GBF"] = 50000d;               //漂白針葉木牛皮紙板期貨
            kvpContractValue["GC1"] = 2020d;              //玻璃期貨(mini)
            kvpContractValue["GCF"] = 2000d;               //玻璃期貨
            kvpContractValue["GDF"] = 10d;               //亞洲天然氣期貨
            kvpContractValue["GEF"] = 2000d;               //丙烯/亞洲期貨
            kvpContractValue["GGF"] = 2000d;               //硫磺期貨
            kvpContractValue["GHF"] = 2000d;               //纖維邦德紙漿期貨
            kvpContractValue["GIA"] = 2000d;               //出口螢光燈原料期貨-選擇權
            kvpContractValue["GIF"] = 2000d;               //出口螢光燈原料期貨
            kvpContractValue["GIO"] = 2000d;               //出口螢光燈原料期貨-標準型選擇權
            kvpContractValue["GJF"] = 2000d;               //東南亞RDF價格差期貨
            kvpContractValue["GK1"] = 2010d;              //白砂糖期貨(mini)
            kvpContractValue["GKF"] = 2000d;               //白砂糖期貨
            kvpContractValue["GLF"] = 2000d;               //日本粗白糖期貨
            kvpContractValue["GMF"] = 2000d;               //乙二醇期貨
            kvpContractValue["GNF"] = 2000d;               //丙烯指數期貨
            kvpContractValue["GO1"] = 1600d;              //聚丙烯期貨(mini)
            kvpContractValue["GOF"] = 2000d;               //聚丙烯期貨
            kvpContractValue["GPF"] = 2000d;               //迷你天然橡膠期貨
            kvpContractValue["GRF"] = 2000d;               //AMP液化石油氣期貨
            kvpContractValue["GTF"] = 4000d;               //塑膠期貨
            kvpContractValue["GTO"] = 1000d;               //塑膠期貨-標準型選擇權
            kvpContractValue["GU1"] = 1500d;              //天然氣期貨(mini)
            kvpContractValue["GUF"] = 2000d;               //天然氣期貨
            kvpContractValue["GVF"] = 2000d;               //歐洲2號柴油期貨
            kvpContractValue["GW1"] = 1400d;              //濕原木期貨(mini)
            kvpContractValue["GWF"] = 2000d;               //濕原木期貨
            kvpContractValue["GXA"] = 2000d;               //聚氯乙烯期貨-選擇權
            kvpContractValue["GXF"] = 2000d;               //聚氯乙烯期貨
            kvpContractValue["GXO"] = 2000d;               //聚氯乙烯期貨-標準型選擇權
            kvpContractValue["GYF"] = 2000d;               //PVC/FOB東北亞期貨
            kvpContractValue["GZF"] = 2000d;               //氧化苯乙烯/FOB東北亞期貨
            kvpContractValue["HA1"] = 1897d;              //飛機燃油期貨(mini)
            kvpContractValue["HAF"] = 2000d;               //飛機燃油期貨
            kvpContractValue["HBF"] = 2000d;               //美國黃金期貨
            kvpContractValue["HCA"] = 2000d;               //巴西咖啡期貨-選擇權
            kvpContractValue["HCF"] = 2000d;               //巴西咖啡期貨
            kvpContractValue["HCO"] = 2000d;               //巴西咖啡期貨-標準型選擇權
            kvpContractValue["HDF"] = 2000d;               //杜拜原油期貨
            kvpContractValue["HHF"] = 2000d;               //美國2號燃油期貨
            kvpContractValue["HI1"] = 2200d;              //可可期貨(mini)
            kvpContractValue["HIF"] = 2000d;               //可可期貨
            kvpContractValue["HJF"] = 2000d;               //芝加哥-Ethanol Platts期貨
            kvpContractValue["HL1"] = 2200d;              //棕櫚油期貨(mini)
            kvpContractValue["HLF"] = 2000d;               //棕櫚油期貨
            kvpContractValue["HMF"] = 2000d;               //大連豆一期貨
            kvpContractValue["HNF"] = 2000d;               //歐洲無鉛汽油期貨
            kvpContractValue["HOF"] = 2000d;               //紐約港RBOB期貨
            kvpContractValue["HPF"] = 2000d;               //大連豆二期貨
            kvpContractValue["HQF"] = 2000d;               //大件垃圾燃料(ConRDF)期貨
            kvpContractValue["HS1"] = 2059d;              //滬銅期貨(mini)
            kvpContractValue["HS2"] = 2059d;              //滬銅期貨
            kvpContractValue["HSA"] = 2000d;               //滬銅期貨-選擇權
            kvpContractValue["HSF"] = 2000d;               //滬銅期貨
            kvpContractValue["HSO"] = 2000d;               //滬銅期貨-標準型選擇權
            kvpContractValue["HVF"] = 2000d;               //大連標準玉米期貨
            kvpContractValue["HW1"] = 2034d;              //滬鋁期貨(mini)
            kvpContractValue["HWF"] = 2000d;               //滬鋁期貨
            kvpContractValue["HY1"] = 2080d;              //大連豆粕期貨(mini)
            kvpContractValue["HYF"] = 2000d;               //大連豆?期貨
            kvpContractValue["I5F"] = 50d;               //印度納斯達克100指數期貨
            kvpContractValue["IA1"] = 2048d;              //滬鋁期貨(mini)
            kvpContractValue["IAF"] = 2000d;               //滬鋁期貨
            kvpContractValue["IB1"] = 2040d;              //豆一期貨(mini)
            kvpContractValue["IBF"] = 2000d;               //豆一期貨
            kvpContractValue["IFF"] = 2000d;               //富時中國 A50 期貨
            kvpContractValue["IHF"] = 2000d;               //印尼富時1000指數期貨
            kvpContractValue["IIF"] = 2000d;               //富時台灣指數期貨
            kvpContractValue["IJ1"] = 2000d;              //豆二期貨(mini)
            kvpContractValue["IJA"] = 2000d;               //豆二期貨-選擇權
            kvpContractValue["IJF"] = 2000d;               //豆二期貨
            kvpContractValue["IJO"] = 2000d;               //豆二期貨-標準型選擇權
            kvpContractValue["IMF"] = 2000d;               //富時波動率指數(VIX)期貨
            kvpContractValue["IN1"] = 1200d;              //50ETF期貨(mini)
            kvpContractValue["INF"] = 2000d;               //50ETF期貨
            kvpContractValue["IOF"] = 2000d;               //長三角期貨
            kvpContractValue["IP1"] = 2000d;              //聚合物期貨(mini)
            kvpContractValue["IPF"] = 2000d;               //聚合物期貨
            kvpContractValue["IQ1"] = 2000d;              //迷你摩根士丹利西台指期貨(mini)
            kvpContractValue["IQF"] = 2000d;               //迷你摩根士丹利西台指期貨
            kvpContractValue["IRA"] = 2000d;               //鐵礦砂期貨-選擇權
            kvpContractValue["IRF"] = 2000d;               //鐵礦砂期貨
            kvpContractValue["IRO"] = 2000d;               //鐵礦砂期貨-標準型選擇權
            kvpContractValue["ISF"] = 2000d;               //小銅期貨提示
            kvpContractValue["ITF"] = 2000d;               //小I50指數期貨
            kvpContractValue["IV1"] = 1600d;              //乙烯期貨(mini)
            kvpContractValue["IVF"] = 2000d;               //乙烯期貨
            kvpContractValue["IXF"] = 2000d;                // 印度Nifty50股市指數期貨
            kvpContractValue["IY1"] = 2000d;              // 標準普爾500E-mini-期貨(mini)
            kvpContractValue["IYF"] = 2000d;               //標準普爾500E-mini-期貨
            kvpContractValue["IZF"] = 2000d;               //鐵礦石期貨
            kvpContractValue["JBF"] = 2000d;               //原鋁期貨提示
            kvpContractValue["JCF"] = 2000d;               //CBOT美小麥
            kvpContractValue["JD1"] = 2000d;              //粳米期貨(mini)
            kvpContractValue["JDF"] = 2000d;               //粳米期貨
            kvpContractValue["JEF"] = 2000d;               //丁烷期貨
            kvpContractValue["JF1"] = 2000d;              //聚苯乙烯期貨(mini)
            kvpContractValue["JFF"] = 2000d;               //聚苯乙烯期貨
            kvpContractValue["JGF"] = 2000d;               //鐵礦石期貨
            kvpContractValue["JI1"] = 2780d;              //焦炭期貨(mini)
            kvpContractValue["JI2"] = 2340d;              //焦炭(mini)
            kvpContractValue["JIF"] = 2000d;               //焦炭期貨
            kvpContractValue["JM1"] = 2199d;              //焦煤期貨(mini)
            kvpContractValue["JMF"] = 2000d;               //焦煤期貨
            kvpContractValue["JNF"] = 2000d;               //聚丙稀期貨提示
            kvpContractValue["JP1"] = 1840d;              //豬肉期貨(mini)
            kvpContractValue["JPF"] = 2000d;               //豬肉期貨
            kvpContractValue["JRF"] = 2000d;               //稻谷期貨
            kvpContractValue["JSF"] = 2000d;               //星雅通股指期貨
            kvpContractValue["JTF"] = 2000d;               //碳酸鋰
            kvpContractValue["JWF"] = 2000d;               //小麥期貨
            kvpContractValue["JXF"] = 2000d;              //原油加權指數期貨
            kvpContractValue["JZ1"] = 2000d;              //菜粕期貨(mini)
            kvpContractValue["JZF"] = 2000d;               //菜粕期貨
            kvpContractValue["KAF"] = 2000d;               //凱斯西油(Kerosene)期貨
            kvpContractValue["KB1"] = 2000d;              //鍛燒石油焦期貨(mini)
            kvpContractValue["KBF"] = 2000d;               //鍛燒石油焦期貨
            kvpContractValue["KCF"] = 2000d;               //大蒜期貨
            kvpContractValue["KD1"] = 2600d;              //尿素期貨(mini)
            kvpContractValue["KDF"] = 2000d;               //尿素期貨
            kvpContractValue["KEF"] = 2000d;               //淨化對苯二甲酸期貨
            kvpContractValue["KF1"] = 2000d;              //棉紗期貨(mini)
            kvpContractValue["KFF"] = 2000d;               //棉紗期貨
            kvpContractValue["KG1"] = 2000d;              //涼皮麵包小麥期貨(mini)
            kvpContractValue["KGF"] = 2000d;               //涼皮麵包小麥期貨
            kvpContractValue["KI1"] = 2040d;              //菜油期貨(mini)
            kvpContractValue["KIF"] = 2000d;               //菜油期貨
            kvpContractValue["KKF"] = 2000d;               //紅豆期貨
            kvpContractValue["KLF"] = 2000d;               //菜?期貨
            kvpContractValue["KOF"] = 2000d;               //燒鹼期貨
            kvpContractValue["KP1"] = 1800d;              //棕櫚油期貨(mini)
            kvpContractValue["KPF"] = 2000d;               //棕櫚油期貨
            kvpContractValue["KRF"] = 2000d;               //燙麵包小麥期貨
            kvpContractValue["KS1"] = 2000d;              //硅錳期貨(mini)
            kvpContractValue["KSF"] = 2000d;               //硅錳期貨
            kvpContractValue["KTF"] = 2000d;               //苯乙烯期貨
            kvpContractValue["KUF"] = 2000d;               //苯乙烯期貨
            kvpContractValue["KWF"] = 2000d;               //美國牛奶期貨
            kvpContractValue["LBF"] = 2000d;               //加拿大牛柏期貨
            kvpContractValue["LCF"] = 2000d;               //新加坡NYMEX輕油期貨
            kvpContractValue["LDF"] = 2000d;               //乙二醇期貨提示
            kvpContractValue["LE1"] = 2000d;              //白糖期貨(mini)
            kvpContractValue["LEF"] = 2000d;               //白糖期貨
            kvpContractValue["LHF"] = 2000d;               //輕循環油期貨
            kvpContractValue["LI1"] = 2099d;              //雞蛋期貨(mini)
            kvpContractValue["LIF"] = 2000d;               //雞蛋期貨
            kvpContractValue["LKF"] = 2000d;               //黃大豆2號(GMO)期貨
            kvpContractValue["LLF"] = 2000d;                // 芝加哥玉米期貨
            kvpContractValue["LMF"] = 2000d;                // LME鎳期貨
            kvpContractValue["LO1"] = 2100d;              // 芝加哥玉米(mini)
            kvpContractValue["LOA"] = 2000d;               //芝加哥玉米-選擇權
            kvpContractValue["LOF"] = 2000d;               //芝加哥玉米
            kvpContractValue["LOO"] = 2000d;               //芝加哥玉米-標準型選擇權
            kvpContractValue["LP1"] = 2080d;              // 豬五花肉(mini)
            kvpContractValue["LPF"] = 2000d;               //豬五花肉
            kvpContractValue["LQF"] = 2000d;               //小麥期貨
            kvpContractValue["LRF"] = 2000d;               //進口柴油期貨
            kvpContractValue["LSF"] = 2000d;               //月齡生牛期貨
            kvpContractValue["LTF"] = 2000d;               //T棕櫚油(CPO)期貨
            kvpContractValue["LU1"] = 400d;              //低硫燃料油期貨(mini)
            kvpContractValue["LUF"] = 2000d;               //低硫燃料油期貨
            kvpContractValue["LV1"] = 2040d;              //玉米澱粉期貨(mini)
            kvpContractValue["LVF"] = 2000d;               //玉米澱粉期貨
            kvpContractValue["LW1"] = 2040d;              //甲醇期貨(mini)
            kvpContractValue["LWF"] = 2000d;               //甲醇期貨
            kvpContractValue["LX1"] = 1591d;              //LLDPE期貨(mini)
            kvpContractValue["LXF"] = 2000d;               //LLDPE期貨
            kvpContractValue["LYF"] = 2000d;               //2a-2優質小麥(米靈頓)期貨
            kvpContractValue["LZF"] = 2000d;               //大宗化學品期貨(CBI)
            kvpContractValue["MAF"] = 2000d;               //小麥期貨
            kvpContractValue["MBF"] = 2000d;               //液化石油氣期貨
            kvpContractValue["MCF"] = 2000d;               //美國ー號泛大西洋
            kvpContractValue["MDF"] = 2000d;               //義大利產歐洲極淨重柴油期貨
            kvpContractValue["MEF"] = 2000d;               //MDIEurope/ENB期貨
            kvpContractValue["MFF"] = 2000d;               //美國紅色硬秋小麥期貨
            kvpContractValue["MHF"] = 2000d;               //銅期貨
            kvpContractValue["MIF"] = 2000d;               //全紙漿PIX提示
            kvpContractValue["MJF"] = 2000d;               //混合熱值煤小船期貨
            kvpContractValue["MK1"] = 2000d;              //半光油(LightlyBlown)期貨(mini)
            kvpContractValue["MKF"] = 2000d;               //半光油(LightlyBlown)期貨
            kvpContractValue["ML1"] = 2050d;              //螢光燈原料(2號石油)期貨(mini)
            kvpContractValue["MLF"] = 2000d;               //螢光燈原料(2號石油)期貨
            kvpContractValue["MMF"] = 2000d;               //馬來西亞棕櫚油期貨
            kvpContractValue["MOF"] = 2000d;               //錳礦砂期貨
            kvpContractValue["MPF"] = 2000d;               //乳鉑期貨提示
            kvpContractValue["MQ1"] = 2000d;              //迷你大豆期貨(mini)
            kvpContractValue["MQF"] = 2000d;               //迷你大豆期貨
            kvpContractValue["MRF"] = 2000d;               //5號橡膠期貨提示
            kvpContractValue["MUF"] = 2000d;               //日本南華小牛期貨
            kvpContractValue["MVF"] = 2000d;               //日本產密煉橡膠期貨
            kvpContractValue["MX1"] = 50d;              //摩根士丹利中國指數期貨
            kvpContractValue["MX2"] = 50d;              //摩根士丹利中國指數期貨
            kvpContractValue["MX3"] = 50d;              //摩根士丹利中國指數期貨
            kvpContractValue["MX4"] = 50d;              //摩根士丹利中國指數期貨
            kvpContractValue["MX5"] = 50d;              //摩根士丹利中國指數期貨
            kvpContractValue["MXF"] = 50d;               //摩根士丹利中國指數期貨
            kvpContractValue["MYF"] = 2000d;               //日經225指數期貨
            kvpContractValue["NA1"] = 1389d;              //鋁期貨(mini)
            kvpContractValue["NAF"] = 2000d;               //鋁期貨
            kvpContractValue["NBF"] = 2000d;               //螢光燈原料(1號石油)期貨
            kvpContractValue["NCF"] = 2000d;               //新加坡NYMEX輕油期貨
            kvpContractValue["ND1"] = 2000d;              //迷你原油期貨(mini)
            kvpContractValue["NDF"] = 2000d;               //迷你原油期貨
            kvpContractValue["NE1"] = 2020d;              //螢光燈原料(2號石油)期貨(mini)
            kvpContractValue["NEF"] = 2000d;               //螢光燈原料(2號石油)期貨
            kvpContractValue["NFF"] = 2000d;               //紅原木指數期貨
            kvpContractValue["NG1"] = 2000d;              //輕循環油期貨(mini)
            kvpContractValue["NGF"] = 2000d;               //輕循環油期貨
            kvpContractValue["NHF"] = 2000d;               //紅肉期貨
            kvpContractValue["NI1"] = 2198d;              //大豆油(NEARBY)期貨(mini)
            kvpContractValue["NIF"] = 2000d;               //大豆油(NEARBY)期貨
            kvpContractValue["NJ1"] = 2080d;              //小麥期貨(mini)
            kvpContractValue["NJF"] = 2000d;               //小麥期貨
            kvpContractValue["NKF"] = 2000d;               //厚板玉米熱浸鍍航
            kvpContractValue["NLF"] = 2000d;               //待退熱浸鍍鋁鋅(6J)期貨
            kvpContractValue["NM1"] = 1600d;              //大豆粕期貨(mini)
            kvpContractValue["NMF"] = 2000d;               //大豆粕期貨
            kvpContractValue["NNF"] = 2000d;               //纖維紙漿指數期貨
            kvpContractValue["NOF"] = 2000d;               //廢報紙指數期貨
            kvpContractValue["NPF"] = 2000d;               //南菲律賓黃玉米期貨
            kvpContractValue["NQ1"] = 1200d;              //黃玉米期貨(mini)
            kvpContractValue["NQF"] = 2000d;               //黃玉米期貨
            kvpContractValue["NR1"] = 2019d;              //日本產A重油期貨提示(新加坡篇)
            kvpContractValue["NRF"] = 2000d;               //日本產A重油期貨提示(新加坡篇)
            kvpContractValue["NSF"] = 2000d;               //螢光燈原料1號石油期貨(NEA)
            kvpContractValue["NT1"] = 2000d;              //天然橡膠期貨(mini)
            kvpContractValue["NTF"] = 2000d;               //天然橡膠期貨
            kvpContractValue["NU1"] = 2000d;              //燃油期貨(mini)
            kvpContractValue["NUF"] = 2000d;               //燃油期貨
            kvpContractValue["NVF"] = 2000d;               //螢光燈原料2號石油期貨(NEA)
            kvpContractValue["NWF"] = 2000d;               //日本產密煉橡膠期貨
            kvpContractValue["NX1"] = 2200d;              //熱軋卷中國FOB期貨(mini)
            kvpContractValue["NXF"] = 2000d;               //熱軋卷中國FOB期貨
            kvpContractValue["NYA"] = 10000d;               //天然氣期貨選擇權
            kvpContractValue["NYF"] = 10000d;               //紐約天然氣期貨
            kvpContractValue["NYO"] = 10000d;               //紐約天然氣期貨-標準型選擇權
            kvpContractValue["NZ1"] = 15000d;               //紐纜Kiwi期貨(mini)
            kvpContractValue["NZA"] = 10000d;               //紐纜NZFang期貨選擇權
            kvpContractValue["NZF"] = 10000d;               //紐纜NZFang期貨
            kvpContractValue["NZO"] = 10000d;               //紐纜NZFang期貨-標準型選擇權
            kvpContractValue["OAF"] = 10000d;               //紐約輕油期貨-選擇權
            kvpContractValue["OAO"] = 10000d;               //紐約輕油期貨-標準型選擇權
            kvpContractValue["OBF"] = 10000d;               //英國輕油期貨
            kvpContractValue["OBO"] = 10000d;               //英國Brent輕油期貨標準型選擇權
            kvpContractValue["OCF"] = 10000d;               //紐約和歐洲輕油期貨(WTI-Brent)
            kvpContractValue["OCO"] = 10000d;               //紐約和歐洲輕油期貨價差標準型期貨選擇權契約規格
            kvpContractValue["OD1"] = 2099d;              //農曆棉花期貨(mini)
            kvpContractValue["ODF"] = 2000d;               //農曆棉花期貨
            kvpContractValue["OEF"] = 2000d;               //莊裕印度指數期貨
            kvpContractValue["OFF"] = 2000d;               //玉米期貨
            kvpContractValue["OGF"] = 2000d;               //上海胶富时50期货
            kvpContractValue["OH1"] = 2050d;              //塑膠期貨(mini)
            kvpContractValue["OHF"] = 2000d;               //塑膠期貨
            kvpContractValue["OI1"] = 2100d;              //聚氯乙烯期貨(mini)
            kvpContractValue["OIF"] = 2000d;               //聚氯乙烯期貨
            kvpContractValue["OJF"] = 10000d;               //西德州輕原油期貨
            kvpContractValue["OJO"] = 10000d;               //西德州輕原油期貨-標準型選擇權
            kvpContractValue["OKF"] = 10000d;               //熱燃料油期貨
            kvpContractValue["OKO"] = 10000d;               //熱燃料油期貨-標準型選擇權
            kvpContractValue["OL1"] = 100d;               //道瓊斯期貨(mini)
            kvpContractValue["OLF"] = 100d;               //道瓊斯期貨
            kvpContractValue["OM1"] = 110d;               //那斯達克期貨(mini)
            kvpContractValue["OMF"] = 100d;               //那斯達克期貨
            kvpContractValue["ON1"] = 110d;               //S&P 500期貨(mini)
            kvpContractValue["ONF"] = 100d;               //S&P 500期貨
            kvpContractValue["OOF"] = 10000d;               //天然氣期貨
            kvpContractValue["OOO"] = 10000d;               //天然氣期貨-標準型選擇權
            kvpContractValue["OPF"] = 2000d;               //日本富榔讀提示
            kvpContractValue["OQ1"] = 2000d;               //鈀金期貨提示
            kvpContractValue["OQF"] = 2000d;               //鈀金期貨提示
            kvpContractValue["OR1"] = 2000d;              //原糖期貨(mini)
            kvpContractValue["ORF"] = 2000d;               //原糖期貨
            kvpContractValue["OS1"] = 2000d;              //燃料油(mini)
            kvpContractValue["OSF"] = 2000d;               //燃料油
            kvpContractValue["OT1"] = 100d;               //MSCI德國交易型指數投資期貨(mini)
            kvpContractValue["OTF"] = 2000d;               //MSCI德國交易型指數投資期貨
            kvpContractValue["OU1"] = 90d;               //美汽油期貨(mini)
            kvpContractValue["OUF"] = 2000d;               //美汽油期貨
            kvpContractValue["OV1"] = 90d;               //紐約港無鉛汽油期貨(mini)
            kvpContractValue["OVF"] = 2000d;               //紐約港無鉛汽油期貨
            kvpContractValue["OWF"] = 2000d;               //馬來西亞MPOCBalu提示
            kvpContractValue["OXF"] = 2000d;               //可可期貨
            kvpContractValue["OY1"] = 70d;               //道瓊斯這司期貨(mini)
            kvpContractValue["OYF"] = 100d;               //道瓊斯這司期貨
            kvpContractValue["OZ1"] = 1000d;              //飛機燃油期貨(mini)
            kvpContractValue["OZA"] = 2000d;               //飛機燃油期貨-選擇權
            kvpContractValue["OZF"] = 2000d;               //飛機燃油期貨
            kvpContractValue["OZO"] = 2000d;               //飛機燃油期貨-標準型選擇權
            kvpContractValue["PAF"] = 2000d;               //紫色砂糖期貨
            kvpContractValue["PBF"] = 100d;               //標準普爾500期貨
            kvpContractValue["PCF"] = 2000d;               //無煙煤期貨
            kvpContractValue["PD1"] = 110d;               //英國富時100指數期貨(mini)
            kvpContractValue["PDF"] = 2000d;               //英國富時100指數期貨
            kvpContractValue["PEF"] = 2000d;               //紙漿期貨
            kvpContractValue["PFF"] = 10000d;               //英國原油期貨
            kvpContractValue["PGF"] = 2000d;               //長灘汽油期貨
            kvpContractValue["PH1"] = 3300d;              //貝殼粉期貨(mini)
            kvpContractValue["PHA"] = 0f;               //貝殼粉期貨-選擇權
            kvpContractValue["PHF"] = 2000d;               //貝殼粉期貨
            kvpContractValue["PHO"] = 2000d;               //貝殼粉期貨-標準型選擇權
            kvpContractValue["PI1"] = 165d;               //日經225期貨(mini)
            kvpContractValue["PIF"] = 2000d;               //日經225期貨
            kvpContractValue["PJF"] = 2000d;               //帕尼代姆
            kvpContractValue["PK1"] = 1000d;              //焦煤期貨(mini)
            kvpContractValue["PKA"] = 2000d;               //焦煤期貨
            kvpContractValue["PKF"] = 2000d;               //焦煤期貨
            kvpContractValue["PKO"] = 2000d;               //焦煤期貨-標準型選擇權
            kvpContractValue["PL1"] = 2000d;              //棕櫚油(mini)
            kvpContractValue["PLF"] = 2000d;               //棕櫚油
            kvpContractValue["PM1"] = 2297d;              //鋰精礦石提示
            kvpContractValue["PM2"] = 50d;               //偉??順鋰提示
            kvpContractValue["PMA"] = 2000d;               //小麥期貨-選擇權
            kvpContractValue["PMF"] = 2000d;               //小麥期貨
            kvpContractValue["PNF"] = 100d;               //歐洲斯托克50指數期貨
            kvpContractValue["POF"] = 2000d;               //黃金期貨
            kvpContractValue["PPF"] = 2000d;               //臺股摩台期
            kvpContractValue["PQF"] = 2000d;               //紙漿(HardWoodKraft)期貨
            kvpContractValue["PRF"] = 2000d;               //備東京博時提示
            kvpContractValue["PS1"] = 2240d;              //原油期貨(mini)
            kvpContractValue["PSF"] = 2000d;               //原油期貨
            kvpContractValue["PTF"] = 2000d;               //香港全指期貨
            kvpContractValue["PUF"] = 100d;               //華爾街30期貨
            kvpContractValue["PVF"] = 2000d;               //道瓊亞太88期貨
            kvpContractValue["PWF"] = 100d;               //日本摩臺期
            kvpContractValue["PX1"] = 4000d;              //PVC/FOB東北亞(mini)
            kvpContractValue["PXF"] = 2000d;               //PVC/FOB東北亞
            kvpContractValue["PY1"] = 200d;               //恒指期貨(mini)
            kvpContractValue["PYF"] = 100d;               //恒指期貨
            kvpContractValue["PZ1"] = 2200d;              //入廢紙/FOB日本(mini)
            kvpContractValue["PZF"] = 2000d;               //入廢紙/FOB日本
            kvpContractValue["QA1"] = 110d;               //美國道瓊期貨(mini) v
            kvpContractValue["QAF"] = 100d;               //美國道瓊期貨 v
            kvpContractValue["QB1"] = 1000d;              //印尼富時LQ 45指數期貨
            kvpContractValue["QB2"] = 550d;              //印尼富時LQ45指數期貨
            kvpContractValue["QBA"] = 2000d;               //印尼富時LQ45指數期貨-選擇權
            kvpContractValue["QBF"] = 2000d;               //印尼富時LQ45指數期貨
            kvpContractValue["QBO"] = 2000d;               //印尼富時LQ45指數期貨-標準型選擇權
            kvpContractValue["QCF"] = 2000d;               //香港小恆指期貨
            kvpContractValue["QDF"] = 2000d;               //富時新加坡Straits時報指數
            kvpContractValue["QE1"] = 79d;               //美國500指數期貨(mini) v
            kvpContractValue["QEF"] = 100d;               //美國500指數期貨 v
            kvpContractValue["QFF"] = 100d;               //Nikkei300期貨 v
            kvpContractValue["QGF"] = 100d;               //台海科技指數期貨 v
            kvpContractValue["QHF"] = 100d;               //富時新加坡A50期貨
            kvpContractValue["QIF"] = 100d;               //富時A50指數期貨 v
            kvpContractValue["QJF"] = 100d;               //富時中國H股指數期貨 v
            kvpContractValue["QKF"] = 2000d;               //道瓊-AIG商品指數期貨
            kvpContractValue["QLF"] = 2000d;               //迷你道瓊-AIG商品指數期貨
            kvpContractValue["QM1"] = 100d;               //納斯達克100期貨(mini) v
            kvpContractValue["QMF"] = 100d;               //納斯達克100期貨 v
            kvpContractValue["QNF"] = 100d;               //費城晶片半導體指數期貨 v
            kvpContractValue["QO1"] = 1900d;              //CBOT高粱期貨(mini)
            kvpContractValue["QOF"] = 2000d;               //CBOT高粱期貨
            kvpContractValue["QPF"] = 2000d;               //甲醇
            kvpContractValue["QQF"] = 2000d;               //紙漿
            kvpContractValue["QRF"] = 100d;               //57 MSCI中國指數 v
            kvpContractValue["QSF"] = 100d;               //ARCA生物科技指數期貨 v
            kvpContractValue["QTF"] = 2000d;               //CMX銅期貨
            kvpContractValue["QUF"] = 2000d;               //迷你摩台期貨
            kvpContractValue["QVF"] = 2000d;               //聚乙烯
            kvpContractValue["QWF"] = 2000d;               //油輸出國
            kvpContractValue["QX1"] = 2300d;              //亞洲精煉油期貨(mini)
            kvpContractValue["QXF"] = 2000d;               //亞洲精煉油期貨
            kvpContractValue["QY1"] = 2965d;              //紙漿指數期貨(mini)
            kvpContractValue["QYF"] = 2000d;               //紙漿指數期貨
            kvpContractValue["QZF"] = 2000d;               //紙漿指數期貨
            kvpContractValue["RA1"] = 2000d;              //那斯達克100期貨(mini)
            kvpContractValue["RAF"] = 2000d;               //那斯達克100期貨
            kvpContractValue["RBF"] = 2000d;               //苯乙烯期貨
            kvpContractValue["RCF"] = 2000d;              //大英鑽石原物料交割期
            kvpContractValue["RD1"] = 2192d;
            kvpContractValue["RDF"] = 2000d;               //富時中國A50指數期貨(mini)
            kvpContractValue["REF"] =2000d;               //富時中國A50指數期貨
            kvpContractValue["RF1"] = 100d;               //日本摩台期(mini)
            kvpContractValue["RFF"] = 100d;               //日本摩臺期
            kvpContractValue["RGF"] = 100d;               //台灣摩根柔台期貨
            kvpContractValue["RHF"] = 100000d;               //標準普爾高盛商品期貨
            kvpContractValue["RHO"] = 100000d;               //標準普爾高盛商品(GSCI)標準型期貨選擇權
            kvpContractValue["RIF"] = 10000d;               //德國明盛指數期貨
            kvpContractValue["RJ1"] = 2019d;              //幼雞期貨(mini)
            kvpContractValue["RJF"] = 2000d;               //幼雞期貨
            kvpContractValue["RKF"] = 2000d;               //針葉木牛皮紙板期貨
            kvpContractValue["RL1"] = 2000d;              //俄羅斯標普MICEX期貨
            kvpContractValue["RLF"] = 2000d;               //標準普爾月影MICEX期貨
            kvpContractValue["RM1"] = 2200d;              //芝加哥SRW小麥期貨(mini)
            kvpContractValue["RMF"] = 2000d;               //芝加哥SRW小麥期貨
            kvpContractValue["RN1"] = 2275d;              //白砂糖期貨(mini)
            kvpContractValue["RNF"] = 2000d;               //白砂糖期貨
            kvpContractValue["RO1"] = 2120d;              //迷你芝加哥SRW小麥
            kvpContractValue["ROF"] = 2000d;               //芝加哥SRW小麥期貨
            kvpContractValue["RP1"] = 2020d;              //RBD棕櫚液油期貨(mini)
            kvpContractValue["RPF"] = 2000d;               //RBD棕櫚液油期貨
            kvpContractValue["RQ1"] = 110d;
            kvpContractValue["RQF"] = 100d;               //道瓊工業平均指數期貨
            kvpContractValue["RR1"] = 101d;               //MSCI新加坡指數期貨(mini)
            kvpContractValue["RRF"] = 100d;               //MSCI新加坡指數期貨
            kvpContractValue["RSF"] = 100d;               //紐約穀物交易所
            kvpContractValue["RTF"] = 20000d;               //MSCI泰股商品指數期貨
            kvpContractValue["RTO"] = 20000d;               //標準普爾高盛商品指數期貨-標準型選擇權
            kvpContractValue["RUF"] = 2000d;               //進口螢光燈原料(二號石油)期貨
            kvpContractValue["RVF"] =100d;
            kvpContractValue["RWF"] = 100d;               //華爾街30指數期貨
            kvpContractValue["RXF"] = 10000d;               //世界金期貨
            kvpContractValue["RYF"] =  10000d;               //世界銀期貨
            kvpContractValue["RZF"] =  10000d;               //世界鉑期貨
            kvpContractValue["SAF"] =  2000d;               //大阪糖期貨
            kvpContractValue["SBF"] =  2000d;
            kvpContractValue["SCF"] =  100d;               //S&P CNX Nifty指數期貨
            kvpContractValue["SDF"] =  2000d;               //標準普爾高盛商品指數期貨-長期更新指數(LTR)
            kvpContractValue["SEF"] =  100d;               //SET 50股價指數期貨
            kvpContractValue["SFF"] =  100d;               //口袋小摩台期
            kvpContractValue["SGF"] =  10000d;               //上證50股價指數期貨
            kvpContractValue["SHF"] =  1000d;               //標準普爾高盛商品期貨
            kvpContractValue["SIF"] =  10000d;               //恒生中國企業指數期貨
            kvpContractValue["SJF"] =   2000d;               //加拿大道明尼昂鋁期貨
            kvpContractValue["SKF"] =   2000d;               //世界糖期貨
            kvpContractValue["SLF"] =   100d;               //富時新加坡A50期貨
            kvpContractValue["SMF"] =   10000d;               //歐元兌韓元期貨
            kvpContractValue["SNF"] =   10000d;               //港幣兌新台幣期貨
            kvpContractValue["SO"] =   0d;
            kvpContractValue["SOF"] =   50d;               //美國道瓊工業期貨
            kvpContractValue["SPF"] =   200d;
            kvpContractValue["SQF"] =   10000d;               //黃金β指數期貨
            kvpContractValue["SXF"] =   80d;               //黃金指數期貨
            kvpContractValue["T5F"] =   100d;               //美債5年期期貨提示
            kvpContractValue["TEO"] =   1000d;               //全紙漿PIX標準型選擇權契約規格
            kvpContractValue["TFO"] =   250d;               //陸房便士標準型期貨選擇權契約規格
            kvpContractValue["TGF"] =   100d;               //美債10年期期貨提示
            kvpContractValue["TGO"] =   50d;               //美元債10年期期貨標準型選擇權契約規格
            kvpContractValue["TJF"] =   200d;               //美國道瓊期貨E-mini期貨
            kvpContractValue["TVF"] =   100d;               //美元兌台幣期貨
            kvpContractValue["TX1"] =   50d;               //台股期貨(mini)
            kvpContractValue["TX2"] =   50d;               //台股期貨(mini)
            kvpContractValue["TX3"] =   50d;               //台股期貨(mini)
            kvpContractValue["TX4"] =   50d;               //台股期貨(mini)
            kvpContractValue["TX5"] =   50d;               //台股期貨(mini)
            kvpContractValue["TXF"] =   200d;               //台股期貨
            kvpContractValue["TXO"] =   50d;               //台股期貨-標準型選擇權
            kvpContractValue["UDF"] =   20d;               //新加坡公債期貨
            kvpContractValue["UF"] =   50d;               //MSCI中國外交國投商品指數期貨
            kvpContractValue["UNF"] =   50d;               //俄羅斯美國商品指數期貨
            kvpContractValue["XAF"] =   25000d; ;               //模擬汽油煤油差價期貨
            kvpContractValue["XBF"] =   20000d; ;               //模擬碼頭汽油期貨
            kvpContractValue["XEF"] =   20000d; ;               //模擬波汽 90 (FOB MED) 期貨
            kvpContractValue["XIF"] =   100d; ;               //新加坡新航交易指數期貨
            kvpContractValue["XIO"] =   25d; ;               //新加坡新航交易指數期貨-標準型選擇權
            kvpContractValue["XJF"] =   20000d; ;               //模擬波汽 95 (Cif鹿特丹) 期貨
            kvpContractValue["ZE"] =   0f;               //ZF+ZE二年期選擇權提示
            kvpContractValue["ZEF"] =   500d; ;               //芝加哥黃豆粉期貨
            kvpContractValue["ZFF"] =   250d; ;               //芝加哥玉米期貨
            // Substring throws ArgumentOutOfRangeException for a tradeId shorter than three
            // characters and NullReferenceException for null. The lookup is case-sensitive, so a
            // lower-case id finds nothing and returns 0.
            string itemKey = tradeId.Substring(0, 3);
            if (kvpContractValue.ContainsKey(itemKey))
            {
                contractValue = kvpContractValue[itemKey];
            }
            return contractValue;
        }
        /// <summary>
        /// Fee defaults for this instance, keyed by string. Rows with id FEE in SetExpenseArgs add
        /// or overwrite entries, and nothing removes them. Keys take the forms "0", "1", "0_"
        /// followed by a three-character code, and the empty key.
        /// </summary>
        public Dictionary<string, decimal> FEES = new Dictionary<string, decimal>()
            {
                {"0", 50},
                {"0_MX1", 30},
                {"0_MX2", 30},
                {"0_MX3", 30},
                {"0_MX4", 30},
                {"0_MX5", 30},
                {"0_MXF", 30},
                {"1",50},
                {string.Empty,50}
            };

        /// <summary>
        /// Tax rate defaults with the same key forms as FEES, updated by rows with id TAX. It
        /// starts with the same contents as STRIKETAXS, but the two are separate dictionaries, so a
        /// change to one never reaches the other.
        /// </summary>
        public Dictionary<string, decimal> TAXS = new Dictionary<string, decimal>()
            {
                {"0", 0.00002m},
                {"0_GBF", 0.00000125m},
                {"0_GDF", 0.0000025m},
                {"0_RHF", 0.000001m},
                {"0_RTF", 0.000001m},
                {"0_TGF", 0.0000025m},
                {"0_XAF", 0.000001m},
                {"0_XBF", 0.000001m},
                {"0_XEF", 0.000001m},
                {"0_XJF", 0.000001m},
                {"1",0.001m},
                {string.Empty,0.00002m}
            };

        /// <summary>
        /// Updated only by rows with id STRIKETAX; its defaults start equal to those of TAXS.
        /// </summary>
        public Dictionary<string, decimal> STRIKETAXS = new Dictionary<string, decimal>()
            {
                {"0", 0.00002m},
                {"0_GBF", 0.00000125m},
                {"0_GDF", 0.0000025m},
                {"0_RHF", 0.000001m},
                {"0_RTF", 0.000001m},
                {"0_TGF", 0.0000025m},
                {"0_XAF", 0.000001m},
                {"0_XBF", 0.000001m},
                {"0_XEF", 0.000001m},
                {"0_XJF", 0.000001m},
                {"1",0.001m},
                {string.Empty,0.00002m}
            };

        /// <summary>
        /// Raw expense-argument XML as last passed to SetExpenseArgs; GetRow is the only reader.
        /// </summary>
        private string m_expenseArgs = string.Empty;
        /// <summary>
        /// Stored matches grouped by each match's AgsyId; SetStatementRedo replays one group under
        /// that same key.
        /// </summary>
        private Dictionary<string, ALNOLIXFutureMatchsInfo> m_matchs = new Dictionary<string, ALNOLIXFutureMatchsInfo>();
        /// <summary>
        /// Statements grouped by first-leg TradeId, filled by AddStatement and emptied per key by
        /// SetStatementRedo.
        /// </summary>
        private Dictionary<string, ALNOLIXFutureStatementsInfo> m_statements = new Dictionary<string, ALNOLIXFutureStatementsInfo>();
        /// <summary>
        /// Offset statements grouped by their own TradeId, which comes from the consumed position;
        /// GetProfit sums over these groups.
        /// </summary>
        private Dictionary<string, ALNOLIXFutureOffsetStatementsInfo> m_offsetStatements = new Dictionary<string, ALNOLIXFutureOffsetStatementsInfo>();
        /// <summary>
        /// Yesterday's buy positions by trade id. SetPositions and SetConfigNode set them and
        /// Clear(1) empties them; otherwise they are only read, as the baseline that SetMatchs and
        /// SetStatementRedo clone into today's books.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsB_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Today's buy positions by trade id. AddPosition and SetPositions fill them,
        /// OffsetPosition reduces them, and GetPositions reads them.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsB = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Yesterday's sell positions, with the same rules as the buy book above.
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsS_yesterday = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Today's sell positions, which hold every side other than an exact "B".
        /// </summary>
        private Dictionary<string, ALNOLIXFuturePositionsInfo> m_positionsS = new Dictionary<string, ALNOLIXFuturePositionsInfo>();
        /// <summary>
        /// Static and writable, so a change affects rounding in every portfolio. OffsetPosition
        /// rounds prorated amounts to this many decimal places, and 0 means whole units.
        /// </summary>
        public static int PRECISION = 0;
        /// <summary>
        /// Set once when the type initialises, after PRECISION above, which gives 10^0 = 1; it does
        /// not follow later changes to PRECISION.
        /// </summary>
        public static decimal PRECISION_MV = (decimal)Math.Pow(10, PRECISION);
    }
}

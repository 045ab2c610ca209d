/*
 * Collects stock matches keyed by row key, tracks the largest SortKey accepted, and round-trips
 * both through a Data/Key/Row XML fragment. Add classifies each new match by comparing its SortKey
 * with that maximum.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXStockMatchsInfo
    {
        public Dictionary<string, ALNOLIXObjectStockMatch> Matchs = new Dictionary<string, ALNOLIXObjectStockMatch>();
        /// <summary>
        /// Create restores this from the saved attribute, not from the SortKeys of the loaded
        /// matches.
        /// </summary>
        public long MaxSortTick = 0;

        public void Clear()
        {
            Matchs.Clear();
        }

        /// <summary>
        /// Returns 0 for a duplicate RowKey and leaves the stored match in place. Otherwise it
        /// returns 1 when SortKey is at least MaxSortTick and -1 when it is lower. For example,
        /// with MaxSortTick 100, SortKey 90 returns -1 and keeps 100, while SortKey 120 returns 1
        /// and raises the maximum to 120.
        /// </summary>
        public int Add(ALNOLIXObjectStockMatch match)
        {
            int realTimeMatchInv = 0;
            string matchKey = match.RowKey;

            if (!Matchs.ContainsKey(matchKey))
            {
                Matchs[matchKey] = match;

                int realTimeMatch = match.SortKey < MaxSortTick ? (int)DJERealTimeMatch.Time : (int)DJERealTimeMatch.RT;
                realTimeMatchInv = realTimeMatch == (int)DJERealTimeMatch.RT ? 1 : -1;

                MaxSortTick = Math.Max(MaxSortTick, match.SortKey);
            }

            return realTimeMatchInv;
        }

        public static ALNOLIXStockMatchsInfo Create(XmlNode node)
        {
            ALNOLIXStockMatchsInfo stockMatchsInfo = new ALNOLIXStockMatchsInfo();

            XmlNode datasNode = node.SelectSingleNode("Data");

            stockMatchsInfo.MaxSortTick = FenroDex.GetDataValueLong(datasNode, "MaxSortTick", "0");

            XmlNodeList matchesNodeList = datasNode.SelectNodes("Key");

            for (int i = 0; i < matchesNodeList.Count; i++)
            {
                // Keys come from the id attribute rather than each match's RowKey, and a repeated
                // id keeps only the last Row read.
                string key = FenroDex.GetDataValue(matchesNodeList[i], "id", string.Empty);
                XmlNode matchNode = matchesNodeList[i].SelectSingleNode("Row");

                stockMatchsInfo.Matchs[key] = ALNOLIXObjectStockMatch.Create(matchNode);
            }

            return stockMatchsInfo;
        }

        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data MaxSortTick='{0}' >", MaxSortTick);

            foreach (KeyValuePair<string, ALNOLIXObjectStockMatch> kvp in Matchs)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                kvp.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");
        }
    }
}

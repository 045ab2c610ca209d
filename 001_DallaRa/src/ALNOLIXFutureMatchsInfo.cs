/*
 * Keeps the futures matches of one OMS match file in a dictionary keyed by row key, together with
 * the highest SortKey seen so far. Add stores a match only when its key is new and reports whether
 * it came in SortKey order. Create and GetRow load and save the whole set as a Data element
 * holding one Key element per match, each with a Row inside, so what GetRow writes is what Create
 * reads back.
 */
using ZentaVio;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// 期貨OMS成交檔
    /// </summary>
    public class ALNOLIXFutureMatchsInfo
    {
        // 序號最大值
        public long MaxSortTick = 0;

        // 成交
        public Dictionary<string, ALNOLIXObjectFutureMatch> Matchs = new Dictionary<string, ALNOLIXObjectFutureMatch>();

        /// <summary>
        /// 清理檔案
        /// </summary>
        public void Clear()
        {
            // MaxSortTick keeps its value, so after Clear a new match is still checked against the
            // highest SortKey stored before.
            Matchs.Clear();
        }

        /// <summary>
        /// 加入 成交
        /// </summary>
        /// <param name="match"></param>
        /// <returns>
        /// 0 : 原本就有了
        /// 1 : 新加入的
        /// -1 : 不正常
        /// </returns>
        public int Add(ALNOLIXObjectFutureMatch match)
        {
            int result = 0;

            string rowKey = match.RowKey;

            // A key that is already present keeps the stored match and returns 0; the incoming
            // match is not stored.
            if (!Matchs.ContainsKey(rowKey))
            {
                Matchs[rowKey] = match;

                // A new match is stored even when it is out of order. With MaxSortTick at 100,
                // SortKey 90 returns -1 and leaves MaxSortTick at 100, while SortKey 100 or 120
                // returns 1.
                result = (match.SortKey >= MaxSortTick) ? 1 : -1;

                MaxSortTick = Math.Max(MaxSortTick, match.SortKey);
            }

            return result;
        }

        /// <summary>
        /// 從 XML 建立 ALNOLIXFutureMatchsInfo
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXFutureMatchsInfo Create(XmlNode node)
        {
            ALNOLIXFutureMatchsInfo info = new ALNOLIXFutureMatchsInfo();
            XmlNode subNode = node.SelectSingleNode("Data");

            // MaxSortTick is taken from the saved attribute and is not worked out again from the
            // loaded rows.
            info.MaxSortTick = FenroDex.GetDataValueLong(subNode, "MaxSortTick", "0");

            XmlNodeList nodes = subNode.SelectNodes("Key");

            for (int i = 0; i < nodes.Count; i++)
            {
                // The id attribute becomes the dictionary key, not the row's own RowKey, and a
                // repeated id keeps the last Row read.
                string key = FenroDex.GetDataValue(nodes[i], "id", string.Empty);
                XmlNode nodeOne = nodes[i].SelectSingleNode("Row");
                info.Matchs[key] = ALNOLIXObjectFutureMatch.Create(nodeOne);
            }
            return info;
        }

        /// <summary>
        /// 產生 XML
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data MaxSortTick='{0}' >", MaxSortTick);

            foreach (KeyValuePair<string, ALNOLIXObjectFutureMatch> info in Matchs)
            {
                sb.AppendFormat("<Key id='{0}' >", info.Key);
                info.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");
        }
    }
}

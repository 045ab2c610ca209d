/*
 * Collects stock matches keyed by row key and tracks the largest SortKey seen. On each add it
 * reports whether the match is new and whether it arrived in order. Create and GetRow read and
 * write a Data element that holds MaxSortTick and one Key/Row pair per match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
    public class ALNOLIXStockMatchsInfo
    {
        /// <summary>
        /// 趨勢分析最後一次計算的編號
        /// </summary>
        public long MaxSortTick = 0;

        /// <summary>
        /// Entries are keyed by RowKey. Add keeps the first match for a key, while Create lets a
        /// later Key with the same id replace an earlier one.
        /// </summary>
        public Dictionary<string, ALNOLIXObjectStockMatch> Matchs = new Dictionary<string, ALNOLIXObjectStockMatch>();

        /// <summary>
        /// 清除交易明細
        /// </summary>
        public void Clear()
        {
            // MaxSortTick is not reset, so matches added after a clear are still compared against
            // the old maximum.
            this.Matchs.Clear();
        }

        /// <summary>
        /// 加入一個交易明細
        /// </summary>
        /// <param name="match"></param>
        /// <returns>-1:早於先前的最大編號;
        /// 0:重覆；
        /// 1:不早於先前的最大編號</returns>
        public int Add(ALNOLIXObjectStockMatch match)
        {
            int result = 0;

            string RowKey = match.RowKey;
            // Starting from MaxSortTick 100, SortKey 150 returns 1 and raises the maximum to 150.
            // SortKey 120 then returns -1 and leaves it at 150. Adding either RowKey again returns
            // 0 and changes nothing.
            if (this.Matchs.ContainsKey(RowKey) == false)
            {
                this.Matchs[RowKey] = match;
                if (match.SortKey >= MaxSortTick)
                    result = 1;
                else result = -1;
                MaxSortTick = Math.Max(MaxSortTick, match.SortKey);
            }

            return result;
        }



        /// <summary>
        /// 創造實例
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXStockMatchsInfo Create(XmlNode node)
        {
            ALNOLIXStockMatchsInfo info = new ALNOLIXStockMatchsInfo();

            XmlNode node2 = node.SelectSingleNode("Data");
            // MaxSortTick is restored from the saved attribute rather than recomputed from the
            // matches read below.
            info.MaxSortTick = FenroDex.GetDataValueLong(node2, "MaxSortTick", "0");

            XmlNodeList nl = node2.SelectNodes("Key");
            for (int i = 0; i < nl.Count; i++)
            {
                string RowKey = FenroDex.GetDataValue(nl[i], "id", string.Empty);
                XmlNode node3 = nl[i].SelectSingleNode("Row");
                info.Matchs[RowKey] = ALNOLIXObjectStockMatch.Create(node3);
            }
            return info;
        }

        /// <summary>
        /// 取得此物件的Xml文件
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat(@"<Data MaxSortTick='{0}' >", this.MaxSortTick);

            foreach (var keyValue in this.Matchs)
            {
                sb.AppendFormat(@"<Key id='{0}' >", keyValue.Key);
                keyValue.Value.GetRow(sb);
                sb.AppendFormat(@"</Key>");
            }
            sb.AppendFormat(@"</Data>");
        }


    }
}

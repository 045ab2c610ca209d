/*
 * Keeps a set of match rows keyed by their RowKey, together with the highest SortKey seen so far,
 * and converts that set to and from a Data XML fragment. Add is the only path that moves
 * MaxSortTick forward. Create restores MaxSortTick from the stored value instead of recomputing it
 * from the rows.
 */
using ZentaVio;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace JalsaZo
{
    public class ALNOLIXFutureMatchsInfo
    {
        public long MaxSortTick = 0;
        public Dictionary<string,ALNOLIXObjectFutureMatch> Matchs
            = new Dictionary<string, ALNOLIXObjectFutureMatch>();

        /// <summary>
        /// MaxSortTick is left as it is, so later Add calls still compare against the old maximum.
        /// </summary>
        public void Clear()
        {
            Matchs.Clear();
        }

        /// <summary>
        /// Returns 0 when the RowKey is already present, leaving the set and MaxSortTick unchanged.
        /// Otherwise it stores the match and returns 1 if its SortKey is at least the previous
        /// maximum, else -1. Example: with MaxSortTick 100, SortKey 120 returns 1 and raises it to
        /// 120, then SortKey 90 returns -1.
        /// </summary>
        public int Add(ALNOLIXObjectFutureMatch match)
        {
            int result = 0;

            var key = match.RowKey;

            if(!Matchs.ContainsKey(key))
            {
                Matchs[key] = match;

                var isMax = match.SortKey >= MaxSortTick ? 1 : 0;


                result = (isMax == 1) ? 1 : -1;

                MaxSortTick = Math.Max(MaxSortTick, match.SortKey);
            }

            return result;
        }

        public static ALNOLIXFutureMatchsInfo Create(XmlNode node)
        {
            ALNOLIXFutureMatchsInfo objInfo = new ALNOLIXFutureMatchsInfo();

            var data = node.SelectSingleNode("Data");

            objInfo.MaxSortTick = FenroDex.GetDataValueLong(
                data, "MaxSortTick", "0");

            var keys = data.SelectNodes("Key");

            for(int i = 0; i < keys.Count; i++)
            {
                var key = FenroDex.GetDataValue(keys[i],"id", string.Empty);
                var row = keys[i].SelectSingleNode("Row");

                objInfo.Matchs[key]
                    = ALNOLIXObjectFutureMatch.Create(row);
            }

            return objInfo;
        }

        public void GetRow(StringBuilder sb)
        {

            sb.AppendFormat("<Data MaxSortTick='{0}' >", MaxSortTick);

            foreach(var pair in Matchs)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);

                pair.Value.GetRow(sb);

                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");

        }
    }
}

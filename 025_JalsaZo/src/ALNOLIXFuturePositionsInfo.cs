/*
 * Holds positions under keys issued from an increasing counter, keeps Qty as a running total, and
 * converts that state to and from a Data XML fragment. Add both stores the position and stamps its
 * InfoKey, so each added position carries the key it is stored under. DelSumQty lowers only the
 * total, and the entries stay in Positions.
 */
using ZentaVio;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace JalsaZo
{
    public class ALNOLIXFuturePositionsInfo
    {
        public int Index = 0;

        public decimal Qty = 0;

        public Dictionary<string, ALNOLIXObjectFuturePosition> 
            Positions = new Dictionary<string,ALNOLIXObjectFuturePosition>();

        /// <summary>
        /// Index is not reset, so keys after a Clear continue from the last number used.
        /// </summary>
        public void Clear()
        {
            Qty = 0;
            Positions.Clear();
        }

        /// <summary>
        /// Example: from Index 0, adding Qty 3 stores key "0" and gives Qty 3, then adding Qty 2
        /// stores key "1" and gives Qty 5.
        /// </summary>
        public void Add(ALNOLIXObjectFuturePosition position)
        {
            var key = (Index++).ToString();

            position.InfoKey = key;

            Positions[key] = position;

            Qty += position.Qty;
        }

        public void DelSumQty(ALNOLIXObjectFuturePosition position,
            decimal qty)
        {
            Qty -= qty;
        }

        /// <summary>
        /// Builds a new dictionary with the same keys and the result of Clone on each position, so
        /// adding or removing entries in it leaves Positions unchanged.
        /// </summary>
        public Dictionary<string, ALNOLIXObjectFuturePosition> ClonePositions()
        {
            var newDic = new Dictionary<string, ALNOLIXObjectFuturePosition>();

            foreach (var pair in Positions)
            {
                newDic[pair.Key] = pair.Value.Clone();
            }

            return newDic;
        }

        public static ALNOLIXFuturePositionsInfo Create(XmlNode node)
        {
            ALNOLIXFuturePositionsInfo objInfo = new ALNOLIXFuturePositionsInfo();

            var data = node.SelectSingleNode("Data");

            objInfo.Index = FenroDex.GetDataValueInt(
                data, "Index", "0");

            objInfo.Qty = FenroDex.GetDataValueDecimal(
                data, "Qty", "0");

            var keys = data.SelectNodes("Key");

            for(int i = 0;i < keys.Count; i++)
            {
                var key = FenroDex.GetDataValue(keys[i],"id", string.Empty);
                var row = keys[i].SelectSingleNode("Row");

                objInfo.Positions[key]
                    = ALNOLIXObjectFuturePosition.Create(row);
            }

            return objInfo;
        }

        public void GetRow(StringBuilder sb)
        {

            sb.AppendFormat("<Data Index='{0}' Qty='{1}' >",
                Index, Qty);

            foreach(var pair in Positions)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);

                pair.Value.GetRow(sb);

                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");

        }

    }
}

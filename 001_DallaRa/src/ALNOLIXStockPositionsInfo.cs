/*
 * Keeps positions in a dictionary keyed by a string counter, together with a running total Qty.
 * Add stamps each position with the next counter value as both InfoKey and dictionary key. Create
 * and GetRow persist Index, Qty and every position, so after a reload new keys continue past the
 * loaded ones instead of restarting at 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXStockPositionsInfo
    {
        /// <summary>
        /// The next key to issue. Clear does not reset it, so keys issued after Clear never repeat
        /// earlier ones.
        /// </summary>
        public int Index = 0;
        public decimal Qty = 0;
        public Dictionary<string, ALNOLIXObjectStockPosition> Positions = new Dictionary<string, ALNOLIXObjectStockPosition>();

        public void Clear()
        {
            Qty = 0;
            Positions.Clear();
        }

        public void Add(ALNOLIXObjectStockPosition position)
        {
            // Post-increment: with Index 0 the position gets key "0" and Index becomes 1.
            string key = (this.Index++).ToString();
            position.InfoKey = key;
            Positions[key] = position;
            Qty += position.Qty;
        }

        /// <summary>
        /// Lowers only the running total. Neither the position nor the dictionary changes here.
        /// </summary>
        public void DelSumQty(ALNOLIXObjectStockPosition position, decimal qty)
        {
            Qty -= qty;
        }

        /// <summary>
        /// Returns a new dictionary with the same keys and a Clone of each position. Changes to the
        /// copies leave the stored positions untouched.
        /// </summary>
        public Dictionary<string, ALNOLIXObjectStockPosition> ClonePositions()
        {
            Dictionary<string, ALNOLIXObjectStockPosition> newDic = new Dictionary<string, ALNOLIXObjectStockPosition>();
            foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in Positions)
            {
                newDic[pair.Key] = pair.Value.Clone();
            }
            return newDic;
        }

        public static ALNOLIXStockPositionsInfo Create(XmlNode node)
        {
            ALNOLIXStockPositionsInfo positionsInfo = new ALNOLIXStockPositionsInfo();

            XmlNode dataNode = node.SelectSingleNode("Data");
            positionsInfo.Index = FenroDex.GetDataValueInt(dataNode, "Index", "0");
            // Qty is taken as stored, not summed from the rows, so it is whatever GetRow last
            // wrote.
            positionsInfo.Qty = FenroDex.GetDataValueDecimal(dataNode, "Qty", "0");

            XmlNodeList keyNodes = dataNode.SelectNodes("Key");
            for (int i = 0; i < keyNodes.Count; i++)
            {
                string key = FenroDex.GetDataValue(keyNodes[i], "id", string.Empty);
                
                // Only the first Row under each Key is read.
                XmlNode rowNode = keyNodes[i].SelectSingleNode("Row");
                ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(rowNode);

                positionsInfo.Positions[key] = position;
            }

            return positionsInfo;
        }

        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Index='{0}' Qty='{1}' >", Index, Qty);

            foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> pair in Positions)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);

                pair.Value.GetRow(sb);

                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Data>");
        }
    }
}

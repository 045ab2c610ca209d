/*
 * Holds the detail rows of an OMS futures position, each stored under a key taken from a running
 * counter, plus a summed Qty for the whole set. Add numbers and stores a row and adds its Qty to
 * the sum, while DelSumQty lowers only the sum. ClonePositions hands out a copy of the rows.
 * Create and GetRow save and restore Index, Qty and the rows through a Data element that holds one
 * Key element, with one Row inside, per position.
 */
using ZentaVio;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// OMS 期貨 部位
    /// </summary>
    public class ALNOLIXFuturePositionsInfo
    {
        /// <summary>
        /// 加入一個 ALNOLIXObjectFuturePosition 用的流水號
        /// </summary>
        public int Index = 0;

        /// <summary>
        /// 很上層的 Sum Qty
        /// </summary>
        public decimal Qty = 0;

        // 持倉明細
        public Dictionary<string, ALNOLIXObjectFuturePosition> Positions = new Dictionary<string, ALNOLIXObjectFuturePosition>();

        #region 方法

        /// <summary>
        /// 清理 ALNOLIXFuturePositionsInfo
        /// </summary>
        public void Clear()
        {
            // Index is not reset, so keys handed out after Clear continue the old numbering. After
            // two Adds and a Clear the next key is "2", and earlier keys are not reused.
            Qty = 0;
            Positions.Clear();
        }

        /// <summary>
        /// 加入一個 ALNOLIXObjectFuturePosition
        /// </summary>
        /// <param name="position"></param>
        public void Add(ALNOLIXObjectFuturePosition position)
        {
            // The key is the counter's value before the increment. With Index at 0, the first row
            // gets key "0" and Index becomes 1.
            string key = (Index++).ToString();

            // The row carries its own key in InfoKey, which matches its key in Positions.
            position.InfoKey = key;

            Positions[key] = position;

            // Example: adding rows with Qty 2 and then 3 gives keys "0" and "1" and a Qty of 5.
            this.Qty += position.Qty;
        }

        /// <summary>
        /// 減少 PositionsInfoFutureSumInfo 的數量 for 用此筆 Order 做沖消四 同時影響兩個PositionsInfo 號子的 數量
        /// </summary>
        /// <param name="position"></param>
        /// <param name="qty"></param>
        public void DelSumQty(ALNOLIXObjectFuturePosition position, decimal qty)
        {
            // Only the sum changes. The position passed in and every entry in Positions stay as
            // they are, so afterwards Qty can differ from the total of the rows' Qty.
            this.Qty -= qty;
        }

        /// <summary>
        /// 複製持倉明細
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ALNOLIXObjectFuturePosition> ClonePositions()
        {
            // The dictionary is new and each value comes from that row's Clone, under the same key
            // as in Positions. Adding or removing entries in the result therefore leaves Positions
            // unchanged.
            Dictionary<string, ALNOLIXObjectFuturePosition> positions = new Dictionary<string, ALNOLIXObjectFuturePosition>();

            foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> info in this.Positions)
            {
                positions[info.Key] = info.Value.Clone();
            }

            return positions;
        }

        /// <summary>
        /// 從 XML 建立一個 ALNOLIXFuturePositionsInfo
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXFuturePositionsInfo Create(XmlNode node)
        {
            ALNOLIXFuturePositionsInfo info = new ALNOLIXFuturePositionsInfo();
            XmlNode subNode = node.SelectSingleNode("Data");

            // Index is restored from the file, so Adds made after a reload carry on from the saved
            // counter.
            info.Index = FenroDex.GetDataValueInt(subNode, "Index", "0");
            info.Qty = FenroDex.GetDataValueDecimal(subNode, "Qty", "0");

            XmlNodeList nodes = subNode.SelectNodes("Key");
            for (int i = 0; i < nodes.Count; i++)
            {
                // The saved id becomes the key. This method does not set InfoKey itself.
                string key = FenroDex.GetDataValue(nodes[i], "id", string.Empty);
                XmlNode nodeOne = nodes[i].SelectSingleNode("Row");
                info.Positions[key] = ALNOLIXObjectFuturePosition.Create(nodeOne);
            }

            return info;
        }

        /// <summary>
        /// 產生 XML 內容
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Index='{0}' Qty='{1}' >", Index, Qty);

            foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> info in Positions)
            {
                sb.AppendFormat("<Key id='{0}' >", info.Key);
                info.Value.GetRow(sb);
                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");
        }
        #endregion
    }
}

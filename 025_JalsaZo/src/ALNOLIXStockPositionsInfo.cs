/*
 * Keeps positions in a dictionary under string keys issued from the Index counter, with Qty as the
 * sum of their quantities. Add issues the key, stamps it into the position's InfoKey and adds to
 * Qty, while DelSumQty lowers only the total. Index and Qty are saved and restored with the rows,
 * so keys continue after a reload.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXStockPositionsInfo
	{
		public int Index = 0;
		public decimal Qty = 0;
		public Dictionary<string, ALNOLIXObjectStockPosition> Positions = new Dictionary<string, ALNOLIXObjectStockPosition>();

		/// <summary>
		/// Index is not reset, so keys issued after Clear never reuse earlier ones.
		/// </summary>
		public void Clear()
		{
			this.Qty = 0;
			this.Positions.Clear();
		}

		/// <summary>
		/// Example: with Index 5, the position gets key and InfoKey "5", and Index becomes 6.
		/// </summary>
		public void Add(ALNOLIXObjectStockPosition position)
		{
			string key = this.Index++.ToString();
			position.InfoKey = key;
			this.Positions[key] = position;
			this.Qty += position.Qty;
		}

		/// <summary>
		/// The position argument is not used here; the position's own Qty is lowered by its
		/// AddOffsetQty.
		/// </summary>
		public void DelSumQty(ALNOLIXObjectStockPosition position, decimal qty)
		{
			this.Qty -= qty;
		}

		/// <summary>
		/// Each position is cloned, so changes to the returned positions don't reach the stored
		/// ones. Index and Qty are not part of the result.
		/// </summary>
		public Dictionary<string, ALNOLIXObjectStockPosition> ClonePositions()
		{
			Dictionary<string, ALNOLIXObjectStockPosition> clone_positions = new Dictionary<string, ALNOLIXObjectStockPosition>();
			foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> kp in this.Positions)
			{
				clone_positions[kp.Key] = kp.Value.Clone();
			}
			return clone_positions;
		}

		public static ALNOLIXStockPositionsInfo Create(XmlNode node)
		{
			ALNOLIXStockPositionsInfo positionsInfo = new ALNOLIXStockPositionsInfo();
			XmlNode dataNode = node.SelectSingleNode("Data");
			positionsInfo.Index = ZentaVio.FenroDex.GetDataValueInt(dataNode, "Index", "0");
			positionsInfo.Qty = ZentaVio.FenroDex.GetDataValueDecimal(dataNode, "Qty", "0");
			XmlNodeList keyNodes = dataNode.SelectNodes("Key");
			for (int inx = 0; inx < keyNodes.Count; ++inx)
			{
				string id = ZentaVio.FenroDex.GetDataValue(keyNodes[inx], "id", string.Empty);
				XmlNode n = keyNodes[inx].SelectSingleNode("Row");
				positionsInfo.Positions[id] = ALNOLIXObjectStockPosition.Create(n);
			}
			return positionsInfo;
		}

		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.AppendFormat("<Data Index='{0}' Qty='{1}' >", this.Index, this.Qty);
			foreach (System.Collections.Generic.KeyValuePair<string, ALNOLIXObjectStockPosition> kp in this.Positions)
			{
				sb.AppendFormat("<Key id='{0}' >", kp.Key);
				kp.Value.GetRow(sb);
				sb.AppendFormat("</Key>");
			}
			sb.AppendFormat("</Data>");
		}
	}
}

/*
 * Groups offset statement rows into lists keyed by StatementRowKey and keeps Profit as the running
 * sum of their Profit values. Add keeps both in step. Create rebuilds the groups from a Data
 * element of Key elements holding Row children, taking Profit from the Data element rather than
 * re-adding the rows, and GetRow writes that same shape back.
 */
using System.Collections.Generic;
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXStockOffsetStatementsInfo
	{
		public decimal Profit = 0;
		public Dictionary<string, List<ALNOLIXObjectStockOffsetStatement>> OffsetStatements = new Dictionary<string, List<ALNOLIXObjectStockOffsetStatement>>();
		public void Clear()
		{
			this.Profit = 0;
			this.OffsetStatements.Clear();
		}

		/// <summary>
		/// Creates the list the first time a key is seen, so rows with the same StatementRowKey
		/// collect in one list in arrival order.
		/// </summary>
		public void Add(ALNOLIXObjectStockOffsetStatement offsetStatement)
		{
			string id = offsetStatement.StatementRowKey;
			if (!this.OffsetStatements.ContainsKey(id))
				this.OffsetStatements[id] = new List<ALNOLIXObjectStockOffsetStatement>();
			this.OffsetStatements[id].Add(offsetStatement);
			this.Profit += offsetStatement.Profit;
		}

		/// <summary>
		/// A Key whose id repeats replaces the earlier list, and a Key with no Row children gives
		/// an empty list. A node with no Data child fails with an exception.
		/// </summary>
		public static ALNOLIXStockOffsetStatementsInfo Create(XmlNode node)
		{
			ALNOLIXStockOffsetStatementsInfo offsetInfo = new ALNOLIXStockOffsetStatementsInfo();
			XmlNode dataNode = node.SelectSingleNode("Data");
			offsetInfo.Profit = ZentaVio.FenroDex.GetDataValueDecimal(dataNode, "Profit", "0");
			XmlNodeList keyNodes = dataNode.SelectNodes("Key");
			for (int inx = 0; inx < keyNodes.Count; ++inx)
			{
				string id = ZentaVio.FenroDex.GetDataValue(keyNodes[inx], "id", string.Empty);
				List<ALNOLIXObjectStockOffsetStatement> offsetStatementList = new List<ALNOLIXObjectStockOffsetStatement>();

				XmlNodeList nodes = keyNodes[inx].SelectNodes("Row");
				foreach (XmlNode n in nodes)
				{
					ALNOLIXObjectStockOffsetStatement offsetStatement = ALNOLIXObjectStockOffsetStatement.Create(n);
					offsetStatementList.Add(offsetStatement);
				}
				offsetInfo.OffsetStatements[id] = offsetStatementList;
			}

			return offsetInfo;
		}

		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.AppendFormat("<Data Profit='{0}' >", this.Profit);
			foreach (System.Collections.Generic.KeyValuePair<string, List<ALNOLIXObjectStockOffsetStatement>> kp in this.OffsetStatements)
			{
				sb.AppendFormat("<Key id='{0}' >", kp.Key);
				foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in kp.Value)
				{
					offsetStatement.GetRow(sb);
				}
				sb.AppendFormat("</Key>");
			}
			sb.AppendFormat("</Data>");
		}
	}
}

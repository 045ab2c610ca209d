/*
 * Keeps statements in a dictionary keyed by each statement's RowKey, reads them from a Data
 * element of Key/Row pairs, and writes that shape back. Index is read and written with the data,
 * but neither Add nor Clear changes it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXStockStatementsInfo
	{
		public int Index = 0;
		public Dictionary<string, ALNOLIXObjectStockStatement> Statements = new Dictionary<string, ALNOLIXObjectStockStatement>();

		public void Clear()
		{
			this.Statements.Clear();
		}

		/// <summary>
		/// A statement whose RowKey is already present replaces the stored one.
		/// </summary>
		public void Add(ALNOLIXObjectStockStatement statement)
		{
			string key = statement.RowKey;
			this.Statements[key] = statement;
		}

		/// <summary>
		/// Each row is built by ALNOLIXObjectStockStatement.Create with portfolio passed through.
		/// The dictionary key comes from the Key id, not from the row's RowKey.
		/// </summary>
		public static ALNOLIXStockStatementsInfo Create(ALNOLIXPortfolioStock portfolio, XmlNode node)
		{
			ALNOLIXStockStatementsInfo statements = new ALNOLIXStockStatementsInfo();
			XmlNode dataNode = node.SelectSingleNode("Data");
			statements.Index = ZentaVio.FenroDex.GetDataValueInt(dataNode, "Index", "0");
			XmlNodeList keyNodes = dataNode.SelectNodes("Key");
			for (int inx = 0; inx < keyNodes.Count; ++inx)
			{
				string id = ZentaVio.FenroDex.GetDataValue(keyNodes[inx], "id", string.Empty);
				XmlNode n = keyNodes[inx].SelectSingleNode("Row");
				statements.Statements[id] = ALNOLIXObjectStockStatement.Create(portfolio, n);
			}
			return statements;
		}

		public void GetRow(System.Text.StringBuilder sb)
		{
			sb.AppendFormat("<Data Index='{0}' >", this.Index);
			foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> kp in this.Statements)
			{
				sb.AppendFormat("<Key id='{0}' >", kp.Key);
				kp.Value.GetRow(sb, null);
				sb.AppendFormat("</Key>");
			}
			sb.AppendFormat("</Data>");
		}
	}
}

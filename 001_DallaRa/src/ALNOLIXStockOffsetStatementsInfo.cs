/*
 * Groups offset statements into lists keyed by StatementRowKey and keeps a running Profit total.
 * Add appends one statement and adds its Profit. Create rebuilds the groups from a Data element
 * with nested Key and Row elements, taking Profit from the Data attribute rather than summing the
 * rows, and GetRow writes that same layout.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXStockOffsetStatementsInfo
    {
        public decimal Profit = 0;
        public Dictionary<string, List<ALNOLIXObjectStockOffsetStatement>> OffsetStatements = new Dictionary<string, List<ALNOLIXObjectStockOffsetStatement>>();

        public void Clear()
        {
            Profit = 0;
            OffsetStatements.Clear();
        }

        /// <summary>
        /// Duplicates are allowed. A second statement with the same key is appended, and its Profit
        /// is counted again.
        /// </summary>
        public void Add(ALNOLIXObjectStockOffsetStatement offsetStatement)
        {
            string statementRowKey = offsetStatement.StatementRowKey;
            if (!OffsetStatements.ContainsKey(statementRowKey))
            {
                OffsetStatements[statementRowKey] = new List<ALNOLIXObjectStockOffsetStatement>();
            }
            OffsetStatements[statementRowKey].Add(offsetStatement);
            Profit += offsetStatement.Profit;
        }

        public static ALNOLIXStockOffsetStatementsInfo Create(XmlNode node)
        {
            ALNOLIXStockOffsetStatementsInfo offsetStatementsInfo = new ALNOLIXStockOffsetStatementsInfo();

            // node must have a Data child. Otherwise dataNode is null and the SelectNodes call
            // below throws NullReferenceException.
            XmlNode dataNode = node.SelectSingleNode("Data");
			offsetStatementsInfo.Profit = FenroDex.GetDataValueDecimal(dataNode, "Profit", "0");

            XmlNodeList keyNodes = dataNode.SelectNodes("Key");
            for (int i = 0; i < keyNodes.Count; i++)
            {
 				string key = FenroDex.GetDataValue(keyNodes[i], "id", string.Empty);

				List<ALNOLIXObjectStockOffsetStatement> statements = new List<ALNOLIXObjectStockOffsetStatement>();
                foreach (XmlNode rowNode in keyNodes[i].SelectNodes("Row"))
				{
                    ALNOLIXObjectStockOffsetStatement statement = ALNOLIXObjectStockOffsetStatement.Create(rowNode);
					statements.Add(statement);
				}

                // A repeated Key id replaces the earlier list instead of merging with it. The
                // rows' Profit values never change the total read above.
                offsetStatementsInfo.OffsetStatements[key] = statements;
            }

            return offsetStatementsInfo;
        }

        /// <summary>
        /// Writes &lt;Data Profit='...'&gt;&lt;Key id='...'&gt;&lt;Row
        /// .../&gt;...&lt;/Key&gt;&lt;/Data&gt;, the layout Create expects. Keys follow the
        /// dictionary's enumeration order.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Profit='{0}' >", Profit);

            foreach (KeyValuePair<string, List<ALNOLIXObjectStockOffsetStatement>> pair in OffsetStatements)
			{
                sb.AppendFormat("<Key id='{0}' >", pair.Key);
                foreach (ALNOLIXObjectStockOffsetStatement offsetStatement in pair.Value)
				{
					offsetStatement.GetRow(sb);
				}
                sb.AppendFormat("</Key>");
			}

            sb.AppendFormat("</Data>");
        }
    }
}

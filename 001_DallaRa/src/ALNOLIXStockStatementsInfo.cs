/*
 * Stores statements in a dictionary and persists them as a Data element holding one Key and Row
 * per statement, plus an Index attribute. Create needs the portfolio because it passes it to
 * ALNOLIXObjectStockStatement.Create for each row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public class ALNOLIXStockStatementsInfo
    {
        public int Index = 0;

 		// key:RowKey
		// value: ALNOLIXObjectStockStatement
        public Dictionary<string, ALNOLIXObjectStockStatement> Statements = new Dictionary<string, ALNOLIXObjectStockStatement>();

        /// <summary>
        /// Index keeps its value across Clear.
        /// </summary>
        public void Clear()
        {
            Statements.Clear();
        }

        /// <summary>
        /// A second statement with the same RowKey replaces the first. Index is not changed here.
        /// </summary>
        public void Add(ALNOLIXObjectStockStatement statement)
		{
            string rowKey = statement.RowKey;
            Statements[rowKey] = statement;
		}

        public static ALNOLIXStockStatementsInfo Create(ALNOLIXPortfolioStock portfolio, XmlNode node)
        {
            ALNOLIXStockStatementsInfo statementsInfo = new ALNOLIXStockStatementsInfo();

            XmlNode dataNode = node.SelectSingleNode("Data");
            statementsInfo.Index = FenroDex.GetDataValueInt(dataNode, "Index", "0");

            XmlNodeList keyNodes = dataNode.SelectNodes("Key");
            for (int i = 0; i < keyNodes.Count; i++)
            {
                // Entries loaded here are keyed by the Key id, not by the statement's RowKey. The
                // two agree only when GetRow wrote entries that Add had keyed by RowKey.
                string key = FenroDex.GetDataValue(keyNodes[i], "id", string.Empty);

                XmlNode rowNode = keyNodes[i].SelectSingleNode("Row");
                ALNOLIXObjectStockStatement statement = ALNOLIXObjectStockStatement.Create(portfolio, rowNode);
                statementsInfo.Statements[key] = statement;
            }

            return statementsInfo;
        }

        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Index='{0}' >", Index);
 

            foreach (KeyValuePair<string, ALNOLIXObjectStockStatement> pair in Statements)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);

                pair.Value.GetRow(sb, null);

                sb.AppendFormat("</Key>");
            }
            sb.AppendFormat("</Data>");
        }
        
    }
}

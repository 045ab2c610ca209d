/*
 * Holds a set of future statements keyed by row key, along with an Index value, and converts the
 * set to and from an XML fragment. Create rebuilds the set from a Data element whose Key children
 * each wrap one Row. It passes every Row, together with the owning portfolio, to
 * ALNOLIXObjectFutureStatement.Create. GetRow writes the same Data/Key/Row shape back out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace DallaRa
{
    public  class ALNOLIXFutureStatementsInfo
    {
        public int Index = 0;
        public Dictionary<string, ALNOLIXObjectFutureStatement> Statements = new Dictionary<string, ALNOLIXObjectFutureStatement>();

        /// <summary>
        /// Empties Statements only; Index keeps its current value.
        /// </summary>
        public void Clear()
        {
            Statements.Clear();
        }

        public void Add(ALNOLIXObjectFutureStatement statement)
        {
            string rowKey = statement.RowKey;

            // Keyed by the statement's RowKey, so adding a second statement with the same RowKey
            // replaces the first instead of throwing.
            Statements[rowKey] = statement;
        }

        public static ALNOLIXFutureStatementsInfo Create(ALNOLIXPortfolioFuture portfolio, XmlNode node)
        {
            ALNOLIXFutureStatementsInfo statementsInfo = new ALNOLIXFutureStatementsInfo();

            XmlNode datasNode = node.SelectSingleNode("Data");

            statementsInfo.Index = FenroDex.GetDataValueInt(datasNode, "Index", "0");

            XmlNodeList statementNodeList = datasNode.SelectNodes("Key");

            for (int i = 0; i < statementNodeList.Count; i++)
            {
                // The dictionary key comes from the Key element's id attribute, so a repeated id
                // keeps only the last Row read.
                string key = FenroDex.GetDataValue(statementNodeList[i], "id", string.Empty);
                XmlNode statementNode = statementNodeList[i].SelectSingleNode("Row");

                statementsInfo.Statements[key] = ALNOLIXObjectFutureStatement.Create(portfolio, statementNode);
            }

            return statementsInfo;
        }

        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Index='{0}' >", Index);

            foreach (KeyValuePair<string, ALNOLIXObjectFutureStatement> kvp in Statements)
            {
                sb.AppendFormat("<Key id='{0}' >", kvp.Key);
                // Passing null means each statement is written as an empty Row element with no
                // inner content.
                kvp.Value.GetRow(sb, null);
                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");
        }
    }
}

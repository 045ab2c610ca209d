/*
 * Collects the offset statements of one position, grouped by StatementRowKey, and keeps a running
 * Profit total over all of them. Add appends each statement to its group's list, creating the list
 * on first use, and adds the statement's Profit to the total. Create and GetRow move the whole set
 * to and from a Data element whose Key children each hold the Row elements of one group, in list
 * order.
 */
using ZentaVio;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DallaRa
{
    /// <summary>
    /// DJFuturePosition 沖銷明細
    /// </summary>
    public class ALNOLIXFutureOffsetStatementsInfo
    {
        // 說明: 沖銷明細 是以 Master Order對應的

        // 損益
        public decimal Profit = 0;

        // 沖銷明細
        // Key=內帳分組-多空, Value=沖銷明細
        public Dictionary<string, List<ALNOLIXObjectFutureOffsetStatement>> OffsetStatements = new Dictionary<string, List<ALNOLIXObjectFutureOffsetStatement>>();

        #region Method

        /// <summary>
        /// 清理物件
        /// </summary>
        public void Clear()
        {
            // Both the total and the groups are reset, so afterwards Profit is the sum of whatever
            // is added after this call.
            Profit = 0;
            OffsetStatements.Clear();
        }

        /// <summary>
        /// 加入一個 ALNOLIXObjectFutureOffsetStatement
        /// </summary>
        /// <param name="offsetStatement"></param>
        public void Add(ALNOLIXObjectFutureOffsetStatement offsetStatement)
        {
            string key = offsetStatement.StatementRowKey;

            // The first statement with a key creates that key's list, and later statements with
            // the same key join it. The same statement added twice is listed twice and its Profit
            // counted twice.
            if (!OffsetStatements.ContainsKey(key))
            {
                OffsetStatements[key] = new List<ALNOLIXObjectFutureOffsetStatement>();
            }
            OffsetStatements[key].Add(offsetStatement);

            // Example: statements with Profit 150 and -50 leave Profit at 100, whether or not they
            // share a key.
            Profit += offsetStatement.Profit;
        }

        /// <summary>
        /// 從 XML 建立一個 ALNOLIXFutureOffsetStatementsInfo
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXFutureOffsetStatementsInfo Create(XmlNode node)
        {
            ALNOLIXFutureOffsetStatementsInfo info = new ALNOLIXFutureOffsetStatementsInfo();

            XmlNode subNode = node.SelectSingleNode("Data");

            // The total comes from the saved attribute and is not recomputed from the loaded rows.
            info.Profit = FenroDex.GetDataValueDecimal(subNode, "Profit", "0");

            XmlNodeList nodes = subNode.SelectNodes("Key");
            for (int i = 0; i < nodes.Count; i++)
            {
                string key = FenroDex.GetDataValue(nodes[i], "id", string.Empty);

                List<ALNOLIXObjectFutureOffsetStatement> offsetStatementList = new List<ALNOLIXObjectFutureOffsetStatement>();

                // Rows are read in document order, which is the list order GetRow wrote them in. A
                // Key element with no Row gives an empty list.
                foreach (XmlNode nodeOne in nodes[i].SelectNodes("Row"))
                {
                    ALNOLIXObjectFutureOffsetStatement offsetStatement = ALNOLIXObjectFutureOffsetStatement.Create(nodeOne);

                    offsetStatementList.Add(offsetStatement);
                }
                // A repeated id replaces the earlier list instead of merging with it.
                info.OffsetStatements[key] = offsetStatementList;
            }

            return info;
        }

        /// <summary>
        /// 產生 XML
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Profit='{0}' >", Profit);

            foreach (KeyValuePair<string, List<ALNOLIXObjectFutureOffsetStatement>> info in OffsetStatements)
            {
                sb.AppendFormat("<Key id='{0}' >", info.Key);

                foreach (ALNOLIXObjectFutureOffsetStatement statement in info.Value)
                {
                    statement.GetRow(sb);
                }

                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");
        }
        #endregion
    }
}

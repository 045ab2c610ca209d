/*
 * Keeps futures trade statements keyed by row key, together with an integer Index, and moves both
 * to and from XML. Create reads a Data element whose Key children each carry an id attribute and
 * one Row, and it passes each Row to the statement's own Create. GetRow writes the same shape
 * back, so its output is the input Create expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
    /// <summary>
    /// 期貨歷史交易明細
    /// </summary>
    public class ALNOLIXFutureStatementsInfo
    {

        /// <summary>
        /// 成交進度
        /// </summary>
        public int Index = 0;

        /// <summary>
        /// 交易明細，以明細編號為索引
        /// </summary>
        public Dictionary<string, ALNOLIXObjectFutureStatement> Statements = new Dictionary<string, ALNOLIXObjectFutureStatement>();


        /// <summary>
        /// 清除交易明細
        /// </summary>
        public void Clear()
        {
            // Only the statements are removed; Index keeps its value.
            this.Statements.Clear();
        }

        /// <summary>
        /// 加入一個交易明細
        /// </summary>
        /// <param name="statement"></param>
        public void Add(ALNOLIXObjectFutureStatement statement)
        {
            string RowKey = statement.RowKey;
            // A statement whose RowKey is already present replaces the earlier one, so the last
            // one added wins. A null statement throws NullReferenceException when its RowKey is
            // read.
            this.Statements[RowKey] = statement;
        }

        /// <summary>
        /// 創造實例
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ALNOLIXFutureStatementsInfo Create(ALNOLIXPortfolioFuture portfolio, XmlNode node)
        {
            ALNOLIXFutureStatementsInfo info = new ALNOLIXFutureStatementsInfo();

            XmlNode node2 = node.SelectSingleNode("Data");
            info.Index = FenroDex.GetDataValueInt(node2, "Index", "0");

            // The Data child must exist: if it is missing, node2 is null and this call throws
            // NullReferenceException.
            XmlNodeList nl = node2.SelectNodes("Key");
            for (int i = 0; i < nl.Count; i++)
            {
                // The dictionary key comes from the Key element's id, not from the RowKey inside
                // the Row, and a repeated id overwrites the earlier entry.
                string RowKey = FenroDex.GetDataValue(nl[i], "id", string.Empty);
                XmlNode node3 = nl[i].SelectSingleNode("Row");
                info.Statements[RowKey] = ALNOLIXObjectFutureStatement.Create(portfolio,node3);
            }
            return info;
        }

        /// <summary>
        /// 取得此物件的Xml文件
        /// </summary>
        /// <param name="sb"></param>
        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat(@"<Data Index='{0}' >", this.Index);

            foreach (var keyValue in this.Statements)
            {
                sb.AppendFormat(@"<Key id='{0}' >", keyValue.Key);
                // Passing null writes each statement's Row with no nested content.
                keyValue.Value.GetRow(sb, null);
                sb.AppendFormat(@"</Key>");
            }
            sb.AppendFormat(@"</Data>");
        }


    }
}

/*
 * Accumulates offset statements grouped by StatementRowKey and writes or reads that state as a
 * Data XML fragment. Profit is kept as the running sum of the Profit of every added statement, and
 * Add and Clear keep it in step with the lists. Create instead takes Profit from the stored value
 * rather than summing the rows it loads, so the two agree only if the stored data did.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

using ZentaVio;

/*
     成交统计

 */
namespace JalsaZo
{
    public class ALNOLIXFutureOffsetStatementsInfo
    {
        public decimal Profit = 0;
        public Dictionary<string, List<ALNOLIXObjectFutureOffsetStatement>>
            OffsetStatements = new Dictionary<string, List<ALNOLIXObjectFutureOffsetStatement>>();
        
        public void Clear()
        {
            Profit = 0;

            OffsetStatements.Clear();
        }

        /// <summary>
        /// A key's list is created on first use, and repeated statements are appended rather than
        /// replaced. Example: adding statements with Profit 5 and -2 under the same key gives one
        /// list of two and raises Profit by 3.
        /// </summary>
        public void Add(ALNOLIXObjectFutureOffsetStatement offsetStatement)
        {
            var key = offsetStatement.StatementRowKey;

            if (!OffsetStatements.ContainsKey(key))
            {
                OffsetStatements[key]
                    = new List<ALNOLIXObjectFutureOffsetStatement>();
            }

            OffsetStatements[key].Add(offsetStatement);

            Profit += offsetStatement.Profit;
        }

        public static ALNOLIXFutureOffsetStatementsInfo Create(XmlNode node)
        {
            ALNOLIXFutureOffsetStatementsInfo objInfo
                = new ALNOLIXFutureOffsetStatementsInfo();

            var data = node.SelectSingleNode("Data");

            objInfo.Profit = FenroDex.GetDataValueDecimal(
                data, "Profit", "0");

            var rows = data.SelectNodes("Key");

            for (int i = 0; i < rows.Count; i++)
            {
                var key = FenroDex.GetDataValue(rows[i], "id", string.Empty);

                var offsetStatements = new List<ALNOLIXObjectFutureOffsetStatement>();

                var rowsNodes = rows[i].SelectNodes("Row");

                foreach (XmlNode r in rowsNodes)
                {
                    ALNOLIXObjectFutureOffsetStatement objRow
                        = ALNOLIXObjectFutureOffsetStatement.Create(r);

                    offsetStatements.Add(objRow);
                }

                // Assigning through the indexer means that when an id repeats in the XML, only the
                // rows of the last such Key are kept.
                objInfo.OffsetStatements[key] = offsetStatements;
            }

            return objInfo;
        }

        public void GetRow(StringBuilder sb)
        {
            sb.AppendFormat("<Data Profit='{0}' >", Profit);

            foreach (var pair in OffsetStatements)
            {
                sb.AppendFormat("<Key id='{0}' >", pair.Key);

                foreach (var offsetStatement in pair.Value)
                {
                    offsetStatement.GetRow(sb);
                }

                sb.AppendFormat("</Key>");
            }

            sb.AppendFormat("</Data>");

        }
    }
}

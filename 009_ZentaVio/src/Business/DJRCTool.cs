/*
 * Describes one tradable symbol with its identifiers, name, currency, lot size and previous close,
 * plus two open-ended tables of extra values, and can copy itself.
 */
using System.Collections;
using System.Xml.Serialization;

namespace ZentaVio.Business
{
    /// <summary>
    /// rt信息
    /// </summary>
    public class DJRCTool
    {

        public string XQSymbol = string.Empty;
        public string TradeSymbol = string.Empty;
        public string ExchId = string.Empty;
        public string ExchCode = string.Empty;
        public string Name = string.Empty;
        public string Currency = string.Empty;
        public string LotSize = string.Empty;
        public string PreClose = string.Empty;
        // rt data
        public Hashtable Datas = new Hashtable();
        // tq data
        public Hashtable Data1s = new Hashtable();

        /// <summary>
        /// Copies the string fields and builds new Hashtables with the same keys and values, so
        /// adding or removing keys in the copy leaves the original untouched, while reference-type
        /// values are shared by both objects.
        /// </summary>
        public DJRCTool Clone()
        {
            DJRCTool tool = new DJRCTool();
            tool.XQSymbol = this.XQSymbol;
            tool.TradeSymbol = this.TradeSymbol;
            tool.ExchId = this.ExchId;
            tool.ExchCode = this.ExchCode;
            tool.Name = this.Name;
            tool.Currency = this.Currency;
            tool.LotSize = this.LotSize;
            tool.PreClose = this.PreClose;
            foreach (DictionaryEntry kvp in this.Datas)
            {
                tool.Datas[kvp.Key] = kvp.Value;
            }
            foreach (DictionaryEntry kvp in this.Data1s)
            {
                tool.Data1s[kvp.Key] = kvp.Value;
            }
            return tool;
        }
    }
}

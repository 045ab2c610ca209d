/*
 * Loads the exchange codes from the embedded Exchange.xml once, into the shared Global instance,
 * and uses them to check whether a symbol ID ends in a known exchange suffix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Reflection;

namespace XQScriptParser.Object
{
    /// <summary>
    /// 負責交易所類別名稱解析的類別
    /// </summary>
    public class ExchangeParser
    {
        /// <summary>
        /// 交易所類別名稱集合
        /// </summary>
        private List<string> m_listExchangeType;

        /// <summary>
        /// 建構式
        /// </summary>
        public ExchangeParser()
        {
            m_listExchangeType = new List<string>();
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();

                string xml;
                string fileName = "XQScriptParser.Config.Exchange.xml";
                using (StreamReader stream = new StreamReader(asm.GetManifestResourceStream(fileName), Encoding.Default))
                {
                    xml = stream.ReadToEnd();
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);

                XmlElement root = xmlDoc.SelectSingleNode("/Exchange") as XmlElement;

                XmlNodeList nodeList = root.SelectNodes("Type");
                foreach (XmlElement xe in nodeList)
                {
                    string tempString = xe.GetAttribute("Code");
                    // Duplicates are dropped with a case-sensitive check; lookups ignore case
                    // anyway.
                    if (!m_listExchangeType.Contains(tempString))
                    {
                        m_listExchangeType.Add(tempString);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Parse Exchange.xml with exception", ex);
            }
        }

        /// <summary>
        /// Takes the text after the last dot and compares it, ignoring case, with every loaded
        /// code. For example, "ABC.XY" is legal only if a code such as XY or xy was loaded; "ABC"
        /// has no dot and gives false, and a null ID throws.
        /// </summary>
        public static bool IsLegalSymbolID(string strSymbolID)
        {
            int dotIndex = strSymbolID.LastIndexOf(".");
            if (dotIndex < 0)
            {
                return false;
            }
            else
            {
                return Global.m_listExchangeType.Any(x=>string.Compare(strSymbolID.Substring(dotIndex + 1), x, true) == 0);
            }
        }

        /// <summary>
        /// Built on first use of the class; IsLegalSymbolID reads it, so a load failure appears on
        /// the first call.
        /// </summary>
        public static ExchangeParser Global = new ExchangeParser();
    }
}

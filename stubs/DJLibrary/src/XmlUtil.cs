// Stands in for DJLibrary.Utility.XmlUtil of the maker's utility library (not served).
using System.Xml;

namespace DJLibrary.Utility
{
    public static class XmlUtil
    {
        /// <summary>Text of the first node the XPath selects, or an empty string when none does.</summary>
        public static string GetNodeValue_String(XmlNode doc, string xpath)
        {
            XmlNode node = doc?.SelectSingleNode(xpath);
            return node == null ? string.Empty : node.InnerText;
        }

        /// <summary>Escapes the five XML special characters (&amp; first).</summary>
        public static string XmlEncode(string text)
        {
            return text.Replace("&", "&amp;").Replace(">", "&gt;").Replace("<", "&lt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }
    }
}

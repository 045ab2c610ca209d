/*
 * Static helpers that read text from XML nodes by XPath or attribute name, returning "" when the
 * node or attribute is missing. The int variants either throw on bad text or fall back to a
 * default. It also escapes text for XML and checks whether a file parses.
 */
using System;
using System.Xml;

namespace DAQEngineComm.Util
{
    public class XmlUtil
    {
        public static string GetNodeValue_String(XmlNode doc, string strPattern)
        {
            // strPattern is an XPath expression relative to doc, and only the first match is used.
            XmlNode node = doc.SelectSingleNode(strPattern);
            if (node == null)
            {
                return "";
            }
            if (node.ChildNodes.Count != 0)
            {
                // Only the first child counts. For <A> 5 </A> the result is "5". For <A><B/>x</A>
                // the first child is an element whose Value is null, so the result is "".
                return (node.ChildNodes[0].Value ?? "").Trim();
            }
            return "";
        }
        public static string GetNodeValue_String(XmlNode doc, string strPattern, XmlNamespaceManager nsMgr)
        {
            XmlNode node = doc.SelectSingleNode(strPattern, nsMgr);
            if (node == null)
            {
                return "";
            }
            if (node.ChildNodes.Count != 0)
            {
                return (node.ChildNodes[0].Value ?? "").Trim();
            }
            return "";
        }
        /// <summary>
        /// An absent or empty node gives 0, but non-numeric text throws from int.Parse.
        /// </summary>
        public static int GetNodeValue_Int(XmlNode doc, string strPattern)
        {
            string s = GetNodeValue_String(doc, strPattern);
            if (s == "")
            {
                return 0;
            }
            return int.Parse(s);
        }
        /// <summary>
        /// Falls back to the default on a missing node, empty text or unparsable text. For example,
        /// "abc" or "99999999999" with a default of 7 returns 7.
        /// </summary>
        public static int GetNodeValue_Int(XmlNode doc, string strPattern, int nDefault)
        {
            string s = GetNodeValue_String(doc, strPattern);
            if (s == "")
            {
                return nDefault;
            }
            try
            {
                return int.Parse(s);
            }
            catch
            {
                return nDefault;
            }
        }
        public static int GetNodeValue_Int(XmlNode doc, string strPattern, XmlNamespaceManager nsMgr)
        {
            string s = GetNodeValue_String(doc, strPattern, nsMgr);
            if (s == "")
            {
                return 0;
            }
            return int.Parse(s);
        }
        public static int GetNodeValue_Int(XmlNode doc, string strPattern, int nDefault, XmlNamespaceManager nsMgr)
        {
            string s = GetNodeValue_String(doc, strPattern, nsMgr);
            if (s == "")
            {
                return nDefault;
            }
            try
            {
                return int.Parse(s);
            }
            catch
            {
                return nDefault;
            }
        }

        public static string GetAttr_String(XmlNode node, string strAttr)
        {
            // No XPath here: the attribute is looked up on the node itself by name.
            XmlAttribute attr = node.Attributes[strAttr];
            if (attr == null)
            {
                return "";
            }
            // The attribute text is trimmed, so " 12 " reads as "12".
            return attr.InnerText.Trim();
        }

        public static int GetAttr_Int(XmlNode node, string strAttr)
        {
            string s = GetAttr_String(node, strAttr);
            if (s == "")
            {
                return 0;
            }
            return int.Parse(s);
        }

        public static int GetAttr_Int(XmlNode node, string strAttr, int nDefault)
        {
            string s = GetAttr_String(node, strAttr);
            if (s == "")
            {
                return nDefault;
            }
            try
            {
                return int.Parse(s);
            }
            catch
            {
                return nDefault;
            }
        }

        public static string XmlEncode(string str)
        {
            // & must be replaced first. Otherwise the & in entities added below would be escaped
            // again, turning < into &amp;lt;.
            str = str.Replace("&", "&amp;");
            // After the & step the order no longer matters, because none of these replacements
            // output >, <, " or '. For example, "a<b" becomes "a&lt;b".
            str = str.Replace(">", "&gt;");
            str = str.Replace("<", "&lt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&apos;");
            return str;
        }
        public static bool IsValidXmlFile(string strFileName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // Load parses the whole file. A missing file or malformed XML throws and returns
                // false. No external resources are resolved.
                doc.Load(strFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

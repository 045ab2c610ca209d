/*
 * Loads the embedded ExceptionSID.xml once into a table from name to category, then answers
 * whether an ExceptionSID is declared and which category it has. The shared Global instance is
 * built when the class is first used, so a missing resource or malformed XML shows up then, as an
 * exception that wraps the underlying error.
 */
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml;

namespace XQScriptParser.Object
{
    /// <summary>
    /// ExceptionSID Parser
    /// 解析處理 Config/ExceptionSID 設定
    /// </summary>
    internal class ExceptionSIDParser
    {
        /// <summary>
        /// Private member, storing exceptionSID
        /// </summary>
        private Dictionary<string, string> m_dictExceptionSID;

        /// <summary>
        /// ExceptionSID parser constructor
        /// </summary>
        public ExceptionSIDParser()
        {
            m_dictExceptionSID = new Dictionary<string, string>();
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string xml;
                string fileName = "XQScriptParser.Config.ExceptionSID.xml";
                using (StreamReader stream = new StreamReader(asm.GetManifestResourceStream(fileName), Encoding.Default))
                {
                    xml = stream.ReadToEnd();
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                XmlElement root = xmlDoc.SelectSingleNode("/ExceptionSIDSec") as XmlElement;
                XmlNodeList nodeList = root.SelectNodes("ExceptionSID");
                foreach (XmlElement xe in nodeList)
                {
                    string tempString = xe.GetAttribute("name");
                    // Categories are stored upper-cased, which lets IsDefined and GetAttr match
                    // them by upper-casing their argument; names keep their case.
                    string exSid = xe.GetAttribute("attr").ToUpper();
                    // When a name repeats with the same case, the first entry wins.
                    if (!m_dictExceptionSID.ContainsKey(tempString))
                    {
                        m_dictExceptionSID.Add(tempString, exSid);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Parse ExceptionSID.xml with exception", ex);
            }
        }

        /// <summary>
        /// check ExceptionSID is defined in ExceptionSID Config file
        /// 檢查宣告的 ExceptionSID 是否有定義過
        /// </summary>
        public bool IsDefined(string s)
        {
            // True when s is a stored name with exactly this case, or when s upper-cased equals
            // any stored category.
            if (m_dictExceptionSID.ContainsKey(s) || m_dictExceptionSID.ContainsValue(s.ToUpper()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the attribute of specified ExceptionSID
        /// 取得指定 ExceptionSID 的分類
        /// </summary>
        public string GetAttr(string s)
        {
            // A string that already is a category comes back upper-cased; otherwise the
            // upper-cased string is tried as a name key, and an empty string means no match.
            if (m_dictExceptionSID.ContainsValue(s.ToUpper()))
            {
                return s.ToUpper();
            }
            else if (m_dictExceptionSID.TryGetValue(s.ToUpper(), out s))
            {
                return s;
            }
            return "";
        }

        /// <summary>
        /// static ExceptionSIDParser Member
        /// </summary>
        public static ExceptionSIDParser Global = new ExceptionSIDParser();
    }
}

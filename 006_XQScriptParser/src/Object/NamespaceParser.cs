/*
 * Reads the embedded Namespace.xml once into a list of collection names held by the shared Global
 * instance, then answers case-insensitive membership queries against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml;

namespace XQScriptParser.Object
{
    /// <summary>
    /// 負責 Collection 的解析
    /// </summary>
    internal class NamespaceParser
    {
        /// <summary>
        /// Collection 的集合
        /// </summary>
        private List<string> m_listNamespace;

        /// <summary>
        /// 建構式
        /// </summary>
        public NamespaceParser()
        {
            m_listNamespace = new List<string>();
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string xml;
                string fileName = "XQScriptParser.Config.Namespace.xml";

                using (StreamReader stream = new StreamReader(asm.GetManifestResourceStream(fileName), Encoding.Default))
                {
                    xml = stream.ReadToEnd();
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);

                XmlElement root = xmlDoc.SelectSingleNode("/NamespaceSec") as XmlElement;

                // Each Namespace element under the NamespaceSec root contributes its name
                // attribute; a missing root leaves root null, the call throws, and the catch below
                // wraps it.
                XmlNodeList nodeList = root.SelectNodes("Namespace");
                foreach (XmlElement xe in nodeList)
                {
                    string tempString = xe.GetAttribute("name");
                    // Exact-case duplicates are skipped, but names that differ only in case are
                    // both kept; IsDefined treats them alike.
                    if (!m_listNamespace.Contains(tempString))
                    {
                        m_listNamespace.Add(tempString);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Parse Namespace.xml with exception", ex);
            }
        }

        /// <summary>
        /// Ignores case, so "Abc" matches a stored "ABC".
        /// </summary>
        public bool IsDefined(string strName)
        {
            return m_listNamespace.Contains(strName, StringComparer.OrdinalIgnoreCase);
        }

        public static NamespaceParser Global = new NamespaceParser();
    }
}

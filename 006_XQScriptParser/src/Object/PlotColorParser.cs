/*
 * Holds two small case-insensitive lookup tables for the script parser. One maps plot color names,
 * read once from the embedded PlotColor.xml, to integers. The other is the fixed set of attribute
 * names the parser recognizes. Each table is reached through its static Global instance.
 */
using System.Collections.Generic;
using System;

using System.Xml;
using System.Reflection;


using XQScriptParser.Node;


namespace XQScriptParser.Object
{
    internal class PlotColorParser
    {
        private Dictionary<string, int> m_mapPlotColor;
        
        public static PlotColorParser Global = new PlotColorParser();

        public PlotColorParser()
        {
            m_mapPlotColor = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string strConfig;
                // Decoded with the platform default encoding unless a byte order mark says
                // otherwise.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(asm.GetManifestResourceStream("XQScriptParser.Config.PlotColor.xml"), System.Text.Encoding.Default))
                {
                    strConfig = sr.ReadToEnd();
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strConfig);
                XmlElement root = doc.SelectSingleNode("/PlotColorSec") as XmlElement;
                foreach (XmlElement ePlotColor in root.SelectNodes("PlotColor"))
                {
                    string strName = ePlotColor.GetAttribute("name");
                    // Values are hex without a prefix, so "FF0000" parses to 16711680; a value
                    // written as "0xFF" throws and aborts the whole load.
                    int nValue = int.Parse(ePlotColor.GetAttribute("value"), System.Globalization.NumberStyles.HexNumber);
                    // On duplicate names, compared ignoring case, the first entry wins.
                    if (!m_mapPlotColor.ContainsKey(strName))
                    {
                        m_mapPlotColor.Add(strName, nValue);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Parse PlotColor.xml with exception",ex);
            }
        }



        /// <summary>
        /// Unknown names give 0, the same result as a color configured as 000000.
        /// </summary>
        public int GetColor(string strToken)
        {
            if (m_mapPlotColor.ContainsKey(strToken))
            {
                return m_mapPlotColor[strToken];
            }
            return 0;
        }

    }

    /// <summary>
    /// Recognized attribute names, matched ignoring case under the current culture.
    /// </summary>
    internal class Attribute : Dictionary<string, bool>
    {
        public static Attribute Global = new Attribute();

        public Attribute():base(StringComparer.CurrentCultureIgnoreCase)
        {
            Add("LegacyColorValue", true);
            Add("IntrabarOrderGeneration", true);
        }

        /// <summary>
        /// Only key presence matters here; the stored bool is not consulted.
        /// </summary>
        public bool IsDefined(string strText)
        {
            return ContainsKey(strText);
        }

    }
}

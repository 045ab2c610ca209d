/*
 * Loads history field definitions from the HistField.xml resource into a private map keyed by
 * HistFieldType, for lookups of the whole entry, its display name or its IDS text.
 * HistFieldMgr.Init builds an ExcelHistFieldInfo from each /FieldSec/Field element and must run
 * first; until then every lookup misses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DAQEngineComm.Util;

namespace DAQEngineComm.Data
{
    public class ExcelHistFieldInfo
    {
        public HistFieldType FieldEnum;
        public string IDS = "";
        public string Name = "";
        public ExcelHistFieldInfo( XmlNode node )
        {
            try
            {
                Name = XmlUtil.GetAttr_String(node, "Name");
                IDS = XmlUtil.GetAttr_String(node, "IDS");

                HistFieldType field;
                // Only a successful parse sets FieldEnum; otherwise it stays at the enum's zero
                // value, so unrecognised IDS entries land on that one key in the map.
                if (Enum.TryParse<HistFieldType>(IDS, out field) == true)
                {
                    FieldEnum = field;
                }
            }
            catch (Exception ex)
            {
                // Name and IDS keep whatever was read before the exception, and the object still
                // goes back to Init.
                GlobalData.LogException(ex, "");
                return;
            }
         
        }
    }


    public class HistFieldMgr
    {
        public static HistFieldMgr instance = new HistFieldMgr();

        private Dictionary<HistFieldType, ExcelHistFieldInfo> HistFieldMap = new Dictionary<HistFieldType, ExcelHistFieldInfo>();
        
        public bool Init()
        {
            bool bResult = false;
            try
            {
                // Existence check only: an empty or missing resource returns false before any
                // parsing.
                string sFile = GlobalData.GetResourceTextFile("HistField.xml");
                if (string.IsNullOrEmpty(sFile))
                    return bResult;

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GlobalData.GetResourceStream("HistField.xml"));

                var nodes = doc.SelectNodes("/FieldSec/Field");
                foreach(XmlNode node in nodes)
                {
                    ExcelHistFieldInfo info = new ExcelHistFieldInfo(node);
                    // Duplicate keys overwrite, so the last element with a given type wins.
                    HistFieldMap[info.FieldEnum] = info;
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
                return bResult;
            }
       
            return bResult;
        }

        /// <summary>
        /// Returns null for a type with no entry, unlike the string getters, which return "".
        /// </summary>
        public ExcelHistFieldInfo GetHistFieldInfo(HistFieldType eFieldID)
        {
            ExcelHistFieldInfo value = null;
            HistFieldMap.TryGetValue(eFieldID, out value);
            return value;
        }

        public string GetFieldName(HistFieldType eFieldID)
        {
            ExcelHistFieldInfo value;
            if (HistFieldMap.TryGetValue(eFieldID, out value))
            {
                return value.Name;
            }
            return "";
        }

        public string GetFieldExcelID(HistFieldType eFieldID)
        {
            ExcelHistFieldInfo value;
            if (HistFieldMap.TryGetValue(eFieldID, out value))
            {
                return value.IDS;
            }
            return "";
        }
    }
}

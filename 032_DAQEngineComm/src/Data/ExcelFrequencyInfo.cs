/*
 * Reads frequency field definitions from the FrequencyType.xml resource into a shared map keyed by
 * FrequencyType, then answers name, Excel name and default-value lookups from that map.
 * FrequencyFieldMgr.Init builds an ExcelFrequencyInfo from each /FrequencySec/Field element, whose
 * constructor copies the element's attributes. Init must succeed before the getters are of use,
 * since on an empty map they return "" or 0.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DAQEngineComm.Util;

namespace DAQEngineComm.Data
{
    public class ExcelFrequencyInfo
    {
        public readonly FrequencyType Type;
        public readonly string Name;       
        public string ExcelName ;
        public readonly string Id;
        public readonly int DefaultValue;

        public ExcelFrequencyInfo(XmlNode node)
        {
            
            try
            {
               Id = XmlUtil.GetAttr_String(node, "Id");
               // The parse result is not checked, so an IDS that is not a FrequencyType name
               // leaves Type at the enum's zero value, and all such entries share that one map
               // key.
               Enum.TryParse<FrequencyType>(XmlUtil.GetAttr_String(node, "IDS"), out Type);
               Name = XmlUtil.GetAttr_String(node, "Name");
               ExcelName = XmlUtil.GetAttr_String(node, "ExcelName");
               // 20 is the fallback handed to GetAttr_Int for this attribute.
               DefaultValue = XmlUtil.GetAttr_Int(node, "DefaultValue",20);
            }
            catch (Exception ex)
            {
                // An exception leaves the remaining fields at their defaults, yet the object is
                // still built and Init still stores it.
                GlobalData.LogException(ex, "");
                return;
            }
          }
    }

    public class FrequencyFieldMgr
    {
        public static FrequencyFieldMgr instance = new FrequencyFieldMgr();

        public Dictionary<FrequencyType, ExcelFrequencyInfo> FieldMap = new Dictionary<FrequencyType, ExcelFrequencyInfo>();

        public bool Init()
        {
            bool bResult = false;
            try
            {

                // The text is fetched only to test that the resource exists and is non-empty; the
                // XML itself is parsed from the stream below.
                string sFile = GlobalData.GetResourceTextFile("FrequencyType.xml");
                if (string.IsNullOrEmpty(sFile))
                    return bResult;

                XmlDocument doc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(GlobalData.GetResourceStream("FrequencyType.xml"));

                var nodes = doc.SelectNodes("/FrequencySec/Field");
                foreach (XmlNode node in nodes)
                {
                    ExcelFrequencyInfo info = new ExcelFrequencyInfo(node);
                    // Indexer assignment, so a later element with the same type replaces an
                    // earlier one instead of throwing.
                    FieldMap[info.Type] = info;
                }
                // Also true when the file holds no Field elements, which leaves the map empty.
                bResult = true;
            }
            catch (Exception ex)
            {
                // Entries added before the failure stay in the map.
                GlobalData.LogException(ex, "");
                return bResult;
            }

            return bResult;
        }

        public string GetFieldName(FrequencyType eFieldType)
        {
            ExcelFrequencyInfo value;
            if (FieldMap.TryGetValue(eFieldType, out value))
            {
                return value.Name;
            }
            return "";
        }

        public string GetFieldExcelName(FrequencyType eFieldType)
        {
            ExcelFrequencyInfo value;
            if (FieldMap.TryGetValue(eFieldType, out value))
            {
                return value.ExcelName;
            }
            return "";
        }

        public int GetFieldValue(FrequencyType eFieldType)
        {
            ExcelFrequencyInfo value;
            if (FieldMap.TryGetValue(eFieldType, out value))
            {
                return value.DefaultValue;
            }
            return 0;
        }
    }
}

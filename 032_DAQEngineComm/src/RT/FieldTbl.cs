/*
 * Loads field definitions from the text resource "item.xml" into a map keyed by field ID, and
 * answers type, name, description and size lookups by ID. Init must succeed before the getters
 * return data. Until then, and after a failed load, every lookup returns its "not found" value:
 * FieldType.NONE, "" or -1. The XML is read as a root "Item" element with "Field" children, each
 * carrying ID, Size, Type, Name and Desc attributes.
 */
using DAQEngineComm.Util;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DAQEngineComm.RT
{
    /// <summary>
    /// One row of the field table, filled from the attributes of one Field element.
    /// </summary>
    public class FieldItem
    {
        public int nID;
        public int nSize;
        public int nType;
        public string sName;
        public string sDesc;
    }
    public class FieldTbl
    {
        /// <summary>
        /// Field ID to definition. It is filled only by Init and read by the getters.
        /// </summary>
        private Dictionary<int, FieldItem> m_mapFieldTbl2FieldItem = new Dictionary<int, FieldItem>();
        public bool Init()
        {
            bool bOK = false;
            // A missing or empty resource fails at once, before any parsing.
            string sFileData = GlobalData.GetResourceTextFile("item.xml");
            if(string.IsNullOrEmpty(sFileData))
            {
                return bOK;
            }
            try
            {
                XDocument document = XDocument.Parse(sFileData);
                // A missing "Item" root makes this a null dereference, which the outer catch logs.
                foreach (XElement item in document.Element("Item").Elements("Field"))
                {
                    FieldItem p = new FieldItem();
                    try
                    {
                        // Int32.Parse throws on a missing attribute (null) as well as on
                        // non-numeric text, so ID, Size and Type are all required. Name and Desc
                        // may be absent and stay null.
                        p.nID = Int32.Parse(item.Attribute("ID")?.Value);
                        p.nSize = Int32.Parse(item.Attribute("Size")?.Value);
                        p.nType = Int32.Parse(item.Attribute("Type")?.Value);
                        p.sName = item.Attribute("Name")?.Value;
                        p.sDesc = item.Attribute("Desc")?.Value;
                    }
                    catch (Exception)
                    {
                        // One bad Field discards the whole table, including rows already loaded,
                        // and Init reports failure.
                        m_mapFieldTbl2FieldItem.Clear();
                        if (p != null)
                        {
                            p = null;
                        }
                        return bOK;
                    }
                    // A repeated ID keeps the last definition read.
                    if (m_mapFieldTbl2FieldItem.ContainsKey(p.nID))
                    {
                        m_mapFieldTbl2FieldItem[p.nID] = p;
                    }
                    else
                    {
                        m_mapFieldTbl2FieldItem.Add(p.nID, p);
                    }
                    // Success needs at least one parsed Field, so a root with no Field children
                    // returns false.
                    bOK = true;
                }
            }
            catch(Exception ex)
            {
                // The error is logged and bOK is returned as it stood when the exception was
                // thrown.
                GlobalData.LogError("Init FieldTbl {0} {1}", ex.Message, ex.StackTrace);
            }
            return bOK;
        }

        public FieldType GetFieldType(RTField eField)
        {
            return GetFieldType((int)eField);
        }

        public FieldType GetFieldType(int nFieldID)
        {
            if (m_mapFieldTbl2FieldItem.ContainsKey(nFieldID))
            {
                // The stored number is cast to FieldType without a range check.
                return (FieldType)(m_mapFieldTbl2FieldItem[nFieldID]).nType;
            }
            return FieldType.NONE;
        }

        public string GetFieldName(int nFieldID)
        {
            if (m_mapFieldTbl2FieldItem.ContainsKey(nFieldID))
            {
                return (m_mapFieldTbl2FieldItem[nFieldID]).sName;
            }
            return "";
        }
        public string GetFieldDesc(int nFieldID)
        {
            if (m_mapFieldTbl2FieldItem.ContainsKey(nFieldID))
            {
                return (m_mapFieldTbl2FieldItem[nFieldID]).sDesc;
            }
            return "";
        }
        public int GetFieldSize(int nFieldID)
        {
            if (m_mapFieldTbl2FieldItem.ContainsKey(nFieldID))
            {
                return (m_mapFieldTbl2FieldItem[nFieldID]).nSize;
            }
            return -1;
        }
    }
}

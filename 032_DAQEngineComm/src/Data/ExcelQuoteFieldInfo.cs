using System;
using System.Collections.Generic;
using System.Xml;
using DAQEngineComm.Util;

namespace DAQEngineComm.Data
{
    /// <summary>
    /// One quote field the spreadsheet can ask for, read from QuoteField.xml: ID is the RTField
    /// code, ExcelName the field name written into formulas. An XS field is addressed by RealID.
    /// </summary>
    public class ExcelQuoteFieldInfo
    {
        public readonly int ID;
        public readonly string Name;
        public readonly string ExcelName;
        public readonly string RealID;
        public readonly bool IsXSField;
        public readonly bool IsSupportExcel;

        /// <summary>
        /// Read errors are logged and swallowed, so a bad Field node still yields an object.
        /// Members not read before the error keep their defaults (0, null, false).
        /// </summary>
        public ExcelQuoteFieldInfo(XmlNode node)
        {
            try
            {
                ID = XmlUtil.GetAttr_Int(node, "ID", -1);
                Name = XmlUtil.GetAttr_String(node, "Name");
                ExcelName = XmlUtil.GetAttr_String(node, "ExcelName");
                RealID = XmlUtil.GetAttr_String(node, "RealID");
                IsXSField = XmlUtil.GetAttr_Int(node, "XS", 0) == 1;
                IsSupportExcel = XmlUtil.GetAttr_Int(node, "Excel", 1) == 1;
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>The ID the spreadsheet forms hand back for this field.</summary>
        public string FieldID
        {
            // XS and plain fields share one key space: RealID "12" and ID 12 both give "12", and
            // in Init the later one replaces the earlier.
            get { return IsXSField ? RealID : ID.ToString(); }
        }
    }

    /// <summary>
    /// A category of quote fields; internal categories are not offered to the user.
    /// </summary>
    public class CategoryInfo
    {
        public readonly int CategoryID;
        public readonly string Name;
        public readonly bool IsInternal;
        public readonly List<ExcelQuoteFieldInfo> FieldList = new List<ExcelQuoteFieldInfo>();

        public CategoryInfo(XmlNode node)
        {
            CategoryID = XmlUtil.GetAttr_Int(node, "ID", -1);
            Name = XmlUtil.GetAttr_String(node, "Name");
            IsInternal = XmlUtil.GetAttr_Int(node, "Internal", 0) == 1;
            foreach (XmlNode field in node.SelectNodes("Field"))
            {
                FieldList.Add(new ExcelQuoteFieldInfo(field));
            }
        }
    }

    /// <summary>
    /// Process-wide catalog of quote fields by category. Init must run before lookups, which
    /// otherwise return empty.
    /// </summary>
    public class QuoteFieldMgr
    {
        public static QuoteFieldMgr instance = new QuoteFieldMgr();

        public List<CategoryInfo> CategoryInfoList = new List<CategoryInfo>();
        private Dictionary<string, ExcelQuoteFieldInfo> FieldMap = new Dictionary<string, ExcelQuoteFieldInfo>();

        public bool Init()
        {
            bool bResult = false;
            try
            {
                string sFile = GlobalData.GetResourceTextFile("QuoteField.xml");
                // A missing or empty resource returns false before anything is cleared, so an
                // earlier catalog stays in use.
                if (string.IsNullOrEmpty(sFile))
                    return bResult;

                XmlDocument doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the file
                // names.
                doc.XmlResolver = null;
                doc.LoadXml(sFile);

                // The lists are cleared only after the text has parsed. An exception later in the
                // loop leaves a partly filled catalog and returns false.
                CategoryInfoList.Clear();
                FieldMap.Clear();
                foreach (XmlNode node in doc.SelectNodes("/QuoteSec/Category"))
                {
                    CategoryInfo info = new CategoryInfo(node);
                    CategoryInfoList.Add(info);
                    foreach (ExcelQuoteFieldInfo field in info.FieldList)
                    {
                        // A duplicate FieldID keeps both entries in CategoryInfoList but only the
                        // last one in FieldMap.
                        FieldMap[field.FieldID] = field;
                    }
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
            return bResult;
        }

        /// <summary>
        /// An unknown ID gives an empty string. A null ID makes the dictionary throw
        /// ArgumentNullException, which is not caught here.
        /// </summary>
        public string GetFieldName(string sFieldID)
        {
            ExcelQuoteFieldInfo value;
            if (FieldMap.TryGetValue(sFieldID, out value))
            {
                return value.Name;
            }
            return "";
        }

        public string GetFieldExcelName(string sFieldID)
        {
            ExcelQuoteFieldInfo value;
            if (FieldMap.TryGetValue(sFieldID, out value))
            {
                return value.ExcelName;
            }
            return "";
        }
    }
}

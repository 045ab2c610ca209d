/*
 * Collects response rows and serializes them into an XML or JSON result document for a web service
 * context. Main rows are added through the AddRow family, each with a sort key, and AddOtherRow
 * groups extra rows by tag name. GetResponseMessage picks the format from the context's content
 * type. Both serializers sort the main rows in place by sort key before writing, and they write an
 * error block instead of data when the context carries an error code. Other-row groups are not
 * sorted: they follow dictionary enumeration order, with rows in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZentaVio.WebService
{
    /// <summary>
    /// 主界面－操作
    /// </summary>
    public class DJWebServiceModuleResponse
    {
        /// <summary>
        /// 排序型態-預設
        /// </summary>
        public static readonly int SORTTYPE_DEFAULT = 0;

        /// <summary>
        /// 排序型態-反向
        /// </summary>
        public static readonly int SORTTYPE_REVERSE = 1;


        /// <summary>
        /// 回應列內容
        /// </summary>
        private class ResponseRow
        {
            /// <summary>
            /// 排序編號
            /// </summary>
            public string SortID;

            /// <summary>
            /// 屬性名稱清單
            /// </summary>
            public Dictionary<string, string> Attributes = new Dictionary<string, string>();

            /// <summary>
            /// 內容
            /// </summary>
            public string InnerText = "";
        }

        /// <summary>
        /// 回應列比較
        /// </summary>
        private class ResponseRowComparer : IComparer<ResponseRow>
        {
            /// <summary>
            /// 比較兩物件
            /// </summary>
            /// <param name="x">x</param>
            /// <param name="y">y</param>
            /// <returns>結果 -1 //抵達小於 y。 0 //x 等於 y。 1 //x 大於 y。</returns>
            public int Compare(ResponseRow x, ResponseRow y)
            {
                // Compares SortID with culture-sensitive string.Compare, so keys order as text,
                // not numbers: "10" sorts before "9". An empty key sorts before any non-empty one,
                // and a null key sorts before an empty one.
                return string.Compare(x.SortID, y.SortID);
            }
        }

        /// <summary>
        /// 回應列比較
        /// </summary>
        private class ResponseRowReverseComparer : IComparer<ResponseRow>
        {
            /// <summary>
            /// 比較兩物件
            /// </summary>
            /// <param name="x">x</param>
            /// <param name="y">y</param>
            /// <returns>結果 -1 //抵達小於 y。 0 //x 等於 y。 1 //x 大於 y。</returns>
            public int Compare(ResponseRow x, ResponseRow y)
            {
                // Swapping the arguments gives descending SortID order.
                return string.Compare(y.SortID, x.SortID); //反轉
            }
        }

        /// <summary>
        /// 回應列
        /// </summary>
        private List<ResponseRow> m_rows = new List<ResponseRow>();

        /// <summary>
        /// 其他回應列
        /// </summary>
        private Dictionary<string, List<ResponseRow>> m_otherRows = new Dictionary<string, List<ResponseRow>>();

        /// <summary>
        /// 回應列
        /// </summary>
        /// <param name="attributes">屬性資料集合</param>
        public void AddRow(Dictionary<string, string> attributes)
        {
            // The current row count, padded to seven digits, becomes the key; for example, the
            // 13th row (Count 12) gets "0000012". The padding keeps text order equal to insertion
            // order while the count stays below 10,000,000.
            string sortID = string.Format("{0:0000000}", m_rows.Count);
            AddRow(attributes, sortID, string.Empty);
        }

        /// <summary>
        /// 回應列排序
        /// </summary>
        /// <param name="attributes">屬性資料集合</param>
        /// <param name="sortID">排序編號</param>
        public void AddSortRow(Dictionary<string, string> attributes, string sortID)
        {
            // The caller's key is stored as given. When caller keys are mixed with the seven-digit
            // keys from AddRow, they are ordered purely by text comparison.
            AddRow(attributes, sortID, string.Empty);
        }

        /// <summary>
        /// 回應列和內容
        /// </summary>
        /// <param name="attributes">屬性資料集合</param>
        /// <param name="innerText">內容</param>
        public void AddRowWithInnerText(Dictionary<string, string> attributes, string innerText)
        {
            // The empty sort key puts these rows before every row with a non-empty key under the
            // default sort, and after them under the reverse sort.
            AddRow(attributes, string.Empty, innerText);
        }

        /// <summary>
        /// 回應列
        /// </summary>
        /// <param name="attributes">屬性資料集合</param>
        /// <param name="sortID">排序編號</param>
        /// <param name="innerText">內容</param>
        public void AddRow(Dictionary<string, string> attributes, string sortID, string innerText)
        {
            ResponseRow row = new ResponseRow();
            // The caller's dictionary replaces the empty one the row was created with and is held
            // by reference, so later changes to it show up in the output. A null dictionary fails
            // only when a serializer enumerates it.
            row.Attributes = attributes;
            row.SortID = sortID;
            row.InnerText = innerText;
            m_rows.Add(row);
        }

        /// <summary>
        /// 回應其他列
        /// </summary>
        /// <param name="tagName">標籤名稱</param>
        /// <param name="attributes">屬性資料集合</param>
        /// <param name="sortID">排序編號</param>
        /// <param name="innerText">內容</param>
        public void AddOtherRow(string tagName, Dictionary<string, string> attributes, string sortID, string innerText)
        {
            // A null or empty tag name drops the row without any signal.
            if (!string.IsNullOrEmpty(tagName))
            {
                ResponseRow row = new ResponseRow();
                row.Attributes = attributes;
                row.SortID = sortID;
                row.InnerText = innerText;

                // The first row for a tag creates its list, so later rows with the same tag append
                // to one group in the order added.
                if (!m_otherRows.ContainsKey(tagName))
                {
                    m_otherRows.Add(tagName, new List<ResponseRow>());
                }
                m_otherRows[tagName].Add(row);
            }
        }

        /// <summary>
        /// 回應訊息內容
        /// </summary>
        /// <param name="wsContext">wsContext</param>
        /// <returns>回應訊息內容</returns>
        public string GetResponseMessage(DJWebServiceContext wsContext)
        {
            // Uses the default ascending sort.
            return GetResponseMessage(wsContext, SORTTYPE_DEFAULT);
        }

        /// <summary>
        /// 回應訊息內容
        /// </summary>
        /// <param name="wsContext">wsContext</param>
        /// <param name="sortType">排序型態</param>
        /// <returns>回應訊息內容</returns>
        public string GetResponseMessage(DJWebServiceContext wsContext, int sortType)
        {
            string result = "";

            // The format is chosen by substring. A value containing "xml" gives XML even if it
            // also contains "json", a value containing only "json" gives JSON, and anything else
            // falls back to XML.
            string format = FenroDex.GetDataValue(wsContext.ContentType, string.Empty, 0);
            if (format.Contains("xml"))
            {
                result = GetResponseMessageXml(wsContext, sortType);
            }
            else if (format.Contains("json"))
            {
                result = GetResponseMessageJson(wsContext, sortType);
            }
            else
            {
                result = GetResponseMessageXml(wsContext, sortType);
            }
            return result;
        }

        /// <summary>
        /// 回應訊息內容XML
        /// </summary>
        /// <param name="wsContext">wsContext</param>
        /// <param name="sortType">排序型態</param>
        /// <returns>回應訊息內容</returns>
        public string GetResponseMessageXml(DJWebServiceContext wsContext, int sortType)
        {
            string result;
            // The encoding name defaults to "BIG5" and is only written into the header; the
            // returned string itself carries no encoding.
            string encoding_Name = FenroDex.GetDataValue(wsContext.XmlEncoding, "BIG5", 10);
            IComparer<ResponseRow> comparer;
            if (sortType == SORTTYPE_REVERSE)
            {
                comparer = new ResponseRowReverseComparer();
            }
            else
            {
                comparer = new ResponseRowComparer();
            }
            // Sorting reorders m_rows in place, so the order persists into later calls. List.Sort
            // is not stable, so rows with equal keys can change their relative order.
            m_rows.Sort(comparer);
            StringBuilder message = new StringBuilder();
            message.AppendFormat(DJWebServiceTemplate.XML_HEADER, encoding_Name);
            message.AppendFormat(DJWebServiceTemplate.XML_RESULT_BEGIN, wsContext.State.ToString(), DateTime.Now);
            // An error code replaces the whole Data section, and rows added before the error are
            // not written.
            if (!string.IsNullOrEmpty(wsContext.ErrorCode))
            {
                message.AppendFormat(DJWebServiceTemplate.XML_ERROR_STRING, wsContext.ErrorCode, FenroDex.XmlEncode(wsContext.ErrorMessage), FenroDex.XmlEncode(wsContext.ExtraMessage), DateTime.Now);
            }
            else
            {
                message.Append("<Data>");
                foreach (ResponseRow row in m_rows)
                {
                    // Inner text is appended without escaping, so it can carry nested markup.
                    message.Append("<Row ");
                    foreach (KeyValuePair<string, string> attribute in row.Attributes)
                    {
                        // Keys are written verbatim and values escaped inside single quotes, in
                        // dictionary enumeration order.
                        message.AppendFormat("{0}='{1}' ", attribute.Key, FenroDex.XmlEncode(attribute.Value));
                    }
                    message.AppendFormat(">");
                    if (!string.IsNullOrEmpty(row.InnerText))
                    {
                        message.Append(row.InnerText);
                    }
                    message.Append("</Row>");
                }
                // Other-row groups follow all main rows. Each group uses its tag name as the
                // element name, and attribute values are escaped the same way as for main rows.
                foreach (KeyValuePair<string, List<ResponseRow>> pairs in m_otherRows)
                {
                    string tagName = pairs.Key;
                    List<ResponseRow> rows = pairs.Value;
                    foreach (ResponseRow row in rows)
                    {
                        message.AppendFormat("<{0} ", tagName);
                        foreach (KeyValuePair<string, string> attribute in row.Attributes)
                        {
                            message.AppendFormat("{0}='{1}' ", attribute.Key, FenroDex.XmlEncode(attribute.Value));
                        }
                        message.AppendFormat(">");
                        if (!string.IsNullOrEmpty(row.InnerText))
                        {
                            message.Append(row.InnerText);
                        }
                        message.AppendFormat("</{0}>", tagName);
                    }
                }
                message.Append("</Data>");
            }
            message.Append(DJWebServiceTemplate.XML_RESULT_END);
            result = message.ToString();
            return result;
        }

        /// <summary>
        /// 回應訊息內容JSON
        /// </summary>
        /// <param name="wsContext">wsContext</param>
        /// <param name="sortType">排序型態</param>
        /// <returns>回應訊息內容</returns>
        public string GetResponseMessageJson(DJWebServiceContext wsContext, int sortType)
        {
            string result;
            IComparer<ResponseRow> comparer;
            if (sortType == SORTTYPE_REVERSE)
            {
                comparer = new ResponseRowReverseComparer();
            }
            else
            {
                comparer = new ResponseRowComparer();
            }
            m_rows.Sort(comparer);
            // With Json_OutputPrefix on, each generated key starts with "@"; for example, an
            // attribute "id" is written as "@id" and the state as "@Code". With it off, the keys
            // are bare.
            string prefix = "@";
            if (!wsContext.Json_OutputPrefix)
            {
                prefix = "";
            }

            StringBuilder message = new StringBuilder();
            message.Append("{");
            message.Append("\"Result\":{");
            // Each of these fields ends with " ,", so Code and ServerTime are always followed by a
            // comma, and the Error or Data member comes next.
            message.AppendFormat("\"{0}Code\":\"{1}\" ,", prefix, wsContext.State.ToString());
            message.AppendFormat("\"{0}ServerTime\":\"{1:yyyyMMdd-HHmmss}\" ,", prefix, DateTime.Now);
            if (!string.IsNullOrEmpty(wsContext.ErrorCode))
            {
                // The message texts go through JsonEscape; the error code is written as it is.
                message.Append("\"Error\":{");
                message.AppendFormat("\"{0}Code\":\"{1}\" ,", prefix, wsContext.ErrorCode);
                message.AppendFormat("\"{0}Msg\":\"{1}\" ,", prefix, DJWebServiceTemplate.JsonEscape(wsContext.ErrorMessage));
                message.AppendFormat("\"{0}ExtraMsg\":\"{1}\" ", prefix, DJWebServiceTemplate.JsonEscape(wsContext.ExtraMessage));
                message.Append("}");
            }
            else
            {
                message.Append("\"Data\":{");
                // firstPrefix records whether a member has already been written inside Data. A
                // comma therefore goes before the first other-row group only when a Row array was
                // written. With no rows of either kind, Data is written as an empty object.
                bool firstPrefix = true;
                if (m_rows.Count > 0)
                {
                    message.Append("\"Row\":[");
                    firstPrefix = false;
                    // firstlit1 puts commas between row objects and firstlit2 between attributes
                    // within a row; a row with no attributes becomes "{ }".
                    bool firstlit1 = true;
                    foreach (ResponseRow row in m_rows)
                    {
                        if (firstlit1)
                        {
                            firstlit1 = false;
                        }
                        else
                        {
                            message.Append(", ");
                        }

                        message.Append("{ ");
                        bool firstlit2 = true;
                        foreach (KeyValuePair<string, string> attribute in row.Attributes)
                        {
                            if (firstlit2)
                            {
                                firstlit2 = false;
                            }
                            else
                            {
                                message.Append(", ");
                            }
                            // Only attributes are written here. InnerText is never written in JSON
                            // output, and values are escaped.
                            message.AppendFormat("\"{0}{1}\": \"{2}\"", prefix, attribute.Key, DJWebServiceTemplate.JsonEscape(attribute.Value));
                        }
                        message.Append("}");
                    }
                    message.Append("]");
                }
                // Each tag becomes a JSON array member named after the tag; for example, two
                // "Item" rows give "Item":[{ ... }, { ... }].
                if (m_otherRows.Count > 0)
                {
                    foreach (KeyValuePair<string, List<ResponseRow>> pairs in m_otherRows)
                    {
                        if (firstPrefix)
                        {
                            firstPrefix = false;
                        }
                        else
                        {
                            message.Append(", ");
                        }
                        string tagName = pairs.Key;
                        List<ResponseRow> rows = pairs.Value;
                        message.AppendFormat("\"{0}\":[", tagName);
                        bool firstlit1 = true;
                        foreach (ResponseRow row in rows)
                        {
                            if (firstlit1)
                            {
                                firstlit1 = false;
                            }
                            else
                            {
                                message.Append(", ");
                            }

                            message.Append("{ ");
                            bool firstlit2 = true;
                            foreach (KeyValuePair<string, string> attribute in row.Attributes)
                            {
                                if (firstlit2)
                                {
                                    firstlit2 = false;
                                }
                                else
                                {
                                    message.Append(", ");
                                }
                                message.AppendFormat("\"{0}{1}\": \"{2}\"", prefix, attribute.Key, DJWebServiceTemplate.JsonEscape(attribute.Value));
                            }
                            message.Append("}");
                        }
                        message.Append("]");
                    }
                }
                message.Append("}");
            }
            // The first brace closes Result and the second closes the outer object.
            message.Append("}");
            message.Append("}");
            result = message.ToString();

            return result;
        }
    }
}

/*
 * Reads and writes flat XML records with forward-only readers. Each element's attributes become
 * Hashtable entries, with the element name under "TagName" and CDATA text under "cdata", and the
 * reverse direction writes one element back from such a table. ParseSAXRows collects the attribute
 * tables of every element with a chosen name. The callback forms of SerializeS and SerializeFile
 * hand a record to the caller at each empty or closing element and then clear it, while the ref
 * form merges a whole message into one table. Reading errors are logged through
 * FenroDex.LogException instead of thrown, and the instance methods forward to the static ones so
 * the class can serve as an IDJEventParse.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Security;


namespace ZentaVio
{
    public class DJXmlSaxParse:IDJEventParse
    {
        /// <summary>
        /// 取XML
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static List<Hashtable> ParseSAXRows(string mesg, string nodeName)
        {
            List<Hashtable> retList = null;
            // 取得资料
            nodeName = string.IsNullOrEmpty(nodeName)  ? "Row":nodeName;
            // An empty message returns null, not an empty list.
            if (!string.IsNullOrEmpty(mesg))
            {
                StringReader sr = null;
                XmlTextReader reader = null;
                List<Hashtable> itemList = new List<Hashtable>(); 
                try
                {
                    sr = new StringReader(mesg);
                    reader = new XmlTextReader(sr);
                    reader.XmlResolver = null;
                    string nodeType = string.Empty;
                    while (reader.Read())
                    {
                        XmlNodeType nType = reader.NodeType;
                        switch (nType)
                        {
                            case XmlNodeType.Element:
                                nodeType = reader.Name;
                                // Matching elements are taken at any depth, and one without
                                // attributes adds no entry. Example: <Row id='1' n='a'/> adds the
                                // table {id:1, n:a}, with no TagName stored.
                                if (reader.Name == nodeName)
                                {
                                    if (reader.HasAttributes)
                                    {
                                        Hashtable ht = new Hashtable();
                                        while (reader.MoveToNextAttribute())
                                        {
                                            ht[reader.Name] = reader.Value;
                                        }
                                        itemList.Add(ht);
                                    }
                                }             
                                break;
                            default:
                                break;
                        }
                    }
                    reader.Close();
                    sr.Close();
                    // Set only after the whole text has parsed; an error anywhere returns null and
                    // drops the rows already read.
                    retList = itemList;
                }
                catch (Exception ex)
                {
                    if(reader != null) reader.Close();
                    if(sr != null) sr.Close();
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJXmlSaxParse::ParseSAXRow() Error {0} ({1})", ex.Message, mesg);
                    FenroDex.LogException(sb, ex, 10);
                }
            }
            return retList;
        }
        /// <summary>
        /// 将XMl的字符转换成对象的字组
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="callback"></param>
        public static int SerializeS(string mesg, EventParseSerializeCallback callback)
        {            
            int ret = DJError.SUCCESS;            
            StringReader sr =null;
            XmlTextReader reader = null;
            // One table is reused for the whole message, and the callback receives this same
            // instance, which is cleared right after; a caller that keeps data must copy it.
            Hashtable ht = new Hashtable();
            try
            {
               // 取一行资料
                sr = new StringReader(mesg.ToString());
                reader = new XmlTextReader(sr);
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    XmlNodeType nType = reader.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            // Attributes of nested elements pile up in the same table until the
                            // next callback. Example: <A x='1'><B y='2'/></A> calls back with
                            // {TagName:B, x:1, y:2}, then at </A> with an empty table.
                            ht["TagName"] = reader.Name;
                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    ht[reader.Name] = reader.Value;
                                }
                            }
                            // After reading attributes the reader sits on the last attribute, and
                            // IsStartElement moves it back to the element so IsEmptyElement
                            // describes that element. An empty element has no EndElement node, so
                            // it is reported here.
                            if (reader.IsStartElement() && reader.IsEmptyElement)
                            {
                                callback(ht);
                                ht.Clear();
                            }
                            break;
                        case XmlNodeType.EndElement:
                            callback(ht);
                            ht.Clear();
                            break; 
                        case XmlNodeType.CDATA:
                            // <![CDATA[
                            // Data  ]]>
                            ht["cdata"] = reader.Value;
                            break;
                    }
                }
                reader.Close();
                sr.Close();
            }
            catch (Exception ex)
            {
                // A null mesg also lands here, through mesg.ToString(), and returns FAILED.
                ret = DJError.FAILED;
                if(reader != null) reader.Close();
                if(sr != null) sr.Close();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJXmlSaxParse::Serialize() Error {0}", ex.Message);
                if(mesg != null) sb.AppendFormat("({0})", mesg.ToString());
                FenroDex.LogException(sb, ex, 10);
            }
            return ret;
        }
        public static int SerializeS(string mesg, ref Hashtable itemMap)
        {
            int ret = DJError.SUCCESS;
            StringReader sr =null;
            XmlTextReader reader = null;
            try
            {
                sr = new StringReader(mesg.ToString());
                reader = new XmlTextReader(sr);
                reader.XmlResolver = null;
                // Cleared before reading, so the table holds only this message's data.
                itemMap.Clear();
                while (reader.Read())
                {
                    // 解码取得资料
                    XmlNodeType nType = reader.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            // Each element overwrites TagName and same-named attributes, so the
                            // result is one merged record: <A x='1'><B x='2' y='3'/></A> gives
                            // {TagName:B, x:2, y:3}.
                            itemMap["TagName"] = reader.Name;
                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    itemMap[reader.Name] = reader.Value;
                                }
                            }
                            break;
                        case XmlNodeType.CDATA:
                            // <![CDATA[
                            // Data  ]]>
                            itemMap["cdata"] = reader.Value;
                            break;
                        default:
                            break;
                    }
                }
                reader.Close();
                sr.Close();                
            }
            catch (Exception ex)
            {
                ret = DJError.FAILED;
                if(reader != null) reader.Close();
                if(sr != null) sr.Close();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJXmlSaxParse::Serialize() Error {0}", ex.Message);
                if(mesg != null) sb.AppendFormat("({0})", mesg.ToString());
                FenroDex.LogException(sb, ex, 10);
            }
            return ret;
        }
        /// <summary>
        /// 将字组转换成XML，中间传回XML
        /// </summary>
        /// <param name="itemMap"></param>
        /// <param name="xmlSB"></param>
        /// <returns></returns>
        public static int SerializeFile(string fileName, Hashtable itemMap, StringBuilder xmlSB, EventParseSerializeExtCallback callback)
        {
            int retValue = DJError.SUCCESS;
            // A missing file is not an error: SUCCESS is returned without any callback.
            if (File.Exists(fileName))
            {
                FileStream file = null;
                XmlReader reader = null;
                try
                {
                    XmlReaderSettings setting = new XmlReaderSettings();
                    // Fragment conformance lets the file hold several top-level elements.
                    setting.ConformanceLevel = ConformanceLevel.Fragment;
                    file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    // 幅改成可多层级
                    reader = XmlReader.Create(file, setting);                    
                    while (reader.Read())
                    {
                        // 解码取得资料
                        XmlNodeType nType = reader.NodeType;
                        switch (nType)
                        {
                            case XmlNodeType.Element:
                                if (reader.IsStartElement())
                                {
                                    // Either output may be null; the text and the map are built
                                    // independently, and the callback still runs with whatever was
                                    // passed.
                                    if (xmlSB != null)
                                    {
                                        xmlSB.AppendFormat("<{0} ", reader.Name);
                                    }
                                    if(itemMap != null)
                                    {
                                        itemMap["TagName"] = reader.Name;
                                    }
                                }
                                if (reader.HasAttributes)
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (xmlSB != null)
                                        {
                                            // Values are re-emitted in single quotes with
                                            // XML escaping applied.
                                            xmlSB.AppendFormat("{0}='{1}' ", reader.Name, SecurityElement.Escape(reader.Value));
                                        }
                                        if(itemMap != null)
                                        {
                                            itemMap[reader.Name] = reader.Value;
                                        }
                                    }
                                }
                                if (reader.IsStartElement())
                                {
                                    // Example: <A x='1'><B/></A> first builds "<A x='1' >", then
                                    // appends "<B />" and calls back with that text and
                                    // {TagName:B, x:1}. After clearing, </A> calls back with
                                    // "</A>" and an empty map.
                                    if (reader.IsEmptyElement)
                                    {
                                        if (xmlSB != null)
                                        {
                                            xmlSB.AppendFormat("/>");
                                        }
                                        // A null callback throws here, which the catch below turns
                                        // into FAILED.
                                        callback(itemMap, xmlSB);
                                        if (xmlSB != null)
                                        {
                                            xmlSB.Remove(0, xmlSB.Length);
                                        }
                                        if(itemMap != null)
                                        {
                                            itemMap.Clear();
                                        }
                                    }
                                    else
                                    {
                                        if (xmlSB != null)
                                        {
                                            xmlSB.AppendFormat(">");
                                        }
                                    }
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (xmlSB != null)
                                {
                                    xmlSB.AppendFormat("</{0}>", reader.Name);
                                }
                                callback(itemMap, xmlSB);
                                if (xmlSB != null)
                                {
                                    xmlSB.Remove(0, xmlSB.Length);
                                }
                                if(itemMap != null)
                                {
                                    itemMap.Clear();
                                }
                                break;
                            case XmlNodeType.CDATA:
                                // <![CDATA[
                                // Data  ]]>
                                string cdataInfo = reader.Value.Replace("\n", "\r\n");
                                if (xmlSB != null)
                                {
                                    xmlSB.AppendFormat("<![CDATA[{0}]]>", cdataInfo);
                                }
                                if(itemMap != null)
                                {
                                    itemMap["cdata"] = cdataInfo;
                                }
                                break;
                        }
                    }
                    // On success both are closed here; on failure the catch closes them.
                    if(reader != null) reader.Close();
                    if (file != null) file.Close();
                }
                catch (Exception ex)
                {
                    retValue = DJError.FAILED;
                    if(reader != null) reader.Close();
                    if (file != null) file.Close();
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJXmlSaxParse::SerializeFile() Error {0}", ex.Message);
                    FenroDex.LogException(mesg, ex, 10);
                }
            }
            return retValue;
        }
        /// <summary>
        /// 反序解析
        /// 由资料对行
        /// </summary>
        /// <param name="itemMap"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static int DeserializeS(Hashtable itemMap, EventParseDeserializeCallback callback)
        {
            int ret = DJError.SUCCESS;
            // Always returns SUCCESS; the callback receives the built string directly.
            string mesg = DeserializeS(itemMap);
            callback(mesg);
            return ret;
        }
        /// <summary>
        /// 由资料对行
        /// </summary>
        /// <param name="itemMap"></param>
        /// <returns></returns>
        public static string DeserializeS(Hashtable itemMap)
        {
            // 开始分析
            object keyObj;
            object valueObj;
            string key;
            string value;
            StringBuilder sb = new StringBuilder();
            // The tag name is read from "TagName" through FenroDex.GetDataValue with an
            // empty-string default argument.
            string tagName = FenroDex.GetDataValue(itemMap, "TagName", string.Empty, 0);
            sb.AppendFormat("<{0}",tagName);
            // Hashtable order is unspecified, so the order of attributes in the output can vary.
            foreach(DictionaryEntry entry in itemMap)
            {
                keyObj = entry.Key;
                valueObj = entry.Value; 
                // Entries with a null key or value are skipped, and TagName and cdata are not
                // written as attributes.
                if(keyObj != null && valueObj != null)
                {
                    key = keyObj.ToString();
                    value = valueObj.ToString();
                    if(key != "cdata" && key != "TagName")
                        sb.AppendFormat(" {0}='{1}'", key, SecurityElement.Escape(value));
                }
            }
            // 如果有<![CDATA[  ]]>，附加到XML之后
            if(itemMap.ContainsKey("cdata"))
            {
                // Example: {TagName:Row, id:7, cdata:x} gives "<Row id='7' ><![CDATA[x]]></Row>";
                // the cdata text goes in unescaped.
                sb.AppendFormat(" ><![CDATA[{0}]]></{1}>", itemMap["cdata"], tagName.ToString());
            }
            else
            {
                // Without cdata the element is self-closed, so {TagName:Row, id:7} gives "<Row
                // id='7' />".
                sb.AppendFormat(" />", tagName.ToString());
            }
            return sb.ToString();
        }
        #region 对象解析处理
        public int Serialize(string mesg, EventParseSerializeCallback callback)
        {
            // The instance forms forward to the static methods unchanged.
            return SerializeS(mesg, callback);
        }
        public int Serialize(string mesg, ref Hashtable itemMap)
        {
            return SerializeS(mesg, ref itemMap);
        }
        /// <summary>
        /// 反序解析
        /// 由资料对行
        /// </summary>
        /// <param name="itemMap"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public int Deserialize(Hashtable itemMap, EventParseDeserializeCallback callback)
        {
            return DeserializeS(itemMap, callback);
        }
        /// <summary>
        /// 由资料对行
        /// </summary>
        /// <param name="itemMap"></param>
        /// <returns></returns>
        public string Deserialize(Hashtable itemMap)
        {
            return DeserializeS(itemMap);
        }
        #endregion
    }
}

/*
 * Turns script records (ScriptDoc) into the XML Scripts/Script layout and back, writes scripts out
 * as .xs text files, and serializes trees of XmlSerializable objects by reflection. Reading runs
 * CreateScriptDocs into CreateScriptDoc, which turns the Extra, Plots and Arg CDATA payloads into
 * objects through Deserialize<T>. Writing runs CreateXS or CreateXSXmlDoc into
 * AppendScriptsToXmlNode and AppendScriptToXmlNode, where the ScriptAttributes, ScriptNodes and
 * ScriptFormat flags choose what is emitted. MappingFieldsToAttributes and
 * InternalMappingAttributesToFields share CustomConversion and FieldNameStandardization, so
 * attribute names and value text round-trip.
 */
using BrideVo.Attributes;
using BrideVo.Common;
using BrideVo.Data;
using static BrideVo.Data.DbHelper;
using BrideVo.Script;
using BrideVo.Util;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BrideVo.Xml
{
    /// <summary>
    /// Xml Helper
    /// </summary>
    public class XmlHelper
    {
        #region 簡繁轉換

        /// <summary>
        /// Locale handed to LCMapString. The mapping direction comes from the flag passed with it.
        /// </summary>
        private const int LocaleSystemDefault = 0x0800;

        /// <summary>
        /// Mapping flags for LCMapString. ToSimplified passes only the simplified one.
        /// </summary>
        private const int LcmapSimplifiedChinese = 0x02000000;
        private const int LcmapTraditionalChinese = 0x04000000;

        /// <summary>
        /// 转换方式
        /// </summary>
        /// <param name="locale"></param>
        /// <param name="dwMapFlags"></param>
        /// <param name="lpSrcStr"></param>
        /// <param name="cchSrc"></param>
        /// <param name="lpDestStr"></param>
        /// <param name="cchDest"></param>
        /// <returns></returns>
        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int LCMapString(
            int locale,
            int dwMapFlags,
            string lpSrcStr,
            int cchSrc,
            [Out] string lpDestStr,
            int cchDest);

        /// <summary>
        /// 转为简体
        /// </summary>
        /// <param name="argSource">要转换的字串</param>
        /// <returns>简体字串</returns>
        public static string ToSimplified(string argSource)
        {
            // A buffer of spaces as long as the source receives the mapped characters, and the
            // source length is passed as both source and destination count. The result therefore
            // keeps the source length. A null argSource throws here.
            string target = new string(' ', argSource.Length);
            LCMapString(LocaleSystemDefault, LcmapSimplifiedChinese, argSource, argSource.Length, target, argSource.Length);
            return target;
        }
        #endregion

        /// <summary> 变量型态转字串型态
        /// </summary>
        /// <param name="obj">object 要转换的物件</param>
        /// <returns>string 回传转换后字串</returns>
        public static string ConvertToString(object obj)
        {

            // A null obj throws NullReferenceException here. The DateTime, enum and bool cases are
            // tested before the generic ToString fallback, so those types get the compact forms
            // also produced by CustomConversion.
            Type tp = obj.GetType();
            if (tp.Equals(typeof(DateTime)))
            {
                // Fixed pattern yyyyMMdd-HHmmss: date digits, a dash, then 24-hour time digits
                // with no separators.
                return Convert.ToDateTime(obj).ToString(@"yyyyMMdd-HHmmss");
            }
            else if (tp.IsEnum)
            {
                // Enums become their numeric text, so a member with value 3 gives "3". The unbox
                // to int succeeds only when the enum's underlying type is int.
                return ((int)obj).ToString();
            }
            else if (tp.Equals(typeof(bool)))
            {
                // Booleans become "0" or "1". CustomConversion(string, Type) reads any text other
                // than "0" back as true.
                if ((bool)obj == false)
                    return "0";
                else
                    return "1";
            }
            else
            {
                return obj.ToString();
            }
        }

        #region XmlDecleration Helper

        /// <summary>
        /// Create XmlDeclaration and Prepend to it
        /// </summary>
        /// <param name="doc">Target XmlDocument</param>
        /// <param name="strLang">Language</param>
        /// <returns></returns>
        public static bool CreateXMLDecl(ref XmlDocument doc, string strLang = null)
        {
            // The declaration always carries version 1.0 and no standalone value. Only the
            // encoding varies.
            string sVersion = @"1.0";
            XmlNode xmldecl = null;

            try
            {
                // Language picks the declared encoding: TW gives big5, CN gives gb2312, any other
                // non-empty value, as well as null or empty, gives utf-8.
                if (strLang != null && !string.IsNullOrEmpty(strLang))
                {
                    if (strLang.Equals(GlobalConfig.CULTURE.TW.ToString(), StringComparison.OrdinalIgnoreCase))
                        xmldecl = doc.CreateXmlDeclaration(sVersion, @"big5", null);
                    else if (strLang.Equals(GlobalConfig.CULTURE.CN.ToString(), StringComparison.OrdinalIgnoreCase))
                        xmldecl = doc.CreateXmlDeclaration(sVersion, @"gb2312", null);
                    else
                        xmldecl = doc.CreateXmlDeclaration(sVersion, @"utf-8", null);
                }
                else
                    xmldecl = doc.CreateXmlDeclaration(sVersion, @"utf-8", null);

                // Prepending puts the declaration ahead of any root element the document already
                // holds. Any exception from creating or inserting it makes the method return false
                // instead of propagating.
                doc.PrependChild(xmldecl);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Load XmlDocument

        /// <summary>
        ///  Load a Script Xml file with encoding
        /// </summary>
        /// <param name="sFilepath">Filename</param>
        /// <returns>Loaded XmlDocument</returns>
        public static XmlDocument LoadXmlWithEncoding(string sFilepath)
        {
            // Reads the file up to twice. The first pass decodes it as UTF-8 by default, only to
            // find the declared encoding. If Encoding.GetEncoding returns the very instance held
            // in encoding (a reference comparison), the first parse is kept. Otherwise the file is
            // read again with the declared encoding. For example, a file declaring gb2312 is
            // parsed once as UTF-8 and then returned from the second, GB2312-decoded pass.
            Encoding encoding = Encoding.UTF8;
            using (var reader = new StreamReader(sFilepath))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(reader.ReadToEnd());
                XmlDeclaration xmlDeclaration = doc.ChildNodes.OfType<XmlDeclaration>().FirstOrDefault();
                // A file without an XML declaration or without a declared encoding is kept as read.
                if (xmlDeclaration == null || string.IsNullOrEmpty(xmlDeclaration.Encoding))
                    return doc;
                // An encoding name the runtime does not know makes GetEncoding throw
                // ArgumentException, which escapes the method.
                Encoding NewEncode = Encoding.GetEncoding(xmlDeclaration.Encoding);
                if ((object)NewEncode == (object)encoding)
                {
                    return doc;
                }
                else
                {
                    encoding = NewEncode;
                }
            }

            // The second pass decodes with the declared encoding, though StreamReader still
            // honours a byte-order mark at the start of the file.
            using (var reader = new StreamReader(sFilepath, encoding))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(reader.ReadToEnd());
                return doc;
            }

        }

        #region  Create/Parse ScriptDoc

        /// <summary>
        /// Create XmlDocument with single xml header
        /// </summary>
        /// <param name="sLang">Language</param>
        /// <returns></returns>
        public static XmlDocument CreateXmlDocument(string sLang = null)
        {
            // The success flag from CreateXMLDecl is ignored, so a failed declaration still yields
            // an empty document.
            XmlDocument doc = new XmlDocument();
            XmlHelper.CreateXMLDecl(ref doc, sLang);
            return doc;
        }

        /// <summary>
        /// Builds one ScriptDoc from a Script element. Type and ReturnType must hold integer text,
        /// because GetAttribute returns an empty string for a missing attribute and int.Parse then
        /// throws FormatException. Desc and Code are copied as inner text. Extra, Plots and Arg are
        /// rebuilt from the text of their first child, which must be the CDATA written in the XSB
        /// format. AppID, UserID and Version are left for CreateScriptDocs to fill in from the
        /// root.
        /// </summary>
        public static ScriptDoc CreateScriptDoc(XmlElement ScriptNode)
        {
            ScriptDoc scriptnode = new ScriptDoc();
            scriptnode.Scripttype = int.Parse(ScriptNode.GetAttribute("Type"));
            scriptnode.Name = ScriptNode.GetAttribute("Name");
            scriptnode.ID = ScriptNode.GetAttribute("ID");
            scriptnode.RetType = (ELType)int.Parse(ScriptNode.GetAttribute("ReturnType"));
            // An ExecType attribute in the XML is not consulted, so every parsed script starts as
            // Auto.
            scriptnode.ExecType = ELExecType.Auto;
            string type = ScriptNode.GetAttribute(@"Folder");
            if (string.IsNullOrEmpty(type) == false)
            {
                // The folder is set only for a non-empty Folder attribute. Its ScriptType is the
                // script's numeric Type cast to ScriptType. AppendScriptToXmlNode writes
                // Folder.FullPath into this attribute, but here the whole text becomes
                // Folder.Name.
                scriptnode.Folder.Name = type;
                scriptnode.Folder.ScriptType = (ScriptType)scriptnode.Scripttype;
            }
            // The creation time is the moment of parsing, taken from DbHelper.SQLite.Now. It also
            // serves as UpdateTime when that attribute is absent.
            scriptnode.CreateTime = DbHelper.SQLite.Now;
            if (ScriptNode.GetAttributeNode("UpdateTime") != null)
            {
                // Utils.ParseFormatString is the reader for the text that
                // Utils.DateTimeToFormatString writes in AppendScriptToXmlNode.
                scriptnode.UpdateTime = Utils.ParseFormatString(ScriptNode.GetAttribute("UpdateTime"));
            }
            else
            {
                scriptnode.UpdateTime = scriptnode.CreateTime;
            }
            // GetAttributeNode tells a missing attribute from an empty one. An empty StatusMask is
            // still copied, and CreateScriptDocs later replaces it with the document-level mask.
            if (ScriptNode.GetAttributeNode("StatusMask") != null)
            {
                scriptnode.StatusMask = ScriptNode.GetAttribute("StatusMask");
            }
            // 函数描述
            if (ScriptNode.SelectSingleNode("Desc") != null)
            {
                scriptnode.Description = ScriptNode.SelectSingleNode("Desc").InnerText;
            }

            // 代码
            if (ScriptNode.SelectSingleNode("Code") != null)
            {
                // InnerText unwraps the CDATA section that AppendScriptToXmlNode writes around the
                // code.
                scriptnode.XS = ScriptNode.SelectSingleNode("Code").InnerText;
            }

            // 测试用
            if (ScriptNode.SelectSingleNode("Extra") != null)
                scriptnode.Extra = XmlHelper.Deserialize<BrideVo.Script.Property.Extra.Extra>(ScriptNode.SelectSingleNode("Extra").FirstChild.Value);

            // 参数列表
            if (ScriptNode.SelectSingleNode("Plots") != null)
                scriptnode.PlotList = XmlHelper.Deserialize<BrideVo.Script.Property.Plot.Plots>(ScriptNode.SelectSingleNode("Plots").FirstChild.Value);

            // 传入参数
            if (ScriptNode.SelectSingleNode("Arg") != null)
                scriptnode.ParamList = XmlHelper.Deserialize<BrideVo.Script.Property.Arg.Arg>(ScriptNode.SelectSingleNode("Arg").FirstChild.Value);

            return scriptnode;
        }


        /// <summary>
        /// Create List of ScriptDoc according to Xml Documnent
        /// </summary>
        /// <param name="sFuncXML"></param>
        /// <returns></returns>
        public static IEnumerable<ScriptDoc> CreateScriptDocs(string sFuncXML)
        {
            // Null or empty input gives an empty list. Otherwise the root must be a Scripts
            // element, or ScriptsNode is null and the next line throws NullReferenceException.
            List<ScriptDoc> ScriptDocs = new List<ScriptDoc>();

            //Empty
            if (string.IsNullOrEmpty(sFuncXML))
                return ScriptDocs;

            XmlDocument doc = new XmlDocument();

            doc.LoadXml(sFuncXML);
            // The cast through as yields null when the root has another name, since /Scripts
            // matches nothing then.
            XmlElement ScriptsNode = doc.SelectSingleNode(@"/Scripts") as XmlElement;
            string AppId = ScriptsNode.GetAttribute("AppID");

            string UserID = ScriptsNode.GetAttribute("UserID");

            // Version is 1 unless the root carries SyncVer, and non-integer SyncVer text throws.
            // AppendScriptsToXmlNode writes a root attribute named Version, not SyncVer, so
            // documents it produces read back with 1 here.
            int SyncVer = 1;
            if (ScriptsNode.HasAttribute("SyncVer"))
            {
                SyncVer = int.Parse(ScriptsNode.GetAttribute("SyncVer"));
            }
            // A per-script StatusMask wins. This root value, or "2" without one, fills only
            // scripts whose own mask is missing or empty.
            string statusmask = "2";
            if (ScriptsNode.GetAttributeNode("StatusMask") != null)
            {
                statusmask = ScriptsNode.GetAttribute("StatusMask");
            }
            // Only Script elements directly under the root are read, in document order.
            foreach (XmlElement ScriptNode in doc.SelectNodes(@"/Scripts/Script"))
            {
                ScriptDoc ScriptDoc = CreateScriptDoc(ScriptNode);

                ScriptDoc.AppID = AppId;
                ScriptDoc.UserID = UserID;
                ScriptDoc.Version = SyncVer;

                if (string.IsNullOrEmpty(ScriptDoc.StatusMask))
                    ScriptDoc.StatusMask = statusmask;

                ScriptDocs.Add(ScriptDoc);
            }
            return ScriptDocs;
        }

        /// <summary> 抽出EL代码
        /// </summary>
        /// <param name="sFuncXML">要抽出代码的XML</param>
        /// <returns>string 回传EL码</returns>
        public static string GetELCode(string sFuncXML)
        {
            // Reading Code from the first Script under a Scripts root: XML without such a node
            // gives a null from SelectSingleNode and a NullReferenceException from InnerText,
            // which is rethrown. Malformed XML throws XmlException the same way.
            string sEl = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sFuncXML);
                // SelectSingleNode takes the first match, so with several scripts only the first
                // one's code is returned.
                sEl = doc.SelectSingleNode("/Scripts/Script/Code").InnerText;
            }
            catch (Exception e)
            {
                throw e;
            }
            return sEl;
        }

        /// <summary> 抽出返回值类型
        /// </summary>
        /// <param name="sFuncXML">要抽出返回值类型的XML</param>
        /// <returns>string 回传返回值类型ELType</returns>
        public static ELType GetReturnType(string sFuncXML)
        {
            // This path selects a ReturnType child element of a root Script element, unlike
            // CreateScriptDoc, which reads a numeric ReturnType attribute under Scripts/Script.
            // The text is mapped by name through GetRetType.
            ELType ELType = ELType.None;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sFuncXML);
                ELType = GetRetType(DJLibrary.Utility.XmlUtil.GetNodeValue_String(doc, @"/Script/ReturnType"));
            }
            catch (Exception e)
            {
                throw e;
            }
            return ELType;
        }

        /// <summary> 抽出APPID
        /// </summary>
        /// <param name="sFuncXML">要抽出APPID的XML</param>
        /// <returns>string 回传</returns>
        public static string GetAPPID(string sFuncXML)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sFuncXML);
                // A missing AppID attribute gives an empty string. A root other than Scripts makes
                // ScriptsNode null and throws.
                XmlElement ScriptsNode = doc.SelectSingleNode(@"/Scripts") as XmlElement;
                return ScriptsNode.GetAttribute("AppID");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary> 抽出User Id
        /// </summary>
        /// <param name="sFuncXML">要抽出User ID的XML</param>
        /// <returns>string 回传</returns>
        public static string GetUserID(string sFuncXML)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sFuncXML);
                XmlElement ScriptsNode = doc.SelectSingleNode(@"/Scripts") as XmlElement;
                // Same rules as GetAPPID: an empty string for a missing UserID, and an exception
                // for another root.
                return ScriptsNode.GetAttribute("UserID");
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        /// <summary> 抽出BT
        /// </summary>
        /// <param name="sFuncXML">要抽出返回值类型的XML</param>
        /// <returns>string 回传是否为编译1</returns>
        public static bool GetBT(string sFuncXML)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sFuncXML);
                XmlElement ScriptsNode = doc.SelectSingleNode(@"/Scripts") as XmlElement;
                // Only the exact text "1" counts as true. A missing BT attribute gives an empty
                // string and so false.
                return (ScriptsNode.GetAttribute("BT").Equals("1"));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary> 判断要返回值类型
        /// </summary>
        /// <param name="strRetType">要判断的字串</param>
        /// <returns>ELType Numeric TrueFalse String (xml中返回值类型)</returns>
        public static ELType GetRetType(string strRetType)
        {
            ELType ELType = ELType.None;
            // The match is exact and case-sensitive. "Bool" and "TrueFalse" both give TrueFalse.
            // Null, "numeric" or any other text falls to None.
            switch (strRetType)
            {
                case @"Numeric":
                    ELType = ELType.Numeric;
                    break;
                case @"Bool":
                    ELType = ELType.TrueFalse;
                    break;
                case @"TrueFalse":
                    ELType = ELType.TrueFalse;
                    break;
                case @"String":
                    ELType = ELType.String;
                    break;
                default:
                    break;
            }
            return ELType;
        }

        /// <summary> 判断要返回值类型
        /// </summary>
        /// <param name="strExecType">要判断的字串</param>
        /// <returns>ELTypeSimple Series Auto (xml中返回值类型)</returns>
        public static ELExecType GetExecType(string strExecType)
        {
            ELExecType ELExecType = ELExecType.Auto;
            // Only "Simple" and "Series" change the result. "Auto", null and anything else give
            // Auto.
            switch (strExecType)
            {
                case @"Simple":
                    ELExecType = ELExecType.Simple;
                    break;
                case @"Series":
                    ELExecType = ELExecType.Series;
                    break;
                default:
                    break;
            }
            return ELExecType;
        }

        /// <summary>
        /// 下载脚本
        /// </summary>
        /// <returns>回传XML字串</returns>
        public static string CreateXS(ScriptDoc script, string strLang)
        {
            // Wraps the single script in an array and follows the same path as the array overload,
            // ending at CreateXSXmlDoc's OuterXml.
            return XmlHelper.CreateXS(new ScriptDoc[] { script }, strLang);
        }

        public static string CreateXS(IEnumerable<ScriptDoc> scripts, string strLang)
        {
            // ToArray enumerates the source once, before AppendScriptsToXmlNode reads the first
            // item several times and then loops over all of them.
            return XmlHelper.CreateXS(scripts.ToArray(), strLang);
        }

        public static string CreateXS(ScriptDoc[] scripts, string strLang)
        {
            // OuterXml includes the XML declaration that CreateXmlDocument prepends.
            return XmlHelper.CreateXSXmlDoc(scripts, strLang).OuterXml;
        }

        /// <summary>
        /// 打包指定的脚本为.xs文件
        /// </summary>
        /// <param name="scripts"></param>
        /// <param name="FieldMap">脚本ID的Mapping</param>
        /// <param name="strLang"></param>
        /// <returns></returns>
        public static string CreateXSFile(ScriptDoc[] scripts, Dictionary<string, List<string>> FieldMap, string strLang, string FolderPath)
        {
            // FieldMap is looked up by script ID: entry 0 names a subfolder and entry 1 a
            // semicolon-separated list of marks. One file is written per mark. An ID missing from
            // the map throws KeyNotFoundException, and a list with fewer than two entries throws
            // ArgumentOutOfRangeException. The return value is always an empty string.
            foreach (ScriptDoc script in scripts)
            {
                List<string> attr = FieldMap[script.ID];
                // With marks "A;B", FolderPath "out" and entry 0 "sub", copies go to out/A/sub and
                // out/B/sub. A trailing semicolon adds an empty mark, and Path.Combine then skips
                // that segment, giving out/sub.
                foreach (string mark in attr[1].Split(';'))
                {

                    string taget_relaized_folder = Path.Combine(Path.Combine(FolderPath, mark), attr[0]);

                    string file_name = script.Name;
                    // Characters that are invalid in file names are swapped for their full-width
                    // forms so the script name still works as a file name; control characters
                    // are removed.
                    file_name = file_name.Replace("*", "＊");
                    file_name = file_name.Replace(">", "＞");
                    file_name = file_name.Replace("<", "＜");
                    file_name = file_name.Replace(@"/", @"／");
                    // Each printable ASCII character still invalid in a file name is shifted by
                    // 0xFEE0 into the full-width block, so '?' (0x3F) becomes '？' (0xFF1F).
                    // Characters at or below space, or at DEL and above, are deleted instead.
                    foreach (char c in Path.GetInvalidFileNameChars())
                        file_name = (c > ' ' && c < (char)0x7F) ? file_name.Replace(c, (char)(c + 0xFEE0)) : file_name.Replace(c.ToString(), string.Empty);
                    // Two scripts with the same cleaned name under the same folder map to one
                    // path, and the later write overwrites the earlier.
                    string filename = Path.Combine(taget_relaized_folder, file_name + @".xs");

                    // The file content is a "{@type:filter}" header line followed by the script
                    // code.
                    string str_script = @"{@type:filter}" + "\n" + script.XS;

                    // A newline follows every semicolon wherever it occurs, so "a;b;" becomes
                    // "a;", "b;" and an empty last line.
                    str_script = str_script.Replace(";", ";\n");

                    if (!Directory.Exists(taget_relaized_folder))
                    {
                        // CreateDirectory builds every missing level of the nested path, including
                        // FolderPath itself.
                        Directory.CreateDirectory(taget_relaized_folder);
                    }

                    // Passing false overwrites any existing file. Encoding.UTF8 writes a
                    // byte-order mark at the start.
                    using (var stream = new StreamWriter(filename, false, Encoding.UTF8))
                    {
                        stream.Write(str_script);
                        stream.Close();
                    }
                }
            }
            return "";
        }

        public static XmlDocument CreateXSXmlDoc(ScriptDoc script, string strLang)
        {
            // Wraps the single script in an array and reuses the array overload.
            return XmlHelper.CreateXSXmlDoc(new ScriptDoc[] { script }, strLang);
        }

        public static XmlDocument CreateXSXmlDoc(IEnumerable<ScriptDoc> scripts, string strLang)
        {
            return XmlHelper.CreateXSXmlDoc(scripts.ToArray(), strLang);
        }

        public static XmlDocument CreateXSXmlDoc(ScriptDoc[] scripts, string strLang)
        {
            // The document comes with a declaration for strLang. The document itself is both the
            // target node and the owner, so the Scripts element becomes the root and compile
            // status is not written.
            XmlDocument doc = CreateXmlDocument(strLang);
            XmlHelper.AppendScriptsToXmlNode(scripts, doc, doc, strLang, false);
            return doc;
        }
        #endregion

        #region Append ScriptDoc

        /// <summary>
        /// Method to convert a ScriptDoc to XmlElement
        /// </summary>
        /// <param name="script">ScriptDoc</param>
        /// <param name="doc">Target XmlDocument</param>
        /// <returns></returns>
        public static XmlElement AppendScriptToXmlNode(ScriptDoc script, XmlNode target_node, XmlDocument doc, XmlHelper.ScriptAttributes attrs = XmlHelper.ScriptAttributes.Default, XmlHelper.ScriptNodes nodes = XmlHelper.ScriptNodes.Default, XmlHelper.ScriptFormat format = XmlHelper.ScriptFormat.XSB)
        {
            // Each ScriptAttributes bit gates one attribute, each ScriptNodes bit one child
            // element, and ScriptFormat picks how object payloads are stored. The defaults produce
            // Default attributes (value 383), all five child elements, and CDATA-wrapped payloads.
            XmlElement scriptnode = target_node.AppendChild(doc.CreateElement(@"Script")) as XmlElement;
            if ((attrs & XmlHelper.ScriptAttributes.Type) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute("Type", Convert.ToString(script.Scripttype));
            if ((attrs & XmlHelper.ScriptAttributes.Name) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute("Name", string.IsNullOrEmpty(script.Name) ? string.Empty : script.Name);
            if ((attrs & XmlHelper.ScriptAttributes.ID) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute("ID", string.IsNullOrEmpty(script.ID) ? string.Empty : script.ID);
            if ((attrs & XmlHelper.ScriptAttributes.ReturnType) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute("ReturnType", Convert.ToString((int)script.RetType));
            if ((attrs & XmlHelper.ScriptAttributes.ExecType) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute(@"ExecType", Convert.ToString((int)script.ExecType));
            if ((attrs & XmlHelper.ScriptAttributes.Folder) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute(@"Folder", script.Folder.FullPath);
            if ((attrs & XmlHelper.ScriptAttributes.UpdateTime) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute(@"UpdateTime", Utils.DateTimeToFormatString(script.UpdateTime));
            if ((attrs & XmlHelper.ScriptAttributes.CompileStatus) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute(@"CompileStatus", ((int)script.CompileStatus).ToString());
            if ((attrs & XmlHelper.ScriptAttributes.Version) != XmlHelper.ScriptAttributes.None)
                scriptnode.SetAttribute("Version", Convert.ToString(script.Version));

            if ((nodes & XmlHelper.ScriptNodes.Desc) != XmlHelper.ScriptNodes.None)
            {
                XmlElement desc = doc.CreateElement(@"Desc");
                // CDATA keeps code or description containing < or & literal. CreateScriptDoc
                // recovers the text with InnerText.
                desc.AppendChild(doc.CreateCDataSection(script.Description));
                scriptnode.AppendChild(desc);
            }

            if ((nodes & XmlHelper.ScriptNodes.Code) != XmlHelper.ScriptNodes.None)
            {
                XmlElement code = doc.CreateElement(@"Code");
                code.AppendChild(doc.CreateCDataSection(script.XS));
                scriptnode.AppendChild(code);
            }

            if ((nodes & XmlHelper.ScriptNodes.Arg) != XmlHelper.ScriptNodes.None)
            {
                // XSB writes an Arg element whose CDATA holds ParamList.ToString(). That is the
                // text CreateScriptDoc passes to Deserialize. NoCDATA serializes the object tree
                // as child elements straight under Script. When both bits are set, both forms are
                // written.
                if ((format & XmlHelper.ScriptFormat.XSB) != XmlHelper.ScriptFormat.None)
                {
                    scriptnode.AppendChild(doc.CreateElement(@"Arg")).AppendChild(doc.CreateCDataSection(script.ParamList.ToString()));
                }
                if ((format & XmlHelper.ScriptFormat.NoCDATA) != XmlHelper.ScriptFormat.None)
                {
                    XmlHelper.Serialize(script.ParamList, scriptnode, doc);
                }
            }

            // Plots are also written for indicator scripts when the Plots bit is clear. Only in
            // that case is the Type attribute tested, so attrs must then include Type. Without it
            // GetAttribute returns an empty string and Convert.ToInt16 throws FormatException.
            if ((nodes & XmlHelper.ScriptNodes.Plots) != XmlHelper.ScriptNodes.None
                || Convert.ToInt16(scriptnode.GetAttribute(@"Type")) == (int)ScriptType.Indicator)
            {
                if ((format & XmlHelper.ScriptFormat.XSB) != XmlHelper.ScriptFormat.None)
                {
                    scriptnode.AppendChild(doc.CreateElement(@"Plots")).AppendChild(doc.CreateCDataSection(script.PlotList.ToString()));
                }
                if ((format & XmlHelper.ScriptFormat.NoCDATA) != XmlHelper.ScriptFormat.None)
                {
                    XmlHelper.Serialize(script.PlotList, scriptnode, doc);
                }
            }

            if ((nodes & XmlHelper.ScriptNodes.Extra) != XmlHelper.ScriptNodes.None)
            {
                // Extra follows the same XSB and NoCDATA rules as Arg and Plots.
                if ((format & XmlHelper.ScriptFormat.XSB) != XmlHelper.ScriptFormat.None)
                {
                    scriptnode.AppendChild(doc.CreateElement(@"Extra")).AppendChild(doc.CreateCDataSection(script.Extra.ToString()));
                }
                if ((format & XmlHelper.ScriptFormat.NoCDATA) != XmlHelper.ScriptFormat.None)
                {
                    XmlHelper.Serialize(script.Extra, scriptnode, doc);
                }
            }
            // The Script element is already attached to target_node. It is returned so callers can
            // add more attributes.
            return scriptnode;
        }

        /// <summary>
        /// Method to convert a ScriptDoc to a Scripts node
        /// </summary>
        /// <param name="script">ScriptDoc</param>
        /// <param name="target_node"></param>
        /// <param name="doc">Target XmlDocument</param>
        /// <returns></returns>
        public static XmlElement AppendScriptsToXmlNode(ScriptDoc script, XmlNode target_node, XmlDocument doc, string sLang)
        {
            // Wraps the single script in an array. Compile status is not written.
            return XmlHelper.AppendScriptsToXmlNode(new ScriptDoc[] { script }, target_node, doc, sLang, false);
        }

        /// <summary>
        /// Method to convert a ScriptDoc List to a Scripts node
        /// </summary>
        /// <param name="scripts">ScriptDoc</param>
        /// <param name="target_node"></param>
        /// <param name="doc">Target XmlDocument</param>
        /// <returns></returns>
        public static XmlElement AppendScriptsToXmlNode(IEnumerable<ScriptDoc> scripts, XmlNode target_node, XmlDocument doc, string sLang, bool NeedCompileStatus)
        {
            // An existing Scripts child of target_node is reused and its attributes are
            // overwritten, so repeated calls add Script elements under one element. AppID, UserID
            // and StatusMask come from the first script only. An empty sequence makes First throw
            // InvalidOperationException. A null sLang throws at ToUpper.
            XmlElement scriptsnode = target_node.SelectSingleNode(@"./Scripts") as XmlElement;
            if (scriptsnode == null)
                scriptsnode = target_node.AppendChild(doc.CreateElement(@"Scripts")) as XmlElement;
            scriptsnode.SetAttribute("AppID", scripts.First().AppID);
            scriptsnode.SetAttribute("UserID", scripts.First().UserID);
            // The root Version is always "3". Each script's own Version goes on its Script element
            // through the Default attribute set.
            scriptsnode.SetAttribute("Version", "3");
            scriptsnode.SetAttribute("Lang", sLang.ToUpper());
            scriptsnode.SetAttribute("StatusMask", scripts.First().StatusMask);
            foreach (ScriptDoc script in scripts)
            {
                // Default attributes exclude CompileStatus. That is why it is added here, together
                // with CompileMsg, only when requested.
                XmlElement node = XmlHelper.AppendScriptToXmlNode(script, scriptsnode, doc);
                if (NeedCompileStatus)
                {
                    node.SetAttribute("CompileStatus", ((int)script.CompileStatus).ToString());
                    node.SetAttribute("CompileMsg", script.CompileMsg);
                }
            }
            return scriptsnode;
        }

        #endregion

        #endregion

        #region Mapping Fields and Attributes
        /// <summary>
        /// 型态转换
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string CustomConversion(object obj, Type type)
        {
            // Null returns null, which MappingFieldsToAttributes treats as nothing to write. The
            // enum test uses the runtime type of obj, while the bool and DateTime tests use the
            // declared type. A bool? property therefore skips the "0"/"1" form: it goes through
            // ChangeType and gives "True" or "False".
            if (obj == null) return null;
            Type untype;
            if (obj.GetType().IsEnum) { return ((int)obj).ToString(); }
            if (type == typeof(bool))
            {
                if ((bool)obj == false)
                    return "0";
                else
                    return "1";
            }
            if (type == typeof(DateTime))
            {
                return Convert.ToDateTime(obj).ToString(@"yyyyMMdd-HHmmss");
            }
            // Nullable declared types are converted to their underlying type. ToString then uses
            // the current culture, so 1.5 can become "1,5" under some cultures.
            untype = Nullable.GetUnderlyingType(type);
            return Convert.ChangeType(obj, untype ?? type).ToString();
        }
        /// <summary>
        /// 型态转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static object CustomConversion(string value, Type type)
        {
            // Enum.Parse accepts both member names (case-sensitive) and numeric text, so the "3"
            // written by the other overload reads back.
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(bool))
            {
                // Any text other than "0", including an empty string or "false", becomes true.
                return (value == "0") ? false : true;
            }
            // Text not in the exact yyyyMMdd-HHmmss form falls through to ChangeType, which parses
            // it as a DateTime with current-culture rules. A DateTime? member always takes that
            // path.
            if (type == typeof(DateTime) && DateTime.TryParseExact(value, @"yyyyMMdd-HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
            {
                return dt;
            }
            Type untype = Nullable.GetUnderlyingType(type);
            // The conversion uses the current culture, and text that cannot be parsed throws. An
            // empty string for an int member throws FormatException, for example.
            return Convert.ChangeType(value, untype ?? type);
        }

        /// <summary>
        /// 检查第一个和最后一个字符是否存在_
        /// </summary>
        /// <param name="sOriName"></param>
        /// <returns></returns>
        private static string FieldNameStandardization(string sOriName)
        {
            // The name loses its first and last character only when both are underscores, so
            // "_ID_" becomes "ID" while "_ID" stays unchanged. An empty name makes First throw
            // InvalidOperationException. A lone "_" gives Substring(1, -1), which throws
            // ArgumentOutOfRangeException.
            if (sOriName.First().Equals('_'))
            {
                if (sOriName.Last().Equals('_'))
                {
                    // remove chr 95 for first and last character, which mean '_'
                    return sOriName.Substring(1, sOriName.Length - 2);
                }
            }
            return sOriName;
        }


        /// <summary>
        /// To mapping class fields to Xml attributes
        /// </summary>
        /// <typeparam name="T">The explict class type</typeparam>
        /// <param name="obj">The target Object</param>
        /// <param name="TargetNode">The target Xml Element</param>
        /// <param name="TargetDoc">The target Xml Document</param>
        /// <param name="flags">Binding flags</param>
        public static XmlNode MappingFieldsToAttributes<T>(T obj, XmlNode TargetNode, XmlDocument TargetDoc, BindingFlags flags = BindingFlags.Public | BindingFlags.Instance) where T : new()
        {
            // Members are read from the runtime type of obj, properties first and then fields,
            // skipping any marked XmlIgnore. An indexer is kept out only by XmlIgnore, since
            // GetValue(obj, null) throws on a public indexer without it. Null values and empty
            // strings are not written, so reading back leaves those members at their initial
            // values.
            var properties = from prop in obj.GetType().GetProperties(flags)
                             where prop.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).FirstOrDefault() == null
                             select prop;
            foreach (var prop in properties)
            {
                String str = string.Empty;
                str = CustomConversion(prop.GetValue(obj, null), prop.PropertyType);
                if (!string.IsNullOrEmpty(str))
                {
                    String attrname = prop.Name;
                    XmlName xn = (XmlName)prop.GetCustomAttributes(typeof(XmlName), false).FirstOrDefault();
                    if (xn != null)
                        attrname = xn.Name;
                    // The attribute name is the XmlName override or the member name, then
                    // standardized. If a later member maps to the same name, Append replaces the
                    // earlier attribute.
                    TargetNode.Attributes.Append(TargetDoc.CreateAttribute(FieldNameStandardization(attrname))).Value = str;
                }
            }
            var fields = from field in obj.GetType().GetFields(flags)
                         where field.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).FirstOrDefault() == null
                         select field;
            foreach (var field in fields)
            {
                String fieldvalue = string.Empty;
                fieldvalue = CustomConversion(field.GetValue(obj), field.FieldType);
                if (!string.IsNullOrEmpty(fieldvalue))
                {
                    String attrname = field.Name;
                    XmlName xn = (XmlName)field.GetCustomAttributes(typeof(XmlName), false).FirstOrDefault();
                    if (xn != null)
                        attrname = xn.Name;
                    TargetNode.Attributes.Append(TargetDoc.CreateAttribute(FieldNameStandardization(attrname))).Value = fieldvalue;
                }
            }
            // Attributes kept aside during deserialization are written back last. A key already
            // written by a mapped member is skipped, so the member's current value wins. Keys are
            // used as stored, without standardization.
            var prop_Extra = obj.GetType().GetProperty("ExtraAttributes", flags);
            if (prop_Extra != null)
            {
                // 保證在此之前已經完成反序列化
                Dictionary<string, string> extras = prop_Extra.GetValue(obj, null) as Dictionary<string, string>;
                if (extras != null)
                {
                    foreach (var item in extras)
                    {
                        if (TargetNode.Attributes[item.Key] == null)
                            TargetNode.Attributes.Append(TargetDoc.CreateAttribute(item.Key)).Value = item.Value; ;
                    }
                }
            }
            return TargetNode;
        }

        /// <summary>
        /// To mapping xml attributes to class fields
        /// </summary>
        /// <typeparam name="T">The explict class type</typeparam>
        /// <param name="TargetNode">Source Xml Node</param>
        /// <param name="obj">The target Object</param>
        /// <param name="flags">Binding flags</param>
        public static T MappingAttributesToFields<T>(XmlElement TargetNode, T obj, BindingFlags flags = BindingFlags.Public | BindingFlags.Instance) where T : new()
        {
            // Delegates to the untyped version and casts the same instance back to T.
            return (T)XmlHelper.InternalMappingAttributesToFields(TargetNode, obj, flags);
        }

        /// <summary>
        /// To mapping xml attributes to class fields
        /// </summary>
        /// <param name="TargetNode">Source Xml Node</param>
        /// <param name="obj">The target Object</param>
        /// <param name="flags">Binding flags</param>
        public static object InternalMappingAttributesToFields(XmlElement TargetNode, object obj, BindingFlags flags = BindingFlags.Public | BindingFlags.Instance)
        {
            // Records the property names consumed, ignoring case, so the remaining attributes can
            // be kept in ExtraAttributes. Only property names are recorded, and in their raw form.
            // An attribute read into a field, or into a property named like _X_, therefore also
            // lands in the extras.
            HashSet<string> setFixedFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var properties = from prop in obj.GetType().GetProperties(flags)
                             where prop.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).FirstOrDefault() == null
                             select prop;
            foreach (var prop in properties)
            {
                string str_NameAttr = prop.Name;
                XmlName xn = (XmlName)prop.GetCustomAttributes(typeof(XmlName), false).FirstOrDefault();
                if (xn != null)
                    str_NameAttr = xn.Name;
                // The presence test and the read both use the standardized XmlName or member
                // name, matching the attribute name written by MappingFieldsToAttributes.
                if (TargetNode.HasAttribute(FieldNameStandardization(str_NameAttr)))
                {
                    setFixedFields.Add(str_NameAttr);
                    // Conversion failures propagate to the caller. Members whose attribute is
                    // absent are left untouched.
                    prop.SetValue(obj, CustomConversion(TargetNode.GetAttribute(FieldNameStandardization(str_NameAttr)), prop.PropertyType), null);
                }
            }

            var fields = from field in obj.GetType().GetFields(flags)
                         where field.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).FirstOrDefault() == null
                         select field;
            foreach (var field in fields)
            {
                string str_NameAttr = field.Name;
                XmlName xn = (XmlName)field.GetCustomAttributes(typeof(XmlName), false).FirstOrDefault();
                if (xn != null)
                    str_NameAttr = xn.Name;
                if (TargetNode.HasAttribute(FieldNameStandardization(str_NameAttr)))
                {
                    field.SetValue(obj, CustomConversion(TargetNode.GetAttribute(FieldNameStandardization(str_NameAttr)), field.FieldType));
                }
            }

            // create ExtraAttributes
            Dictionary<string, string> extras = new Dictionary<string, string>();
            // Every attribute not claimed by a property is copied, and a duplicate key keeps the
            // last value.
            foreach (XmlAttribute attr in TargetNode.Attributes)
            {
                if (!setFixedFields.Contains(attr.Name))
                    extras[attr.Name] = attr.Value;
            }

            var prop_Extra = obj.GetType().GetProperty("ExtraAttributes", flags);
            if (prop_Extra != null)
            {
                // The property is set only when it is writable and of exactly Dictionary<string,
                // string>. It then receives a new dictionary on every call, empty if nothing was
                // left over.
                if (prop_Extra.CanWrite && prop_Extra.PropertyType == typeof(Dictionary<string, string>))
                {
                    prop_Extra.SetValue(obj, extras);
                }
            }

            // The same instance passed in is returned, now filled.
            return obj;
        }

        #endregion
        #region Serialize and Deserialize T
        /// <summary>
        /// Method to convert a custom Serializable to an XmlDocument
        /// </summary>
        /// <param name="obj">XmlSerializable</param>
        /// <returns>The serialized XML document</returns>
        public static XmlDocument Serialize(XmlSerializable obj)
        {
            // Null returns null. The root element is named after the runtime type, with no XmlName
            // or CDATA handling, unlike the element overload. DeclaredOnly limits attributes to
            // members declared on that type itself.
            if (obj == null) return null;
            XmlDocument doc = new XmlDocument();

            XmlElement RootNode = doc.AppendChild(doc.CreateElement(obj.GetType().Name)) as XmlElement;

            XmlHelper.MappingFieldsToAttributes(obj, RootNode, doc, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // The object's own items are its child nodes. Each is written by the element overload
            // below.
            if (obj.Count > 0)
            {
                foreach (XmlSerializable item in obj)
                {
                    XmlHelper.Serialize(item, RootNode, doc);
                }
            }

            return doc;
        }

        /// <summary>
        /// Appends obj under target as an element named by XmlName or the type name. A type
        /// carrying XmlCDataNode itself (inherit is false) is written as a bare CDATA section of
        /// its ToString text. In that case the result is null, because a CDATA section is not an
        /// XmlElement.
        /// </summary>
        public static XmlElement Serialize(XmlSerializable obj, XmlElement target, XmlDocument doc)
        {
            if (obj == null) return null;
            XmlElement Node = null;
            if (obj.GetType().GetCustomAttributes(typeof(XmlCDataNode), false).FirstOrDefault() != null)
                return target.AppendChild(doc.CreateCDataSection(obj.ToString())) as XmlElement;

            string nodename = obj.GetType().Name;
            XmlName xn = (XmlName)obj.GetType().GetCustomAttributes(typeof(XmlName), false).FirstOrDefault();
            if (xn != null)
                nodename = xn.Name;

            Node = target.AppendChild(doc.CreateElement(nodename)) as XmlElement;

            // Derived CDATA and PCDATA types get their text as the first child of the element.
            // Deserialize reads it back from FirstChild.
            if (obj is XmlSerializableCData)
            {
                Node.AppendChild(doc.CreateCDataSection((obj as XmlSerializableCData).CDATA));
            }
            else if (obj is XmlSerializablePCData)
            {
                Node.AppendChild(doc.CreateTextNode((obj as XmlSerializablePCData).PCDATA));
            }

            XmlHelper.MappingFieldsToAttributes(obj, Node, doc, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            if (obj.Count > 0)
            {
                foreach (XmlSerializable item in obj)
                {
                    XmlHelper.Serialize(item, Node, doc);
                }
            }
            // An element with no children and no attributes is removed again and null is returned.
            // Objects holding only default or empty values leave no trace in the output.
            if (Node.ChildNodes.Count <= 0 && Node.Attributes.Count <= 0)
            {
                target.RemoveChild(Node);
                return null;
            }

            return Node;
        }

        /// <summary>
        /// If you were Deserialize an inherited object. You should call this method through subclass.
        /// </summary>
        /// <typeparam name="T">Specific objecttype.</typeparam>
        /// <param name="sXml">XmlDocument String</param>
        /// <returns></returns>
        public static T Deserialize<T>(string sXml) where T : XmlSerializable, new()
        {
            // Null or empty input yields a default new T(). Whitespace-only input trims to empty
            // and makes LoadXml throw. Parse errors are logged together with the XML text and
            // rethrown.
            T XmlObject;
            if (string.IsNullOrEmpty(sXml))
            {
                return new T();
            }
            // 去掉空白符
            sXml = sXml.Trim();
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(sXml);
            }
            catch (Exception e)
            {
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("Xml", sXml);
                GlobalConfig.Logger.LogException(e, nvc);
                throw;
            }
            XmlElement root_node = null;
            // The first element child is the root. The XML declaration and any leading comments
            // are skipped.
            foreach (XmlNode item in doc.ChildNodes)
            {
                if (item is XmlElement)
                {
                    root_node = item as XmlElement;
                    break;
                };
            }
            return Deserialize<T>(root_node);
        }

        /// <summary>
        /// Deserialize the node
        /// </summary>
        /// <typeparam name="T">Specific objecttype.</typeparam>
        /// <param name="node">XmlElement</param>
        /// <returns></returns>
        public static T Deserialize<T>(XmlElement node) where T : XmlSerializable
        {
            // Do Assert the Name of TypeOf(T) is available!!
            Type Ttype = typeof(T);
            // The object created is of type T whatever the node's name, so the element name is not
            // checked. The attributes are read with Public|Instance and no DeclaredOnly, so
            // inherited members are filled as well.
            XmlSerializable serial = null;
            try
            {
                serial = Activator.CreateInstance(Ttype) as XmlSerializable;
                XmlHelper.InternalMappingAttributesToFields(node, serial);
            }
            catch (Exception e)
            {
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("node", node.OuterXml);
                GlobalConfig.Logger.LogException(e, nvc);
                throw;
            }
            // Children are read recursively, with types resolved relative to T's namespace and
            // assembly.
            return (T)XmlHelper.Deserialize(ref serial, Ttype, node);
        }

        /// <summary>
        /// Fills parent from parent_node's children. A CDATA or PCDATA parent takes the value of
        /// the node's first child, so a node with no children throws NullReferenceException there.
        /// Each child element's name is looked up as a top-level type in parent_type's namespace
        /// and assembly. Nested classes, names that match no type, and non-element nodes are
        /// skipped.
        /// </summary>
        protected static XmlSerializable Deserialize(ref XmlSerializable parent, Type parent_type, XmlElement parent_node)
        {
            // value
            if (parent is XmlSerializableCData)
            {
                (parent as XmlSerializableCData).CDATA = parent_node.FirstChild.Value;
            }
            else if (parent is XmlSerializablePCData)
            {
                (parent as XmlSerializablePCData).PCDATA = parent_node.FirstChild.Value;
            }

            foreach (XmlNode item in parent_node.ChildNodes)
            {
                XmlElement node = item as XmlElement;
                if (node == null) continue;
                // Reflect the sub class by the class name which is equal to Node name
                Type type = parent_type.Assembly.GetType(String.Format(@"{0}.{1}", parent_type.Namespace, node.Name));
                if (type == null) continue;
                XmlSerializable sub_item = null;
                try
                {
                    sub_item = Activator.CreateInstance(type) as XmlSerializable;
                    XmlHelper.InternalMappingAttributesToFields(node, sub_item);
                }
                catch (Exception e)
                {
                    NameValueCollection nvc = new NameValueCollection();
                    nvc.Add("node", node.OuterXml);
                    GlobalConfig.Logger.LogException(e, nvc);
                    throw;
                }

                // Add drops null results and, on a unitary parent, a second child of the same
                // type. The first such child read is the one kept.
                parent.Add(XmlHelper.Deserialize(ref sub_item, type, node));
            }
            return parent;
        }
        #endregion

        #region Script Enums and Serializable Types

        /// <summary>
        /// Bit flags choosing which Script attributes AppendScriptToXmlNode writes. Default is 383
        /// (1+2+4+8+16+32+64+256). List is 167 (1+2+4+32+128).
        /// </summary>
        public enum ScriptAttributes : uint
        {
            /// <summary>
            /// NULL
            /// </summary>
            None = 0,
            /// <summary>
            /// (Script/@Type)
            /// </summary>
            Type = 1,
            /// <summary>
            /// (Script/@Name)
            /// </summary>
            Name = 2,
            /// <summary>
            /// (Script/@ID)
            /// </summary>
            ID = 4,
            /// <summary>
            /// (Script/@ReturnType)
            /// </summary>
            ReturnType = 8,
            /// <summary>
            /// (Script/@ExecType)
            /// </summary>
            ExecType = 16,
            /// <summary>
            /// (Script/@Folder)
            /// </summary>
            Folder = 32,
            /// <summary>
            /// (Script/@UpdateTime)
            /// </summary>
            UpdateTime = 64,
            /// <summary>
            /// (Script/@CompileStatus)
            /// </summary>
            CompileStatus = 128,
            /// <summary>
            /// (Script/@Version)
            /// </summary>
            Version = 256,

            /// <summary>
            /// [383] all but CompileStatus
            /// </summary>
            Default = Type | Name | ID | ReturnType | ExecType | Folder | UpdateTime | Version,

            /// <summary>
            /// [167] Type Name ID Folder CompileStatus
            /// </summary>
            List = Type | Name | ID | Folder | CompileStatus,
        }

        /// <summary>
        /// Bit flags choosing which Script child elements AppendScriptToXmlNode writes. Default is
        /// 31, all five. List is 20 (4+16).
        /// </summary>
        public enum ScriptNodes : uint
        {
            /// <summary>
            /// NULL 
            /// </summary>
            None = 0,
            /// <summary>
            /// Desc
            /// </summary>
            Desc = 1,
            /// <summary>
            /// Code
            /// </summary>
            Code = 2,
            /// <summary>
            /// Arg
            /// </summary>
            Arg = 4,
            /// <summary>
            /// Plots
            /// </summary>
            Plots = 8,
            /// <summary>
            /// Extra
            /// </summary>
            Extra = 16,
            Default = Desc | Code | Arg | Plots | Extra,
            /// <summary>
            /// List = Arg + Extra 
            /// </summary>
            List = Arg | Extra
        }

        /// <summary>
        /// XSB stores each payload as CDATA text inside a wrapper element, which CreateScriptDoc
        /// can read. NoCDATA appends the serialized object elements directly under Script. The two
        /// bits can be combined.
        /// </summary>
        public enum ScriptFormat : uint
        {
            None = 0,
            XSB = 1,
            NoCDATA = 2,

            Default = XSB,
            List = NoCDATA,
        }

        /// <summary>
        /// A node of an XML tree that is also the list of its own child nodes. Public properties
        /// and fields become attributes, and items become child elements. Equality compares
        /// declared properties and then children in order. Lookups by type match the exact runtime
        /// type.
        /// </summary>
        public class XmlSerializable : ListTemp<XmlSerializable>, IEquatable<XmlSerializable>
        {
            /// <summary>
            /// When true, Add accepts at most one child of each runtime type.
            /// </summary>
            protected bool m_bIsUnitaryChild;
            public XmlSerializable()
            {
            }
            public XmlSerializable(XmlSerializable rhs)
                : base(rhs.m_container)
            {
                // Copies the unitary flag from rhs as well.
                m_bIsUnitaryChild = rhs.m_bIsUnitaryChild;
            }

            public XmlSerializable(bool bIsUnitaryChild)
            { 
                m_bIsUnitaryChild = bIsUnitaryChild;
            }

            public XmlSerializable(IEnumerable<XmlSerializable> coll)
                : base(coll)
            {
            }
            /// <summary>
            /// 查询指定类型的子节点列表
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <returns></returns>
            public List<T> GetChilds<T>() where T : XmlSerializable
            {
                // Uses is, so children of types derived from T are included. Query and Find accept
                // only the exact type.
                List<T> list = new List<T>();
                foreach (var item in this)
                {
                    if (item is T)
                    {
                        list.Add(item as T);
                    }
                }
                return list;
            }
            /// <summary>
            /// 查询指定类型的子节点
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <returns></returns>
            public T Query<T>() where T : XmlSerializable
            {
                // Goes through the type indexer, which creates and appends a missing child. The
                // result is never null, but the list may grow.
                return this[typeof(T)] as T;
            }
            /// <summary>
            /// 查询指定类型的子节点
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <returns></returns>
            public T Find<T>() where T : XmlSerializable
            {
                // Returns null for a missing child and never adds one.
                return this.Find(typeof(T)) as T;
            }
            /// <summary>
            /// 查询此子节点是否存在
            /// <para>If the node type contains in the Node dictionary.</para>
            /// </summary>
            /// <param name="node_type"></param>
            /// <returns></returns>
            public virtual bool ContainsTypeNode(Type node_type)
            {
                // Compares exact runtime types, so a derived-type child does not count.
                foreach (var item in this)
                {
                    if (item.GetType().Equals(node_type))
                        return true;
                }
                return false;
            }

            [System.Xml.Serialization.XmlIgnore]
            protected virtual XmlSerializable this[Type node_type]
            {
                // Returns the first child of exactly node_type. If there is none, it creates one
                // with Activator, which needs a public parameterless constructor, and appends it.
                get
                {
                    foreach (var item in this)
                    {
                        if (item.GetType().Equals(node_type))
                            return item;
                    }
                    XmlSerializable node = Activator.CreateInstance(node_type) as XmlSerializable;
                    this.Add(node);
                    return node;
                }
                set
                {
                    // Replaces the first child of exactly node_type, or appends value if there is
                    // none.
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (this[i].GetType().Equals(node_type))
                        {
                            this[i] = value;
                            return;
                        }
                    }
                    this.Add(value);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public override XmlSerializable this[XmlSerializable obj]
            {
                // Matches by the value-based Equals below, not by reference. An equal child is
                // returned in place of obj. Otherwise obj itself is appended and returned.
                get
                {
                    foreach (var item in this)
                    {
                        if (item.Equals(obj))
                            return item;
                    }
                    this.Add(obj);
                    return obj;
                }
                set
                {
                    // On a unitary parent holding a same-type child with different values, the Add
                    // call drops value, and the old child stays.
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (this[i].Equals(obj))
                        {
                            this[i] = value;
                            return;
                        }
                    }
                    this.Add(value);
                }
            }

            /// <summary>
            /// 直接查询此类型子节点
            /// </summary>
            /// <param name="node_type"></param>
            /// <returns></returns>
            public virtual XmlSerializable Find(System.Type node_type)
            {
                // Exact-type search with no side effects.
                foreach (var item in this)
                {
                    if (item.GetType() == node_type)
                        return item;
                }
                return null;
            }
            /// <summary>
            /// 直接查询此子节点
            /// </summary>
            /// <param name="item"></param>
            /// <returns></returns>
            public virtual XmlSerializable Find(XmlSerializable item)
            {
                // Returns the stored child that compares equal by value, which can be a different
                // instance from item.
                foreach (var rhs in this)
                {
                    if (rhs.Equals(item))
                        return rhs;
                }
                return null;
            }

            /// <summary>
            /// A null item is ignored. On a unitary parent, a same-type duplicate is dropped
            /// silently and the existing child is kept.
            /// </summary>
            public override void Add(XmlSerializable item)
            {
                if (item == null)
                {
                    return;
                }
                if (m_bIsUnitaryChild && ContainsTypeNode(item.GetType()))
                {
                    return;
                }
                base.Add(item);
            }
            /// <summary>
            /// 这相应子节点是唯一的，不会发生重复
            /// </summary>
            /// <param name="node"></param>
            public virtual void Set(XmlSerializable node)
            {
                // Relies on value equality. A child equal to node is replaced, and a differing one
                // is subject to Add's unitary rule.
                if (node == null)
                {
                    return;
                }
                this[node] = node;
            }

            /// <summary>
            /// Removes only the first exact-type match. Returning at once ends the loop before the
            /// list changed under it is enumerated further.
            /// </summary>
            public void Remove(Type node_type)
            {
                foreach (XmlSerializable item in this)
                {
                    if (item.GetType().Equals(node_type))
                    {
                        base.Remove(item);
                        return;
                    }
                }
            }


            /// <summary>
            /// A null obj throws NullReferenceException. Only public, non-ignored properties
            /// declared on the runtime type itself are compared, and fields are not compared.
            /// SequenceEqual then compares children with this same Equals, so the comparison is
            /// deep.
            /// </summary>
            public virtual bool Equals(XmlSerializable obj)
            {
                if (!this.GetType().Equals(obj.GetType()))
                {
                    return false;
                }

                var properties = from prop in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                 where prop.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).FirstOrDefault() == null
                                 select prop;
                foreach (var prop in properties)
                {
                    Object left = prop.GetValue(this, null);
                    Object right = prop.GetValue(obj, null);
                    if (left != null || right != null)
                    {
                        if (left == null || right == null)
                            return false;
                        if (!left.Equals(right))
                            return false;
                    }
                }
                if (!this.SequenceEqual(obj))
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Gives the full XML of this subtree. AppendScriptToXmlNode wraps this text in CDATA,
            /// and Deserialize&lt;T&gt;(string) reads it back.
            /// </summary>
            public override string ToString()
            {
                return XmlHelper.Serialize(this).OuterXml;
            }

        }

        /// <summary>
        /// Holds raw CDATA text. Serialize writes it as a bare CDATA section, and ToString returns
        /// the text itself.
        /// </summary>
        [XmlCDataNode]
        public class XmlSerializableCData : XmlSerializable
        {
            public string CDATA
            {
                get;
                set;
            }
            public XmlSerializableCData()
            {
            }
            public override string ToString()
            {
                return this.CDATA;
            }
            public override bool Equals(XmlSerializable obj)
            {
                // Compares the text ordinally and case-sensitively against obj's ToString,
                // whatever obj's type. A null CDATA throws NullReferenceException.
                return CDATA.Equals(obj.ToString(), StringComparison.Ordinal);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Holds text written as an ordinary text node inside its element.
        /// </summary>
        [XmlPCDataNode]
        public class XmlSerializablePCData : XmlSerializable
        {
            public string PCDATA
            {
                get;
                set;
            }
            public XmlSerializablePCData()
            {
            }
            public override string ToString()
            {
                return this.PCDATA;
            }
            public override bool Equals(XmlSerializable obj)
            {
                // Unlike the CDATA type, this comparison ignores case, so "ABC" and "abc" are
                // equal.
                return PCDATA.Equals(obj.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        #endregion
    }
}

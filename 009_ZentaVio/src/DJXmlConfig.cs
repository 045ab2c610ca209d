/*
 * Loads an XML configuration from a file, a string or an inline node, keeps the parsed document
 * and the chosen configuration node, and can save the document back. After a file load, when
 * HasPrivateData is 1, values held in separate private XML files are merged in. First, whole
 * MessageBlock fragments replace <MessageBlock id="..." /> placeholders; then single Message
 * values replace {%id%} tokens; the merged text is then reparsed into a fresh document. The
 * private data comes from DJEnv.xml and the process's own XML file, or from variants found beside
 * them, under a parent's or grandparent's "private" folder, or under DJConstant.PRIVATEROOT. A
 * loaded file can set that root itself through /Application/Config. The m_privateMerged flag ties
 * these steps to SaveConfig, so merged values are not written over the loaded file by default.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Security;

namespace ZentaVio
{
    /// <summary>
    /// XML资料解析
    /// </summary>
    public class DJXmlConfig
    {

        /// <summary>
        /// The default of 1 turns private data merging on for each SetConfigFile call; any other
        /// value skips it.
        /// </summary>
        private int m_hasPrivateData = 1;
        /// <summary>
        /// Set once private data were merged into the loaded document, which then holds the
        /// merged values and no longer the file's own content.
        /// </summary>
        private bool m_privateMerged;
        private XmlDocument m_doc;
        /// <summary>
        /// Null after a failed load; callers check ConfNode to tell success from failure, since the
        /// load methods return 1 either way.
        /// </summary>
        private XmlNode m_confNode;
        private string m_fileName;

        public string FileName
        {
            get { return m_fileName; }
        }
        public XmlNode ConfNode
        {
            get { return m_confNode; }
        }
        public int HasPrivateData
        {
            get { return this.m_hasPrivateData; }
            set { this.m_hasPrivateData = value; }
        }
        /// <summary>
        /// 是否忽略注释
        /// </summary>
        private bool m_ignoreComments = false;
        public bool IgnoreComments
        {
            get { return m_ignoreComments; }
            set { m_ignoreComments = value; }
        }
        /// <summary>
        /// 设置组态档
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="tagName"> 用那个XML节点作根节点, 如果未Null , 那么直接取XML的Root节点</param>
        /// <returns></returns>
        public int SetConfigFile(string fileName, string tagName = null)
        {
            XmlNode confNode = null;            
            try
            {
                string srcFileName = fileName;
                if (m_doc == null)
                {
                    // Created lazily and reused across loads; the resolver is set to null so
                    // external resources such as DTDs are not resolved.
                    m_doc = new XmlDocument();
                    m_doc.XmlResolver = null;
                }

                // 获取完整档名
                fileName = FenroDex.GetFullFillName(fileName);
                // Comments are dropped only on this path; the plain Load keeps them as nodes.
                if (m_ignoreComments)
                {
                    XmlReaderSettings setting = new XmlReaderSettings();
                    setting.IgnoreComments = true;
                    XmlReader reader = XmlReader.Create(fileName,setting);
                    m_doc.Load(reader);
                }
                else
                {
                    m_doc.Load(fileName);
                }
                if (tagName == null)
                {
                    confNode = m_doc.DocumentElement;
                }
                else
                {
                    // A tag name that matches nothing leaves confNode null, which the rest of the
                    // method treats as a missing configuration.
                    confNode = m_doc.SelectSingleNode(tagName);
                }
                m_fileName = fileName;
                m_confNode = confNode;
                // Cleared before merging so that a fresh load starts unmerged; the private data
                // steps set it again if they substitute anything.
                m_privateMerged = false;
                if (m_confNode != null)
                {
                    // 用库里档来设置目录
                    // 置用组态目录
                    XmlNode node = m_confNode.SelectSingleNode("/Application/Config");
                    if (node != null)
                    {
                        string root = FenroDex.GetDataValue(node, "root", string.Empty, 0);
                        string privateRoot = FenroDex.GetDataValue(node, "private", string.Empty, 0);
                        if (!string.IsNullOrEmpty(root))
                        {
                            // These assignments change process-wide values. They happen before
                            // ReplacePrivateData, so a private root named here is already in use
                            // when private files are searched.
                            DJConstant.CONFIGROOT = root;
                        }
                        if (!string.IsNullOrEmpty(privateRoot))
                        {
                            DJConstant.PRIVATEROOT = privateRoot;
                        }
                    }
                }
                // 把档案的设置好
                if (m_hasPrivateData == 1)
                {
                    ReplacePrivateData();
                }
            }
            catch (Exception ex)
            {
                // Any load or parse error clears ConfNode and logs the file name with the caller's
                // stack trace; the method still returns 1.
                m_confNode = null;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJXMLConfig::SetConfigFile() Error ({0}){1}", fileName, ex.Message);
                mesg.AppendFormat("\r\nCaller:[{0}]", FenroDex.GetStackTrace());
                FenroDex.LogException(mesg, ex, 10);                
            }
            return 1;
        }
        /// <summary>
        /// 设置组态字串
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public int SetConfigStr(StringBuilder sb, string tagName = null)
        {
            return SetConfigStr(sb.ToString(), tagName);
        }
        /// <summary>
        /// 设置组态字串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public int SetConfigStr(string str, string tagName = null)
        {
            XmlNode confNode = null;
            
            try
            {
                if (m_doc == null)
                {
                    m_doc = new XmlDocument();
                    m_doc.XmlResolver = null;
                }
                // A null or empty string changes nothing, and the previous document and ConfNode
                // stay in place.
                if (!string.IsNullOrEmpty(str))
                {
                    // 装载档案
                    m_doc.LoadXml(str);
                    // Reset here because the new text has not been merged; the private data steps
                    // set the flag again only after this call returns.
                    m_privateMerged = false;
                    // 获取根节点
                    if (tagName == null)
                    {
                        confNode = m_doc.DocumentElement;
                    }
                    else
                    {
                        confNode = m_doc.SelectSingleNode(tagName);
                    }
                    // Unlike SetConfigFile, this path neither records a file name nor merges
                    // private data.
                    m_confNode = confNode;
                }
            }
            catch (Exception ex)
            {
                m_confNode = null;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJXMLConfig::SetConfigStr() Error ({0})", ex.Message);
                FenroDex.LogException(mesg, ex, 10);
            }
            return 1;
        }
        /// <summary>
        /// 从外部档案中加载组态信息
        /// </summary>
        /// <param name="node"></param>
        public virtual void SetConfig(XmlNode node)
        {
            if (node != null)
            {
                XmlAttribute configFileAttr = node.Attributes["configFile"];
                XmlAttribute templateFileAttr = configFileAttr;
                // A non-empty configFile attribute is resolved through GetConfigFileName and
                // loaded with the document element as the root.
                if (configFileAttr != null && configFileAttr.Value != string.Empty)
                {
                    string configFileName = configFileAttr.Value;
                    string tagName = null;
                    configFileName = GetConfigFileName(configFileName);
                    this.SetConfigFile(configFileName, tagName);
                    // A null ConfNode after the first load means it failed; templateFile, if
                    // given, is then loaded the same way as a fallback.
                    if (m_confNode == null)
                    {
                        templateFileAttr = node.Attributes["templateFile"];
                        if (templateFileAttr != null && templateFileAttr.Value != string.Empty)
                        {                            
                            this.SetConfigFile(GetConfigFileName(templateFileAttr.Value), tagName);
                        }
                    }
                    
                }
                else
                {
                    // Without configFile the node itself is the configuration. A separate instance
                    // parses its OuterXml, and that root becomes ConfNode, while this instance's
                    // m_doc is left untouched.
                    DJXmlConfig config = new DJXmlConfig();                    
                    config.SetConfigStr(node.OuterXml, null);
                    m_confNode = config.ConfNode;                    
                }

            }
        }
        /// <summary>
        /// 储存档案
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveConfig(string fileName)
        {
            // An empty name saves back to the last loaded path; m_doc must already exist. A
            // document with private data merged in is never saved back over the loaded file.
            if (string.IsNullOrEmpty(fileName) && m_privateMerged)
            {
                throw new InvalidOperationException("DJXMLConfig::SaveConfig() private data merged, no file name given");
            }
            fileName = string.IsNullOrEmpty(fileName) ? m_fileName : fileName;
            m_doc.Save(fileName);
        }
        /// <summary>
        /// 取得档案的特殊划分
        /// config/0/0/1/0/CallerServices?Remote.xml
        /// config/0/0/0/CallerServices?Remote.xml
        /// config/0/CallerServices?Remote.xml
        /// config/CallerServices?Remote.xml
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string GetConfigFileName(string file)
        {
            string fileName = file;
            string flag = "{%CONFIG%}";
            // Only names containing {%CONFIG%} are rewritten; any other name comes back unchanged.
            if (file.Contains(flag))
            {
                // All three levels hold "-1", so every candidate path uses -1 folders.
                string _0 = "-1";
                string _1 = "-1";
                string _2 = "-1";
                int pos = 0;
                int last = file.Length - 1;
                string preTag = string.Empty;
                string postTag = string.Empty;
                StringBuilder sb = new StringBuilder();
                // 配置目录必须有
                // 替换次档的
                if ((pos = file.IndexOf(flag)) != -1)
                {
                    // The text before the token becomes preTag and the text after it becomes
                    // postTag; only the first occurrence counts.
                    preTag = file.Substring(0, pos);
                    postTag = file.Substring(pos + flag.Length);
                    // config/0/0/1/0/CallerServices?Remote.xml
                    sb.Remove(0, sb.Length);
                    // Candidates are tried from deepest to shallowest. Example:
                    // "{%CONFIG%}\Svc.xml" gives preTag "" and postTag "\Svc.xml". The checks then
                    // run on config\-1\-1\-1\Svc.xml, config\-1\-1\Svc.xml and config\-1\Svc.xml,
                    // relative to the current directory.
                    sb.AppendFormat("config{0}\\{1}\\{2}\\{3}{4}", preTag, _0, _1, _2, postTag);
                    if (!File.Exists(sb.ToString()))
                    {
                        // config/0/0/0/CallerServices?Remote.xml
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("config{0}\\{1}\\{2}{3}", preTag, _0, _1, postTag);
                        if (!File.Exists(sb.ToString()))
                        {
                            sb.Remove(0, sb.Length);
                            sb.AppendFormat("config{0}\\{1}{2}", preTag, _0, postTag);
                            if (!File.Exists(sb.ToString()))
                            {
                                sb.Remove(0, sb.Length);
                                // The shallowest form is returned without checking that it exists.
                                sb.AppendFormat("config{0}{1}", preTag, postTag);
                            }
                        }
                    }
                    fileName = sb.ToString();
                }
            }
            return fileName;
        }
        /// <summary>
        /// 由第一个档案
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <param name="messages"></param>
        private void GetPrivateMessageBlock(int type, string fileFullName, Dictionary<string, string> messages)
        {
            FileInfo fileInfo = new FileInfo(fileFullName);
            if (type == 1)
            {
                // Type 1 looks for a sibling named with a _private suffix before the extension, so
                // Svc.xml becomes Svc_private.xml in the same folder; type 0 keeps the given name.
                string fileName = string.Format("{0}_private{1}", fileInfo.Name.Replace(fileInfo.Extension, string.Empty), fileInfo.Extension);
                fileFullName = string.Format("{0}\\{1}", fileInfo.Directory.FullName, fileName);
            }
            // 仅在私有目录中寻找
            if (string.IsNullOrEmpty(DJConstant.PRIVATEROOT))
            {
                // With no private root, the fallbacks are <parent>\private\<name> and then
                // <grandparent>\private\<name>. Both use the original name without the _private
                // suffix, and the last candidate is kept even if it does not exist.
                if (fileInfo.Directory != null && fileInfo.Directory.Parent != null)
                {
                    // 源档
                    if (!File.Exists(fileFullName))
                    {
                        fileFullName = string.Format("{0}\\private\\{1}", fileInfo.Directory.Parent.FullName, fileInfo.Name);
                    }
                    if (!File.Exists(fileFullName))
                    {
                        // 上一层
                        if (fileInfo.Directory.Parent.Parent != null)
                        {
                            fileFullName = string.Format("{0}\\private\\{1}", fileInfo.Directory.Parent.Parent.FullName, fileInfo.Name);
                        }
                    }
                }
            }
            else
            {
                // With a private root set, a missing first candidate is replaced by
                // <PRIVATEROOT>\<name>, again using the original name.
                if (!File.Exists(fileFullName))
                {
                    fileFullName = string.Format("{0}\\{1}", DJConstant.PRIVATEROOT, fileInfo.Name);
                }
            }
            // When no candidate exists, nothing is added and nothing is logged.
            if (File.Exists(fileFullName))
            {
                try
                {
                    // 如果存在, 直接读档，不理缓存
                    XmlDocument privateDoc = new XmlDocument();
                    privateDoc.XmlResolver = null;
                    privateDoc.Load(fileFullName);

                    XmlNode node = null;
                    // Each /Messages/MessageBlock contributes its inner XML under its id; a later
                    // block, or a later file, with the same id overwrites the earlier value.
                    XmlNodeList nodeList = privateDoc.SelectNodes("/Messages/MessageBlock");
                    if (nodeList.Count > 0)
                    {
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            node = nodeList[i];
                            string id = FenroDex.GetDataValue(node, "id", string.Empty, 0);
                            string value = node.InnerXml;                            
                            messages[id] = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read or parse errors are logged and leave entries already in messages as
                    // they are.
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJXMLConfig::GetPrivateMessageBlock() Error ({0})({1})", ex.Message, fileFullName);
                    FenroDex.LogException(mesg, ex, 10);
                }
            }
        }
        /// <summary>
        /// 众档案里取出私有资料
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        private void GetPrivateMessage(int type, string fileFullName, Dictionary<string, string> messages)
        {
            // Locates the private file exactly as GetPrivateMessageBlock does, but reads
            // /Messages/Message entries whose "value" attribute holds the text.
            FileInfo fileInfo = new FileInfo(fileFullName);
            if (type == 1)
            {
                string fileName = string.Format("{0}_private{1}", fileInfo.Name.Replace(fileInfo.Extension, string.Empty), fileInfo.Extension);
                fileFullName = string.Format("{0}\\{1}", fileInfo.Directory.FullName, fileName);
            }
            // 仅在私有目录中寻找
            if (string.IsNullOrEmpty(DJConstant.PRIVATEROOT))
            {
                if (fileInfo.Directory != null && fileInfo.Directory.Parent != null)
                {
                    // 源档
                    if (!File.Exists(fileFullName))
                    {
                        fileFullName = string.Format("{0}\\private\\{1}", fileInfo.Directory.Parent.FullName, fileInfo.Name);
                    }
                    if (!File.Exists(fileFullName))
                    {
                        // 上一层
                        if (fileInfo.Directory.Parent.Parent != null)
                        {
                            fileFullName = string.Format("{0}\\private\\{1}", fileInfo.Directory.Parent.Parent.FullName, fileInfo.Name);
                        }
                    }
                }
            }
            else
            {
                if (!File.Exists(fileFullName))
                {
                    fileFullName = string.Format("{0}\\{1}", DJConstant.PRIVATEROOT, fileInfo.Name);
                }
            }
            if (File.Exists(fileFullName))
            {
                try
                {
                    // 如果存在, 直接读档，不理缓存
                    XmlDocument privateDoc = new XmlDocument();
                    privateDoc.XmlResolver = null;
                    privateDoc.Load(fileFullName);
                    // 取得密钥
                    XmlNode messageNode = privateDoc.SelectSingleNode("/Messages");
                    // The key comes from the cryptKey attribute of the /Messages element.
                    string cryptKey = FenroDex.GetDataValue(messageNode, "cryptKey", string.Empty, 0);
                    DJCrypt cryptObj = null;                    
                    // A decryptor is built only if some Message has an encrypt attribute other
                    // than "0"; messages without that attribute do not match this XPath
                    // comparison.
                    XmlNodeList nodeList = privateDoc.SelectNodes("/Messages/Message[@encrypt!=\"0\"]");
                    if (nodeList.Count > 0)
                    {
                        cryptObj = new DJCrypt();
                        cryptObj.Init(cryptKey);
                    }
                    XmlNode node = null;
                    nodeList = privateDoc.SelectNodes("/Messages/Message");
                    if (nodeList.Count > 0)
                    {
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            node = nodeList[i];
                            string id = FenroDex.GetDataValue(node, "id", string.Empty, 0);
                            string value = FenroDex.GetDataValue(node, "value", string.Empty, 0);
                            // encrypt "1" uses the shared decryptor, and "2" with both assembly
                            // and type names loads a decryptor class by reflection. Any other
                            // value, including "2" lacking either name, keeps the stored text as
                            // it is.
                            string isEncrypt = FenroDex.GetDataValue(node, "encrypt", "0", 0);
                            string assembly = FenroDex.GetDataValue(node, "assembly", string.Empty, 0);
                            string typeName = FenroDex.GetDataValue(node, "type", string.Empty, 0);
                            if (isEncrypt == "1")
                            {
                                value = cryptObj.Decrypt(value, string.Empty);
                            }
                            else if (isEncrypt == "2" && !string.IsNullOrEmpty(assembly) && !string.IsNullOrEmpty(typeName))
                            {
                                // 扩充的档案加密
                                IDJBrokerEncrypt icrypt = CreateType<IDJBrokerEncrypt>(assembly, typeName);
                                icrypt.Init(null);
                                value = icrypt.Decrypt(value, null, null);
                            }
                            // Later entries and later files with the same id overwrite earlier
                            // ones.
                            messages[id] = value;
                        }
                    }                    
                    if (cryptObj != null)
                    {
                        cryptObj.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJXMLConfig::GetPrivateMessage() Error ({0})({1})", ex.Message, fileFullName);
                    FenroDex.LogException(mesg, ex, 10);
                }
            }
        }
        /// <summary>
        /// 创建对象
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private T CreateType<T>(string assembly, string typeName) where T : class
        {
            T comm = null;
            // An empty assembly name means the assembly containing this class; otherwise
            // Assembly.Load resolves the name.
            Assembly assemblyObj = string.IsNullOrEmpty(assembly) ? Assembly.GetExecutingAssembly() : Assembly.Load(assembly);
            Type commType = assemblyObj.GetType(typeName);
            // A type that is not found, or an instance that is not a T, yields null rather than an
            // exception; Activator.CreateInstance needs a public parameterless constructor here.
            if (commType != null)
            {
                object instantiatedType;
                instantiatedType = Activator.CreateInstance(commType);
                comm = instantiatedType as T;
            }
            return comm;
        }

        /// <summary>
        /// 将中的信息置换
        /// </summary>
        private void ReplacePrivateMessageBlock()
        {
            // Does nothing until a configuration node exists.
            if (m_confNode != null)
            {
                Dictionary<string, string> messages = new Dictionary<string, string>();
                // 实行档名
                string executeFileName = string.Format("{0}.xml", FenroDex.GetProcessName());
                // The process's own XML file is resolved first, and its folder also holds the
                // shared DJEnv.xml.
                string fileFullName = FenroDex.GetFullFillNameExt(executeFileName, string.Empty);
                if (!string.IsNullOrEmpty(fileFullName))
                {
                    FileInfo fileInfo = new FileInfo(fileFullName);
                    // 公用档
                    string fileName = string.Format("{0}\\{1}.xml", fileInfo.Directory.FullName, "DJEnv");                   
                    // DJEnv is read before the process-specific file, so for equal ids the process
                    // file's value wins.
                    this.GetPrivateMessageBlock(0, fileName, messages);
                    this.GetPrivateMessageBlock(1, fileFullName, messages);
                    if (messages.Count > 0)
                    {
                        string content = m_confNode.OuterXml;
                        int hasReplace = 0;
                        foreach (KeyValuePair<string, string> pair in messages)
                        {
                            string id = pair.Key;
                            string value = pair.Value;
                            // The placeholder must match this exact serialised form, including the
                            // space before "/>"; for example, id "Db" matches <MessageBlock
                            // id="Db" />.
                            string flag = string.Format("<MessageBlock id=\"{0}\" />", id);
                            if (!string.IsNullOrEmpty(id) && content.Contains(flag))
                            {
                                // The block's inner XML is inserted unescaped, so it becomes real
                                // child nodes after reparsing.
                                content =  content.Replace(flag, value);
                                hasReplace = 1;
                            }
                        }
                        // 替换掉替代符号
                        if (hasReplace == 1)
                        {
                            // Dropping m_doc makes SetConfigStr build a new document, and the
                            // reparsed root becomes ConfNode, so a node chosen by tagName is now
                            // the document element.
                            m_doc = null;
                            this.SetConfigStr(content, null);
                            // Set after SetConfigStr because that call resets the flag to false.
                            m_privateMerged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将中的信息置换
        /// </summary>
        private void ReplacePrivateMessage()
        {
            if (m_confNode != null)
            {
                Dictionary<string, string> messages = new Dictionary<string, string>();
                // 实行档名
                string executeFileName = string.Format("{0}.xml", FenroDex.GetProcessName());
                string fileFullName = FenroDex.GetFullFillNameExt(executeFileName, string.Empty);
                if (!string.IsNullOrEmpty(fileFullName))
                {
                    FileInfo fileInfo = new FileInfo(fileFullName);
                    // 公用档
                    string fileName = string.Format("{0}\\{1}.xml", fileInfo.Directory.FullName, "DJEnv");                   
                    this.GetPrivateMessage(0, fileName, messages);
                    this.GetPrivateMessage(1, fileFullName, messages);
                    if (messages.Count > 0)
                    {
                        // Example: with messages {"Pwd": "a<b"}, the text {%Pwd%} in the
                        // configuration becomes a&lt;b before reparsing.
                        string content = m_confNode.OuterXml;
                        int hasReplace = 0;
                        foreach (KeyValuePair<string, string> pair in messages)
                        {
                            string id = pair.Key;
                            string value = pair.Value;
                            // Values are escaped before insertion, so markup characters in a
                            // value stay plain text and the reload still parses.
                            string flag = "{%" + id + "%}";
                            if (!string.IsNullOrEmpty(id) && content.Contains(flag))
                            {
                                content =  content.Replace(flag, SecurityElement.Escape(value));
                                hasReplace = 1;
                            }
                        }
                        // 替换掉替代符号
                        if (hasReplace == 1)
                        {
                            // Uses the same reparse and flag order as the block step.
                            m_doc = null;
                            this.SetConfigStr(content, null);
                            m_privateMerged = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 将私有的资料取出来
        /// </summary>
        private void ReplacePrivateData()
        {
            // Blocks go first so that {%id%} tokens inside inserted fragments are still present
            // for the message step to fill; each step that substitutes reparses the document.
            ReplacePrivateMessageBlock();
            ReplacePrivateMessage(); 
        }
    }
}

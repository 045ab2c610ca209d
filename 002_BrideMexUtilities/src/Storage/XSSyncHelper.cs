/*
 * Builds XML requests for a remote sync service, sends them through
 * IXQAppInfoManager.ExecSync_Request and parses the XML replies, for the data kinds in
 * XSSyncHeaderMap and for one named user file. Every request carries the System.APPID setting and
 * the user's ID; Delete, Upload, Download and requestList return -1 when that user ID is empty. A
 * sync run gives CheckSyncList the local entries, which it sorts against the server list fetched
 * by requestList, and the caller then acts on those buckets with Download, Upload and Delete.
 * Methods return the request's integer code with 0 for success, but Upload and UploadUserFile send
 * on a background task and report 0 before the server replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using BrideMex.Interface.Manager;
using static BrideMex.Utilities.Logger.Logger;

namespace BrideMex.Utilities.Storage
{
    /// <summary>
    /// One server-side entry from the list reply; CheckSyncList treats a RefCount of zero or less
    /// as deleted on the server.
    /// </summary>
    public struct SyncListUnit
    {
        public string SID { get; set; }
        public DateTime UpdateTime { get; set; }
        public int RefCount { get; set; }
    }

    /// <summary>
    /// Input and output of CheckSyncList: the caller fills Local and must supply ready Insert,
    /// Upload and Delete lists, since these are only appended to, while Download is replaced on
    /// each check.
    /// </summary>
    public struct SyncCheckResult
    {
        public List<SyncListUnit> Local { get; set; }
        public List<SyncListUnit> Download { get; set; }
        public List<SyncListUnit> Insert { get; set; }
        public List<SyncListUnit> Upload { get; set; }
        public List<SyncListUnit> Delete { get; set; }
    }

    /// <summary>
    /// A class rather than a struct, so Upload can stamp UpdateTime and Download can write Data on
    /// the caller's own objects.
    /// </summary>
    public class XSSyncData
    {
        public string SID { get; set; }
        public DateTime UpdateTime { get; set; }
        public string Data { get; set; }
    }

    // 同步数据节点
    public struct XSSyncHeader
    {
        public XSSyncHeaderEnum FrameType { get; set; }
        public string Name { get; set; }    // xcap DOM文件同步接口定义一致
        public string DBName { get; set; }  // 通信协议上定义的节点名
    }

    public class XSSyncHelper
    {
        /// <summary>
        /// DBName becomes the root element of each request and Name the child element in Download
        /// requests; looking up an enum value not listed here throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<XSSyncHeaderEnum, XSSyncHeader> XSSyncHeaderMap { get; } = new Dictionary<XSSyncHeaderEnum, XSSyncHeader>
        {
            { XSSyncHeaderEnum.SyncHeader_AutoTrade, new XSSyncHeader {FrameType = XSSyncHeaderEnum.SyncHeader_AutoTrade, Name = "UserAutoTrade", DBName = "UserAutoTradeDB"}},
            { XSSyncHeaderEnum.SyncHeader_UserFile, new XSSyncHeader {FrameType = XSSyncHeaderEnum.SyncHeader_UserFile, Name = "UserFile", DBName = "UserFileDB"}},
        };

        /// <summary>
        /// Example: local A at 10:00 against server A at 11:00 with RefCount 1 goes to Download, a
        /// server-only B with RefCount 2 also goes to Download, a local-only C goes to Insert, a
        /// matched entry with RefCount 0 goes to Delete, and matched entries with equal times are
        /// left alone.
        /// </summary>
        public static int CheckSyncList(IXQAppInfoManager xqApp, XSSyncHeaderEnum frameHeader, ref SyncCheckResult result)
        {
            // These checks return before any request and leave result untouched.
            if (xqApp == null || result.Local == null) return -1;

            List<SyncListUnit> servers;
            // On failure servers is still an empty list, so the loop below puts every local entry
            // into Insert while the failure code is returned.
            var ret = requestList(xqApp, frameHeader, out servers);
            var locals = result.Local;

            // Alive server entries unknown locally; the loop below appends newer matched entries
            // to this same list.
            result.Download = servers.Where(s => s.RefCount > 0 && !locals.Any(l => l.SID == s.SID)).ToList();
            foreach (var local in result.Local) {
                var exist = false;

                // Every server entry with the same SID is checked, so a SID listed twice on the
                // server files the entry twice.
                foreach (var server in servers) {
                    if (server.SID != local.SID) continue;

                    exist = true;

                    // A dead server entry outranks any time comparison, and the server entry
                    // rather than the local one is recorded.
                    if (server.RefCount <= 0) {
                        result.Delete.Add(server);
                    } else if (server.UpdateTime > local.UpdateTime) {
                        result.Download.Add(server);
                    } else if (server.UpdateTime < local.UpdateTime) {
                        result.Upload.Add(local);
                    }
                }

                if (!exist) {
                    result.Insert.Add(local);
                }
            }

            return ret;
        }

        /// <summary>
        /// Sends a Type 3 request with one child per SID in id; an empty id still sends a request
        /// with no children. The reply XML is discarded and only the code is returned.
        /// </summary>
        public static int Delete(IXQAppInfoManager xqApp, XSSyncHeaderEnum frameHeader, List<string> id)
        {
            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "Delete failed, uid(" + uid + ") is empty");

                return -1;
            }
            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            XElement dom = new XElement(XSSyncHeaderMap[frameHeader].DBName,
                new XAttribute("Type", 3),
                new XAttribute("AppID", appid),
                new XAttribute("UserID", uid),
                new XAttribute("Version", "1"));
            foreach (string x in id) {
                dom.Add(new XElement("UserAutoTrade",
                    new XAttribute("SID", x)));
            }
            string requestXML = new XDocument(new XDeclaration("1.0", encoding, ""), dom).ToString();

            string resultXML;
            return xqApp.ExecSync_Request((int)frameHeader, requestXML, 0, out resultXML, xqApp.GetSettingValue("System.OSLANG"));
        }

        /// <summary>
        /// Builds a Type 1 request when bInsert is set, otherwise Type 2, with each record's SID,
        /// UpdateTime and Data as CDATA. The return value covers only building; the send's result
        /// is discarded, and a caller that needs the send finished must await task.
        /// </summary>
        public static int Upload(IXQAppInfoManager xqApp, XSSyncHeaderEnum frameHeader, List<XSSyncData> datas, out Task task, bool bInsert = false)
        {
            // Assigned first so task can be awaited after every early return.
            task = Task.CompletedTask;
            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "Upload failed, uid(" + uid + ") is empty");
                return -1;
            }
            // An empty batch sends nothing and reports success.
            if (datas.Count == 0) {
                return 0;
            }

            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            int type = bInsert ? 1 : 2;
            XElement dom = new XElement(XSSyncHeaderMap[frameHeader].DBName,
                new XAttribute("Type", type),
                new XAttribute("AppID", appid),
                new XAttribute("UserID", uid),
                new XAttribute("Version", "1"));
            XDocument domXML = new XDocument(
                        new XDeclaration("1.0", encoding, ""),
                        dom
                    );
            foreach (var data in datas) {
                // Records never stamped get the current local time, and the change stays on the
                // caller's object.
                if (data.UpdateTime == DateTime.MinValue) {
                    data.UpdateTime = DateTime.Now;
                }
                dom.Add(new XElement("UserAutoTrade",
                    new XAttribute("SID", data.SID),
                    new XAttribute("UpdateTime", data.UpdateTime.ToString("yyyyMMdd-HHmmss")),
                    new XCData(data.Data)));
            }
            string xml = domXML.ToString();
            // The XML text is fixed before the task starts, so later changes to datas do not alter
            // what is sent.
            task = Task.Run(() => {
                xqApp.ExecSync_Request((int)frameHeader, xml, 0, out var resultXML, xqApp.GetSettingValue("System.OSLANG"));
            });

            return 0;
        }

        /// <summary>
        /// Sends a Type 4 request listing the SIDs of datas and copies each returned CDATA payload
        /// into the matching record's Data; records with no match keep their old Data. Returns the
        /// request code, or -1 for an empty user ID, a non-zero status or any parse error.
        /// </summary>
        public static int Download(IXQAppInfoManager xqApp, XSSyncHeaderEnum frameHeader, ref List<XSSyncData> datas)
        {
            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "Download failed, uid(" + uid + ") is empty");
                return -1;
            }
            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            XElement dom = new XElement(XSSyncHeaderMap[frameHeader].DBName,
                new XAttribute("Type", 4),
                new XAttribute("AppID", appid),
                new XAttribute("UserID", uid),
                new XAttribute("Version", "1"));
            // Each child carries only a SID, under the element name of frameHeader.
            dom.Add(datas.Select(i => new XElement(XSSyncHeaderMap[frameHeader].Name, new XAttribute("SID", i.SID))));
            string requestXML = new XDocument(
                        new XDeclaration("1.0", encoding, ""),
                        dom
                    ).ToString();

            // 同步请求
            int ret = xqApp.ExecSync_Request((int)frameHeader, requestXML, 0, out var resultXML, xqApp.GetSettingValue("System.OSLANG"));
            // 请求失败，直接返回
            if (ret != 0) {
                LogManager.Error("Download ExecSync_Request result {0}", ret.ToString());
                return ret;
            }
            // 检查返回数据
            try {
                LogManager.Info("XSSyncHelper", "Parse Download xml: " + resultXML);

                XElement result = XDocument.Parse(resultXML).XPathSelectElement("/Result");
                // A missing status attribute throws here and is caught below as a parse error.
                if (result != null && result.Attribute("status").Value == "0") {
                    // 查询类型，解析并回写数据
                    var list = result.XPathSelectElements("./UserAutoTrade").Where(u => {
                        return u.Nodes().Any() && u.FirstNode.NodeType == System.Xml.XmlNodeType.CDATA;
                    });
                    foreach (var data in datas) {
                        var record = list.FirstOrDefault(u => u.Attribute("SID").Value == data.SID);
                        if (record != null) {
                            var cdata = record.FirstNode as XCData;
                            // Trim strips every leading and trailing square bracket, so "[{a:1}]"
                            // becomes "{a:1}" and "[[x]]" becomes "x".
                            data.Data = cdata.Value.Trim(new char[] { '[', ']' });
                        }
                    }
                }
                else {
                    LogManager.Error("XSSyncHelper", "Download xml error");
                    LogManager.Error(resultXML);

                    return -1;
                }
            }
            catch (Exception ex) {
                LogManager.Error("XSSyncHelper", "Parse Download xml error: " + ex.ToString());
                return -1;
            }

            return ret;
        }

        /// <summary>
        /// The task is not returned, so the caller cannot learn whether or when the upload
        /// finished, and the result is always 0.
        /// </summary>
        public static int UploadUserFile(IXQAppInfoManager xqApp, string fileName, string data)
        {
            string requestXML = genUploadUserFileXML(xqApp, fileName, data);
            Task.Run(() => {
                xqApp.ExecSync_Request(213, requestXML, 0, out var resultXML, xqApp.GetSettingValue("System.OSLANG"));
            });

            return 0;
        }

        /// <summary>
        /// data stays empty unless the reply holds a UserFile element under Result whose first node
        /// is CDATA, which is then bracket-trimmed as in Download. Parse errors are not caught here
        /// and reach the caller.
        /// </summary>
        public static int DownloadUserFile(IXQAppInfoManager xqApp, string fileName, out string data)
        {
            data = string.Empty;

            string requestXML = genDownloadUserFileXML(xqApp, fileName);
            string resultXML = string.Empty;
            // 同步请求
            int ret = xqApp.ExecSync_Request(213, requestXML, 0, out resultXML, xqApp.GetSettingValue("System.OSLANG"));
            if (ret == 0 && !string.IsNullOrEmpty(resultXML)) {
                var xml = XDocument.Parse(resultXML);
                if (xml == null) {
                    return ret;
                }
                var userFileNode = xml.XPathSelectElement("/Result/UserFile");
                if (userFileNode == null) {
                    return ret;
                }

                if (userFileNode.Nodes().Any() && userFileNode.FirstNode.NodeType == System.Xml.XmlNodeType.CDATA) {
                    var cdata = userFileNode.FirstNode as XCData;
                    data = cdata.Value.Trim(new char[] { '[', ']' });
                }
            }

            return ret;
        }

        public static int DownloadATClassifyData(IXQAppInfoManager xqApp, out string data)
        {
            // On an exception data is set empty and this initial 1 is returned.
            int ret = 1;
            try {
                ret = DownloadUserFile(xqApp, "ATUserClassify", out data);
            }
            catch (Exception ex) {
                data = string.Empty;
                LogManager.Error("DownloadUserFile error:{0}", ex.ToString());
            }
            return ret;
        }

        public static int UploadATClassifyData(IXQAppInfoManager xqApp, string data)
        {
            return UploadUserFile(xqApp, "ATUserClassify", data);
        }

        //清空用户自动交易数据与设置数据
        public static void ClearAllUserATData(IXQAppInfoManager xqApp)
        {
            if (xqApp == null) {
                return;
            }

            List<SyncListUnit> servers;
            // The list code is ignored; on failure servers is empty and Delete then sends a
            // request with no SIDs. Only entries with RefCount above 0 are deleted.
            requestList(xqApp, XSSyncHeaderEnum.SyncHeader_AutoTrade, out servers);
            var all_server = servers.Where(s => s.RefCount > 0);
            var serverSIDs = all_server.Select(u => u.SID);
            Delete(xqApp, XSSyncHeaderEnum.SyncHeader_AutoTrade, serverSIDs.ToList());
            // Writing an empty string replaces the classify file's contents; the upload runs in
            // the background and is not awaited.
            UploadATClassifyData(xqApp, "");
        }

        #region Private Method
        /// <summary>
        /// Type 5 request with no children; returns an empty string instead when the user ID is
        /// empty.
        /// </summary>
        private static string genRequeslListXML(IXQAppInfoManager xqApp, XSSyncHeaderEnum frameHeader)
        {
            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "genRequeslListXML failed, uid(" + uid + ") is empty");
                return "";
            }
            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            XElement dom = new XElement(XSSyncHeaderMap[frameHeader].DBName,
                new XAttribute("Type", 5),
                new XAttribute("AppID", appid),
                new XAttribute("UserID", uid),
                new XAttribute("Version", "1"));
            return new XDocument(new XDeclaration("1.0", encoding, ""), dom).ToString();
        }

        /// <summary>
        /// AppID and UserID sit on the UserFile child here, next to FileName and the contents as
        /// CDATA; an empty user ID yields an empty string.
        /// </summary>
        private static string genUploadUserFileXML(IXQAppInfoManager xqApp, string fileName, string data)
        {
            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "genUploadUserFileXML failed, uid(" + uid + ") is empty");
                return "";
            }
            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            XElement dom = new XElement("UserFileDB",
                new XAttribute("Type", "3"),
                new XAttribute("Version", "1"),
                new XElement("UserFile",
                new XAttribute("AppID", appid),
                new XAttribute("UserID", uid),
                new XAttribute("FileName", fileName),
                new XCData(data)));

            return new XDocument(new XDeclaration("1.0", encoding, ""), dom).ToString();
        }

        /// <summary>
        /// Same layout as the upload builder but with a Query child and no contents; an empty user
        /// ID yields an empty string.
        /// </summary>
        private static string genDownloadUserFileXML(IXQAppInfoManager xqApp, string fileName)
        {
            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "genDownloadUserFileXML failed, uid(" + uid + ") is empty");
                return "";
            }
            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            XElement dom = new XElement("UserFileDB",
                new XAttribute("Type", "4"),
                new XAttribute("Version", "1"),
                new XElement("Query",
                new XAttribute("AppID", appid),
                new XAttribute("UserID", uid),
                new XAttribute("FileName", fileName)));

            return new XDocument(new XDeclaration("1.0", encoding, ""), dom).ToString();
        }

        /// <summary>
        /// Maps System.OSLANG to the encoding named in the XML declaration: CN gives gb2312, while
        /// TW and any other value, null included, give big5.
        /// </summary>
        private static string getEncodingString(string lang)
        {
            if (lang == "TW") {
                return "big5";
            }
            else if (lang == "CN") {
                return "gb2312";
            }
            else {
                return "big5";
            }
        }

        /// <summary>
        /// Fetches the server list for frameHeader and turns each UserAutoTrade element of the
        /// reply into a SyncListUnit. Returns the request code, or -1 for a null xqApp, an empty
        /// user ID, a non-zero or missing status, or a parse error.
        /// </summary>
        private static int requestList(IXQAppInfoManager xqApp, XSSyncHeaderEnum frameHeader, out List<SyncListUnit> allServer)
        {
            // Assigned before any return so callers such as CheckSyncList can always enumerate it,
            // even after a failure.
            allServer = new List<SyncListUnit>();
            if (xqApp == null) return -1;

            string uid = xqApp.UserID;
            if (string.IsNullOrEmpty(uid)) {
                LogManager.Error("XSSyncHelper", "requestList failed, uid(" + uid + ") is empty");
                return -1;
            }
            string appid = xqApp.GetSettingValue("System.APPID");
            string encoding = getEncodingString(xqApp.GetSettingValue("System.OSLANG"));

            // 同步请求
            int ret = xqApp.ExecSync_Request((int)frameHeader, genRequeslListXML(xqApp, frameHeader), 0, out var resultXML, getEncodingString(xqApp.GetSettingValue("System.OSLANG")));
            // 通讯异常
            if (ret != 0) {
                LogManager.Error("ExecSync_Request result {0}", ret.ToString());

                return ret;
            }
            // 检查返回数据
            try {
                LogManager.Info("XSSyncHelper", "Parse requestList xml: " + resultXML);

                XElement result = XDocument.Parse(resultXML).XPathSelectElement("/Result");
                if (result != null && result.Attribute("status").Value == "0") {
                    // 查询类型，解析
                    var content = result.XPathSelectElements("./UserAutoTrade");
                    // UpdateTime must match yyyyMMdd-HHmmss exactly and RefCount must parse as an
                    // integer; any missing attribute or bad value throws, and allServer is
                    // assigned only once the whole list has parsed.
                    allServer = content.Select(x => new SyncListUnit {
                        SID = x.Attribute("SID").Value,
                        UpdateTime = DateTime.ParseExact(x.Attribute("UpdateTime").Value, "yyyyMMdd-HHmmss", null),
                        RefCount = int.Parse(x.Attribute("RefCount").Value)
                    }).ToList();
                }
                else {
                    LogManager.Error("XSSyncHelper", "requestList xml error");
                    LogManager.Error(resultXML);
                    return -1;
                }
            }
            catch (Exception ex) {
                // A parse failure is logged and reported as -1 with an empty list.
                LogManager.Error("XSSyncHelper", "Parse requestList xml error: " + ex.ToString());
                return -1;
            }

            return ret;
        }
        #endregion
    }
}

#region 文件说明
//**********************************************************
// 描述：
//     扩大的数据源,原始数据源可能没有满足要求的数据，
//     比如：trade和trend,但在源数据中有来源的可以补充进去
//     主要功能如下：
//          1):数据请求时，
//          2):数据入库时，
//          3):其他时候，尽量不要调用该接口
#endregion

#region namespaces
using System;
using System.Text;
using System.Xml;
#endregion

namespace ZentaVio.Business
{
    /// <summary>
    /// 扩大的数据源
    /// </summary>
    public class DJSymbolSource
    {       

        /// <summary>
        /// Init sets Key to exchId and id joined by an underscore, for example exchId "SH" and id
        /// "600000" give "SH_600000"; an empty exchId still leaves the leading underscore, as in
        /// "_600000".
        /// </summary>
        public string Key = string.Empty;
        public string Id = string.Empty;
        public string ExpireTime = string.Empty;
        public string TimerId = string.Empty;
        public string TimerToken = string.Empty;
        public string ExchId = string.Empty;
        
        /// <summary>
        /// 当指定符号源本日数据无法解析、数据不能从原始数据源请求到时用这个请求本日数据
        /// </summary>
        public string Daily = string.Empty;
        /// <summary>
        /// Init fills Daily and DailyHosts from the Url and Hosts of the parsed request info, not
        /// from the raw configuration values, so a proxy setting is already applied to them.
        /// </summary>
        public string DailyHosts = string.Empty;

        public string Proxy = string.Empty; //代理地址
        public string ProxyHosts = string.Empty; //主机

        /// <summary>
        /// This starts as the time the object was constructed; Init does not change it.
        /// </summary>
        public DateTime LastUpdateTime = DateTime.Now;
        public string CheckSum = string.Empty;

        public XmlNode ConfigNode;
        public int Check = 0;
        public int DataKind = 1; //1:text,2:xml
        public XmlNode DataNode = null;
        public string DataString = string.Empty;
        public int TryCount;
        public int TryWaitTime;
        public int LastUpdateCount;
        public int RemoteDataOK = 0;
        public int Log = 1;
        public int FileCache = 1;
        public int RequestAddCert = 0;
        public string LogName = string.Empty;

        /// <summary>
        /// Init does not set either XPath, so these defaults stay unless other code replaces them.
        /// </summary>
        public string DatasXPath = "//Item";
        public string ExpireTimeXPath = "//Result/Symbol";

        /// <summary>
        /// 解析数据源的节点
        /// 0：失败，1：成功
        /// </summary>
        public int Init(XmlNode node)
        {

            //1: 读取配置数据
            string id = FenroDex.GetDataValue(node, "id", string.Empty);
            // Each read falls back to the given default when the node yields no value, so a sparse
            // configuration node still produces a usable object.
            string timerId = FenroDex.GetDataValue(node, "timer_id", string.Empty);
            string timerToken = FenroDex.GetDataValue(node, "timer_token", string.Empty);
            string exchId = FenroDex.GetDataValue(node, "exchId", string.Empty);            
            string proxy = FenroDex.GetDataValue(node, "proxy", string.Empty);
            string proxyHosts = FenroDex.GetDataValue(node, "proxyHosts", string.Empty);
            // The integer reads take their defaults as strings: tryCount 0, tryWaitTime 5000,
            // check 1, log 1, fileCache 1 and requestAddCert 0.
            int tryCount = FenroDex.GetDataValueInt(node, "tryCount", "0");
            int tryWaitTime = FenroDex.GetDataValueInt(node, "tryWaitTime", "5000");
            int check = FenroDex.GetDataValueInt(node, "check", "1");
            int log = FenroDex.GetDataValueInt(node, "log", "1");
            int fileCache = FenroDex.GetDataValueInt(node, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(node, "requestAddCert", "0");

            string url = FenroDex.GetDataValue(node, "url", string.Empty);
            string hosts = FenroDex.GetDataValue(node, "hosts", string.Empty);
            // With a proxy, the real URL is URL-encoded and appended to the proxy prefix, for
            // example proxy "P?u=" and url "a/b?x=1" give "P?u=a%2fb%3fx%3d1". The hosts value is
            // then swapped for proxyHosts so the pair stays consistent.
            url = string.IsNullOrEmpty(proxy) ? url : (proxy + System.Web.HttpUtility.UrlEncode(url));
            hosts = string.IsNullOrEmpty(proxy) ? hosts : proxyHosts;

            // The URL and hosts are resolved into one info object here, before any field is
            // touched.
            DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(true, hosts, url);
            
            // Fields are assigned only after all reads and URL parsing have finished, so an
            // exception thrown earlier leaves this object's previous values in place.
            this.ConfigNode = node;
            this.Key = string.Format("{0}_{1}", exchId, id);
            this.Id = id;
            this.TimerId = timerId;
            this.TimerToken = timerToken;
            this.ExchId = exchId;

            this.Daily = urlInfo.Url;
            this.DailyHosts = urlInfo.Hosts;
            this.TryCount = tryCount;
            this.TryWaitTime = tryWaitTime;
            this.Check = check;
            this.Log = log;
            this.FileCache = fileCache;
            this.RequestAddCert = requestAddCert;

            return 1;
        }

        /// <summary>
        /// 输出当前对象的状态信息
        /// </summary>
        public void GetCommInfo(StringBuilder mesg, int type)
        {
            DJSymbolSource source = this;
            // The market is the first underscore-separated part of TimerId, for example "SZ_day"
            // gives "SZ". It is empty when the split returns null or no parts.
            string[] strTimerIds = FenroDex.GetStringSplitArray(source.TimerId, '_');
            string market = strTimerIds != null && strTimerIds.Length > 0 ? strTimerIds[0] : string.Empty;

            // The output is one self-closing Daily XML element appended to the caller's builder,
            // with each field as an attribute.
            mesg.AppendFormat("<Daily ");
            mesg.AppendFormat(" key='{0}' ", source.Key);
            mesg.AppendFormat(" id='{0}' ", source.Id);
            mesg.AppendFormat(" exchId='{0}' ", source.ExchId);
            mesg.AppendFormat(" tryCount='{0}' ", source.TryCount);
            mesg.AppendFormat(" tryWaitTime='{0}' ", source.TryWaitTime);
            // Proxy, CheckSum, Daily and DailyHosts go through XmlEncode because URL text can hold
            // characters such as & that would break a quoted attribute.
            mesg.AppendFormat(" proxy='{0}' ", FenroDex.XmlEncode(source.Proxy));
            // The DateTime is written with its default string form under the current culture, so
            // the exact format depends on the machine's settings.
            mesg.AppendFormat(" lastUpdateTime='{0}' ", source.LastUpdateTime);
            mesg.AppendFormat(" lastUpdateCount='{0}' ", source.LastUpdateCount);
            mesg.AppendFormat(" checkSum='{0}' ", FenroDex.XmlEncode(source.CheckSum));
            mesg.AppendFormat(" check='{0}' ", source.Check);
            mesg.AppendFormat(" expireTime='{0}' ", source.ExpireTime);
            mesg.AppendFormat(" market='{0}' ", market);
            mesg.AppendFormat(" remoteDataOK='{0}' ", source.RemoteDataOK);
            mesg.AppendFormat(" daily='{0}' ", FenroDex.XmlEncode(source.Daily));
            mesg.AppendFormat(" dailyHosts='{0}' ", FenroDex.XmlEncode(source.DailyHosts));
            mesg.AppendFormat(" log='{0}' ", source.Log);
            mesg.AppendFormat(" fileCache='{0}' ", source.FileCache);
            mesg.AppendFormat(" requestAddCert='{0}' ", source.RequestAddCert);
            mesg.AppendFormat(" logName='{0}' ", source.LogName);
            mesg.AppendFormat(" timerId='{0}' ", source.TimerId);
            mesg.AppendFormat(" timerToken='{0}' ", source.TimerToken);
            mesg.AppendFormat(" />");
        }
    }
}

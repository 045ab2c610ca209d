/*
 * Plain data holder for one cached information source: its retry and timer settings, endpoints,
 * update bookkeeping and the configuration node it was built from, with no behavior of its own.
 */
using System;
using System.Xml;

namespace ZentaVio.Business
{
    /// <summary>
    /// 信息缓存数据
    /// </summary>
    public class DJRCInfoSource
    {
        public int TryCount = 0;
        public int TryWaitTime = 0;
        public string TimerId = string.Empty;
        public string ExchId = string.Empty;
        public int LastUpdateCount = 0;
        /// <summary>
        /// Holds the time the object was created until something assigns a real update time.
        /// </summary>
        public DateTime LastUpdateTime = DateTime.Now;
        public string Daily = string.Empty;
        public string DailyHosts = string.Empty;
        public string Proxy = string.Empty;
        public string ProxyHosts = string.Empty;
        public string CheckSum = string.Empty;
        public int Check = 0;
        public int RemoteDataOK = 0;
        /// <summary>
        /// 数据来源的节点信息
        /// </summary>
        public XmlNode DataNode = null;
    }
}

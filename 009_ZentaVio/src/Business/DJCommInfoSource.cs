/*
 * Plain holder of public fields with no behaviour. It carries two parallel sets of state: the
 * unsuffixed fields (Daily, DailyHosts, CheckSum, Check, DataNode, RemoteDataOK) and a matching
 * set whose names end in 1.
 */
#region

using System;
using System.Xml;

#endregion

namespace ZentaVio.Business
{
    public class DJCommInfoSource
    {
        public int TryCount;
        public int TryWaitTime;
        public int LastUpdateCount;
        public string ExpireTime = string.Empty;
        public string ExpireTime1 = string.Empty;

        public string TimerId = string.Empty;

        public string ExchId=string.Empty;

        public string Daily = string.Empty;//FileName
        public string Daily1=string.Empty;
        public string DailyHosts = string.Empty;
        public string DailyHosts1 = string.Empty;
        public string Quote = string.Empty;
        public string QuoteHosts = string.Empty;
        public string BatchQuote = string.Empty;
        public string BatchQuoteHosts = string.Empty;
        public string Proxy = string.Empty;
        public string ProxyHosts = string.Empty;

        /// <summary>
        /// Set when the object is created, not when data is first loaded.
        /// </summary>
        public DateTime LastUpdateTime= DateTime.Now;
        public string CheckSum = string.Empty;
        public int Check = 0;
        public XmlNode DataNode=null;
        public int RemoteDataOK=0;


        public string CheckSum1 = string.Empty;
        public int Check1 = 0;
        public XmlNode DataNode1 = null;
        /// <summary>
        /// Starts at 1 while RemoteDataOK starts at 0, so the two sets do not begin in the same
        /// state.
        /// </summary>
        public int RemoteDataOK1=1;
        
    }
}

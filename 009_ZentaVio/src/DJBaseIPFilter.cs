/*
 * Decides whether an IP address string passes named lists of IPv4 rules read from XML. Init first
 * records the machine's own addresses, then loads the IPFilters section, either inline or from a
 * separate file that a FileSystemWatcher reloads on each write. All lists share one dictionary
 * keyed by id: "-1" denies, "0" is the default allow list, and any other id is consulted only when
 * VerifyIP, which a derived class can override, accepts it for the given item map. CheckIPValues
 * and IsIPFilter test each rule through CheckIPValue, which compares the address one octet at a
 * time and allows numeric ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace ZentaVio
{
    /// <summary>
    /// State is filled by Init; before it runs there are no lists and no local addresses, so
    /// CheckIPValues lets every value through and IsIPFilter matches no four-part address.
    /// </summary>
    public class DJBaseIPFilter
    {
        /// <summary>
        /// One named list: its id, whether private-range addresses pass it, and its rule strings.
        /// </summary>
        private class DJIPFilter
        {
            public string Id = string.Empty;
            /// <summary>
            /// 1 lets any 10/8, 172.16/12 or 192.168/16 address pass this list without checking the
            /// rules.
            /// </summary>
            public int IsPrivate = 0;
            /// <summary>
            /// Each rule has four dot-separated octets, and each octet is either a number or a
            /// "low-high" range.
            /// </summary>
            public List<string> IPs = new List<string>();
        }

        /// <summary>
        /// Holds the "-1" deny list, the "0" default list, and per-item lists under any other id.
        /// </summary>
        private Dictionary<string, DJIPFilter> m_ipFilters = new Dictionary<string, DJIPFilter>();
        /// <summary>
        /// Key and value are the same string, so adding an address twice just overwrites the entry.
        /// </summary>
        private Hashtable m_localIPs = new Hashtable();
        /// <summary>
        /// Kept in a field so the watcher stays referenced and keeps raising events.
        /// </summary>
        private FileSystemWatcher m_watcher = null;

        /// <summary>
        /// Becomes 1 once an IPFilters section exists, even if it names no separate file.
        /// </summary>
        public int WatchConfig { get; private set; } = 0;

        /// <summary>
        /// Local addresses come first because both steps must finish before checks give meaningful
        /// answers.
        /// </summary>
        public void Init(XmlNode configNode)
        {
            // 로컬 IP 초기화.
            CreateLocalIPs();

            // IP 필터 초기화.
            InitIPFilter(configNode);

            // 로그 남김.
            string msg = string.Format("DJBaseIPFilter::InitIPFilter OK. (watchConfig:{0})(ipFilters:{1})", this.WatchConfig, m_ipFilters.Count);
            FenroDex.Log(msg, 10, null);
        }

        /// <summary>
        /// Matches are exact string compares, so loopback and wildcard forms are listed in the text
        /// they have when printed.
        /// </summary>
        private void CreateLocalIPs()
        {
            string ip = IPAddress.Loopback.ToString();
            m_localIPs[ip] = ip;

            ip = IPAddress.IPv6Loopback.ToString();
            m_localIPs[ip] = ip;

            ip = "::1";
            m_localIPs[ip] = ip;

            ip = "0.0.0.0";
            m_localIPs[ip] = ip;

            // Adds every address the host name resolves to; a resolution failure here propagates
            // out of Init before any filter is loaded.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress item in host.AddressList)
            {
                ip = item.ToString();
                m_localIPs[ip] = ip;
            }
        }

        private void InitIPFilter(XmlNode configNode)
        {
            // The leading "//" searches the whole owner document, not just the children of
            // configNode.
            XmlNode ipFilters = configNode.SelectSingleNode("//Config/IPFilters");
            if (ipFilters != null)
            {
                this.WatchConfig = 1;

                // When configFile is set and loads, the lists come from that file instead of the
                // inline section.
                string configFile = FenroDex.GetDataValue(ipFilters, "configFile", string.Empty, 0);
                if (!string.IsNullOrEmpty(configFile))
                {
                    DJXmlConfig config = new DJXmlConfig();
                    config.SetConfig(ipFilters);
                    if (config.ConfNode != null)
                    {
                        XmlNode cfgNode = config.ConfNode;
                        string key = config.FileName;
                        // The watcher is set on the file's directory with its file name as the
                        // filter, because FileSystemWatcher watches directories.
                        string fp = Path.GetDirectoryName(key);
                        FileSystemWatcher watcher = new FileSystemWatcher();
                        watcher.Path = fp;
                        watcher.Filter = Path.GetFileName(key);
                        watcher.NotifyFilter = NotifyFilters.LastWrite;
                        watcher.IncludeSubdirectories = false;
                        watcher.EnableRaisingEvents = true;
                        watcher.Changed += new FileSystemEventHandler(IPFilterFileChanged);
                        m_watcher = watcher;

                        // Loaded file content replaces the inline node, so inline IPFilter entries
                        // are ignored in that case.
                        ipFilters = cfgNode;
                    }
                }

                SetIPFilters(ipFilters);
            }
        }

        /// <summary>
        /// Re-reads the changed file and merges its lists in. Events come on a thread-pool thread,
        /// and one save can raise several events.
        /// </summary>
        private void IPFilterFileChanged(object sender, FileSystemEventArgs e)
        {
            string key = e.FullPath;
            DJXmlConfig cfg = new DJXmlConfig();
            cfg.SetConfigFile(key, null);
            if (cfg.ConfNode != null)
                SetIPFilters(cfg.ConfNode);
        }

        /// <summary>
        /// Adds or replaces lists by id. Ids missing from a newer file keep their old entries,
        /// because nothing is ever removed.
        /// </summary>
        public void SetIPFilters(XmlNode node)
        {
            if (node != null)
            {
                // "//" again searches the whole document, so the node given only selects which
                // document is read.
                XmlNodeList ipFilters = node.SelectNodes("//IPFilters/IPFilter");
                for (int k = 0; k < ipFilters.Count; k++)
                {
                    node = ipFilters[k];

                    DJIPFilter ipFilter = new DJIPFilter();
                    ipFilter.Id = FenroDex.GetDataValue(node, "id", string.Empty, 0);
                    // With no "private" value the list defaults to 1, so private addresses pass
                    // it.
                    ipFilter.IsPrivate = FenroDex.GetDataValueInt(node, "private", "1");
                    ipFilter.IPs = new List<string>();

                    XmlNodeList ips = node.SelectNodes("IP");
                    for (int i = 0; i < ips.Count; i++)
                    {
                        node = ips[i];
                        string value = FenroDex.GetDataValue(node, "value", string.Empty, 0);
                        ipFilter.IPs.Add(value);
                    }

                    // If an id appears twice, the later entry wins.
                    m_ipFilters[ipFilter.Id] = ipFilter;
                }
            }
        }

        #region Check IP
        /// <summary>
        /// True once any list is loaded, whatever its id.
        /// </summary>
        public bool CheckIP()
        {
            return (m_ipFilters.Count > 0);
        }

        public bool IsLocalIP(string value)
        {
            return m_localIPs.ContainsKey(value);
        }

        public bool IsPrivateIP(string value)
        {
            string[] sa = (FenroDex.GetStringSplitArray(value, '.'));
            // With fewer than four parts all octets read as "0", so IPv6 text and other odd input
            // are never private.
            string v0 = (sa.Length >= 4) ? sa[0] : string.Empty;
            string v1 = (sa.Length >= 4) ? sa[1] : string.Empty;
            string v2 = (sa.Length >= 4) ? sa[2] : string.Empty;
            string v3 = (sa.Length >= 4) ? sa[3] : string.Empty;
            int n0 = FenroDex.GetDataValueInt(v0, "0");
            int n1 = FenroDex.GetDataValueInt(v1, "0");
            int n2 = FenroDex.GetDataValueInt(v2, "0");
            int n3 = FenroDex.GetDataValueInt(v3, "0");
            int[] ia = new int[] { n0, n1, n2, n3 };
            if ((ia[0] == 10) ||
                ((ia[0] == 192) && (ia[1] == 168)) ||
                ((ia[0] == 172) && ((ia[1] >= 16) && (ia[1] <= 31))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when every octet of value fits the matching octet of rule. A rule with fewer than
        /// four parts yields empty octets, which are all skipped, so it matches any four-part
        /// value.
        /// </summary>
        private bool CheckIPValue(string rule, string value)
        {
            bool result = false;
            bool flag = true;

            string[] sa0 = (FenroDex.GetStringSplitArray(rule, '.'));
            string v00 = (sa0.Length >= 4) ? sa0[0] : string.Empty;
            string v01 = (sa0.Length >= 4) ? sa0[1] : string.Empty;
            string v02 = (sa0.Length >= 4) ? sa0[2] : string.Empty;
            string v03 = (sa0.Length >= 4) ? sa0[3] : string.Empty;

            string[] sa1 = (FenroDex.GetStringSplitArray(value, '.'));
            string v10 = (sa1.Length >= 4) ? sa1[0] : string.Empty;
            string v11 = (sa1.Length >= 4) ? sa1[1] : string.Empty;
            string v12 = (sa1.Length >= 4) ? sa1[2] : string.Empty;
            string v13 = (sa1.Length >= 4) ? sa1[3] : string.Empty;

            // Octets are tested from last to first, and each step runs only while every earlier
            // step has matched.
            if (flag)
            {
                rule = v03;
                value = v13;
                // An empty octet on either side is skipped and counts as a match.
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule))
                {
                    if (value != rule)
                    {
                        int n1 = FenroDex.GetDataValueInt(value, "0");

                        string[] sa = FenroDex.GetStringSplitArray(rule, '-');
                        // Without a '-' the single number is both bounds, so it must equal the
                        // value's octet.
                        int n2 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                        int n3 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[1], "0") : FenroDex.GetDataValueInt(rule, "0");

                        // An upper bound of 0 means no limit: "0" alone matches any octet, and
                        // "10-0" means 10 or more.
                        n3 = (n3 == 0) ? 999 : n3;

                        flag = (n2 <= n1 && n1 <= n3) ? true : false;
                    }
                }
            }

            if (flag)
            {
                rule = v02;
                value = v12;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule))
                {
                    if (value != rule)
                    {
                        int n1 = FenroDex.GetDataValueInt(value, "0");

                        string[] sa = FenroDex.GetStringSplitArray(rule, '-');
                        int n2 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                        int n3 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[1], "0") : FenroDex.GetDataValueInt(rule, "0");

                        n3 = (n3 == 0) ? 999 : n3;

                        flag = (n2 <= n1 && n1 <= n3) ? true : false;
                    }
                }
            }

            if (flag)
            {
                rule = v01;
                value = v11;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule))
                {
                    if (value != rule)
                    {
                        int n1 = FenroDex.GetDataValueInt(value, "0");

                        string[] sa = FenroDex.GetStringSplitArray(rule, '-');
                        int n2 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                        int n3 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[1], "0") : FenroDex.GetDataValueInt(rule, "0");

                        n3 = (n3 == 0) ? 999 : n3;

                        flag = (n2 <= n1 && n1 <= n3) ? true : false;
                    }
                }
            }

            if (flag)
            {
                rule = v00;
                value = v10;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule))
                {
                    if (value != rule)
                    {
                        int n1 = FenroDex.GetDataValueInt(value, "0");

                        string[] sa = FenroDex.GetStringSplitArray(rule, '-');
                        int n2 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                        int n3 = (sa.Length == 2) ? FenroDex.GetDataValueInt(sa[1], "0") : FenroDex.GetDataValueInt(rule, "0");

                        n3 = (n3 == 0) ? 999 : n3;

                        flag = (n2 <= n1 && n1 <= n3) ? true : false;
                    }
                }
            }

            // An IPv6 value matches no rule: the rules are IPv4.
            result = flag && (sa1.Length >= 4);
            return result;
        }

        /// <summary>
        /// The order is: local addresses pass, then any deny match rejects, then the default list
        /// must pass, then the per-item lists must pass.
        /// </summary>
        public bool CheckIPValues(Hashtable itemMap, string value)
        {
            bool result = true;
            IPAddress address;
            int pos = value.IndexOf(':');
            // An IPv6 address (bare, or bracketed with its port) is read whole; an IPv4-mapped one is checked as IPv4.
            value = (pos < 0) ? value : (IPAddress.TryParse(value, out address) ? (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString() : value.Substring(0, pos));

            string[] sa = FenroDex.GetStringSplitArray(value, '.');
            // Any other text skips all lists and keeps the starting value of true.
            if (sa.Length == 4 || value.Contains(":"))
            {
                bool flag = false;

                // The machine's own addresses bypass every list, including the deny list.
                if (this.IsLocalIP(value))
                {
                    flag = true;
                }
                else
                {
                    string id = string.Empty;
                    List<string> ids = new List<string>();

                    // 거부 리스트.
                    id = "-1";
                    // Deny rules are checked first, so a listed address is rejected even if
                    // another list would allow it.
                    if (m_ipFilters.ContainsKey(id))
                    {
                        DJIPFilter ipFilter = m_ipFilters[id];
                        List<string> ips = ipFilter.IPs;
                        foreach (string ip in ips)
                        {
                            if (this.CheckIPValue(ip, value) == true)
                            {
                                return false;
                            }
                        }
                    }

                    // 기본 리스트.
                    id = "0";
                    if (m_ipFilters.ContainsKey(id))
                    {
                        DJIPFilter ipFilter = m_ipFilters[id];
                        // When private-range addresses pass this list and the value is one, its
                        // rules are not examined.
                        if ((ipFilter.IsPrivate == 1) && this.IsPrivateIP(value))
                        {
                            flag = true;
                        }
                        else
                        {
                            List<string> ips = ipFilter.IPs;
                            foreach (string ip in ips)
                            {
                                if (this.CheckIPValue(ip, value) == true)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a "0" list, the default step passes.
                        flag = true;
                    }

                    // 사용자 리스트(param).
                    if (flag)
                    {
                        // VerifyIP picks which per-item lists apply to this item map; "0" and "-1"
                        // are never included.
                        foreach (var item in m_ipFilters)
                        {
                            id = item.Key;
                            if ((id != "0") && (id != "-1") && this.VerifyIP(itemMap, id))
                            {
                                ids.Add(id);
                            }
                        }

                        // 동적 리스트 참조 실패시 아래 로직을 막고, true로 처리함.
                        flag = (ids.Count > 0) ? false : true;
                        // With the base VerifyIP no ids are picked, so the result comes from the
                        // default step alone. Otherwise a value must pass at least one chosen
                        // list, or flag stays false.
                        foreach (string it in ids)
                        {
                            DJIPFilter ipFilter = m_ipFilters[it];
                            // A private address passes through the first chosen list that allows
                            // private ranges, and later lists are not checked.
                            if ((ipFilter.IsPrivate == 1) && this.IsPrivateIP(value))
                            {
                                flag = true;
                                break;
                            }

                            List<string> ips = ipFilter.IPs;
                            foreach (string ip in ips)
                            {
                                if (this.CheckIPValue(ip, value) == true)
                                {
                                    // The first matching rule in any chosen list accepts the value
                                    // at once.
                                    return true;
                                }
                            }
                        }
                    }
                }

                result = flag;
            }

            return result;
        }

        /// <summary>
        /// Tests the value against one list only, with no local or deny handling.
        /// </summary>
        public bool IsIPFilter(string id, string value)
        {
            bool result = false;

            int pos = value.IndexOf(':');
            // Everything from the first ':' is dropped, so "::1" becomes empty and an IPv6 address
            // keeps only its first group.
            value = (pos < 0) ? value : value.Substring(0, pos);

            string[] sa = FenroDex.GetStringSplitArray(value, '.');
            if (sa.Length == 4)
            {
                if (m_ipFilters.ContainsKey(id))
                {
                    DJIPFilter ipFilter = m_ipFilters[id];
                    if ((ipFilter.IsPrivate == 1) && this.IsPrivateIP(value))
                    {
                        return true;
                    }

                    List<string> ips = ipFilter.IPs;
                    foreach (string ip in ips)
                    {
                        if (this.CheckIPValue(ip, value) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Anything that is not four parts after the cut returns true unless it is empty;
                // "::1" returns false and "fe80::1" returns true.
                if (string.IsNullOrEmpty(value)) return false;
                return true;
            }

            return result;
        }

        /// <summary>
        /// The base class picks no per-item lists. itemMap is passed through unchanged for
        /// overrides to inspect.
        /// </summary>
        protected virtual bool VerifyIP(Hashtable itemMap, string id)
        {
            return false;
        }
        #endregion
    }
}

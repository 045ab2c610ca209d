/*
 * Loads branch records from the Branch children of DJXmlConfig.ConfNode and indexes each record
 * five ways. Callers can then resolve a branch, its SBid or FBid, or its SMsgID or FMsgID from a
 * Bid, a full SBid, a full FBid, or only the trailing characters of an SBid or FBid. Init fills
 * the hashtables from configuration. Every lookup method after that only reads them, and returns
 * null or an empty string when the key is absent. The suffix lengths must be set before Init,
 * because suffixes are cut while the maps are filled. Monitoring output is the raw configuration
 * XML captured in Init.
 */
#region

using System.Collections;
using System.Text;
using System.Xml;

#endregion

namespace ZentaVio.Business
{
    /// <summary>
    /// One Branch record. Every field starts empty and stays empty when FenroDex.GetDataValue
    /// returns its string.Empty fallback, and Init uses that emptiness to decide whether the item
    /// enters each map.
    /// </summary>
    public class DJBranchItem
    {
        public string Bid = string.Empty;
        public string SBid = string.Empty;
        public string FBid = string.Empty;
        public string SMsgID = string.Empty;
        public string FMsgID = string.Empty;
        public string Token = string.Empty;
    }

    public class DJBranchManager
    {
        #region Property

        /// <summary>
        /// Only Init reads this, when it cuts SBid suffixes, so a value set after Init leaves the
        /// existing suffix map unchanged; the default is 1.
        /// </summary>
        public int SBidSuffixLen
        {
            set { m_sBidSuffixLen = value; }
        }

        /// <summary>
        /// Default 3, so an FBid of "F01234" is indexed under "234"; like SBidSuffixLen it only
        /// takes effect for an Init that runs after it is set.
        /// </summary>
        public int FBidSuffixLen
        {
            set { m_fBidSuffixLen = value; }
        }

        private int m_sBidSuffixLen = 1;
        private int m_fBidSuffixLen = 3;

        /// <summary>
        /// Keyed by Bid. The other four tables are keyed by full SBid, full FBid, SBid suffix and
        /// FBid suffix, and all five hold the same DJBranchItem instances. The public properties
        /// return the live tables, so a change made through them is seen by every lookup.
        /// </summary>
        private Hashtable m_bidMap = new Hashtable();
        private Hashtable m_sBidMap = new Hashtable();
        private Hashtable m_fBidMap = new Hashtable();
        private Hashtable m_sBidSuffixMap = new Hashtable();
        private Hashtable m_fBidSuffixMap = new Hashtable();

        /// <summary>
        /// Read from the root configuration node, not from any Branch entry.
        /// </summary>
        private string m_sHeadBid = string.Empty;
        private string m_fHeadBid = string.Empty;
        /// <summary>
        /// Each default ends up as the value from the last qualifying Branch entry, because Init
        /// overwrites it on every pass; with no such entry it stays empty.
        /// </summary>
        private string m_defaultBid = string.Empty;
        private string m_sDefaultBid = string.Empty;
        private string m_fDefaultBid = string.Empty;

        /// <summary>
        /// Raw OuterXml of the configuration node, set in Init and appended unchanged by
        /// GetMonitorInfo.
        /// </summary>
        private string m_monitorInfo = string.Empty;

        /// <summary>
        /// The public field and the Config property expose the same object. Its ConfNode must be
        /// loaded before Init, or Init leaves every map empty.
        /// </summary>
        public DJXmlConfig m_config = new DJXmlConfig();

        public DJXmlConfig Config
        {
            get { return m_config; }
        }

        public string SHeadBid
        {
            get { return m_sHeadBid; }
        }

        public string FHeadBid
        {
            get { return m_fHeadBid; }
        }

        public string DefaultBid
        {
            get { return m_defaultBid; }
        }

        public string SDefaultBid
        {
            get { return m_sDefaultBid; }
        }

        public string FDefaultBid
        {
            get { return m_fDefaultBid; }
        }

        public Hashtable BIDMap
        {
            get { return m_bidMap; }
        }

        public Hashtable SBIDMap
        {
            get { return m_sBidMap; }
        }

        public Hashtable FBIDMap
        {
            get { return m_fBidMap; }
        }

        public Hashtable SBIDSuffixMap
        {
            get { return m_sBidSuffixMap; }
        }

        public Hashtable FBIDSuffixMap
        {
            get { return m_fBidSuffixMap; }
        }


        #endregion

        #region Function

        /// <summary>
        /// The maps are never cleared, so a second call adds to and overwrites the entries of the
        /// first instead of replacing them.
        /// </summary>
        public void Init()
        {
            XmlNode node = m_config.ConfNode;

            if (node != null)
            {
                m_monitorInfo = node.OuterXml;
                m_sHeadBid = FenroDex.GetDataValue(node, "sHeadBid", string.Empty);
                m_fHeadBid = FenroDex.GetDataValue(node, "fHeadBid", string.Empty);

                // Only direct children named Branch are read, and an entry with an empty Bid is
                // skipped entirely, including its SBid and FBid.
                XmlNodeList xnList = node.SelectNodes("Branch");

                for (int i = 0; i < xnList.Count; i++)
                {
                    node = xnList[i];

                    DJBranchItem item = new DJBranchItem();
                    item.Bid = FenroDex.GetDataValue(node, "bid", string.Empty);
                    item.SBid = FenroDex.GetDataValue(node, "sBid", string.Empty);
                    item.FBid = FenroDex.GetDataValue(node, "fBid", string.Empty);
                    item.SMsgID = FenroDex.GetDataValue(node, "sMsgID", string.Empty);
                    item.FMsgID = FenroDex.GetDataValue(node, "fMsgID", string.Empty);
                    item.Token = FenroDex.GetDataValue(node, "Token", string.Empty);

                    if (!string.IsNullOrEmpty(item.Bid))
                    {
                        m_defaultBid = item.Bid;
                        // Hashtable assignment replaces an existing key, so a repeated Bid keeps
                        // only the last entry.
                        m_bidMap[item.Bid] = item;

                        if (!string.IsNullOrEmpty(item.SBid))
                        {
                            // Takes the last m_sBidSuffixLen characters; for example SBid "9A05"
                            // with length 1 gives "5". Every non-empty SBid must be at least that
                            // long, or Substring throws and Init stops with the maps partly
                            // filled. Two SBids with the same suffix share one key, and the later
                            // entry wins.
                            string bidSuffix = item.SBid.Substring(item.SBid.Length - m_sBidSuffixLen, m_sBidSuffixLen);
                            m_sBidSuffixMap[bidSuffix] = item;
                            m_sBidMap[item.SBid] = item;
                            m_sDefaultBid = item.SBid;
                        }

                        if (!string.IsNullOrEmpty(item.FBid))
                        {
                            // Same cut using m_fBidSuffixLen, with the same length requirement and
                            // the same last-entry-wins rule for shared suffixes.
                            string bidSuffix = item.FBid.Substring(item.FBid.Length - m_fBidSuffixLen, m_fBidSuffixLen);
                            m_fBidSuffixMap[bidSuffix] = item;
                            m_fBidMap[item.FBid] = item;

                            m_fDefaultBid = item.FBid;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// type is not used; the same XML is appended whatever type is passed.
        /// </summary>
        public void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.Append(m_monitorInfo);
        }


        /// <summary>
        ///     依Bid取得BranchItem
        /// </summary>
        /// <param name="bid">期貨 / 證券 Bid</param>
        /// <returns>BrenchItem</returns>
        public DJBranchItem GetBrenchItemByBid(string bid)
        {
            // Returns null for an unknown bid; a null bid makes the Hashtable throw
            // ArgumentNullException, and the same holds for every lookup below.
            return m_bidMap[bid] as DJBranchItem;
        }

        /// <summary>
        ///     依SecuritiesBid取得BranchItem
        /// </summary>
        /// <param name="bid">證券 Bid</param>
        /// <returns>BrenchItem</returns>
        public DJBranchItem GetBrenchItemBySBid(string bid)
        {
            // The key must be the full SBid exactly as configured, case and length included.
            return m_sBidMap[bid] as DJBranchItem;
        }
        /// <summary>
        ///     依FutureBid取得BranchItem
        /// </summary>
        /// <param name="bid">期貨 Bid</param>
        /// <returns>BrenchItem</returns>
        public DJBranchItem GetBrenchItemByFBid(string bid)
        {
            return m_fBidMap[bid] as DJBranchItem;
        }
        /// <summary>
        ///     依SecuritiesBid取得 Msg ID
        /// </summary>
        /// <param name="bid">證券 Bid</param>
        /// <returns>Msg ID</returns>
        public string GetMsgIDBySBid(string bid)
        {
            // An unknown SBid yields string.Empty rather than null, so callers cannot tell a
            // missing branch from a branch configured with an empty SMsgID.
            string RetValue = string.Empty;
            DJBranchItem item = m_sBidMap[bid] as DJBranchItem;
            RetValue = item != null ? item.SMsgID : RetValue;
            return RetValue;
        }
        /// <summary>
        ///     依FuturesBid取得 Msg ID
        /// </summary>
        /// <param name="bid">期貨 Bid</param>
        /// <returns>Msg ID</returns>
        public string GetMsgIDByFBid(string bid)
        {
            string RetValue = string.Empty;
            DJBranchItem item = m_fBidMap[bid] as DJBranchItem;
            RetValue = item != null ? item.FMsgID : RetValue;
            return RetValue;
        }

        /// <summary>
        ///     依證券Bid後碼轉換為證券全碼Bid
        /// </summary>
        /// <param name="bidSuffix">證券Bid後碼</param>
        /// <returns>證券全碼Bid</returns>
        public string GetBidBySBidSuffix(string bidSuffix)
        {
            string RetValue = string.Empty;
            // The suffix must have the length set by SBidSuffixLen when Init ran; with length 1,
            // "5" finds the branch whose SBid is "9A05", and a suffix of any other length finds
            // nothing.
            DJBranchItem item = GetBrenchItemBySBidSuffix(bidSuffix);
            if (item != null)
            {
                RetValue = item.SBid;
            }
            return RetValue;
        }
        /// <summary>
        ///     依期貨Bid後碼轉換為期貨全碼Bid
        /// </summary>
        /// <param name="bidSuffix">期貨Bid後碼</param>
        /// <returns>期貨全碼Bid</returns>
        public string GetBidByFBidSuffix(string bidSuffix)
        {
            string RetValue = string.Empty;
            DJBranchItem item = GetBrenchItemByFBidSuffix(bidSuffix);
            if (item != null)
            {
                RetValue = item.FBid;
            }
            return RetValue;
        }

        /// <summary>
        ///     依證券Bid後碼取得BranchItem
        /// </summary>
        /// <param name="bidSuffix">證券 Bid 後碼</param>
        /// <returns>BrenchItem</returns>
        public DJBranchItem GetBrenchItemBySBidSuffix(string bidSuffix)
        {
            // When several SBids share this suffix, the branch from the last Branch entry is
            // returned.
            return m_sBidSuffixMap[bidSuffix] as DJBranchItem;
        }
        /// <summary>
        ///     依期貨Bid後碼取得BranchItem
        /// </summary>
        /// <param name="bidSuffix">期貨 Bid 後碼</param>
        /// <returns>BrenchItem</returns>
        public DJBranchItem GetBrenchItemByFBidSuffix(string bidSuffix)
        {
            return m_fBidSuffixMap[bidSuffix] as DJBranchItem;
        }
        /// <summary>
        ///     依SecuritiesBid後碼取得 Msg ID
        /// </summary>
        /// <param name="bidSuffix">證券 Bid後碼</param>
        /// <returns>Msg ID</returns>
        public string GetMsgIDBySBidSuffix(string bidSuffix)
        {
            string RetValue = string.Empty;
            // Returns the empty string when the suffix is unknown, as GetMsgIDBySBid does for a
            // full SBid.
            DJBranchItem item = m_sBidSuffixMap[bidSuffix] as DJBranchItem;
            RetValue = item != null ? item.SMsgID : RetValue;
            return RetValue;
        }
        /// <summary>
        ///     依FuturesBid後碼取得 Msg ID
        /// </summary>
        /// <param name="bidSuffix">期貨 Bid後碼</param>
        /// <returns>Msg ID</returns>
        public string GetMsgIDByFBidSuffix(string bidSuffix)
        {
            string RetValue = string.Empty;
            DJBranchItem item = m_fBidSuffixMap[bidSuffix] as DJBranchItem;
            RetValue = item != null ? item.FMsgID : RetValue;
            return RetValue;
        }

        #endregion
    }
}

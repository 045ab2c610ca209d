/*
 * Loads the RT2.xml resource into a per-exchange table of tick box definitions and answers lookups
 * on that table. RTDataTbl.Init parses the Config root, reads its optional Path attribute and
 * passes each Exch element to ExchItem.LoadExch, which walks the Map, Item and Tick elements;
 * ExchTickDef.LoadTick parses one Tick. Each ExchItem keeps two views of the same ExchTickDef
 * objects for each symbol type: an ordered list whose positions match TickBoxIdx, and a map keyed
 * by TickID. The RTDataTbl lookups pick the ExchItem by exchange ID and return null, -1 or true
 * when the exchange is unknown, so Init must run first or every lookup falls into those defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DAQEngineComm.RT
{
    /// <summary>
    /// Holds one ExchItem per exchange ID in m_mapExch, filled only by Init.
    /// </summary>
    public class RTDataTbl
    {
        private ExchItem m_NewsItemDef = null;
        /// <summary>
        /// Returns false when the resource text is null or empty, when parsing the document throws,
        /// or when building an exchange throws. An exchange whose LoadExch returns false is skipped
        /// without failing Init.
        /// </summary>
        public bool Init()
        {
            bool bRet = false;

            string sFilePath = "RT2.xml";
            // Empty or null text ends Init with false without logging anything.
            string strXml = GlobalData.GetResourceTextFile(sFilePath);
            if(string.IsNullOrEmpty(strXml))
            {
                return bRet;
            }
            try
            {
                // A missing Config root leaves xConfig null, so the next attribute access throws
                // and is caught below, giving false.
                var xMainConfig = XDocument.Parse(strXml);
                var xConfig = xMainConfig.Element("Config");

                // Optional, and prefixed to each exchange's Path by LoadExch with no separator
                // added, so "cfg/" and "sh" give "cfg/sh".
                string sRootPath = string.Empty;
                if (xConfig.Attribute("Path") != null)
                {
                    sRootPath = xConfig.Attribute("Path").Value;
                }
                var xExchs = xConfig.Elements("Exch");
                
                if(xExchs == null)
                {
                    return bRet;
                }

                foreach (var xExch in xExchs)
                {
                    try
                    {
                        ExchItem objExch = new ExchItem();
                        if(objExch.LoadExch(xExch, sRootPath))
                        {
                            // A repeated ExchID replaces the earlier exchange, so the last Exch
                            // element with that ID wins.
                            if (m_mapExch.ContainsKey(objExch.ExchID))
                            {
                                m_mapExch[objExch.ExchID] = objExch;
                            }
                            else
                            {
                                m_mapExch.Add(objExch.ExchID, objExch);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Exchanges added before the failure stay in m_mapExch.
                        return bRet;
                    }
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                GlobalData.LogError("Init RTDataTbl {0} {1}", ex.Message, ex.StackTrace);
            }
            return bRet;
        }

        /// <summary>
        /// Flattens the table into one (exchange ID, symbol type) pair per loaded symbol type. For
        /// example, exchange 1 with types 2 and 3 gives (1,2) and (1,3), in dictionary enumeration
        /// order.
        /// </summary>
        public List<Tuple<int, int>> GetExchSymbolTypeList()
        {
            List<Tuple<int, int>> rlt = new List<Tuple<int, int>>();

            foreach(var exchKV in m_mapExch)
            {
                int exchID = exchKV.Key;
                foreach (var sbTickListKV in exchKV.Value.m_mapST2TickDefList)
                {
                    int symbolType = sbTickListKV.Key;
                    rlt.Add(Tuple.Create(exchID, symbolType));
                }
            }

            return rlt;
        }

        /// <summary>
        /// Returns the stored ordered tick list itself, not a copy, or null for an unknown exchange
        /// or symbol type.
        /// </summary>
        public List<ExchTickDef> GetSymbolTickBoxDefList(int nExchID, int nSymbolType)
        {
            if (!m_mapExch.ContainsKey(nExchID))
            {
                return null;
            }

            return m_mapExch[nExchID].GetSymbolTickBoxDefList(nSymbolType);
        }
        /// <summary>
        /// Gives the tick's 1-based box position, or -1 when the exchange, symbol type or tick ID
        /// is unknown.
        /// </summary>
        public int GetSymbolTickBoxIndex(int nExchID, int nSymbolType, int nTickID)
        {
            if (!m_mapExch.ContainsKey(nExchID))
            {
                return -1;
            }
            return m_mapExch[nExchID].GetSymbolTickBoxIndex(nSymbolType, nTickID);
        }

        /// <summary>
        /// Returns the TickType parsed for that tick, or -1 when any of the three keys is unknown.
        /// </summary>
        public int GetSymbolTickBoxTickType(int nExchID, int nSymbolType, int nTickID)
        {
            if (!m_mapExch.ContainsKey(nExchID))
            {
                return -1;
            }
            return m_mapExch[nExchID].GetSymbolTickBoxTickType(nSymbolType, nTickID);
        }
        /// <summary>
        /// ExchItem uses nTickType as a 1-based box position rather than matching it against each
        /// tick's TickType.
        /// </summary>
        public int GetSymbolTickIDFromTickType(int nExchID, int nSymbolType, int nTickType)
        {
            if (!m_mapExch.ContainsKey(nExchID))
            {
                return -1;
            }
            return m_mapExch[nExchID].GetSymbolTickIDFromTickType(nSymbolType, nTickType);
        }
        /// <summary>
        /// An unknown exchange counts as time based, the same default ExchItem uses for unknown
        /// symbol types and tick IDs.
        /// </summary>
        public bool IsTimeBaseTickBox(int nExchID, int nSymbolType, int nTickID)
        {
            if (!m_mapExch.ContainsKey(nExchID))
            {
                return true;
            }
            return m_mapExch[nExchID].IsTimeBaseTickBox(nSymbolType, nTickID);
        }

        Dictionary<int, ExchItem> m_mapExch = new Dictionary<int, ExchItem>();

    }

    /// <summary>
    /// Holds the tick box definitions of one exchange, grouped by symbol type and filled by
    /// LoadExch.
    /// </summary>
    public class ExchItem
    {
        static string m_sSubPath;

        public int ExchID { get; set; }
        /// <summary>
        /// The ID and Path attributes are required; a missing one throws, is logged and gives
        /// false. All Map elements feed the same two dictionaries, so a symbol type repeated in a
        /// later Map replaces the earlier one. Loading stops at the first Map that fails.
        /// </summary>
        public bool LoadExch(XElement nodeItem, string sPath)
        {
            try
            {
                ExchID = int.Parse(nodeItem.Attribute("ID").Value);
                m_sSubPath = sPath + nodeItem.Attribute("Path").Value;
                var xMaps = nodeItem.Elements("Map");

                if(xMaps == null)
                {
                    return true;
                }
                foreach (var xMap in xMaps)
                {
                    if (!LoadMap(xMap))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("[Exception]Parse LoadExch {0} {1}", ex.Message, ex.StackTrace);
                return false;
            }
            return true;
        }

        private bool LoadMap(XElement nodeItem)
        {
            try
            {
                // A Map without a Path attribute throws here and the method returns false.
                string sPath = nodeItem.Attribute("Path").Value;
                var xItems = nodeItem.Elements("Item");
                if (xItems == null)
                {
                    m_mapST2TickDefList = null;
                    m_mapST2TickDefTickIDMap = null;
                    return true;
                }

                foreach (var xItem in xItems)
                {
                    if (!LoadItem(xItem))
                    {
                        m_mapST2TickDefList.Clear();
                        m_mapST2TickDefList = null;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("Parse LoadMap {0} {1}", ex.Message, ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the tick list and TickID map for one symbol type from its Tick children,
        /// numbering boxes from 1 in document order. A missing or non-numeric SymbolType throws and
        /// returns false.
        /// </summary>
        private bool LoadItem(XElement nodeItem)
        {
            try
            {
                int nSymbolType = int.Parse(nodeItem.Attribute("SymbolType").Value);

                var xTicks = nodeItem.Elements("Tick");
                if (xTicks != null)
                {
                    List<ExchTickDef> lstTickDefList = new List<ExchTickDef>();
                    Dictionary<int, ExchTickDef> mapTickID2TickDef = new Dictionary<int, ExchTickDef>();
                    
                    int nBoxIdx = 0;
                    foreach (var xTick in xTicks)
                    {
                        var objTickDef = new ExchTickDef();
                        // Passes the 1-based position, so the third Tick gets TickBoxIdx 3 and,
                        // when it has no TickID attribute, TickID 3 as well.
                        if (!objTickDef.LoadTick(xTick, nBoxIdx + 1))
                        {                     
                            lstTickDefList = null;
                            return false;
                        }
                        lstTickDefList.Add(objTickDef);
                        // On a repeated TickID the list keeps both ticks but the map keeps only
                        // the first, so lookups by ID resolve to the earlier box.
                        if (!mapTickID2TickDef.ContainsKey(objTickDef.TickID))
                        {
                            mapTickID2TickDef.Add(objTickDef.TickID, objTickDef);
                        }
                        nBoxIdx++;
                    }
                    // Both dictionaries get the entry together, which keeps the list and the map
                    // for a symbol type in step; a repeated symbol type replaces both.
                    if (!m_mapST2TickDefList.ContainsKey(nSymbolType))
                    {
                        m_mapST2TickDefList.Add(nSymbolType, lstTickDefList);
                        m_mapST2TickDefTickIDMap.Add(nSymbolType, mapTickID2TickDef);
                    }
                    else
                    {
                        m_mapST2TickDefList[nSymbolType] = lstTickDefList;
                        m_mapST2TickDefTickIDMap[nSymbolType] = mapTickID2TickDef;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("Parse ExchItem {0} {1}", ex.Message, ex.StackTrace);
                return false;
            }
            return true;
        }

        public List<ExchTickDef> GetSymbolTickBoxDefList(int nSymbolType)
        {
            if (!m_mapST2TickDefList.ContainsKey(nSymbolType))
            {
                return null;
            }

            return m_mapST2TickDefList[nSymbolType];
        }
        public int GetSymbolTickBoxIndex(int nSymbolType, int nTickID)
        {
            int idx = -1;
            if (!m_mapST2TickDefTickIDMap.ContainsKey(nSymbolType))
            {
                return idx;
            }
            var tickMap = m_mapST2TickDefTickIDMap[nSymbolType];
            if (tickMap.ContainsKey(nTickID))
            {
                idx = tickMap[nTickID].TickBoxIdx;
            }
            return idx;
        }
        public int GetSymbolTickBoxTickType(int nSymbolType, int nTickID)
        {
            int nTickType = -1;
            if (!m_mapST2TickDefTickIDMap.ContainsKey(nSymbolType))
            {
                return nTickType;
            }
            var tickMap = m_mapST2TickDefTickIDMap[nSymbolType];
            if (tickMap.ContainsKey(nTickID))
            {
                nTickType = tickMap[nTickID].TickType;
            }
            return nTickType;
        }
        /// <summary>
        /// Reverses the box numbering: nTickType 3 reads index 2, the third Tick, and returns its
        /// TickID. Values below 1 or past the end of the list give -1.
        /// </summary>
        public int GetSymbolTickIDFromTickType(int nSymbolType, int nTickType)
        {
            int nTickID = -1;
            if (nTickType < 1)
            {
                return nTickID;
            }
            if (!m_mapST2TickDefList.ContainsKey(nSymbolType))
            {
                return nTickID;
            }
            int nIdx = nTickType - 1;
            if (nIdx < m_mapST2TickDefList[nSymbolType].Count && nIdx >= 0)
            {
                nTickID = m_mapST2TickDefList[nSymbolType][nIdx].TickID;
            }
            return nTickID;
        }
        /// <summary>
        /// Returns true when the symbol type or the tick ID is unknown.
        /// </summary>
        public bool IsTimeBaseTickBox(int nSymbolType, int nTickID)
        {
            bool bRet = true;
            if (!m_mapST2TickDefTickIDMap.ContainsKey(nSymbolType))
            {
                return bRet;
            }
            var tickMap = m_mapST2TickDefTickIDMap[nSymbolType];
            if (tickMap.ContainsKey(nTickID))
            {
                bRet = tickMap[nTickID].IsTimeSeq;
            }
            return bRet;
        }

        /// <summary>
        /// Maps a symbol type to its tick definitions in document order; list index i holds the
        /// tick whose TickBoxIdx is i+1.
        /// </summary>
        public Dictionary<int, List<ExchTickDef>> m_mapST2TickDefList = new Dictionary<int, List<ExchTickDef>>();
        /// <summary>
        /// Maps a symbol type to TickID to the same ExchTickDef objects held in the list, so both
        /// views share each instance.
        /// </summary>
        public Dictionary<int, Dictionary<int, ExchTickDef>> m_mapST2TickDefTickIDMap = new Dictionary<int, Dictionary<int, ExchTickDef>>();
    }

    /// <summary>
    /// One Tick element: its ID, type, time-based flag and 1-based box position.
    /// </summary>
    public class ExchTickDef
    {
        public int TickID { get; set; }
        public int TickType { get; set; }
        public bool IsTimeSeq { get; set; }
        public int TickBoxIdx { get; set; }
        /// <summary>
        /// TickID defaults to the box position and IsTimeSeq to true when their attributes are
        /// absent. Time counts as true only when it parses to 1, so "0" or "2" gives false.
        /// TickType has no default.
        /// </summary>
        public bool LoadTick(XElement nodeTick, int nTickBoxIdx)
        {
            try
            {
                TickBoxIdx = nTickBoxIdx;

                if (nodeTick.Attribute("TickID") != null)
                {
                    TickID = int.Parse(nodeTick.Attribute("TickID").Value);
                }
                else {
                    TickID = nTickBoxIdx;
                }
                TickType = int.Parse(nodeTick.Attribute("TickType").Value);
                
                if (nodeTick.Attribute("Time") != null)
                {
                    IsTimeSeq = int.Parse(nodeTick.Attribute("Time").Value) == 1;
                }
                else
                {
                    IsTimeSeq = true;
                }

            }
            catch (Exception ex)
            {
                GlobalData.LogError("Parse ExchTickDef {0} {1}", ex.Message, ex.StackTrace);
            }
            return true;
        }
    }


}

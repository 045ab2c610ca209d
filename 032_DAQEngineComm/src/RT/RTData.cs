/*
 * Keeps one RTItem per symbol, keyed "sID,nExchID", together with the field, RT data and tick
 * tables loaded by Init. Parser worker threads call the three Proc methods concurrently. Each one
 * builds the key, gets or creates the item under m_SymbolRWLock, then passes the frame to the
 * item. Init loads the tables in order and stops at the first failure, so later tables stay
 * unloaded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using static DAQEngineComm.GlobalData;

namespace DAQEngineComm.RT
{
    public class RTData
    {
        /// <summary>
        /// The key format is "ID,ExchangeID", for example "ABC,5".
        /// </summary>
        Dictionary<string , RTItem>  m_SymbolMap = new Dictionary<string, RTItem>();
        /// <summary>
        /// Guards only m_SymbolMap. RTItem methods run outside the lock.
        /// </summary>
        ReaderWriterLockSlim m_SymbolRWLock = new ReaderWriterLockSlim();
        FieldTbl m_FieldTbl = new FieldTbl();
        RTDataTbl m_RTDataTbl = new RTDataTbl();
        TickTbl m_TickTbl = new TickTbl();
        public bool Init()
        {
            if (!m_FieldTbl.Init())
            {
                return false;
            }
            if (!m_RTDataTbl.Init())
            {
                return false;
            }
            if (!m_TickTbl.Init())
            {
                return false;
            }
            return true;
        }

        public FieldTbl GetFieldTbl()
        {
            return m_FieldTbl;
        }

        public RTDataTbl GetRTDataTbl()
        {
            return m_RTDataTbl;
        }
        public TickTbl GetTickTbl()
        {
            return m_TickTbl;
        }

        public RTItem GetRTItem(ref string sFullID)
        {
            RTItem rtItem = null;
            m_SymbolRWLock.EnterReadLock();
            try
            {
                if (m_SymbolMap.ContainsKey(sFullID))
                {
                    rtItem = m_SymbolMap[sFullID];
                }
            }
            finally
            {
                m_SymbolRWLock.ExitReadLock();
            }
            return rtItem;
        }

        public RTItem GetOrCreateRTItem(ref string sSymbolID, int nSymbolType)
        {

            RTItem rtItem = null;
            // Only one thread can hold upgradeable mode at a time, so item creation is serialized
            // while plain readers in GetRTItem continue.
            m_SymbolRWLock.EnterUpgradeableReadLock();
            if (!m_SymbolMap.TryGetValue(sSymbolID, out rtItem))
            {
                try
                {
                    // A key such as "ABC,5" splits into "ABC" and exchange 5. An ID that contains
                    // a comma gives more than two parts, so no item is created and null is
                    // returned.
                    string[] sidSplits = sSymbolID.Split(',');
                    if (sidSplits.Length == 2)
                    {
                        int nExchID = int.Parse(sidSplits[1]);
                        // With no definition for this exchange and symbol type, no item is created
                        // and the method returns null.
                        var xmlSymbolDef = m_RTDataTbl.GetSymbolTickBoxDefList(nExchID, nSymbolType);
                        if (xmlSymbolDef != null)
                        {
                            // Upgrades to the write lock before the map changes.
                            m_SymbolRWLock.EnterWriteLock();
                            try
                            {
                                RTItem rtItem1 = new RTItem(ref sSymbolID, nSymbolType, xmlSymbolDef);
                                // If an entry is already present, it is kept and the new item is
                                // dropped.
                                if (!m_SymbolMap.TryGetValue(sSymbolID, out rtItem))
                                {
                                    rtItem = rtItem1;
                                    m_SymbolMap[sSymbolID] = rtItem;
                                }
                            }
                            finally
                            {
                                // This exit runs even when the RTItem constructor throws.
                                m_SymbolRWLock.ExitWriteLock();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // TryGetValue left rtItem null, so a parse or constructor failure returns null
                    // after being logged.
                    GlobalData.LogError("Symbol={0} ST={1} Error={2}", sSymbolID, nSymbolType, ex.Message);
                }

            }
            // Released on both the found and created paths.
            m_SymbolRWLock.ExitUpgradeableReadLock();
            return rtItem;
        }
        public void SetSymbolInfo(ref Data.SymbolInfo_QuoteFields info)
        {
            try
            {
                // The DB ID is translated to the RT key form. An empty result means no mapping,
                // and the call is ignored.
                string sid = DAQEngineCommMgr.instance.Trans_DBID2RTID(info.SymInfo.sID);
                if(string.IsNullOrEmpty(sid))
                {
                    return;
                }
                RTItem rtItem = GetOrCreateRTItem(ref sid, info.SymInfo.nSymbolType);

                if (rtItem != null)
                {
                    rtItem.SetSymbolInfo(ref info);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("SetSymbolInfo  ID={0} Ex={1}", info.SymInfo.sID, ex.Message);
            }

        }
        public bool ProcFrame(FrameData frameData)
        {
            bool bRet = false;
            try
            {
                string sid = String.Format("{0},{1}", frameData.sID, frameData.nExchID);
                RTItem rtItem = GetOrCreateRTItem(ref sid, frameData.nSymbolType);
                if (rtItem == null)
                {
                    return bRet;
                }
                // Extended frames and ordinary frames go to different RTItem handlers.
                if (FrameData.IsExtendFrame(frameData.nFrameType))
                {
                    rtItem.ProcExtendFrame(frameData);
                }
                else
                {
                    rtItem.ProcFrame(frameData);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with symbol, exchange and type and are not rethrown, so the
                // calling worker keeps running.
                GlobalData.LogError("Symbol={0},({1}) ST={2} Error={3}", frameData.sID, frameData.nExchID , frameData.nSymbolType, ex.Message);
            }

            return bRet;
        }
        public bool ProcPullFrame(FrameData frameData)
        {
            bool bRet = false;
            try
            {
                string sid = String.Format("{0},{1}", frameData.sID, frameData.nExchID);
                RTItem rtItem = GetOrCreateRTItem(ref sid, frameData.nSymbolType);
                if (rtItem == null)
                {
                    return bRet;
                }
                rtItem.ProcPullFrame(frameData);
            }
            catch (Exception ex)
            {
                GlobalData.LogError("Symbol={0},({1}) ST={2} Error={3}", frameData.sID, frameData.nExchID, frameData.nSymbolType, ex.Message);
            }

            return bRet;
        }
        public bool ProcServerQuoteOrTickList(FrameData frameData)
        {
            bool bRet = false;
            try
            {
                string sid = String.Format("{0},{1}", frameData.sID, frameData.nExchID);
                RTItem rtItem = GetOrCreateRTItem(ref sid, frameData.nSymbolType);
                if (rtItem == null)
                {
                    return bRet;
                }
                rtItem.ProcServerQuoteOrTickList(frameData);
            }
            catch (Exception ex)
            {
                GlobalData.LogError("Symbol={0},({1}) ST={2} Error={3}", frameData.sID, frameData.nExchID, frameData.nSymbolType, ex.Message);
            }

            return bRet;
        }


    }
}

/*
 * Collects real-time quote and tick updates for one symbol and hands them to registered callbacks
 * in batches. NotifyRTQuoteUpdate, NotifyRTTickUpdate and NotifyRTTickListUpdate merge incoming
 * data into one of two buffer sets under m_rwMergeLock. A 125 ms timer flips which set is being
 * filled and drains the other, so each callback gets one call per cycle with the merged data.
 * Sunrise notices skip the buffers and go out at once. RefQuote, RefTick and their UnRef partners
 * keep reference counts, asking DAQEngineCommMgr to start a feed on the first reference and to
 * stop it on the last.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using DAQEngineComm.RT;
using DAQEngineComm.Util;

namespace DAQEngineComm
{
    public class RTSymbolRefTable : IDisposable
    {
        /// <summary>
        /// Comma-separated key. The constructor takes ID from the part before the first comma and
        /// ExchID from the second part.
        /// </summary>
        public string FullID = "";
        public int ExchID = -1;
        public string ID = "";
        /// <summary>
        /// Both start at -1 and are filled lazily by ChkDP_ST. They are volatile because the timer
        /// thread reads them while subscribing threads may write them.
        /// </summary>
        public volatile int DP = -1;
        public volatile int SymbolType = -1;

        /// <summary>
        /// Shared by RefQuote and RefQuoteField, so the feed stays requested until every quote and
        /// field reference has been released.
        /// </summary>
        private int m_nQuoteRefCount = 0;
        /// <summary>
        /// One counter per tick box index. RefTick and UnRefTick accept only indexes 0 to 24, which
        /// fit these 25 slots.
        /// </summary>
        private int[] m_nTickRefCount = new int[25];

        private CallBackMap m_QuoteRef = new CallBackMap(CallBackMap.CallBackType.Quote, 0);
        /// <summary>
        /// Tick callback maps keyed by tick ID, created on the first RefTick for that ID and read
        /// by the timer. Every access goes through m_rwLockTickRef.
        /// </summary>
        private Dictionary<int, CallBackMap> m_TickRef = new Dictionary<int, CallBackMap>();
        private ReaderWriterLockSlim m_rwLockTickRef = new ReaderWriterLockSlim();
        private const int _SymbolNotifyCycleMs = 125;
        /// <summary>
        /// Fires every 125 ms on the timer thread, and each firing drains one buffer set.
        /// </summary>
        private readonly TimerQueueTimer m_timer = new TimerQueueTimer(_SymbolNotifyCycleMs, TimerQueueTimer.ExecuteFlags.WT_EXECUTEINTIMERTHREAD);

        /// <summary>
        /// Scratch collections reused on every notify. m_TmpNotifyCallbackList is cleared before
        /// each fill and is used only from the timer callback.
        /// </summary>
        private ConcurrentDictionary<int, IRTDataCallback> m_mapTmpNotifySunrise = new ConcurrentDictionary<int, IRTDataCallback>();
        private List<IRTDataCallback> m_TmpNotifyCallbackList = new List<IRTDataCallback>();

        /// <summary>
        /// When true, producers write set 1 (the fields ending in 1) and the timer drains set 2.
        /// The timer flips it each cycle, so the two sets take turns filling and draining.
        /// </summary>
        private bool m_bUseData1 = true;
        /// <summary>
        /// Merged quote header for set 1. Null means no quote update has arrived in the current
        /// window.
        /// </summary>
        private Dictionary<RTField, object> m_mapMergeHeader1 = null;
        /// <summary>
        /// Ticks per tick ID for set 1. Live and recovery ticks are kept apart so the timer can
        /// pass the recovery flag to callbacks.
        /// </summary>
        private Dictionary<int, List<IRTTick>> m_mapMergeTickIDList1 = new Dictionary<int, List<IRTTick>>();
        private Dictionary<int, List<IRTTick>> m_mapMergeTickIDListRecover1 = new Dictionary<int, List<IRTTick>>();

        private Dictionary<RTField, object> m_mapMergeHeader2 = null;
        private Dictionary<int, List<IRTTick>> m_mapMergeTickIDList2 = new Dictionary<int, List<IRTTick>>();
        private Dictionary<int, List<IRTTick>> m_mapMergeTickIDListRecover2 = new Dictionary<int, List<IRTTick>>();

        /// <summary>
        /// Guards m_bUseData1 and whichever set producers are writing. The timer holds it only
        /// while flipping the flag.
        /// </summary>
        private ReaderWriterLockSlim m_rwMergeLock = new ReaderWriterLockSlim();

        public RTSymbolRefTable(string sFullID)
        {
            try
            {
                FullID = sFullID;
                // For "X,5" this gives ID "X" and ExchID 5. A missing second part or a non-numeric
                // value throws, is logged, and leaves the timer unstarted.
                var strings = FullID.Split(',');
                ID = strings[0];
                ExchID = Int32.Parse(strings[1]);

                m_timer.Elapsed += new EventHandler(OnSymbolCallbackTimer);
                m_timer.SynchronizingObject = null;
                m_timer.Start();
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>
        /// Stops the timer, so data still sitting in either set is not delivered.
        /// </summary>
        public void Dispose()
        {
            m_timer.Stop();
            m_timer.Dispose();
        }

        /// <summary>
        /// Passes the caller's set to the quote map and then to every tick map, each adding its own
        /// entries. The tick maps are walked under the read lock, so RefTick cannot add one
        /// mid-loop.
        /// </summary>
        public void GetUniqueUICallback(HashSet<int> hashsetUIThreadID)
        {
            m_QuoteRef.GetUniqueUICallback(hashsetUIThreadID);
            m_rwLockTickRef.EnterReadLock();
            try
            {
                foreach (KeyValuePair<int, CallBackMap> kvp in m_TickRef)
                {
                    kvp.Value.GetUniqueUICallback(hashsetUIThreadID);
                }
            }
            finally
            {
                m_rwLockTickRef.ExitReadLock();
            }
        }

        /// <summary>
        /// Fetches DP and SymbolType from the manager's RT item only while either is still -1. If
        /// the item is null, both stay unset and the next caller tries again.
        /// </summary>
        void ChkDP_ST()
        {
            if (DP == -1 || SymbolType == -1)
            {
                RTItem item = DAQEngineCommMgr.instance.GetRTItem(FullID, true);
                if (item != null)
                {
                    DP = item.GetDP();
                    SymbolType = item.GetSymbolType();
                }
            }
        }

        /// <summary>
        /// Each cycle flips the buffer flag, then delivers the set that producers were filling
        /// until the flip: one quote call with the merged header, then for each tick ID one call
        /// for live ticks and one for recovery ticks. Example: with the flag true, producers fill
        /// set 1. The flip makes it false, so this run drains set 1 while new data goes to set 2.
        /// </summary>
        private void OnSymbolCallbackTimer(Object sender, EventArgs e)
        {
            m_rwMergeLock.EnterWriteLock();
            m_bUseData1 = !m_bUseData1;
            m_rwMergeLock.ExitWriteLock();

            // Refreshed before delivery so callbacks receive DP as soon as the RT item becomes
            // available.
            ChkDP_ST();
            // The flag is read here outside the lock. Only this method writes it, so it still
            // holds the value just set.
            Dictionary<RTField, object> mapQuoteHeader = m_bUseData1 ? m_mapMergeHeader2 : m_mapMergeHeader1;
            Dictionary<int, List<IRTTick>> mapMergeTickIDList = m_bUseData1 ? m_mapMergeTickIDList2 : m_mapMergeTickIDList1;
            Dictionary<int, List<IRTTick>> mapMergeTickIDListRecover = m_bUseData1 ? m_mapMergeTickIDListRecover2 : m_mapMergeTickIDListRecover1;
            try
            {
                if (mapQuoteHeader != null &&
                    mapQuoteHeader.Count > 0)
                {
                    m_TmpNotifyCallbackList.Clear();
                    if (m_QuoteRef.GetCallBackList(m_TmpNotifyCallbackList))
                    {
                        foreach (IRTDataCallback callback in m_TmpNotifyCallbackList)
                        {
                            try
                            {
                                callback.OnRTQuoteUpdate(FullID, DP, mapQuoteHeader);
                            }
                            catch (System.Exception ex)
                            {
                                GlobalData.LogException(ex, "");
                            }
                        }
                    }

                    // Nulling the drained header makes producers start a fresh dictionary the next
                    // time this set fills, so fields do not carry over into a later window.
                    if (m_bUseData1)
                        m_mapMergeHeader2 = null;
                    else
                        m_mapMergeHeader1 = null;
                    mapQuoteHeader = null;
                }


                if (mapMergeTickIDList.Count>0)
                {
                    CallBackMap cbmap = null;
                    bool bIsTickList = false;
                    foreach (KeyValuePair<int, List<IRTTick>> tickList in mapMergeTickIDList)
                    {
                        if (tickList.Value.Count ==0)
                        {
                            continue;
                        }
                        // A single tick goes out through OnRTTickUpdate, and two or more through
                        // OnRTTickListUpdate. Empty lists were skipped above.
                        bIsTickList = tickList.Value.Count > 1;

                        m_TmpNotifyCallbackList.Clear();
                        // Ticks for an ID with no map, or whose GetCallBackList returns false, are
                        // dropped for this cycle, because the Clear below removes them.
                        cbmap = GetTickCallBackMap(tickList.Key);
                        if (cbmap!=null)
                        {
                            if (!cbmap.GetCallBackList(m_TmpNotifyCallbackList))
                                continue;
                        }
                        else 
                        {
                            continue;
                        }

                        foreach (IRTDataCallback callback in m_TmpNotifyCallbackList)
                        {
                            try
                            {
                                if (bIsTickList)
                                {
                                    callback.OnRTTickListUpdate(FullID, DP, tickList.Value, tickList.Key, false);
                                }
                                else
                                {
                                    callback.OnRTTickUpdate(FullID, DP, (IRTTick)tickList.Value[0], tickList.Key, false);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                GlobalData.LogException(ex, "");
                            }
                        }
                    }

                    // Emptied after delivery so the set starts empty when producers switch back to
                    // it.
                    mapMergeTickIDList.Clear();
                }

                // Same delivery for recovery ticks, with the last argument set to true.
                if (mapMergeTickIDListRecover.Count > 0)
                {
                    CallBackMap cbmap = null;
                    bool bIsTickList = false;
                    foreach (KeyValuePair<int, List<IRTTick>> tickList in mapMergeTickIDListRecover)
                    {
                        if (tickList.Value.Count == 0)
                        {
                            continue;
                        }
                        bIsTickList = tickList.Value.Count > 1;

                        m_TmpNotifyCallbackList.Clear();
                        cbmap = GetTickCallBackMap(tickList.Key);
                        if (cbmap != null)
                        {
                            if (!cbmap.GetCallBackList(m_TmpNotifyCallbackList))
                                continue;
                        }
                        else
                        {
                            continue;
                        }

                        foreach (IRTDataCallback callback in m_TmpNotifyCallbackList)
                        {
                            try
                            {
                                if (bIsTickList)
                                {
                                    callback.OnRTTickListUpdate(FullID, DP, tickList.Value, tickList.Key, true);
                                }
                                else
                                {
                                    callback.OnRTTickUpdate(FullID, DP, (IRTTick)tickList.Value[0], tickList.Key, true);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                GlobalData.LogException(ex, "");
                            }
                        }
                    }

                    mapMergeTickIDListRecover.Clear();
                }

            }
            catch (System.Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>
        /// Sends the sunrise notice at once, without buffering. Callbacks from the quote map and
        /// every tick map are collected into one dictionary keyed by int, so entries sharing a key
        /// are called only once. If any map's GetCallBackList returns false, nothing is sent.
        /// </summary>
        public void NotifyRTSymbolSunrise(int nSymbolType, Dictionary<RTField, object> mapHeader)
        {
            m_mapTmpNotifySunrise.Clear();
            if (!m_QuoteRef.GetCallBackList(ref m_mapTmpNotifySunrise))
            {
                return;
            }

            m_rwLockTickRef.EnterReadLock();
            try
            {
                foreach (KeyValuePair<int, CallBackMap> kvp in m_TickRef)
                {
                    if (!kvp.Value.GetCallBackList(ref m_mapTmpNotifySunrise))
                    {
                        return;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
            finally
            {
                m_rwLockTickRef.ExitReadLock();
            }
            foreach (KeyValuePair<int, IRTDataCallback> kvp in m_mapTmpNotifySunrise)
            {
                try
                {
                    kvp.Value.OnRTSymbolSunrise(FullID, mapHeader);
                }
                catch (System.Exception ex)
                {
                    GlobalData.LogException(ex, "");
                }
            }
        }

        /// <summary>
        /// Merges a quote header into the set being filled. Fields arriving later in the same
        /// window overwrite earlier values for the same RTField, and the timer delivers one merged
        /// header.
        /// </summary>
        public void NotifyRTQuoteUpdate(
            ref string sFullID,
            int nSymbolType,
            Dictionary<RTField, object> mapHeader,
            bool bIsRecover)
        {
            m_rwMergeLock.EnterWriteLock();
            try
            {
                if (m_bUseData1)
                {
                    if (m_mapMergeHeader1 == null)
                    {
                        // The caller's dictionary itself becomes the merge target, so later
                        // updates in this window are written into that same instance.
                        m_mapMergeHeader1 = mapHeader;
                    }
                    else
                    {
                        // Example: a first update with f1=1, f2=2 and a second with f2=3, f3=4
                        // leave f1=1, f2=3, f3=4 for the timer.
                        foreach (KeyValuePair<RTField, object> kvp in mapHeader)
                        {
                            if (m_mapMergeHeader1.ContainsKey(kvp.Key))
                            {
                                m_mapMergeHeader1[kvp.Key] = kvp.Value;
                            }
                            else
                            {
                                m_mapMergeHeader1.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
                else
                {
                    if (m_mapMergeHeader2 == null)
                    {
                        m_mapMergeHeader2 = mapHeader;
                    }
                    else
                    {
                        foreach (KeyValuePair<RTField, object> kvp in mapHeader)
                        {
                            if (m_mapMergeHeader2.ContainsKey(kvp.Key))
                            {
                                m_mapMergeHeader2[kvp.Key] = kvp.Value;
                            }
                            else
                            {
                                m_mapMergeHeader2.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
            finally
            {
                m_rwMergeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Appends one tick to the filling set's list for nTickID, with recovery ticks going to the
        /// separate recover map. The list is created on the first tick for that ID in the window.
        /// Two ticks for the same ID in one window reach callbacks as a single OnRTTickListUpdate
        /// call.
        /// </summary>
        public void NotifyRTTickUpdate(
            ref string sFullID,
            int nSymbolType,
            IRTTick tick,
            int nTickType,
            int nTickID,
            bool bIsTimeBase,
            bool bIsRecover,
            bool bRefresh)
        {
            m_rwMergeLock.EnterWriteLock();
            try
            {
                if (bIsRecover)
                {
                    if (m_bUseData1)
                    {
                        if (!m_mapMergeTickIDListRecover1.ContainsKey(nTickID))
                            m_mapMergeTickIDListRecover1.Add(nTickID, new List<IRTTick>());
                        m_mapMergeTickIDListRecover1[nTickID].Add(tick);
                    }
                    else
                    {
                        if (!m_mapMergeTickIDListRecover2.ContainsKey(nTickID))
                            m_mapMergeTickIDListRecover2.Add(nTickID, new List<IRTTick>());
                        m_mapMergeTickIDListRecover2[nTickID].Add(tick);
                    }
                }
                else
                {
                    if (m_bUseData1)
                    {
                        if (!m_mapMergeTickIDList1.ContainsKey(nTickID))
                            m_mapMergeTickIDList1.Add(nTickID, new List<IRTTick>());
                        m_mapMergeTickIDList1[nTickID].Add(tick);
                    }
                    else
                    {
                        if (!m_mapMergeTickIDList2.ContainsKey(nTickID))
                            m_mapMergeTickIDList2.Add(nTickID, new List<IRTTick>());
                        m_mapMergeTickIDList2[nTickID].Add(tick);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
            finally
            {
                m_rwMergeLock.ExitWriteLock();
            }       
        }

        /// <summary>
        /// Batch form of NotifyRTTickUpdate. The first list for an ID in a window is stored as that
        /// same instance, and later lists are appended to it. Example: lists of 2 and 3 ticks for
        /// ID 7 give one 5-tick list at the next timer run.
        /// </summary>
        public void NotifyRTTickListUpdate(
            ref string sFullID,
            int nSymbolType,
            List<IRTTick> tickList,
            int nTickType,
            int nTickID,
            bool bIsTimeBase,
            bool bIsRecover)
        {
            m_rwMergeLock.EnterWriteLock();
            try
            {
                if (bIsRecover)
                {
                    if (m_bUseData1)
                    {
                        if (!m_mapMergeTickIDListRecover1.ContainsKey(nTickID))
                        {
                            m_mapMergeTickIDListRecover1.Add(nTickID, tickList);
                        }
                        else
                        {
                            m_mapMergeTickIDListRecover1[nTickID].AddRange(tickList);
                        }
                    }
                    else
                    {
                        if (!m_mapMergeTickIDListRecover2.ContainsKey(nTickID))
                        {
                            m_mapMergeTickIDListRecover2.Add(nTickID, tickList);
                        }
                        else
                        {
                            m_mapMergeTickIDListRecover2[nTickID].AddRange(tickList);
                        }
                    }
                }
                else
                {
                    if (m_bUseData1)
                    {
                        if (!m_mapMergeTickIDList1.ContainsKey(nTickID))
                        {
                            m_mapMergeTickIDList1.Add(nTickID, tickList);
                        }
                        else
                        {
                            m_mapMergeTickIDList1[nTickID].AddRange(tickList);
                        }
                    }
                    else
                    {
                        if (!m_mapMergeTickIDList2.ContainsKey(nTickID))
                        {
                            m_mapMergeTickIDList2.Add(nTickID, tickList);
                        }
                        else
                        {
                            m_mapMergeTickIDList2[nTickID].AddRange(tickList);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
            finally
            {
                m_rwMergeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Registers a quote callback and returns false for null. The shared count is raised only
        /// when the quote map reports a new registration. Its rise from 0 to 1 asks the manager to
        /// start the quote feed for FullID.
        /// </summary>
        public bool RefQuote(IRTDataCallback callback)
        {
            var bResult = false;
            if (callback == null)
            {
                return bResult;
            }
            ChkDP_ST();
            bResult = m_QuoteRef.Ref(callback);
            if (bResult)
            {
                if (Interlocked.Increment(ref m_nQuoteRefCount) == 1)
                {
                    DAQEngineCommMgr.instance.RefQuote(FullID, true, true);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Undoes RefQuote. The count is lowered only when the map reports a removal, and reaching
        /// 0 asks the manager to drop the quote feed.
        /// </summary>
        public bool UnRefQuote(IRTDataCallback callback)
        {
            var bResult = false;
            if (callback == null)
            {
                return bResult;
            }
            bResult = m_QuoteRef.UnRef(callback);
            if (bResult)
            {
                if (Interlocked.Decrement(ref m_nQuoteRefCount) == 0)
                {
                    DAQEngineCommMgr.instance.UnRefQuote(FullID, false);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Field-level form of RefQuote. It counts into the same m_nQuoteRefCount, so a field
        /// reference alone also starts the feed.
        /// </summary>
        public bool RefQuoteField(IRTDataCallback callback, RTField eField)
        {
            var bResult = false;
            if (callback == null)
            {
                return bResult;
            }
            ChkDP_ST();
            bResult = m_QuoteRef.RefField(callback, eField);
            if (bResult)
            {
                if (Interlocked.Increment(ref m_nQuoteRefCount) == 1)
                {
                    DAQEngineCommMgr.instance.RefQuote(FullID, true, true);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Field-level form of UnRefQuote, sharing the same count.
        /// </summary>
        public bool UnRefQuoteField(IRTDataCallback callback, RTField eField)
        {
            var bResult = false;
            if (callback == null)
            {
                return bResult;
            }
            bResult = m_QuoteRef.UnRefField(callback, eField);
            if (bResult)
            {
                if (Interlocked.Decrement(ref m_nQuoteRefCount) == 0)
                {
                    DAQEngineCommMgr.instance.UnRefQuote(FullID, false);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Returns the callback map for a tick ID, or null when none exists and bCreateNew is
        /// false. Only one thread at a time can hold the upgradeable read lock, so no other caller
        /// can insert the same ID between the check and the insert. Any exception yields null.
        /// </summary>
        CallBackMap GetTickCallBackMap(int nTickID, bool bCreateNew = false)
        {
            CallBackMap rtnMap = null;
            m_rwLockTickRef.EnterUpgradeableReadLock();
            try
            {
                if (!m_TickRef.ContainsKey(nTickID))
                {
                    if (bCreateNew)
                    {
                        rtnMap = new CallBackMap(CallBackMap.CallBackType.Tick, nTickID);
                        m_rwLockTickRef.EnterWriteLock();
                        m_TickRef.Add(nTickID, rtnMap);
                        m_rwLockTickRef.ExitWriteLock();
                    }
                }
                else
                {
                    rtnMap = m_TickRef[nTickID];
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                m_rwLockTickRef.ExitUpgradeableReadLock();
            }
            return rtnMap;
        }

        /// <summary>
        /// Subscribes a callback to one tick ID. IDs below 1 are refused, as are IDs that the RT
        /// data table maps to box index -1 or to an index above 24. The first successful reference
        /// for a box index asks the manager to add ticks for that index.
        /// </summary>
        public bool RefTick(IRTDataCallback callback, int nTickID)
        {
            var bResult = false;
            if (callback == null || nTickID<1)
            {
                return bResult;
            }
            ChkDP_ST();
            var nIndex = DAQEngineCommMgr.instance.GetRTData().GetRTDataTbl().GetSymbolTickBoxIndex(ExchID,SymbolType,nTickID);

            if (nIndex == -1 || nIndex > 24)
            {
                return bResult;
            }

            CallBackMap cbMap = GetTickCallBackMap(nTickID, true);

            if (cbMap!=null)
            {
                bResult = cbMap.Ref(callback);
                if (bResult)
                {
                    // The count is kept per box index, not per tick ID, so the manager call
                    // depends on all references that map to this index.
                    if (Interlocked.Increment(ref m_nTickRefCount[nIndex]) == 1)
                    {
                        DAQEngineCommMgr.instance.AddTick(ID, ExchID, SymbolType, nIndex);
                    }
                }
            }
            
            return bResult;
        }

        /// <summary>
        /// Mirror of RefTick. It uses an existing map without creating one, and the last reference
        /// for the box index asks the manager to remove those ticks.
        /// </summary>
        public bool UnRefTick(IRTDataCallback callback, int nTickID)
        {
            var bResult = false;
            if (callback == null || nTickID < 1)
            {
                return bResult;
            }
            var nIndex = DAQEngineCommMgr.instance.GetRTData().GetRTDataTbl().GetSymbolTickBoxIndex(ExchID, SymbolType, nTickID);
            if (nIndex == -1 || nIndex > 24)
            {
                return bResult;
            }

            // No map is created here, so unreferencing an ID that was never referenced returns
            // false.
            CallBackMap cbMap =  GetTickCallBackMap(nTickID);

            if (cbMap!=null)
            {
                bResult = cbMap.UnRef(callback);
                if (bResult)
                {
                    if (Interlocked.Decrement(ref m_nTickRefCount[nIndex]) == 0)
                    {
                        DAQEngineCommMgr.instance.RemoveTick(ID, ExchID, SymbolType, nIndex);
                    }
                }
            }
            return bResult;
        }

    }
}

/*
 * Keeps one RTSymbolRefTable per symbol ID, guarded by a reader-writer lock, and routes client
 * registrations and engine notifications to it. The Ref and UnRef methods first check the callback
 * and the ID, then convert the ID to upper case. Ref methods create the table on demand; UnRef
 * methods only look up an existing one. Notify methods forward engine updates to a table only if
 * one already exists. Init must run before Start or Stop, which use the timer it creates; the
 * timer periodically collects UI thread IDs from every table under the read lock.
 */
using System;
using System.Collections.Generic;
using DAQEngineComm.RT;
using System.Threading;
using DAQEngineComm.Util;
using DAQEngineComm.RT;

namespace DAQEngineComm
{
    public class CallbackMgr
    {
        public CallbackMgr()
        {
        }
        /// <summary>
        /// Keys are the upper-cased IDs produced by ValidSymbolID, and the dictionary compares them
        /// case-sensitively, so a lookup only matches an ID given in that same form.
        /// </summary>
        public Dictionary<string, RTSymbolRefTable> m_RefTable = new Dictionary<string, RTSymbolRefTable>();
        private ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();
        private TimerQueueTimer m_timer = null;
        /// <summary>
        /// Only OnTimer uses this set: it clears and refills it on each tick.
        /// </summary>
        private HashSet<int> m_mapUIThreadID = new HashSet<int>();
        /// <summary>
        /// Calling this again is harmless: an existing timer is kept and the result is still true.
        /// It returns false only if creating the timer or attaching the handler throws.
        /// </summary>
        public bool Init()
        {
            bool bSuc = false;
            try
            {
                if (m_timer == null)
                {
                    m_timer = new TimerQueueTimer(1000, TimerQueueTimer.ExecuteFlags.WT_EXECUTEDEFAULT);
                    m_timer.Elapsed += OnTimer;
                    m_timer.SynchronizingObject = null;
                }
                bSuc = true;
            }
            catch (Exception)
            {
            }
            return bSuc;
        }
        /// <summary>
        /// After this, Start and Stop would dereference a null timer until Init runs again.
        /// </summary>
        public void Fini()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Dispose();
                m_timer = null;
            }
        }
        /// <summary>
        /// An upgradeable read lets other readers continue while the key is checked. Only one
        /// upgradeable holder is allowed at a time, so two callers cannot both see the key missing
        /// and both Add it. Returns null when the key is absent and bCreateNew is false, or when
        /// any step throws, because the exception is swallowed.
        /// </summary>
        public RTSymbolRefTable GetRTSymbolRefTable(ref string sFullID, bool bCreateNew = false)
        {
            RTSymbolRefTable pTable = null;
            m_rwLock.EnterUpgradeableReadLock();
            try
            {
                if (!m_RefTable.ContainsKey(sFullID))
                {
                    if (bCreateNew)
                    {
                        m_rwLock.EnterWriteLock();
                        try
                        {
                            pTable = new RTSymbolRefTable(sFullID);
                            m_RefTable.Add(sFullID, pTable);
                        }
                        finally
                        {
                            m_rwLock.ExitWriteLock();
                        }
                    }
                }
                else
                {
                    pTable = m_RefTable[sFullID];
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                m_rwLock.ExitUpgradeableReadLock();
            }
            return pTable;
        }

        private void OnTimer(object sender, EventArgs e)
        {
            // A read lock is enough here because tables are only added under the write lock, and
            // holding it keeps m_RefTable from changing while it is enumerated.
            m_rwLock.EnterReadLock();
            try
            {
                m_mapUIThreadID.Clear();
                foreach (KeyValuePair<string,RTSymbolRefTable> kvp in m_RefTable)
                {
                    // Each table receives the same set, so IDs reported by several tables end up
                    // counted once.
                    kvp.Value.GetUniqueUICallback(m_mapUIThreadID);
                }
                int nCount = m_mapUIThreadID.Count;
            }
            catch (Exception)
            {
                // Don't rethrow. The timer thread must not die.
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }
        public void Start()
        {
            m_timer.Start();
        }
        public void Stop()
        {
            m_timer.Stop();
        }
        /// <summary>
        /// Needs a comma at index 1 or later, meaning at least one character comes before the last
        /// comma. For example, "abc,1" has its last comma at 3, so it is valid and becomes "ABC,1".
        /// ",x" (index 0) and "abc" (index -1) are rejected. The upper-cased value is written back
        /// through ref so the caller uses the normalized key.
        /// </summary>
        private bool ValidSymbolID(ref string sFullID)
        {
            bool bValid = false;
            if (string.IsNullOrEmpty(sFullID) == false)
            {
                int nIdx = sFullID.LastIndexOf(',');
                if (nIdx >= 1)
                {
                    sFullID = sFullID.ToUpper();
                    bValid = true;
                }
            }
            return bValid;
        }
        public bool RefQuote(string sFullID, IRTDataCallback callback)
        {
            if (callback == null)
                return false;
            if (ValidSymbolID(ref sFullID) == false)
                return false;
            // Passing true creates a table on the first reference, so a later notification for
            // this ID finds a target.
            RTSymbolRefTable table = GetRTSymbolRefTable(ref sFullID, true);
            if (table == null)
            {
                return false;
            }
            return table.RefQuote(callback);
        }
        public bool UnRefQuote(string sFullID, IRTDataCallback callback)
        {
            if (callback == null)
                return false;
            if (ValidSymbolID(ref sFullID) == false)
                return false;
            // Unreferencing never creates a table, so an unknown ID just returns false.
            RTSymbolRefTable table = GetRTSymbolRefTable(ref sFullID);
            if (table == null)
            {
                return false;
            }
            return table.UnRefQuote(callback);
        }
        public bool RefQuoteField(string sFullID, IRTDataCallback callback, RTField eField)
        {
            if (callback == null)
                return false;
            if (ValidSymbolID(ref sFullID) == false)
                return false;
            RTSymbolRefTable table = GetRTSymbolRefTable(ref sFullID, true);
            if (table == null)
            {
                return false;
            }
            return table.RefQuoteField(callback, eField);
        }
        public bool UnRefQuoteField(string sFullID, IRTDataCallback callback, RTField eField)
        {
            if (callback == null)
                return false;
            if (ValidSymbolID(ref sFullID) == false)
                return false;
            RTSymbolRefTable table = GetRTSymbolRefTable(ref sFullID);
            if (table == null)
            {
                return false;
            }
            return table.UnRefQuoteField(callback, eField);
        }
        public bool RefTick(string sFullID, IRTDataCallback callback, int nTickID)
        {
            bool bSuc = false;
            if (callback == null)
                return bSuc;
            // Tick IDs start at 1; zero or negative values are refused before any table is
            // touched.
            if (nTickID < 1)
                return bSuc;
            if (ValidSymbolID(ref sFullID) == false)
                return bSuc;
            // Unlike quotes, a tick reference is accepted only once the symbol's info is
            // available, so no table is created for a symbol whose info never arrives.
            if (ChkSymbolInfoExist(sFullID) == false)
            {
                return bSuc;
            }
            RTSymbolRefTable table = GetRTSymbolRefTable(ref sFullID, true);
            if (table == null)
            {
                return false;
            }
            return table.RefTick(callback, nTickID);
        }

        /// <summary>
        /// Returns true at once if the item already has symbol info. Otherwise the result comes
        /// from WaitSymbolInfo, called with the ID translated by Trans_RTID2DBID and 1. Exceptions
        /// are logged and count as false.
        /// </summary>
        bool ChkSymbolInfoExist(string sFullID)
        {
            bool bSucc = false;
            try
            {
                RTItem item = DAQEngineCommMgr.instance.GetRTItem(sFullID, true);
                if (item != null && item.GetSymbolInfo().HasValue == true)
                {
                    bSucc = true;
                }
                else  // Missing Symbol Info, request by user and test again.
                {
                    bSucc = DAQEngineCommMgr.instance.WaitSymbolInfo(DAQEngineCommMgr.instance.Trans_RTID2DBID(sFullID), 1);
                    item = DAQEngineCommMgr.instance.GetRTItem(sFullID, true);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            
            return bSucc;
        }

        public bool UnRefTick(string sFullID, IRTDataCallback callback, int nTickID)
        {
            bool bSuc = false;
            if (callback == null)
                return bSuc;
            // Mirrors RefTick's range check but skips the symbol info check, since removal needs
            // no symbol data.
            if (nTickID < 1)
                return bSuc;
            if (ValidSymbolID(ref sFullID) == false)
                return bSuc;
            RTSymbolRefTable table = GetRTSymbolRefTable(ref sFullID);
            if (table == null)
            {
                return false;
            }
            return table.UnRefTick(callback, nTickID);
        }

        #region Client Notify
        public void NotifyRTSymbolSunrise(string strSymbolFullID, int nSymbolType, Dictionary<RTField, Object> mapHeader)
        {
            try
            {
                // No normalization happens on this path, so the engine's ID must already match the
                // upper-cased registration key or the update is dropped.
                RTSymbolRefTable pTable = GetRTSymbolRefTable(ref strSymbolFullID);
                if (pTable != null)
                {
                    pTable.NotifyRTSymbolSunrise(nSymbolType, mapHeader);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }

        /// <summary>
        /// Updates for symbols that no client has referenced are ignored, because a null table is
        /// skipped.
        /// </summary>
        public void NotifyRTQuoteUpdate(string strSymbolFullID, int nSymbolType, Dictionary<RTField, Object> mapHeader, bool bIsRecover)
        {
            try
            {
                 RTSymbolRefTable pTable = GetRTSymbolRefTable(ref strSymbolFullID);
                if (pTable != null)
                {
                    pTable.NotifyRTQuoteUpdate(ref strSymbolFullID, nSymbolType, mapHeader, bIsRecover);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }

        /// <summary>
        /// All flags pass through unchanged; each table decides how to use them for its registered
        /// callbacks.
        /// </summary>
        public void NotifyRTTickUpdate(string strSymbolFullID, int nSymbolType, IRTTick tick, int nTickType, int nTickID, bool bIsTimeBase, bool bIsRecover,bool bRefresh)
        {
            try
            {
                RTSymbolRefTable pTable = GetRTSymbolRefTable(ref strSymbolFullID);
                if (pTable != null)
                {
                    pTable.NotifyRTTickUpdate(ref strSymbolFullID, nSymbolType, tick, nTickType, nTickID, bIsTimeBase, bIsRecover,bRefresh);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }

        /// <summary>
        /// Same routing as the single-tick version, with the whole list handed to the table in one
        /// call.
        /// </summary>
        public void NotifyRTTickListUpdate(string strSymbolFullID, int nSymbolType, List<IRTTick> tickList, int nTickType, int nTickID, bool bIsTimeBase, bool bIsRecover)
        {
            try
            {
                RTSymbolRefTable pTable = GetRTSymbolRefTable(ref strSymbolFullID);
                if (pTable != null)
                {
                    pTable.NotifyRTTickListUpdate(ref strSymbolFullID, nSymbolType, tickList, nTickType, nTickID, bIsTimeBase, bIsRecover);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }
        #endregion
    }
}

/*
 * Keeps, for one quote or tick channel, two registries of IRTDataCallback objects keyed by their
 * hash codes: a general map that event dispatch reads, and a map per RTField. A single
 * ReaderWriterLockSlim guards both. Ref and UnRef check under an upgradeable read lock and
 * escalate to a write lock only when the map must change, while RefField and UnRefField take the
 * write lock directly. GetCallBackList and GetUniqueUICallback copy entries into caller-owned
 * collections under a read lock, so dispatch can run after the lock is released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using static DAQEngineComm.CallBackMap;
using System.Threading;

namespace DAQEngineComm
{
    /// <summary>
    /// 執行緒與回調物件關係
    /// 對應到DAQEngineComm.dll CommArguments.AppThreadID  
    /// （該ID和tick id相同)
    /// </summary>
    public class CallBackMap
    {
        public enum CallBackType
        {
            Quote, Tick
            
        };

        private CallBackType m_eType;

        private int m_nTickID = -1;

        //所有物件callback---只管理callback加計數即可

        //是對每個事件需要做callback只能在tick分
        private Dictionary<int, IRTDataCallback> m_mapCallback = new Dictionary<int, IRTDataCallback>();

        //使用tick重發需要callback處理
        private Dictionary<RT.RTField, Dictionary<int, IRTDataCallback>> m_mapRTFieldCallback = new Dictionary<RT.RTField, Dictionary<int, IRTDataCallback>>();

        /// <summary>
        /// Created with the default no-recursion policy, so a method already holding this lock must
        /// not call another locking method of this class; upgrading from the upgradeable read lock
        /// to the write lock is the only nesting used.
        /// </summary>
        private ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();

        public CallBackMap(CallBackType eType, int nTickID)
        {
            m_eType = eType;
            this.m_nTickID = nTickID;
        }

        /// <summary>
        /// 一個執行緒只註冊一個callback物件
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool Ref(IRTDataCallback callback)
        {
            var ret = false;
            // Only one thread at a time may hold the upgradeable lock, so two concurrent Ref calls
            // cannot both pass the ContainsKey check and add the same key, while plain readers
            // keep running until the write lock is taken.
            m_rwLock.EnterUpgradeableReadLock();
            try
            {
                // The key is the hash code, so registering the same object twice returns false the
                // second time, and any object whose hash equals a stored key counts as already
                // registered.
                var hashCode = callback.GetHashCode();
                if (!m_mapCallback.ContainsKey(hashCode))
                {
                    m_rwLock.EnterWriteLock();
                    try
                    {
                        m_mapCallback.Add(hashCode, callback);
                        ret = true;
                    }
                    finally
                    {
                        m_rwLock.ExitWriteLock();
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
                m_rwLock.ExitUpgradeableReadLock();
            }
            // True only when a new entry was added; a duplicate key or a caught exception leaves
            // it false.
            return ret;

        }

        public bool UnRef(IRTDataCallback callback)
        {
            var ret = false;
            m_rwLock.EnterUpgradeableReadLock();
            try
            {
                var hashCode = callback.GetHashCode();
                if (m_mapCallback.ContainsKey(hashCode))
                {
                    m_rwLock.EnterWriteLock();

                    try
                    {
                        // Remove's own result is returned, so the caller gets true only when an
                        // entry actually left the map.
                        ret = m_mapCallback.Remove(hashCode);
                    }
                    finally
                    {
                        m_rwLock.ExitWriteLock();
                    }

                }
            }
            catch (Exception ex)
            {
                ;
            }
            finally
            {
                m_rwLock.ExitUpgradeableReadLock();
            }

            return ret;
        }

        public bool RefField(IRTDataCallback callback, RT.RTField eField)
        {
            bool ret = false;
            // The write lock is taken up front because the outer dictionary may gain a new field
            // entry before the callback is added.
            m_rwLock.EnterWriteLock();
            try
            {
                if (!m_mapRTFieldCallback.ContainsKey(eField))
                {
                    // The inner map for a field is created on its first registration; UnRefField
                    // removes callbacks but leaves the inner map in place, even when it becomes
                    // empty.
                    m_mapRTFieldCallback.Add(eField, new Dictionary<int, IRTDataCallback>());
                }
                var hashCode = callback.GetHashCode();
                if (!m_mapRTFieldCallback[eField].ContainsKey(hashCode))
                {

                    m_mapRTFieldCallback[eField].Add(hashCode, callback);
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                ;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }

            return ret;
        }

        public bool UnRefField(IRTDataCallback callback, RT.RTField eField)
        {
            var ret = false;
            m_rwLock.EnterWriteLock();
            try
            {
                if (!m_mapRTFieldCallback.ContainsKey(eField))
                {
                    // Returning inside try still runs the finally block, so the write lock is
                    // released on this early exit too.
                    return ret;
                }
                var hashCode = callback.GetHashCode();
                if (m_mapRTFieldCallback[eField].ContainsKey(hashCode))
                {
                    ret = m_mapRTFieldCallback[eField].Remove(hashCode);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }

            return ret;
        }
        #region 
        public bool GetCallBackList(ref ConcurrentDictionary<int, IRTDataCallback> map)
        {
            m_rwLock.EnterReadLock();
            try
            {
                foreach(var itm in m_mapCallback)
                {
                    // TryAdd keeps any entry the caller's map already holds for the same key, so
                    // several CallBackMaps can be merged into one map without duplicates.
                    map.TryAdd(itm.Key, itm.Value);
                }
          
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
            finally
            {
                m_rwLock.ExitReadLock();

            }

            // Counts the whole map, including entries present before the call, so true does not
            // mean this instance contributed anything.
            return map.Count > 0;
        }

        public bool GetCallBackList(List<IRTDataCallback> list)
        {
            m_rwLock.EnterReadLock();
            try
            {
                foreach (var itm in m_mapCallback)
                {
                    // Appends without checking for duplicates; the result, like the other
                    // overload, also counts items the list already held.
                    list.Add(itm.Value);
                }
        

            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
            finally
            {
                m_rwLock.ExitReadLock();

            }

            return list.Count > 0;
        }

        public void GetUniqueUICallback(HashSet<int> hashsetUIThreadID)
        {
            m_rwLock.EnterReadLock();
            try
            {
                var nUITaskID = -1;
                foreach (var itm in m_mapCallback)
                {
                    nUITaskID = itm.Value.GetUIThreadID();
                    // IDs of zero or below are skipped, so callbacks without a UI thread
                    // contribute nothing; the set ends up holding each positive UI thread ID once.
                    if (nUITaskID > 0 && !hashsetUIThreadID.Contains(nUITaskID))
                        hashsetUIThreadID.Add(nUITaskID);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
            finally
            {
                m_rwLock.ExitReadLock();

            }

           
        }

        #endregion
    }
}

/*
 * Keeps the ticks of one symbol and one tick type, decodes incoming frames into them, and reports
 * each change to the callback manager. Init loads the field layouts for the tick type. Each Proc
 * method then parses a frame layout, fetches or creates the tick for every record through
 * GetOrCreateRTTick, and writes values through the virtual SetValue overloads. It also forwards
 * selected price-tick fields to the owning RTItem header, notifies listeners and, for live data,
 * runs CheckNeedRecover to request any missing range. m_TickList and m_mapTickIdx are shared state
 * and are only touched under m_rwLock; subclasses supply CreateRTTick and the typed
 * SetValue/GetValue storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;

namespace DAQEngineComm.RT
{
    /// <summary>
    /// Base tick container; concrete subclasses decide the tick object and how field values are
    /// stored in it, while this class owns ordering, lookup, frame decoding and recovery.
    /// </summary>
    public class TickBox : ITickBox
    {
        /// <summary>
        /// Position of this box among its owner's boxes; it is only read here when logging a
        /// missing-tick event.
        /// </summary>
        public int TickBoxIdx { get; set; }
        /// <summary>
        /// Binds the box to its RTItem and tick type, and must run before any Proc method because
        /// those rely on the field lists and symbol identity cached here. It returns false when the
        /// tick table has no regular field list or no new-pull field list for the type; in that
        /// case the box should not be used. The regular list drives positional frames (ProcTick2,
        /// Frame21), and the new-pull list drives the binary record layouts.
        /// </summary>
        public bool Init(RTItem item,int nTickType,int nTickID, bool bIsTimeBase)
        {
            m_RTItem = item;
            m_nTickType = nTickType;
            m_nTickID = nTickID;
            m_bIsTimeBase = bIsTimeBase;

            // Symbol identity is copied from the item so logging and recovery requests do not have
            // to go back through m_RTItem.
            m_nSymbolType = item.m_nSymbolType;
            m_sSymbolID = item.m_sSymbolID;
            m_nExchID = item.m_nExchID;
            // -1 means no live tick has been received yet; the Proc methods replace it with the
            // highest live index they see.
            m_nLastRecvTickIdx = -1;
            m_RTFieldList = DAQEngineCommMgr.instance.GetRTData().GetTickTbl().GetTickFields_ByTickType(nTickType);
            if (m_RTFieldList == null || m_RTFieldList.Count == 0)
            {
                return false;
            }

            m_NewPullRTFieldList = DAQEngineCommMgr.instance.GetRTData().GetTickTbl().GetTickFields_ByTickType_ForNewPull(nTickType);
            if (m_NewPullRTFieldList == null || m_NewPullRTFieldList.Count == 0)
            {
                return false;
            }

            // The set mirrors m_RTFieldList so HasRTField answers in constant time; duplicate
            // fields in the list collapse to one entry.
            m_RTFieldMap = new HashSet<RTField>();
            foreach (RTField field in m_RTFieldList)
            {
                if (!m_RTFieldMap.Contains(field))
                {
                    m_RTFieldMap.Add(field);
                }
            }

            return true;
        }

        public int GetTickID()
        {
            return m_nTickID;
        }

        public int GetTickType()
        {
            return m_nTickType;
        }

        public bool IsTimeSeq()
        {
            return m_bIsTimeBase;
        }

        /// <summary>
        /// Returns false before Init has built the set, instead of failing on a null set.
        /// </summary>
        public bool HasRTField(RTField field)
        {
            if (m_RTFieldMap == null)
            {
                return false;
            }

            return m_RTFieldMap.Contains(field);
        }

        /// <summary>
        /// Empties both index structures together under the write lock so readers never see the
        /// list and map out of step, and resets the received-range markers to their "nothing
        /// received" value of -1.
        /// </summary>
        public void Clear()
        {
            m_rwLock.EnterWriteLock();
            {
                m_TickList.Clear();
                m_mapTickIdx.Clear();
                m_nLastRecvTickIdx = -1;
                m_nFirstRecvTickIdx = -1;
            }
            m_rwLock.ExitWriteLock();
        }

        /// <summary>
        /// Count of stored ticks, which for a time series can be less than the highest tick index
        /// when gaps exist.
        /// </summary>
        public int GetTickCount()
        {
            int nCount = 0;
            m_rwLock.EnterReadLock();
            {
                nCount = m_TickList.Count();
            }
            m_rwLock.ExitReadLock();

            return nCount;
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so callers that modify it change the layout
        /// used by the positional parsers.
        /// </summary>
        public List<RTField> GetFields()
        {
            return m_RTFieldList;
        }

        /// <summary>
        /// Factory hook; each subclass returns its own tick object. GetOrCreateRTTick depends on a
        /// non-null result, because it immediately stamps the index on it.
        /// </summary>
        public virtual IRTTick CreateRTTick()
        {
            return null;
        }

        /// <summary>
        /// Finds the tick with the given index, or creates one and inserts it so m_TickList stays
        /// sorted ascending by tick index. The map is updated alongside, so both structures hold
        /// the same ticks. A write lock is taken even for a hit, so a find and an insert cannot
        /// interleave with another caller inserting the same index. Any exception inside, including
        /// one from SetTickIdx on a null tick, is swallowed and null is returned, which every Proc
        /// method treats as "skip this record".
        /// </summary>
        public IRTTick GetOrCreateRTTick(int nTickIdx)
        {
            IRTTick returnValue = null;

            m_rwLock.EnterWriteLock();
            try
            {
                // 使用二分搜索找到節點
                int indexLeft = 0;
                // Binary search over the sorted list. insertIndex tracks where a new tick would
                // go. Example: indices [2,5,9], search 7: mid 1 holds 5<7 so left=2 and insert=2;
                // mid 2 holds 9>7 so right=1 and insert=2; the loop ends and 7 goes in at position
                // 2, giving [2,5,7,9].
                int indexRight = m_TickList.Count - 1;
                int insertIndex = 0;
                int currIndex = -1;
                IRTTick currTick = null;

                while (indexLeft <= indexRight)
                {
                    int currSearchIndex = (indexLeft + indexRight) / 2;
                    currTick = m_TickList[currSearchIndex];

                    if (currTick.GetTickIdx() == nTickIdx)
                    {
                        currIndex = currSearchIndex;
                        break;
                    }
                    else if (currTick.GetTickIdx() > nTickIdx)
                    {
                        indexRight = currSearchIndex - 1;
                        insertIndex = currSearchIndex;
                    }
                    else if (currTick.GetTickIdx() < nTickIdx)
                    {
                        indexLeft = currSearchIndex + 1;
                        insertIndex = currSearchIndex + 1;
                    }
                }

                // currIndex is still -1 only when no tick has this index; an existing tick is
                // returned as is, so repeated frames for the same index overwrite its fields
                // instead of duplicating it.
                if (currIndex == -1)
                {
                    returnValue = CreateRTTick();
                    returnValue.SetTickIdx(nTickIdx);
                    m_TickList.Insert(insertIndex, returnValue);

                    // The map may already hold this key if the two structures drifted; the new
                    // tick replaces it so the map agrees with the list.
                    if (!m_mapTickIdx.ContainsKey(nTickIdx))
                    {
                        m_mapTickIdx.Add(nTickIdx, returnValue);
                    }
                    else
                    {
                        m_mapTickIdx[nTickIdx] = returnValue;
                    }
                }
                else
                {
                    returnValue = m_TickList[currIndex];
                }
            }
            catch (Exception)
            {
            }
            m_rwLock.ExitWriteLock();

            return returnValue;
        }

        /// <summary>
        /// Meaning of nTickIdx depends on the box kind: for a time series it is the tick's own
        /// index looked up in the map, otherwise it is a zero-based position in the sorted list.
        /// Returns null when nothing matches. Exceptions are swallowed so the read lock is still
        /// released.
        /// </summary>
        public IRTTick GetTick(int nTickIdx)
        {
            IRTTick t = null;

            m_rwLock.EnterReadLock();
            try
            {
                if (IsTimeSeq())
                {
                    if (m_mapTickIdx.ContainsKey(nTickIdx))
                    {
                        t = m_mapTickIdx[nTickIdx];
                    }
                }
                else
                {
                    // Any position from 0 to Count - 1 is returned in the non-time-series case.
                    if (m_TickList.Count > nTickIdx && nTickIdx >= 0)
                    {
                        t = m_TickList[nTickIdx];
                    }
                }
            }
            catch (Exception)
            {
            }
            m_rwLock.ExitReadLock();

            return t;
        }

        /// <summary>
        /// Inclusive range query with the same index meaning as GetTick. For a time series, missing
        /// indices are skipped, so the result can be shorter than the range. For a positional box
        /// the range must fit entirely inside the list, or the result is empty. Invalid bounds
        /// return null, not an empty list.
        /// </summary>
        public List<IRTTick> GetTicks(int nStartIdx, int nEndIdx)
        {
            if (nStartIdx < 0 || nEndIdx < 0 || nStartIdx > nEndIdx)
            {
                return null;
            }

            List<IRTTick> list = new List<IRTTick>();
            m_rwLock.EnterReadLock();
            try
            {
                IRTTick tick = null;

                if (IsTimeSeq())
                {
                    for (int i = nStartIdx; i <= nEndIdx; ++i)
                    {
                        if (m_mapTickIdx.ContainsKey(i))
                        {
                            tick = m_mapTickIdx[i];
                            list.Add(tick);
                        }
                    }
                }
                else
                {
                    // Both ends are checked against Count, so a partly out-of-range request yields
                    // nothing rather than a partial result.
                    if (nStartIdx < m_TickList.Count && nEndIdx < m_TickList.Count)
                    {
                        for (int i = nStartIdx; i <= nEndIdx; ++i)
                        {
                            list.Add(m_TickList[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            m_rwLock.ExitReadLock();

            return list;
        }

        /// <summary>
        /// Same range rules as the list-returning overload, but ticks are appended to the caller's
        /// list, which must already exist. True only means the bounds were valid, not that anything
        /// was added.
        /// </summary>
        public bool GetTicks(int nStartIdx, int nEndIdx,ref List<IRTTick> list)
        {
            if (nStartIdx < 0 || nEndIdx < 0 || nStartIdx > nEndIdx)
            {
                return false;
            }

            m_rwLock.EnterReadLock();
            try
            {
                IRTTick tick = null;

                if (IsTimeSeq())
                {
                    for (int i = nStartIdx; i <= nEndIdx; ++i)
                    {
                        if (m_mapTickIdx.ContainsKey(i))
                        {
                            tick = m_mapTickIdx[i];
                            list.Add(tick);
                        }
                    }
                }
                else
                {
                    if (nStartIdx < m_TickList.Count && nEndIdx < m_TickList.Count)
                    {
                        for (int i = nStartIdx; i <= nEndIdx; ++i)
                        {
                            list.Add(m_TickList[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            m_rwLock.ExitReadLock();

            return true;
        }

        /// <summary>
        /// Snapshot copy taken under the read lock, so the caller can iterate it while other
        /// threads insert ticks. The ticks themselves are shared, not cloned.
        /// </summary>
        public List<IRTTick> GetAllTicks()
        {
            List<IRTTick> list = null;
            m_rwLock.EnterReadLock();
            try
            {
                list = new List<IRTTick>(m_TickList);
            }
            catch (Exception)
            {
            }
            m_rwLock.ExitReadLock();

            return list;
        }

        /// <summary>
        /// Because m_TickList is sorted by index, the first element holds the lowest stored index
        /// and the last the highest. Returns -1 for an empty box and always for non-time-series
        /// boxes, where indices are positions.
        /// </summary>
        public int GetCurrentTickIdx(bool bIsStartIdx)
        {
            int nCurretnIdx = -1;
            if(!IsTimeSeq())
            {
                return nCurretnIdx;
            }

            m_rwLock.EnterReadLock();
            try
            {
                if (m_TickList.Count > 0)
                {
                    if (bIsStartIdx)
                    {
                        nCurretnIdx = m_TickList[0].GetTickIdx();
                    }
                    else
                    {
                        nCurretnIdx = m_TickList[m_TickList.Count -1].GetTickIdx();
                    }
                }
            }
            catch (Exception)
            {
            }
            m_rwLock.ExitReadLock();

            return nCurretnIdx;
        }

        /// <summary>
        /// The typed setters and tick-based getters are storage hooks with a do-nothing base that
        /// reports false; subclasses implement them for the fields their tick type carries.
        /// </summary>
        public virtual bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            return false;
        }

        public virtual bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            return false;
        }

        public virtual bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            return false;
        }

        /// <summary>
        /// Index-based getters resolve the tick through GetTick, using its time-series or
        /// positional meaning, and then defer to the tick-based overload. A missing tick yields
        /// RTFieldValue._RT_NullValue for numbers or null for strings, and returns false.
        /// </summary>
        public virtual bool GetValue(int nTickIdx, RTField field, out int value)
        {
            IRTTick tickbase = GetTick(nTickIdx);
            if (tickbase != null)
            {
                return GetValue(tickbase, field, out value);
            }

            value = RTFieldValue._RT_NullValue;
            return false;
        }
        public virtual bool GetValue(int nTickIdx, RTField field, out string value)
        {
            IRTTick tickbase = GetTick(nTickIdx);
            if (tickbase != null)
            {
                return GetValue(tickbase, field, out value);
            }

            value = null;
            return false;
        }
        public virtual bool GetValue(int nTickIdx, RTField field, out double value)
        {
            IRTTick tickbase = GetTick(nTickIdx);
            if (tickbase != null)
            {
                return GetValue(tickbase, field, out value);
            }

            value = RTFieldValue._RT_NullValue;
            return false;
        }
        public virtual bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            return false;
        }
        public virtual bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = null;
            return false;
        }
        public virtual bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            value = RTFieldValue._RT_NullValue;
            return false;
        }

        /// <summary>
        /// Decodes one tick frame whose segments are: tick index, field-type list, then data values
        /// in the same order. The data segment must have at least as many values as there are
        /// types, and extra values are ignored. A non-positive or unreadable index drops the frame
        /// before any state changes. bRefresh is passed through unchanged to the update
        /// notification.
        /// </summary>
        public void ProcTick(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover, bool bRefresh = false)
        {
            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;
            int nTickIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER
                , ref nIdxParsed, out nTickIdx) || nTickIdx <= 0)
            {
                return;
            }
            // Each segment step moves past the parsed text plus the segment divider and shrinks
            // the remaining length by the same amount, so the next TryGet call starts exactly at
            // the following segment.
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            // Only live frames on a time series widen the received range; recovery frames fill
            // gaps and must not move these markers.
            if (!bIsRecover && m_bIsTimeBase)
            {
                if (nTickIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                {
                    m_nFirstRecvTickIdx = nTickIdx;
                }

                if (nTickIdx > m_nLastRecvTickIdx) 
                {
                    m_nLastRecvTickIdx = nTickIdx;
                }
            }

            // The tick is created before the field segments are validated, so a frame with a bad
            // type or data segment still leaves an empty tick at this index.
            IRTTick tick = GetOrCreateRTTick(nTickIdx);
            if (tick == null)
            {
                return;
            }

            List<int> typeFieldList = FrameData.TryGetIntArray(bufFrame, idxOffset, nLeftLength
                                     , Consts.FM_TYPE_TYPE
                                     , Consts.FRAME_SEGMENT_DIVIDER
                                     , ref nIdxParsed);
            if (typeFieldList == null || typeFieldList.Count < 1)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            List<string> dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                    ,Consts.FRAME_DATA_DIVIDER
                                    ,Consts.FRAME_SEGMENT_DIVIDER
                                    ,ref nIdxParsed);
            if (dataList == null || dataList.Count < 1 || typeFieldList.Count > dataList.Count)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            FieldType type = FieldType.NUMBER;
            RTField field = RTField.NONE;
            int nValueTmp = 0;
            double dValueTmp = 0;
            // Each type code doubles as the RTField enum value, and the field table maps it to a
            // storage type that picks the parser. Codes whose type matches no case are skipped
            // silently.
            for (int i = 0; i < typeFieldList.Count; ++i)
            {
                type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(typeFieldList[i]);
                field = (RTField)typeFieldList[i];
                switch (type)
                {
                    // A non-numeric NUMBER value is logged with the symbol, tick ID and field and
                    // then rethrown, so the caller sees the failure and the remaining fields and
                    // the notification are skipped.
                    case FieldType.NUMBER:
                        try
                        {
                            nValueTmp = int.Parse(dataList[i]);
                            SetValue(tick, (RTField)typeFieldList[i], nValueTmp);
                            if(m_nTickID == Consts.TICK_ID_PRICE)
                            {
                                UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], nValueTmp, bIsRecover);
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalData.LogError("[Exception] ProcTick {0},{1} TickID={2} Field={3}[{4}] ex={5}"
                                , m_sSymbolID, m_nExchID, m_nTickID
                                , field.ToString(), (int)field
                                , ex.Message);
                            throw;
                        }
                        break;
                    // TIME values are parsed as plain integers here, without the try/log wrapper,
                    // so a bad value throws straight to the caller.
                    case FieldType.TIME:
                        nValueTmp = int.Parse(dataList[i]);
                        SetValue(tick, (RTField)typeFieldList[i], nValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], nValueTmp, bIsRecover);
                        }
                        break;
                    case FieldType.STRING:
                        SetValue(tick, (RTField)typeFieldList[i], dataList[i]);
                        break;
                    case FieldType.DATE:
                        nValueTmp = FrameData.GetDate(dataList[i]);
                        SetValue(tick, (RTField)typeFieldList[i], nValueTmp);
                        break;
                    case FieldType.CHAR:
                        SetValue(tick, (RTField)typeFieldList[i], dataList[i]);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], dataList[i], bIsRecover);
                        }
                        break;
                    // An unparsable double is stored as int.MinValue, which serves as the empty
                    // marker for doubles in this class rather than throwing.
                    case FieldType.DOUBLE:
                        if (!double.TryParse(dataList[i], out dValueTmp))
                        {
                            dValueTmp = int.MinValue;
                        }                            
                        SetValue(tick, (RTField)typeFieldList[i], dValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], dValueTmp, bIsRecover);
                        }
                        break;
                }
            }

            // Listeners are told about the single tick after all its fields are written, including
            // whether it came from recovery.
            if (tick != null)
            {
                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickUpdate(m_RTItem.m_sSymbolFullID
                    , m_nSymbolType
                    , tick
                    , m_nTickType, m_nTickID
                    , m_bIsTimeBase
                    , bIsRecover, bRefresh);
            }

            // Gap checks follow only live data; a recovery frame is itself the answer to an
            // earlier check and must not trigger another request.
            if (!bIsRecover)
            {
                CheckNeedRecover();
            }
        }
        /// <summary>
        /// Decodes a multi-tick frame whose segments are: a start value, a field-type list, and one
        /// data segment per tick. With at least 3 segments there is at least one record, and
        /// records = segments − 2. Example: 5 segments means 3 records. All decoded ticks are sent
        /// to listeners in one list notification.
        /// </summary>
        public void ProcTickList(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;

            int nFrameBlockCount = FrameData.TryGetBlockCount(bufFrame, idxOffset, nLeftLength, Consts.FRAME_SEGMENT_DIVIDER);
            if (nFrameBlockCount < 3)
            {
                return;
            }

            int nStarIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nStarIdx))
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nCurrIdx = 1;

            int nCount = 0;

            // For a time series the first value is the index of the first record, and records get
            // consecutive indices from it. A non-positive start wipes the box and returns,
            // treating the frame as a reset.
            if (IsTimeSeq())
            {
                nCurrIdx = nStarIdx;

                if (nCurrIdx <= 0)
                {
                    Clear();
                    return;
                }

                nCount = nFrameBlockCount - 2;
            }
            else
            {
                // For a positional box the whole list is replaced: the box is cleared first, the
                // first value is the record count, and records are numbered from 1. A count that
                // disagrees with the segment count leaves the box empty.
                Clear();
                nCount = nStarIdx;
                if ((nFrameBlockCount - 2) != nCount)
                {
                    return;
                }
            }

            List<int> typeFieldList = FrameData.TryGetIntArray(bufFrame, idxOffset, nLeftLength
                                     , Consts.FM_TYPE_TYPE
                                     , Consts.FRAME_SEGMENT_DIVIDER
                                     , ref nIdxParsed);
            if (typeFieldList == null || typeFieldList.Count < 1)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            List<IRTTick> list = new List<IRTTick>();
            FieldType type = FieldType.NUMBER;
            RTField field = RTField.NONE;
            int nValueTmp = 0;
            double dValueTmp = 0;
            List<string> dataList = null;

            int nTickIdx = nCurrIdx;
            for (int i = 2; i < nFrameBlockCount; ++i)
            {
                dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                ,Consts.FRAME_DATA_DIVIDER
                                ,Consts.FRAME_SEGMENT_DIVIDER
                                ,ref nIdxParsed);
                idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
                nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
                nIdxParsed = 0;
                // A malformed record is skipped, and nTickIdx still advances so the following
                // records keep their indexes.
                if (dataList == null || dataList.Count < 1 || typeFieldList.Count > dataList.Count)
                {
                    ++nTickIdx;
                    continue;
                }

                // Unlike the skip above, a failed create does not advance nTickIdx, so records
                // that follow it shift down one index.
                IRTTick tick = GetOrCreateRTTick(nTickIdx);
                if (tick == null)
                {
                    continue;
                }

                for (int j = 0; j < typeFieldList.Count; ++j)
                {
                    type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(typeFieldList[j]);
                    field = (RTField)typeFieldList[j];
                    switch (type)
                    {
                        // NUMBER and TIME share integer parsing here; a non-integer value throws
                        // out of the method with no handler, abandoning the rest of the frame and
                        // its notification.
                        case FieldType.NUMBER:
                        case FieldType.TIME:
                            nValueTmp = int.Parse(dataList[j]);
                            SetValue(tick, (RTField)typeFieldList[j], nValueTmp);
                            if (m_nTickID == Consts.TICK_ID_PRICE)
                            {
                                UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[j], nValueTmp, bIsRecover);
                            }
                            break;

                        case FieldType.STRING:
                            SetValue(tick, (RTField)typeFieldList[j], dataList[j]);
                            break;

                        case FieldType.DATE:
                            nValueTmp = FrameData.GetDate(dataList[j]);
                            SetValue(tick, (RTField)typeFieldList[j], nValueTmp);
                            break;

                        case FieldType.CHAR:
                            SetValue(tick, (RTField)typeFieldList[j], dataList[j]); 
                            if (m_nTickID == Consts.TICK_ID_PRICE)
                            {
                                UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[j], dataList[j], bIsRecover);
                            }
                            break;

                        case FieldType.DOUBLE:
                            if (!double.TryParse(dataList[j], out dValueTmp))
                            {
                                dValueTmp = int.MinValue;
                            } 
                            SetValue(tick, (RTField)typeFieldList[j], dValueTmp);
                            if (m_nTickID == Consts.TICK_ID_PRICE)
                            {
                                UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[j], dValueTmp, bIsRecover);
                            }
                            break;
                    }
                }

                // The received range is widened per record after its fields are written, so the
                // markers end at the lowest and highest indices actually stored.
                if (!bIsRecover && m_bIsTimeBase)
                {
                    if (nTickIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                    {
                        m_nFirstRecvTickIdx = nTickIdx;
                    }

                    if (nTickIdx > m_nLastRecvTickIdx)
                    {
                        m_nLastRecvTickIdx = nTickIdx;
                    }
                }
                                            
                // Only ticks that were created are collected; skipped records do not appear in the
                // notification.
                list.Add(tick);
                ++nTickIdx;
            }

            if (list.Count > 0)
            {
                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickListUpdate(m_RTItem.m_sSymbolFullID
                    , m_nSymbolType
                    , list
                    , m_nTickType, m_nTickID
                    , m_bIsTimeBase
                    , bIsRecover);
            }

            if (!bIsRecover)
            {
                CheckNeedRecover();
            }
        }
        public void ProcFixPage(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
        }
        public void ProcTickArray(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;

            //TickType
            int nTickType = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER
                , ref nIdxParsed, out nTickType))
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            //TickIdx
            int nTickIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER
                , ref nIdxParsed, out nTickIdx) || nTickIdx <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            IRTTick tick = GetOrCreateRTTick(nTickIdx);
            if (tick == null)
            {
                return;
            }

            //TickValueType
            List<int> typeFieldList = FrameData.TryGetIntArray(bufFrame, idxOffset, nLeftLength
                                     , Consts.FM_TYPE_TYPE
                                     , Consts.FRAME_SEGMENT_DIVIDER
                                     , ref nIdxParsed);
            if (typeFieldList == null || typeFieldList.Count < 1)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            //TickValue
            List<string> dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                    , Consts.FRAME_DATA_DIVIDER
                                    , Consts.FRAME_SEGMENT_DIVIDER
                                    , ref nIdxParsed);
            if (dataList == null || dataList.Count < 1 || typeFieldList.Count > dataList.Count)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            FieldType type = FieldType.NONE;
            int nValueTmp = 0;
            double dValueTmp = 0;
            int nFieldSizeTmp = -1;

            if (!bIsRecover && m_bIsTimeBase)
            {
                if (nTickIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                {
                    m_nFirstRecvTickIdx = nTickIdx;
                }

                if (nTickIdx > m_nLastRecvTickIdx)
                {
                    m_nLastRecvTickIdx = nTickIdx;
                }
            }

            for (int i = 0; i < typeFieldList.Count; ++i)
            {
                type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(typeFieldList[i]);
                nFieldSizeTmp = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldSize(typeFieldList[i]);
                RTField field = (RTField)typeFieldList[i];

                if (type == FieldType.NONE || nFieldSizeTmp == -1)
                {
                    continue;
                }

                switch (type)
                {
                    case FieldType.STRING:
                        SetValue(tick, (RTField)typeFieldList[i], dataList[i]);
                        break;
                    case FieldType.NUMBER:
                        nValueTmp = int.Parse(dataList[i]);
                        SetValue(tick, (RTField)typeFieldList[i], nValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], nValueTmp, bIsRecover);
                        }
                        break;
                    case FieldType.DATE:
                        nValueTmp = FrameData.GetDate(dataList[i]);
                        SetValue(tick, (RTField)typeFieldList[i], nValueTmp);
                        break;
                    case FieldType.TIME:
                        nValueTmp = FrameData.GetTime(dataList[i]);
                        SetValue(tick, (RTField)typeFieldList[i], nValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], nValueTmp, bIsRecover);
                        }
                        break;
                    case FieldType.CHAR:
                        SetValue(tick, (RTField)typeFieldList[i], dataList[i]);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], dataList[i], bIsRecover);
                        }
                        break;
                    case FieldType.DOUBLE:
                        if (!double.TryParse(dataList[i], out dValueTmp))
                        {
                            dValueTmp = int.MinValue;
                        }
                        SetValue(tick, (RTField)typeFieldList[i], dValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, (RTField)typeFieldList[i], dValueTmp, bIsRecover);
                        }
                        break;
                    default:
                        break;
                }
            }

            if (tick != null)
            {
                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickUpdate(m_RTItem.m_sSymbolFullID
                    , m_nSymbolType
                    , tick
                    , m_nTickType, m_nTickID
                    , m_bIsTimeBase
                    , bIsRecover, false);
            }

            if (!bIsRecover)
            {
                CheckNeedRecover();
            }
        }
        public void ProcTick2(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;

            //TickIdx
            int nTickIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER
                , ref nIdxParsed, out nTickIdx) || nTickIdx <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            if (!bIsRecover && m_bIsTimeBase)
            {
                if (nTickIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                {
                    m_nFirstRecvTickIdx = nTickIdx;
                }

                if (nTickIdx > m_nLastRecvTickIdx)
                {
                    m_nLastRecvTickIdx = nTickIdx;
                }
            }

            IRTTick tick = GetOrCreateRTTick(nTickIdx);
            if (tick == null)
            {
                return;
            }

            if (m_RTFieldList == null)
            {
                return;
            }

            //TickValue
            List<string> dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                    , Consts.FRAME_DATA_DIVIDER
                                    , Consts.FRAME_SEGMENT_DIVIDER
                                    , ref nIdxParsed);
            if (dataList == null || dataList.Count < 1)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            FieldType type = FieldType.NUMBER;
            int nValueTmp = 0;
            double dValueTmp = 0;
            for (int i = 0; i < dataList.Count; ++i)
            {
                if (i >= m_RTFieldList.Count)
                {
                    continue;
                }

                type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(m_RTFieldList[i]);
                RTField field = m_RTFieldList[i];

                switch (type)
                {
                    case FieldType.NUMBER:
                    case FieldType.TIME:
                        nValueTmp = int.Parse(dataList[i]);
                        SetValue(tick, m_RTFieldList[i], nValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, m_RTFieldList[i], nValueTmp, bIsRecover);
                        }
                        break;

                    case FieldType.STRING:
                        SetValue(tick, m_RTFieldList[i], dataList[i]);
                        break;

                    case FieldType.DATE:
                        nValueTmp = FrameData.GetDate(dataList[i]);
                        SetValue(tick, m_RTFieldList[i], nValueTmp);
                        break;

                    case FieldType.CHAR:
                        SetValue(tick, m_RTFieldList[i], dataList[i]);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, m_RTFieldList[i], dataList[i], bIsRecover);
                        }
                        break;

                    case FieldType.DOUBLE:
                        if (!double.TryParse(dataList[i], out dValueTmp))
                        {
                            dValueTmp = int.MinValue;
                        }
                        SetValue(tick, m_RTFieldList[i], dValueTmp);
                        if (m_nTickID == Consts.TICK_ID_PRICE)
                        {
                            UpdateHeaderbyTick(nTickIdx, m_RTFieldList[i], dValueTmp, bIsRecover);
                        }
                        break;
                }
            }

            if (tick != null)
            {
                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickUpdate(m_RTItem.m_sSymbolFullID
                    , m_nSymbolType
                    , tick
                    , m_nTickType, m_nTickID
                    , m_bIsTimeBase
                    , bIsRecover, false);
            }

            if (!bIsRecover)
            {
                CheckNeedRecover();
            }
        }
        public void ProcTick3(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
           
        }
        public void ProcTick4(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {

        }
        /// <summary>
        /// Decodes a compressed multi-tick frame with the segments: start index (&gt; 0), price
        /// multiple factor, then one positional record per tick laid out in m_RTFieldList order.
        /// The first record carries absolute Price, DPrice and TotalVolume values, and later
        /// records carry offsets from that first record. Prices are then scaled by 10 raised to the
        /// factor. Any exception is logged and ends processing, with no notification for the frame.
        /// </summary>
        public void ProcTickFrame21(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;

            int nFrameBlockCount = FrameData.TryGetBlockCount(bufFrame, idxOffset, nLeftLength, Consts.FRAME_SEGMENT_DIVIDER);
            if (nFrameBlockCount < 3)
            {
                return;
            }

            //StartIdx
            int nStarIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nStarIdx) || nStarIdx <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nMultipleFactor = 0;
            //Price multiple factor
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nMultipleFactor))
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            // Segments after the start and factor are records, so the last tick index is start +
            // (segments − 2) − 1. Example: start 10 with 5 segments gives records 10, 11, 12 and
            // nLastIndex 12.
            int nLastIndex = nStarIdx + nFrameBlockCount - 3;
            if (!bIsRecover && m_bIsTimeBase)
            {
                if (nStarIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                {
                    m_nFirstRecvTickIdx = nStarIdx;
                }

                if (nLastIndex > m_nLastRecvTickIdx)
                {
                    m_nLastRecvTickIdx = nLastIndex;
                }
            }

            try
            {
                FieldType type = FieldType.NONE;
                int nValueTmp = 0;
                double dValueTmp = 0;
                // bCalcPrice becomes true once a Price or DPrice field has been read and stays
                // true for the rest of the frame, so Bid and Ask get the offset only if a price
                // field came before them in the field order.
                bool bCalcPrice = false;
                int nAccumulatedPrice = 0;
                double dAccumulatedPrice = 0;
                int nAccumulatedVol = 0;//Total Volume
                List<IRTTick> list = new List<IRTTick>();
                int nTickIndex = -1;
                for (int i = 0; i <= nLastIndex; ++i)
                {
                    // Records take consecutive indices from the start index in frame order, and an
                    // empty record still uses up its index.
                    nTickIndex = nStarIdx + i;
                    //DataValue
                    List<string> dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                    , Consts.FRAME_DATA_DIVIDER
                                    , Consts.FRAME_SEGMENT_DIVIDER
                                    , ref nIdxParsed);
                    idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
                    nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
                    nIdxParsed = 0;
                    if (dataList == null || dataList.Count < 1)
                    {
                        continue;
                    }

                    IRTTick tick = GetOrCreateRTTick(nTickIndex);
                    if (tick == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < dataList.Count; ++j)
                    {
                        if (j >= m_RTFieldList.Count)
                        {
                            continue;
                        }

                        type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(m_RTFieldList[j]);
                        RTField field = m_RTFieldList[j];

                        switch (type)
                        {
                            case FieldType.STRING:
                                SetValue(tick, m_RTFieldList[j], dataList[j]);
                                break;
                            case FieldType.NUMBER:
                                nValueTmp = int.Parse(dataList[j]);
                                // The first record's raw price becomes the base, and later records
                                // add their value to that same base rather than a running total.
                                // The sum is then scaled by 10^factor, built with
                                // Repeat/Aggregate. Example: factor 2, first price 1234 stores
                                // 123400; a later value 5 becomes 1239 and stores 123900. A
                                // negative factor makes Repeat throw, which ends the frame through
                                // the outer catch.
                                if (m_RTFieldList[j] == RTField.Price)
                                {
                                    if (i == 0)
                                    {
                                        nAccumulatedPrice = nValueTmp;
                                    }
                                    else
                                    {
                                        nValueTmp += nAccumulatedPrice;
                                    }
                                    bCalcPrice = true;
                                    nValueTmp = nValueTmp * Enumerable.Repeat(10, nMultipleFactor).Aggregate(1, (a, b) => a * b);
                                }
                                else if (m_RTFieldList[j] == RTField.Bid || m_RTFieldList[j] == RTField.Ask)
                                {
                                    // Bid and Ask are offsets from the first record's raw price
                                    // once a price has been seen, and are scaled like the price.
                                    // Example: base 1234, bid 3, factor 1 stores 12370.
                                    nValueTmp = bCalcPrice ? nValueTmp + nAccumulatedPrice : nValueTmp;
                                    nValueTmp = nValueTmp * Enumerable.Repeat(10, nMultipleFactor).Aggregate(1, (a, b) => a * b);
                                }
                                else if (m_RTFieldList[j] == RTField.TotalVolume)
                                {
                                    // TotalVolume uses the same first-record base but is not
                                    // scaled. Example: first 500, later 20 stores 520.
                                    if (i == 0)
                                    {
                                        nAccumulatedVol = nValueTmp;
                                    }
                                    else
                                    {
                                        nValueTmp += nAccumulatedVol;
                                    }
                                }
                                SetValue(tick, m_RTFieldList[j], nValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIndex, m_RTFieldList[j], nValueTmp, bIsRecover);
                                }
                                break;
                            case FieldType.DATE:
                                nValueTmp = FrameData.GetDate(dataList[j]);
                                SetValue(tick, m_RTFieldList[j], nValueTmp);
                                break;
                            case FieldType.TIME:
                                // An empty time value skips just this field through the enclosing
                                // loop, leaving the tick's previous value, if any, in place.
                                if (string.IsNullOrEmpty(dataList[j]))
                                {
                                    continue;
                                }
                                else
                                {
                                    nValueTmp = FrameData.GetTimeV4(dataList[j]);
                                    SetValue(tick, m_RTFieldList[j], nValueTmp);
                                    if (m_nTickID == Consts.TICK_ID_PRICE)
                                    {
                                        UpdateHeaderbyTick(nTickIndex, m_RTFieldList[j], nValueTmp, bIsRecover);
                                    }
                                    break;
                                }
                            case FieldType.CHAR:
                                SetValue(tick, m_RTFieldList[j], dataList[j]);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIndex, m_RTFieldList[j], dataList[j], bIsRecover);
                                }
                                break;
                            case FieldType.DOUBLE:
                                if (!double.TryParse(dataList[j], out dValueTmp))
                                {
                                    dValueTmp = int.MinValue;
                                }
                                // Double prices follow the same base-plus-offset and scaling rules
                                // as the integer Price, Bid and Ask above, using dAccumulatedPrice
                                // as the base.
                                if (m_RTFieldList[j] == RTField.DPrice)
                                {
                                    if (i == 0)
                                    {
                                        dAccumulatedPrice = dValueTmp;
                                    }
                                    else
                                    {
                                        dValueTmp += dAccumulatedPrice;
                                    }
                                    bCalcPrice = true;
                                    dValueTmp = dValueTmp * Enumerable.Repeat(10, nMultipleFactor).Aggregate(1, (a, b) => a * b);
                                }
                                else if (m_RTFieldList[j] == RTField.DBid || m_RTFieldList[j] == RTField.DAsk)
                                {
                                    dValueTmp = bCalcPrice ? dValueTmp + dAccumulatedPrice : dValueTmp;
                                    dValueTmp = dValueTmp * Enumerable.Repeat(10, nMultipleFactor).Aggregate(1, (a, b) => a * b);
                                }
                                SetValue(tick, m_RTFieldList[j], dValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIndex, m_RTFieldList[j], dValueTmp, bIsRecover);
                                }
                                break;
                        }
                    }
                    list.Add(tick);
                }

                if (list.Count > 0)
                {
                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickListUpdate(m_RTItem.m_sSymbolFullID
                        , m_nSymbolType
                        , list
                        , m_nTickType, m_nTickID
                        , m_bIsTimeBase
                        , bIsRecover);
                }

                if (!bIsRecover)
                {
                    CheckNeedRecover();
                }
            }
            catch (Exception ex) 
            {
                GlobalData.LogError("ProcTickFrame21 {0} : {1}",ex.Message,ex.StackTrace);
            }
        }
        
        /// <summary>
        /// Price ticks use a layout that packs several ticks per block and is handled by
        /// ProcTickFrame24_PriceTick. Other tick IDs use the segments: start index (&gt; 0), a
        /// reserved value (&gt; 0), block count, field-code list, then the blocks. In each block,
        /// position 0 is the tick index and position j matches field code j. The first block is
        /// absolute, and every later block stores offsets from the first block's values.
        /// </summary>
        public void ProcTickFrame24(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
            if (m_nTickID == DAQEngineComm.Consts.TICK_ID_PRICE)
            {
                ProcTickFrame24_PriceTick(bufFrame, idxStart, nLength, bIsRecover);
                return;
            }

            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;

            //StartIdx
            int nStarIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nStarIdx) || nStarIdx <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nReserved = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nReserved) || nReserved <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nTotalPriceBlockNumber = 0;
            //TotalPriceBlockNumber
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nTotalPriceBlockNumber))
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            //SymbolFieldList numberset
            List<int> fieldList = FrameData.TryGetIntArray(bufFrame, idxOffset, nLeftLength
                                     , Consts.FM_TYPE_TYPE
                                     , Consts.FRAME_SEGMENT_DIVIDER
                                     , ref nIdxParsed);
            if (fieldList == null || fieldList.Count < 1)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nCurrTickIdx = nStarIdx;

            if (!bIsRecover && m_bIsTimeBase)
            {
                if (nStarIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                {
                    m_nFirstRecvTickIdx = nStarIdx;
                }
            }

            try
            {
                FieldType type = FieldType.NONE;
                RTField field = RTField.NONE;
                int nValueTmp = 0;
                double dValueTmp = 0;
                List<IRTTick> list = new List<IRTTick>();
                // Keeps the first block's values by position: slot 0 is the tick index and slot j
                // matches field j. String and char fields add an empty placeholder so the slots
                // stay aligned with the field positions used as indexes later.
                List<object> listIntegrateValue = new List<object>(fieldList.Count);
                bool bIsFirst = true;
                int nIntegrateValue = 0;
                for (int i = 0; i < nTotalPriceBlockNumber; ++i)
                {
                    bIsFirst = (i == 0);
                    //DataValue
                    List<string> dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                    , Consts.FRAME_DATA_DIVIDER
                                    , Consts.FRAME_SEGMENT_DIVIDER
                                    , ref nIdxParsed);
                    idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
                    nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
                    nIdxParsed = 0;
                    if (dataList == null || dataList.Count < 1)
                    {
                        continue;
                    }
                    // Later blocks add their index to the first block's index. Example: first
                    // block index 100, a later block with 3 maps to tick 103.
                    int nTickIdx = int.Parse(dataList[0]);
                    if (bIsFirst)
                    {
                        nIntegrateValue = nTickIdx;
                        listIntegrateValue.Add(nIntegrateValue);
                    }
                    else
                    {
                        nTickIdx += nIntegrateValue;
                    }
                    IRTTick tick = GetOrCreateRTTick(nTickIdx);
                    if (tick == null)
                    {
                        continue;
                    }

                    // nCurrTickIdx tracks the block just decoded and is used as the index when the
                    // header is updated.
                    if (!bIsRecover && m_bIsTimeBase)
                    {
                        nCurrTickIdx = nTickIdx;
                        if (nCurrTickIdx > m_nLastRecvTickIdx)
                        {
                            m_nLastRecvTickIdx = nCurrTickIdx;
                        }
                    }

                    // Field values start at position 1 because position 0 of each block is the
                    // tick index.
                    for (int j = 1; j < dataList.Count; ++j)
                    {
                        type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(fieldList[j]);
                        field = (RTField)fieldList[j];
                        switch (type)
                        {
                            case FieldType.STRING:

                                if (bIsFirst)
                                {
                                    listIntegrateValue.Add("");
                                }

                                SetValue(tick, field, dataList[j]);
                                break;
                            case FieldType.NUMBER:
                                // A "-" marks a missing value and is stored as int.MinValue. The
                                // first block's value is added only when both it and the current
                                // value are real numbers, so a missing value stays missing.
                                if (dataList[j] == "-")
                                {
                                    nValueTmp = int.MinValue;
                                }
                                else
                                {
                                    nValueTmp = int.Parse(dataList[j]);
                                }

                                if (bIsFirst)
                                {
                                    listIntegrateValue.Add(nValueTmp);
                                }
                                else
                                {
                                    if ((int)listIntegrateValue[j] != int.MinValue && nValueTmp != int.MinValue)
                                    {
                                        nValueTmp += (int)listIntegrateValue[j];
                                    }
                                }

                                SetValue(tick, field, nValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nCurrTickIdx, field, nValueTmp, bIsRecover);
                                }
                                break;
                            case FieldType.DATE:
                                // Dates always add the first block's date value; a non-numeric
                                // date throws and ends the frame through the outer catch.
                                nValueTmp = int.Parse(dataList[j]);

                                if (bIsFirst)
                                {
                                    listIntegrateValue.Add(nValueTmp);
                                }
                                else
                                {
                                    nValueTmp += (int)listIntegrateValue[j];
                                }

                                SetValue(tick, field, nValueTmp);
                                break;
                            case FieldType.TIME:
                                if (dataList[j] == "-")
                                {
                                    nValueTmp = int.MinValue;
                                }
                                else
                                {
                                    nValueTmp = int.Parse(dataList[j]);
                                }

                                if (bIsFirst)
                                {
                                    listIntegrateValue.Add(nValueTmp);
                                }
                                else
                                {
                                    // Unlike NUMBER, only the base is checked here, so a "-" in a
                                    // later block whose base is a real time gets the base added to
                                    // int.MinValue.
                                    if ((int)listIntegrateValue[j] != int.MinValue)
                                    {
                                        nValueTmp += (int)listIntegrateValue[j];
                                    }
                                }

                                SetValue(tick, field, nValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nCurrTickIdx, field, nValueTmp, bIsRecover);
                                }
                                break;
                            case FieldType.CHAR:
                                if (bIsFirst)
                                {
                                    listIntegrateValue.Add("");
                                }

                                SetValue(tick, field, dataList[j]);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nCurrTickIdx, field, dataList[j], bIsRecover);
                                }
                                break;
                            case FieldType.DOUBLE:
                                // Unparsable doubles become int.MinValue, and a later block's
                                // offset is applied only when the first block's double is not that
                                // marker.
                                if (!double.TryParse(dataList[j], out dValueTmp))
                                {
                                    dValueTmp = int.MinValue;
                                }
                                
                                if (bIsFirst)
                                {
                                    listIntegrateValue.Add(dValueTmp);
                                }
                                else
                                {
                                    if ((double)listIntegrateValue[j] != int.MinValue)
                                    {
                                        dValueTmp += (double)listIntegrateValue[j];
                                    }
                                }
                                SetValue(tick, field, dValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nCurrTickIdx, field, dValueTmp, bIsRecover);
                                }
                                break;
                        }
                    }
                    list.Add(tick);
                }

                if (list.Count > 0)
                {
                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickListUpdate(m_RTItem.m_sSymbolFullID
                        , m_nSymbolType
                        , list
                        , m_nTickType, m_nTickID
                        , m_bIsTimeBase
                        , bIsRecover);
                }

                if (!bIsRecover)
                {
                    CheckNeedRecover();
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("ProcTickFrame24 {0} : {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Price-tick form of Frame24 with the same header segments. Here a block's index value and
        /// each field value may hold several dot-separated parts, one per tick. When the index has
        /// more than one part, part 0 is skipped and parts 1..n each produce a tick. A field with a
        /// single part applies to every tick in the block, otherwise part j goes to tick j. Double
        /// fields are rejected with an exception that is logged by the outer catch, dropping the
        /// whole frame.
        /// </summary>
        public void ProcTickFrame24_PriceTick(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
            int nIdxParsed = 0;
            int idxOffset = idxStart;
            int nLeftLength = nLength;

            //StartIdx
            int nStarIdx = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nStarIdx) || nStarIdx <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nReserved = 0;
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nReserved) || nReserved <= 0)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nTotalPriceBlockNumber = 0;
            //TotalPriceBlockNumber
            if (!FrameData.TryGetInt(bufFrame, idxOffset, nLeftLength, Consts.FM_TYPE_NUMBER, ref nIdxParsed, out nTotalPriceBlockNumber))
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            //SymbolFieldList numberset
            List<int> fieldList = FrameData.TryGetIntArray(bufFrame, idxOffset, nLeftLength
                                     , Consts.FM_TYPE_TYPE
                                     , Consts.FRAME_SEGMENT_DIVIDER
                                     , ref nIdxParsed);
            if (fieldList == null || fieldList.Count < 1)
            {
                return;
            }
            idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
            nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
            nIdxParsed = 0;

            int nCurrTickIdx = nStarIdx;

            if (!bIsRecover && m_bIsTimeBase)
            {
                if (nStarIdx < m_nFirstRecvTickIdx || m_nFirstRecvTickIdx == -1)
                {
                    m_nFirstRecvTickIdx = nStarIdx;
                }
            }

            try
            {
                FieldType type = FieldType.NONE;
                RTField field = RTField.NONE;
                int nValueTmp = 0;
                List<IRTTick> list = new List<IRTTick>();
                List<object> listIntegrateValue = new List<object>(fieldList.Count);
                bool bIsFirst = true;
                int nIntegrateValue = 0;
                for (int i = 0; i < nTotalPriceBlockNumber; ++i)
                {
                    //DataValue
                    List<string> dataList = FrameData.TryGetStrArray(bufFrame, idxOffset, nLeftLength
                                    , Consts.FRAME_DATA_DIVIDER
                                    , Consts.FRAME_SEGMENT_DIVIDER
                                    , ref nIdxParsed);
                    idxOffset += nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH;
                    nLeftLength -= (nIdxParsed + Consts.FRAME_SEGMENT_DIVIDER_LENGTH);
                    nIdxParsed = 0;
                    if (dataList == null || dataList.Count < 1)
                    {
                        continue;
                    }

                   
                    int nTickIdx = -1;
                    string[] subDataList = dataList[0].Split('.');
                    // Only the very first tick of the frame (block 0, first used part) is
                    // absolute; every other tick's index is an offset from it. Example: block 0
                    // "x.50.1.2" yields ticks 50, 51 and 52, and a later block "4" yields tick 54.
                    for (int j = subDataList.Length > 1 ? 1 : 0; j < subDataList.Length; ++j)
                    {
                        if(subDataList.Length > 1)
                        {
                            bIsFirst = ((i == 0) && (j == 1));
                            nTickIdx = int.Parse(subDataList[j]);
                        }
                        else
                        {
                            bIsFirst = ((i == 0) && (j == 0));
                            nTickIdx = int.Parse(dataList[0]);
                        }
                       
                        if (bIsFirst)
                        {
                            nIntegrateValue = nTickIdx;
                            listIntegrateValue.Add(nIntegrateValue);
                        }else
                        {
                            nTickIdx += nIntegrateValue;
                        }
                       
                        IRTTick tick = GetOrCreateRTTick(nTickIdx);
                        if (tick == null)
                        {
                            continue;
                        }
                        nCurrTickIdx = nTickIdx;

                        if (!bIsRecover && m_bIsTimeBase)
                        {
                            if (nCurrTickIdx > m_nLastRecvTickIdx)
                            {
                                m_nLastRecvTickIdx = nCurrTickIdx;
                            }
                        }

                        // Field positions start at 1 to match fieldList and listIntegrateValue,
                        // whose slot 0 holds the tick index.
                        for (int ii = 1; ii < dataList.Count; ++ii)
                        {
                            string[] subDataList2 = dataList[ii].Split('.');
                            type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(fieldList[ii]);
                            field = (RTField)fieldList[ii];
                            switch (type)
                            {
                                case FieldType.STRING:
                                case FieldType.CHAR:
                                    if (bIsFirst)
                                    {
                                        listIntegrateValue.Add("");
                                    }

                                    SetValue(tick, field, subDataList2.Length == 1 ? subDataList2[0] : subDataList2[j]);
                                    break;
                                case FieldType.NUMBER:
                                case FieldType.DATE:
                                case FieldType.TIME:
                                    // A single-part value is shared by all ticks in the block, and
                                    // a multi-part value is picked by the same part number as the
                                    // tick. "-" becomes a fixed placeholder for dates and
                                    // int.MinValue otherwise.
                                    if(subDataList2.Length == 1)
                                    {
                                        if (dataList[ii] == "-")
                                        {
                                            if (type == FieldType.DATE)
                                            {
                                                nValueTmp = 19700101;
                                            }
                                            else
                                            {
                                                nValueTmp = int.MinValue;
                                            }
                                        }
                                        else
                                        {
                                            nValueTmp = int.Parse(dataList[ii]);
                                        }
                                    }
                                    else
                                    {
                                        if (subDataList2[j] == "-")
                                        {
                                            if (type == FieldType.DATE)
                                            {
                                                nValueTmp = 19700101;
                                            }
                                            else
                                            {
                                                nValueTmp = int.MinValue;
                                            }
                                        }
                                        else
                                        {
                                            nValueTmp = int.Parse(subDataList2[j]);
                                        }
                                    }

                                    if (bIsFirst)
                                    {
                                        listIntegrateValue.Add(nValueTmp);
                                    }
                                    else
                                    {
                                        // In block 1, Time, Price, Bid and Ask are taken as they
                                        // arrive instead of as offsets; every other non-first
                                        // value gets the first tick's value added, unless either
                                        // side is int.MinValue.
                                        bool bKeepAsIs = (i == 1)
                                            && (field == RTField.Time || field == RTField.Price || field == RTField.Bid || field == RTField.Ask);

                                        if (!bKeepAsIs && (int)listIntegrateValue[ii] != int.MinValue && nValueTmp != int.MinValue)
                                        {
                                            nValueTmp += (int)listIntegrateValue[ii];
                                        }
                                    }

                                    SetValue(tick, field, nValueTmp);
                                    if (m_nTickID == Consts.TICK_ID_PRICE)
                                    {
                                        UpdateHeaderbyTick(nCurrTickIdx, field, nValueTmp, bIsRecover);
                                    }
                                    break;
                                case FieldType.DOUBLE:
                                    // Price ticks in this layout carry only integer-based fields;
                                    // a double field aborts the frame here, and the outer catch
                                    // logs it.
                                    throw new Exception(string.Format("{0} ID={1},{2}", "Frame24 PriceTick(TickBox) cannot has Double Field", m_sSymbolID, m_nExchID));
                            }
                        }
                        list.Add(tick);
                    }
                }

                if (list.Count > 0)
                {
                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickListUpdate(m_RTItem.m_sSymbolFullID
                        , m_nSymbolType
                        , list
                        , m_nTickType, m_nTickID
                        , m_bIsTimeBase
                        , bIsRecover);
                }

                if (!bIsRecover)
                {
                    CheckNeedRecover();
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("ProcTickFrame24 {0} : {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Decodes fixed-width binary records for pulled history. Records start at idxStart and are
        /// nRecordSize bytes apart. Fields are read in m_NewPullRTFieldList order, each at an
        /// offset built from the field table sizes. Ticks get consecutive indices from nStartIdx.
        /// All values are treated as recovery data for header updates and the notification.
        /// Exceptions are logged, and ticks already decoded are then not reported.
        /// </summary>
        public void ProcPullTickList(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, int nRecordSize, int nStartIdx, int nRecordCount)
        {
            int nextRecordIndexInFrame = idxStart;
            try
            {
                if (nRecordCount < 1)
                {
                    return;
                }

                if (m_NewPullRTFieldList == null)
                {
                    return;
                }

                FieldType type = FieldType.NONE;
                int nFieldSize = 0;
                int nOffset = 0;
                int nValueTmp = 0;
                double dValueTmp = 0;

                List<IRTTick> list = new List<IRTTick>();
                int nTickIdx = -1;
                for (int tickIndex = 0; tickIndex < nRecordCount; ++tickIndex)
                {
                    nTickIdx = nStartIdx + tickIndex;
                    IRTTick tick = GetOrCreateRTTick(nTickIdx);
                    if (tick == null)
                    {
                        continue;
                    }

                    // The offset restarts for each record, so field positions are relative to the
                    // record start held in nextRecordIndexInFrame.
                    nOffset = 0;
                    for (int j = 0; j < m_NewPullRTFieldList.Count; ++j)
                    {
                        type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(m_NewPullRTFieldList[j]);
                        RTField field = m_NewPullRTFieldList[j];

                        nFieldSize = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldSize((int)m_NewPullRTFieldList[j]);

                        switch (type)
                        {
                            case FieldType.STRING:
                                // String fields occupy their table size in bytes, decoded with the
                                // platform default encoding and trimmed of surrounding whitespace.
                                string strValue = Encoding.Default.GetString(bufFrame, nextRecordIndexInFrame + nOffset, nFieldSize).Trim();
                                SetValue(tick, m_NewPullRTFieldList[j], strValue);
                                break;

                            case FieldType.NUMBER:
                                // Integers and doubles are read with BitConverter and so use the
                                // machine's byte order; DATE values are stored exactly as read,
                                // while TIME values go through GetTimeV4.
                                nValueTmp = BitConverter.ToInt32(bufFrame, nextRecordIndexInFrame + nOffset);
                                SetValue(tick, m_NewPullRTFieldList[j], nValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], nValueTmp, true);
                                }
                                break;

                            case FieldType.DATE:
                                nValueTmp = BitConverter.ToInt32(bufFrame, nextRecordIndexInFrame + nOffset);
                                SetValue(tick, m_NewPullRTFieldList[j], nValueTmp);
                                break;

                            case FieldType.TIME:
                                nValueTmp = FrameData.GetTimeV4(BitConverter.ToInt32(bufFrame, nextRecordIndexInFrame + nOffset));
                                SetValue(tick, m_NewPullRTFieldList[j], nValueTmp);

                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], nValueTmp, true);
                                }
                                break;

                            case FieldType.CHAR:
                                // A char field takes its first byte only, but the offset still
                                // advances by the field's full table size.
                                string charValue = Encoding.Default.GetString(bufFrame, nextRecordIndexInFrame + nOffset, 1);
                                SetValue(tick, m_NewPullRTFieldList[j], charValue);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], charValue, true);
                                }
                                break;
                                
                            case FieldType.DOUBLE:
                                dValueTmp = BitConverter.ToDouble(bufFrame, nextRecordIndexInFrame + nOffset);
                                SetValue(tick, m_NewPullRTFieldList[j], dValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], dValueTmp, true);
                                }
                                break;

                            // A field whose type matches no case does not advance the offset, so
                            // the next field is read at the same position.
                            default:
                                continue;
                        }

                        nOffset += nFieldSize;
                        // Fields past the record size are not read, and the next record still
                        // starts a full nRecordSize later whatever the field sizes added up to.
                        if (nOffset >= nRecordSize)
                        {
                            break;
                        }
                    }

                    list.Add(tick);
                    nextRecordIndexInFrame += nRecordSize;
                }

                if (list.Count > 0)
                {
                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickListUpdate(m_RTItem.m_sSymbolFullID
                                , m_nSymbolType
                                , list
                                , m_nTickType, m_nTickID
                                , m_bIsTimeBase
                                , true);
                }
            }
            catch (Exception ex) { GlobalData.LogException(ex, ""); }
        }

        /// <summary>
        /// Binary decode like ProcPullTickList but without a fixed record size: each record ends
        /// where its last read field ends, and the next record starts right there. bIsRecover is
        /// passed to the notification, while header updates are always flagged as recovery.
        /// </summary>
        public void ProcServerQuoteOrTickList(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, int nStartIdx, int nRecordCount, bool bIsRecover)
        {
            int nextRecordIndexInFrame = idxStart;
            FieldType type = FieldType.NONE;
            int nFieldSize = 0;
            int nOffset = 0;
            int nValueTmp = 0;
            double dValueTmp = 0;
            try
            {
                if (nRecordCount < 1)
                {
                    return;
                }

                if (m_NewPullRTFieldList == null)
                {
                    return;
                }

                List<IRTTick> list = new List<IRTTick>();
                int nTickIdx = -1;
                for (int tickIndex = 0; tickIndex < nRecordCount; ++tickIndex)
                {
                    nTickIdx = nStartIdx + tickIndex;
                    IRTTick tick = GetOrCreateRTTick(nTickIdx);
                    if (tick == null)
                    {
                        continue;
                    }

                    nOffset = 0;
                    for (int j = 0; j < m_NewPullRTFieldList.Count; ++j)
                    {
                        type = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType(m_NewPullRTFieldList[j]);
                        RTField field = m_NewPullRTFieldList[j];

                        nFieldSize = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldSize((int)m_NewPullRTFieldList[j]);

                        switch (type)
                        {
                            case FieldType.STRING:
                                string strValue = Encoding.Default.GetString(bufFrame, nextRecordIndexInFrame + nOffset, nFieldSize).Trim();

                                SetValue(tick, m_NewPullRTFieldList[j], strValue);
                                break;

                            case FieldType.NUMBER:
                                nValueTmp = BitConverter.ToInt32(bufFrame, nextRecordIndexInFrame + nOffset);
                                SetValue(tick, m_NewPullRTFieldList[j], nValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], nValueTmp, true);
                                }
                                break;

                            case FieldType.DATE:
                                nValueTmp = BitConverter.ToInt32(bufFrame, nextRecordIndexInFrame + nOffset);
                                SetValue(tick, m_NewPullRTFieldList[j], nValueTmp);
                                break;

                            case FieldType.TIME:
                                nValueTmp = FrameData.GetTimeV4(BitConverter.ToInt32(bufFrame, nextRecordIndexInFrame + nOffset));
                                SetValue(tick, m_NewPullRTFieldList[j], nValueTmp);

                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], nValueTmp, true);
                                }
                                break;

                            case FieldType.CHAR:
                                string charValue = Encoding.Default.GetString(bufFrame, nextRecordIndexInFrame + nOffset, 1);
                                SetValue(tick, m_NewPullRTFieldList[j], charValue);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], charValue, true);
                                }
                                break;

                            case FieldType.DOUBLE:
                                dValueTmp = BitConverter.ToDouble(bufFrame, nextRecordIndexInFrame + nOffset);
                                SetValue(tick, m_NewPullRTFieldList[j], dValueTmp);
                                if (m_nTickID == Consts.TICK_ID_PRICE)
                                {
                                    UpdateHeaderbyTick(nTickIdx, m_NewPullRTFieldList[j], dValueTmp, true);
                                }
                                break;

                            default:
                                continue;
                        }

                        nOffset += nFieldSize;
                        // Field reading stops once fewer than 3 bytes remain past the current
                        // position, and the next record then starts at that shortened offset.
                        if ((nOffset + nextRecordIndexInFrame + 2) >= bufFrame.Length)
                        {
                            break;
                        }
                    }

                    list.Add(tick);
                    // The stride is the bytes actually consumed. Example: fields of sizes 4, 8 and
                    // 10 give a 22-byte record, so the next record starts 22 bytes later.
                    nextRecordIndexInFrame += nOffset;
                }

                if (list.Count > 0)
                {
                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTTickListUpdate(m_RTItem.m_sSymbolFullID
                                , m_nSymbolType
                                , list
                                , m_nTickType, m_nTickID
                                , m_bIsTimeBase
                                , bIsRecover);
                }


            }
            catch (Exception ex) { GlobalData.LogException(ex, ""); }
        }

        /// <summary>
        /// For a time series with indices starting at 1, a complete box holds ticks 1..N at
        /// positions 0..N−1. The method finds the first position whose index breaks that pattern
        /// and asks the engine to resend from there up to the last stored index. It runs only when
        /// the highest index exceeds the tick count. Example: stored 1,2,4,5 gives count 4 and last
        /// 5, so a request for 3..5 is sent.
        /// </summary>
        public void CheckNeedRecover()
        {
            //時序型才需要重新要求資料
            if (!IsTimeSeq())
            {
                return;
            }

            //每推送一檔後,往前往後直到遇到第一個沒有的檔
            //若有任何一檔遺漏
            //向HUB詢問此Tick自第一檔到最後一檔的資料
            bool bNeedRecover = false;

            //重行要求的起始序號
            int nNeedRecoverFromIdx = 1;
            // Defaults to 1, so a box whose very first tick is above 1 (for example 3,4,5)
            // requests from 1 to its last index.
            int nCurrTickCount = 0;
            int nLastIdx = 0;

            m_rwLock.EnterReadLock();
            try
            {
                nCurrTickCount = m_TickList.Count;
                if (nCurrTickCount > 0)
                {
                    for (int i = 0; i < m_TickList.Count; ++i)
                    {
                        //一但發現有某一檔的index不一致,就可確定此index與之前的為斷裂狀態
                        if (m_TickList[i].GetTickIdx() != (i + 1))
                        {
                            nNeedRecoverFromIdx = (i + 1);
                            break;
                        }
                    }

                    IRTTick lastTick = m_TickList[nCurrTickCount - 1];
                    nLastIdx = lastTick.GetTickIdx();
                    if (nLastIdx > nCurrTickCount)
                    {
                        bNeedRecover = true;
                        GlobalData.LogInfo("[MissTick] ID={0} TickID={1} TickBoxIdx={2} LastIdx={3} CurrTickCount={4}"
                                            , m_RTItem.m_sSymbolFullID
                                            , m_nTickID
                                            , this.TickBoxIdx
                                            , lastTick.GetTickIdx()
                                            , nCurrTickCount);
                    }
                }
            }
            catch (Exception)
            {
            }
            // The recovery request is made after the read lock is released, so the engine call
            // does not run while this box is locked.
            m_rwLock.ExitReadLock();

            //向HUB要求重補此檔後收到的資訊
            if (bNeedRecover)
            {
                DAQEngineCommMgr.instance.RTReocver(m_sSymbolID
                            , m_nExchID
                            , m_nSymbolType
                            , m_nTickType
                            , nNeedRecoverFromIdx
                            , nLastIdx);
            }
        }

        /// <summary>
        /// Only volume and presettlement integer fields are copied into the item header; other
        /// fields are ignored. The recovery flag goes along so the item can tell live updates from
        /// refills.
        /// </summary>
        private void UpdateHeaderbyTick(int nTickIdx, RTField field, int nValue, bool bIsRecover)
        {
            if (field == RTField.TotalVolume
                || field == RTField.TotalVolume2
                || field == RTField.TotalVolume3
                || field == RTField.TotalVolume4
                || field == RTField.Volume
                || field == RTField.Presettlement)
            {
                m_RTItem.UpdateHeaderIntValue(nTickIdx, field, nValue, bIsRecover);
            }
        }

        /// <summary>
        /// Only presettlement, settlement and open interest double fields update the header.
        /// </summary>
        private void UpdateHeaderbyTick(int nTickIdx, RTField field, double dValue, bool bIsRecover)
        {
            if (field == RTField.Presettlement
            || field == RTField.Settlement
            || field == RTField.OpenInterest)
            {
                m_RTItem.UpdateHeaderDoubleValue(nTickIdx, field, dValue, bIsRecover);
            }
        }

        /// <summary>
        /// Only the InOut field updates the header as a string.
        /// </summary>
        private void UpdateHeaderbyTick(int nTickIdx, RTField field, string sValue, bool bIsRecover)
        {
            if (field == RTField.InOut)
            {
                m_RTItem.UpdateHeaderStrValue(nTickIdx, field, sValue, bIsRecover);
            }
        }

        private int m_nTickType = -1;
        private int m_nTickID = -1;
        /// <summary>
        /// Chooses index meaning for the whole box: true means ticks are addressed by their own
        /// index and gaps trigger recovery, false means they are addressed by list position.
        /// </summary>
        private bool m_bIsTimeBase = true;

        private int m_nSymbolType = -1;
        private string m_sSymbolID = "";
        private int m_nExchID = -1;
        /// <summary>
        /// Lowest and highest indices seen in live, non-recovery data for a time series; -1 until
        /// the first such tick. Clear resets them.
        /// </summary>
        private volatile int m_nLastRecvTickIdx = -1;
        private volatile int m_nFirstRecvTickIdx = -1;

        /// <summary>
        /// Sorted ascending by tick index and holds the same ticks as m_mapTickIdx; both are read
        /// and written only under m_rwLock.
        /// </summary>
        private List<IRTTick> m_TickList = new List<IRTTick>();
        private Dictionary<int, IRTTick> m_mapTickIdx = new Dictionary<int, IRTTick>();

        private ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();

        private RTItem m_RTItem;

        /// <summary>
        /// Field layout for positional frames; the new-pull list below gives the order and sizes of
        /// fields in binary records.
        /// </summary>
        private List<RTField> m_RTFieldList;
        private List<RTField> m_NewPullRTFieldList;
        private HashSet<RTField> m_RTFieldMap;
    }
}

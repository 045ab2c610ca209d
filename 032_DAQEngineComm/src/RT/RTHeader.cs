/*
 * Keeps the latest real-time quote header for one symbol in three lock-guarded maps keyed by
 * RTField, split by value type into int, double and string. Raw frames arrive through ProcFrame,
 * which splits id/value tokens and hands each to ProcSetField, and through the bid/ask frame
 * parsers, which rebuild price levels from a base price plus offsets. All of these paths end in
 * the SetFieldData overloads, which take the write lock once per value. The UpdateHeader methods
 * instead apply tick-ordered updates and derive open, high and low, sharing one current tick index
 * across all three maps. A change of trading date clears the whole header through Sunrise, and
 * every Get method reads under the read lock, the object-valued ones choosing a map from the field
 * type table reached through DAQEngineCommMgr.instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using DAQEngineCommMgr = DAQEngineComm.DAQEngineCommMgr;

namespace DAQEngineComm.RT
{
    public class RTHeader
    {
        /// <summary>
        /// The identifier exactly as given to the constructor, expected in the form
        /// "symbol,exchange".
        /// </summary>
        private string m_strSymbolFullID = "";
        private int m_nSymbolType = -1;
        /// <summary>
        /// Filled from the full ID only when it splits into exactly two parts; otherwise this and
        /// the exchange ID keep "" and -1.
        /// </summary>
        private string m_strSymbolID = "";
        private int m_nExchID = -1;
        /// <summary>
        /// Tick index of the last latest-value update accepted by the UpdateHeader methods; one
        /// counter serves int, double and string fields alike. -1 means nothing has been accepted
        /// yet, so in recovery any index of -1 or more passes the check.
        /// </summary>
        private volatile int m_nTickID1_CurrentTickIdx = -1;
        /// <summary>
        /// Integer-valued fields, which also hold times and dates; the double and string maps
        /// follow. The map a field lands in is chosen by the SetFieldData overload used, or by the
        /// field type table in the Get methods.
        /// </summary>
        public Dictionary<RTField, int> m_mapNumHeader = new Dictionary<RTField, int>();
        public Dictionary<RTField, double> m_mapDblHeader = new Dictionary<RTField, double>();
        public Dictionary<RTField, string> m_mapStrHeader = new Dictionary<RTField, string>();
        /// <summary>
        /// Built with the parameterless constructor, so the lock is non-recursive: a thread holding
        /// it must not call SetFieldData or TradingDate, which take it again and would throw
        /// LockRecursionException.
        /// </summary>
        private ReaderWriterLockSlim m_RWLock = new ReaderWriterLockSlim();

        public RTHeader(string strID, int nSymbolType)
        {
            m_strSymbolFullID = strID;
            // A non-numeric second part makes int.Parse throw out of the constructor; an ID with
            // one or three parts is accepted but leaves the symbol and exchange IDs at their
            // defaults.
            string[] strIDs = strID.Split(',');
            if (strIDs.Length == 2)
            {
                m_strSymbolID = strIDs[0];
                m_nExchID = int.Parse(strIDs[1]);
            }
            m_nSymbolType = nSymbolType;
            m_nTickID1_CurrentTickIdx = -1;
        }
        public int TradingDate
        {
            get
            {
                int nValue = 19700101;
                m_RWLock.EnterReadLock();
                // TryGetValue overwrites nValue with 0 when no trading date is stored, so the
                // getter returns 0 before the first date arrives or after Sunrise(). ProcSetField
                // relies on that 0 to tell a first date from a date change.
                m_mapNumHeader.TryGetValue(RTField.TradingDate, out nValue);
                m_RWLock.ExitReadLock();
                return nValue;
            }
        }
        #region Update Header

        /// <summary>
        /// Applies one integer tick value under the write lock. Price also maintains Open, High and
        /// Low; Time, Bid, Ask, Volume and TotalVolume are stored as given; any other field is
        /// ignored but still reports true. False comes only from an exception raised inside the
        /// lock.
        /// </summary>
        public bool UpdateHeaderIntValue(int nTickIdx,RTField field, int value,bool bIsRecover)
        {
            try
            {
                m_RWLock.EnterWriteLock();

                switch (field)
                {
                    case RTField.Price:
                        {
                            int nT = 0;
                            // Tick 1 starts the session: it sets Open and, two steps below, forces
                            // Low to restart from this price even if a lower Low is already
                            // stored.
                            if (nTickIdx == 1)
                                m_mapNumHeader[RTField.Open] = value;
                            // High and Low take every tick, recovered ones included, because an
                            // extreme does not depend on arrival order.
                            if (!m_mapNumHeader.TryGetValue(RTField.High, out nT) || value > nT)
                                m_mapNumHeader[RTField.High] = value;
                            if (!m_mapNumHeader.TryGetValue(RTField.Low, out nT) || value < nT || nTickIdx == 1)
                                m_mapNumHeader[RTField.Low] = value;                            
                            // In recovery, a tick older than the last accepted one must not
                            // overwrite the latest price. Example: with the counter at 10, a
                            // recovered tick 8 at 1005 can still raise High but leaves Price and
                            // the counter unchanged, while tick 12 replaces both. Outside recovery
                            // every tick is accepted, even one with a smaller index.
                            if (!bIsRecover || nTickIdx >= m_nTickID1_CurrentTickIdx)
                            {
                                m_mapNumHeader[RTField.Price] = value;
                                m_nTickID1_CurrentTickIdx = nTickIdx;
                            }
                        }
                        break;
                    case RTField.Time: case RTField.Bid: case RTField.Ask: case RTField.Volume: case RTField.TotalVolume:
                        // Same gate as Price. Because the counter is shared, a tick accepted here
                        // also raises the bar for Price and for the double and string updates.
                        if (!bIsRecover || nTickIdx >= m_nTickID1_CurrentTickIdx)
                        {
                            m_nTickID1_CurrentTickIdx = nTickIdx;
                            m_mapNumHeader[field] = value;
                        }
                        break;
                }
                m_RWLock.ExitWriteLock();
            }
            catch(Exception e)
            {
                // The lock is released on this path too, so a failed update does not leave readers
                // blocked.
                m_RWLock.ExitWriteLock();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Double counterpart of UpdateHeaderIntValue: DPrice drives DOpen, DHigh and DLow in the
        /// double map, PriceSh and RefPrice are stored as given, and other fields are ignored.
        /// </summary>
        public bool UpdateHeaderDoubleValue(int nTickIdx, RTField field, double value, bool bIsRecover)
        {
            try
            {
                m_RWLock.EnterWriteLock();
                switch (field)
                {
                    case RTField.DPrice:
                        {
                            double nT = 0.0;
                            if (nTickIdx == 1)
                                m_mapDblHeader[RTField.DOpen] = value;
                            if (!m_mapDblHeader.TryGetValue(RTField.DHigh, out nT) || value > nT)
                                m_mapDblHeader[RTField.DHigh] = value;
                            if (!m_mapDblHeader.TryGetValue(RTField.DLow, out nT) || value < nT || nTickIdx == 1)
                                m_mapDblHeader[RTField.DLow] = value;
                            // Uses the same counter as the integer method. An int Price accepted
                            // at tick 9 therefore makes a recovered DPrice at tick 7 skip the
                            // DPrice write, though DHigh and DLow still update.
                            if (!bIsRecover || nTickIdx >= m_nTickID1_CurrentTickIdx)
                            {
                                m_mapDblHeader[RTField.DPrice] = value;
                                m_nTickID1_CurrentTickIdx = nTickIdx;
                            }
                        }
                        break;
                    case RTField.PriceSh: case RTField.RefPrice:
                        if (!bIsRecover || nTickIdx >= m_nTickID1_CurrentTickIdx)
                        {
                            m_nTickID1_CurrentTickIdx = nTickIdx;
                            m_mapDblHeader[field] = value;
                        }
                        break;
                }
                m_RWLock.ExitWriteLock();
            }
            catch (Exception e)
            {
                m_RWLock.ExitWriteLock();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only InOut is handled; it goes through the same recovery gate and shared tick counter as
        /// the numeric updates.
        /// </summary>
        public bool UpdateHeaderStrValue(int nTickIdx, RTField field, string sValue, bool bIsRecover)
        {
            try
            {
                m_RWLock.EnterWriteLock();
                switch (field)
                {
                    case RTField.InOut:
                        if (!bIsRecover || nTickIdx >= m_nTickID1_CurrentTickIdx)
                        {
                            m_nTickID1_CurrentTickIdx = nTickIdx;
                            m_mapStrHeader[field] = sValue;
                        }
                        break;
                }
                m_RWLock.ExitWriteLock();
            }
            catch (Exception e)
            {
                m_RWLock.ExitWriteLock();
                return false;
            }
            return true;
        }
        #endregion
        #region Get Header
        /// <summary>
        /// Chooses the map from the field's type in the field table. STRING and CHAR read the
        /// string map, DOUBLE reads the double map, and every other type, including TIME and DATE,
        /// reads the integer map, matching where ProcSetField stores it. A missing field yields
        /// null for strings and _RT_NullValue otherwise, with false.
        /// </summary>
        public bool GetSymbolHeaderValue(RTField field, out object value)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            FieldType fieldType = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType((int)field);
            if (fieldType == FieldType.STRING|| fieldType == FieldType.CHAR)
            {
                if (m_mapStrHeader.ContainsKey(field))
                {
                    value = m_mapStrHeader[field];
                    bOk = true;
                }
                else
                    value = null;
            }
            else if (fieldType == FieldType.DOUBLE)
            {
                if (m_mapDblHeader.ContainsKey(field))
                {
                    value = m_mapDblHeader[field];
                    bOk = true;
                }
                else
                    value = RTFieldValue._RT_NullValue;
            }
            else
            {
                if (m_mapNumHeader.ContainsKey(field))
                {
                    value = m_mapNumHeader[field];
                    bOk = true;
                }
                else
                    value = RTFieldValue._RT_NullValue;
            }
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Reads the integer map only, whatever the field's declared type; a missing field gives
        /// _RT_NullValue and false.
        /// </summary>
        public bool GetSymbolHeaderIntValue(RTField field, out int value)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            if (m_mapNumHeader.ContainsKey(field))
            {
                value = m_mapNumHeader[field];
                bOk = true;
            }
            else
                value = RTFieldValue._RT_NullValue;
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Reads the double map only; a missing field gives _RT_NullValue and false.
        /// </summary>
        public bool GetSymbolHeaderDoubleValue(RTField field, out double value)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            if (m_mapDblHeader.ContainsKey(field))
            {
                value = m_mapDblHeader[field];
                bOk = true;
            }
            else
                value = RTFieldValue._RT_NullValue;
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Reads the string map only, where CHAR fields are also kept; a missing field gives null
        /// and false.
        /// </summary>
        public bool GetSymbolHeaderStrValue(RTField field, out string value)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            if (m_mapStrHeader.ContainsKey(field))
            {
                value = m_mapStrHeader[field];
                bOk = true;
            }
            else
                value = null;
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Fills only the keys the caller put in mapField, using the same type routing as the
        /// single-field overload. Keys that are not found keep whatever value the caller supplied,
        /// unlike the typed map methods below. The result is true if at least one key was found, so
        /// an empty map returns false.
        /// </summary>
        public bool GetSymbolHeaderValue(ref Dictionary<RTField,object> mapField)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            // The keys are copied first so that assigning into mapField cannot disturb the
            // enumeration.
            foreach(RTField key in mapField.Keys.ToArray())
            {
                FieldType fieldType = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType((int)key);
                if (fieldType == FieldType.STRING || fieldType == FieldType.CHAR)
                {
                    if (m_mapStrHeader.ContainsKey(key))
                    {
                        mapField[key] = m_mapStrHeader[key];
                        bOk = true;
                    }                   
                }
                else if (fieldType == FieldType.DOUBLE)
                {
                    if (m_mapDblHeader.ContainsKey(key))
                    {
                        mapField[key] = m_mapDblHeader[key];
                        bOk = true;
                    }
                }
                else
                {
                    if (m_mapNumHeader.ContainsKey(key))
                    {
                        mapField[key] = m_mapNumHeader[key];
                        bOk = true;
                    }
                }
            }
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Every requested key is overwritten: found keys get the stored integer and missing ones
        /// get _RT_NullValue. For example, asking for {Price, Bid} with only Price stored returns
        /// true, with Bid set to _RT_NullValue.
        /// </summary>
        public bool GetSymbolHeaderMapIntValue(ref Dictionary<RTField,int> mapField)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            foreach (var kvp in mapField.ToArray())
            {
                RTField tag = kvp.Key;
                if (m_mapNumHeader.ContainsKey(tag))
                {
                    mapField[tag] = m_mapNumHeader[tag];
                    bOk = true;
                }
                else
                    mapField[tag] = RTFieldValue._RT_NullValue;
            }
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Same contract as the integer version, over the double map.
        /// </summary>
        public bool GetSymbolHeaderMapDoubleValue(ref Dictionary<RTField,double> mapField)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            foreach (var kvp in mapField.ToArray())
            {
                RTField tag = kvp.Key;
                if (m_mapDblHeader.ContainsKey(tag))
                {
                    mapField[tag] = m_mapDblHeader[tag];
                    bOk = true;
                }
                else
                    mapField[tag] = RTFieldValue._RT_NullValue;
            }
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Same contract as the integer version, over the string map, with null for missing keys.
        /// </summary>
        public bool GetSymbolHeaderMapStrValue(ref Dictionary<RTField,string> mapField)
        {
            bool bOk = false;
            m_RWLock.EnterReadLock();
            foreach (var kvp in mapField.ToArray())
            {
                RTField tag = kvp.Key;
                if (m_mapStrHeader.ContainsKey(tag))
                {
                    mapField[tag] = m_mapStrHeader[tag];
                    bOk = true;
                }
                else
                    mapField[tag] = null;
            }
            m_RWLock.ExitReadLock();
            return bOk;
        }
        /// <summary>
        /// Replaces the caller's list with every stored field: integer map first, then double, then
        /// string. A field stored in more than one map appears once per map. The result is false
        /// only when an exception is caught, and the finally block releases the read lock either
        /// way.
        /// </summary>
        public bool GetSymbolHeaderFields(ref List<RTField> list)
        {
            try
            {
                m_RWLock.EnterReadLock();
                list.Clear();
                foreach (KeyValuePair<RTField, int> kvp in m_mapNumHeader)
                {
                    list.Add(kvp.Key);
                }
                foreach (KeyValuePair<RTField, double> kvp in m_mapDblHeader)
                {
                    list.Add(kvp.Key);
                }
                foreach (KeyValuePair<RTField, string> kvp in m_mapStrHeader)
                {
                    list.Add(kvp.Key);
                }
                return true;
            }
            catch (Exception e)
            {

            }
            finally
            {
                m_RWLock.ExitReadLock();
            }
            return false;
        }
        /// <summary>
        /// Merges all three maps into a fresh dictionary in the same order, so for a field present
        /// in several maps the string value wins over the double, and the double over the integer.
        /// On an exception the partly filled dictionary is still returned, with false.
        /// </summary>
        public bool GetSymbolHeaderValueDump(out Dictionary<RTField,object> mapField)
        {
            mapField = new Dictionary<RTField, object>();
            try
            {
                m_RWLock.EnterReadLock();
                foreach (KeyValuePair<RTField, int> kvp in m_mapNumHeader)
                {
                    mapField[kvp.Key] = kvp.Value;
                }
                foreach (KeyValuePair<RTField, double> kvp in m_mapDblHeader)
                {
                    mapField[kvp.Key] = kvp.Value;
                }
                foreach (KeyValuePair<RTField, string> kvp in m_mapStrHeader)
                {
                    mapField[kvp.Key] = kvp.Value;
                }
                return true;
            }
            catch (Exception e)
            {

            }
            finally
            {
                m_RWLock.ExitReadLock();
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Parses a field frame of the form id, byte 6, value, byte 5, repeated; the last pair
        /// needs no closing 5. Example: "12" 6 "1234" 5 "20" 6 "7" hands (RTField)12 with "1234" to
        /// ProcSetField inside the loop and (RTField)20 with "7" after it. Null output containers
        /// are created here, and bNeedSunrise ends true if any field reported a trading-date
        /// change.
        /// </summary>
        public bool ProcFrame(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover, bool bIsSunriseFrame, ref Dictionary<RTField, object> mapQuoteUpdate, ref List<RTField> listFieldUpdate, out bool bNeedSunrise)
        {
            if (mapQuoteUpdate == null)
                mapQuoteUpdate = new Dictionary<RTField, object>();
            if (listFieldUpdate == null)
                listFieldUpdate = new List<RTField>();
            bNeedSunrise = false;
            int i = idxStart;
            int nEnd = idxStart + nLength;
            int idxCharPos = idxStart;
            int nLen = 0;
            string sValue = "";
            RTField nFieldID = RTField.NONE;
            for (; i < nEnd; i++)
            {
                // A byte 5 completes the current pair. Text not preceded by an id and byte 6
                // leaves nFieldID at NONE and is dropped.
                if (bufFrame[i] == 5)
                {//分隔欄位
                    sValue = Encoding.Default.GetString(bufFrame, idxCharPos, nLen).Trim();
                    bool bNeedSunriseTmp = false;
                    if (nFieldID != RTField.NONE)
                    {
                        ProcSetField(nFieldID, ref sValue, ref mapQuoteUpdate, ref listFieldUpdate, out bNeedSunriseTmp);
                        bNeedSunrise |= bNeedSunriseTmp;
                    }
                    nFieldID = RTField.NONE;
                    idxCharPos = i + 1;
                    nLen = 0;
                }
                else if (bufFrame[i] == 6)
                {//分隔標頭與資料
                    sValue = Encoding.Default.GetString(bufFrame, idxCharPos, nLen);
                    // The id must be a decimal integer; otherwise int.Parse throws out of
                    // ProcFrame, which has no handler.
                    nFieldID = (RTField)int.Parse(sValue);
                    idxCharPos = i + 1;
                    nLen = 0;
                }
                else
                {
                    nLen++;
                }
            }
            // The last pair has no trailing byte 5, so it is flushed here.
            if (nFieldID != RTField.NONE)
            {
                sValue = Encoding.Default.GetString(bufFrame, idxCharPos, nLen);
                bool bNeedSunriseTmp = false;
                ProcSetField(nFieldID, ref sValue, ref mapQuoteUpdate, ref listFieldUpdate,out bNeedSunriseTmp);
                bNeedSunrise |= bNeedSunriseTmp;
            }
            return true;
        }
        /// <summary>
        /// Converts one text value according to the field's declared type and stores it with
        /// SetFieldData, bypassing the tick gating and open/high/low logic of the UpdateHeader
        /// methods. Every id is appended to listFieldUpdate, including repeats and types no case
        /// handles. mapQuoteUpdate keeps the first value seen for a field while the store ends with
        /// the last. A bad number is caught and returns false after the id has already been listed.
        /// </summary>
        protected bool ProcSetField(RTField nFieldID, ref string sValue, ref Dictionary<RTField, object> mapQuoteUpdate, ref List<RTField> listFieldUpdate, out bool bNeedSunrise)
        {
            bNeedSunrise = false;
            try
            {
                FieldType fieldType = DAQEngineCommMgr.instance.GetRTData().GetFieldTbl().GetFieldType((int)nFieldID);
                if (listFieldUpdate != null)
                    listFieldUpdate.Add(nFieldID);
                int nDate = 0, nTime = 0, nValue = 0;
                double dValue = 0;
                switch (fieldType)
                {
                    case FieldType.STRING:
                        SetFieldData(nFieldID, sValue);
                        if (mapQuoteUpdate != null && !mapQuoteUpdate.ContainsKey(nFieldID))
                        {
                            mapQuoteUpdate.Add(nFieldID, sValue);
                        }
                        break;
                    case FieldType.TIME:
                        nTime = FrameData.GetTime(sValue);
                        SetFieldData(nFieldID, nTime);
                        if (mapQuoteUpdate != null && !mapQuoteUpdate.ContainsKey(nFieldID))
                        {
                            mapQuoteUpdate.Add(nFieldID, nTime);
                        }
                        break;
                    case FieldType.DATE:
                        nDate = FrameData.GetDate(sValue);
                        // A new trading date clears the whole header and then stores the date.
                        // bNeedSunrise is raised only when a previous date existed, because
                        // TradingDate reads 0 when none is stored. Fields stored earlier in the
                        // same frame are wiped from the maps but remain in mapQuoteUpdate and
                        // listFieldUpdate.
                        if (nFieldID == RTField.TradingDate && TradingDate != nDate)
                        {
                            if (TradingDate != 0)
                                bNeedSunrise = true;
                            Sunrise(nDate, true);
                        }
                        else
                            SetFieldData(nFieldID, nDate);

                        if (mapQuoteUpdate != null && !mapQuoteUpdate.ContainsKey(nFieldID))
                        {
                            mapQuoteUpdate.Add(nFieldID, nDate);
                        }
                        break;
                    case FieldType.NUMBER:
                        // An empty number stores 0 but, unlike a parsed one, is not reported in
                        // mapQuoteUpdate.
                        if(sValue.Length>0)
                        {
                            nValue = int.Parse(sValue);
                            SetFieldData(nFieldID, nValue);

                            if (mapQuoteUpdate != null && !mapQuoteUpdate.ContainsKey(nFieldID))
                            {
                                mapQuoteUpdate.Add(nFieldID, nValue);
                            }
                        }
                        else
                        {
                            SetFieldData(nFieldID, 0);
                        }
                        break;
                    case FieldType.CHAR:
                        // Only the first character is stored, as a one-character string, and an
                        // empty value stores a space; mapQuoteUpdate still receives the whole
                        // string.
                        char c = sValue.Length > 0 ? sValue[0] : ' ';
                        SetFieldData(nFieldID, c);

                        if (mapQuoteUpdate != null && !mapQuoteUpdate.ContainsKey(nFieldID))
                        {
                            mapQuoteUpdate.Add(nFieldID, sValue);
                        }
                        break;
                    case FieldType.DOUBLE:
                        if (sValue.Length > 0)
                        {
                            // An unparsable double is stored as int.MinValue converted to double,
                            // so readers see that number rather than a failed update.
                            if (!double.TryParse(sValue, out dValue))
                                dValue = -2147483648;
                            SetFieldData(nFieldID, dValue);

                            if (mapQuoteUpdate != null && !mapQuoteUpdate.ContainsKey(nFieldID))
                            {
                                mapQuoteUpdate.Add(nFieldID, dValue);
                            }
                        }
                        else
                        {
                            // This passes a double literal, so it picks the double overload and
                            // writes 0 into the double map.
                            SetFieldData(nFieldID, 0.0);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        #region BA
        /// <summary>
        /// Full reset: clears all three maps and the tick counter without storing a trading date.
        /// TradingDate then reads 0, so the next TradingDate frame does not raise bNeedSunrise.
        /// </summary>
        public void Sunrise()
        {
            m_RWLock.EnterWriteLock();
            m_mapNumHeader.Clear();
            m_mapStrHeader.Clear();
            m_mapDblHeader.Clear();
            m_nTickID1_CurrentTickIdx = -1;//TICK ID(S) 開啟接收新日資料
            m_RWLock.ExitWriteLock();
        }
        /// <summary>
        /// Resets for a new trading date. A date of 0 or 19700101 is replaced by the local date as
        /// yyyyMMdd, for example 20240105. All three maps are cleared, as in the full reset. With
        /// bSunrise false, nothing happens.
        /// </summary>
        public void Sunrise(int nDate,bool bSunrise)
        {
            if (nDate == 0 || nDate == 19700101)
            {
                nDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            }
            if (bSunrise)
            {
                // The lock is released before SetFieldData because that method takes the write
                // lock again and the lock does not allow recursion. Between the two steps a reader
                // can briefly see no trading date.
                m_RWLock.EnterWriteLock();
                try
                {
                    m_mapNumHeader.Clear();
                    m_mapStrHeader.Clear();
                    m_mapDblHeader.Clear();
                    m_nTickID1_CurrentTickIdx = -1;
                }
                finally
                {
                    m_RWLock.ExitWriteLock();
                }                
                SetFieldData(RTField.TradingDate, nDate);
            }
        }
        /// <summary>
        /// Decodes a depth frame of byte-6-separated integers: a per-side level count, a flag that
        /// is 1 when volumes follow, then either one price per level or price/volume pairs, bids
        /// first and then asks. Reaching the end of the range ends the last token, so no trailing 6
        /// is needed. A trailing 6 would leave an empty token, which int.Parse rejects.
        /// </summary>
        public void ProcBidAskFrame(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover, ref Dictionary<RTField, object> mapQuoteUpdate, ref List<RTField> listFieldUpdate)
        {
            if (mapQuoteUpdate == null)
                mapQuoteUpdate = new Dictionary<RTField, object>();
            if (listFieldUpdate == null)
                listFieldUpdate = new List<RTField>();
            int i = idxStart;
            int nEnd = idxStart + nLength;
            int idxCharPos = idxStart;
            int idxCount = 0;
            int idx = 0;
            int nValue = 0;


            int nModCount = 0;
            int nLowCount = 0;
            int nUpCount = 0;
            int nStopIdx = 0;
            bool bWithVol = false;


            int nLast = 0;
            int nVolTol = 0;
            int nVol = 0;
            int nTickTotalVol = 0;
            for (; i <= nEnd; i++)
            {
                if (i == nEnd || bufFrame[i] == 6)
                {
                    nValue = int.Parse(Encoding.Default.GetString(bufFrame, idxCharPos, idxCount));
                    if (idx == 0)
                    {
                        nModCount = nValue;
                        // nLowCount and nUpCount are the indexes of the last bid level and the
                        // last ask level; with 5 levels per side they are 4 and 9.
                        nLowCount = nModCount - 1;
                        nUpCount = 2 * nModCount - 1;
                    }
                    else if (idx == 1)
                    {
                        bWithVol = nValue == 1;
                    }
                    else
                    {
                        bool bUpdateBAPrice = true;
                        if (bWithVol)
                        {
                            // With volumes, an even token is a price held in nVol until the odd
                            // token carrying its volume arrives, so a level is written only once
                            // both are known.
                            if (idx % 2 == 0)
                            {//pxidx:2,4,6... ,values:11.25,11.24,11.23,...  
                                nVol = nValue;
                                bUpdateBAPrice = false;
                            }
                            else
                            {//pxidx:3,5,7... ,values:100,152,74,...
                                nVolTol = nValue;
                            }
                        }
                        else
                        {
                            nVol = nValue;
                        }
                        if (bUpdateBAPrice)
                        {
                            // The first bid is absolute and kept in nLast. Later bids are offsets
                            // below that first bid, not below the previous level, and -1 marks an
                            // empty level stored as 0. Example with 3 levels and no volumes:
                            // tokens 3,0,1000,5,10,1005,5,-1 give bids 1000, 995, 990 and asks
                            // 1005, 1010, 0.
                            if (nStopIdx < nModCount)
                            {
                                if (nStopIdx == 0)
                                {
                                    nLast = nVol;
                                }
                                else if (nVol == -1)
                                {
                                    nVol = 0;
                                }
                                else
                                {
                                    nVol = nLast - nVol;
                                }
                                SetBAPrice(nStopIdx, nVol, true, ref mapQuoteUpdate, ref listFieldUpdate);
                                if (bWithVol)
                                {
                                    SetBAVolume(nStopIdx, nVolTol, true, ref mapQuoteUpdate, ref listFieldUpdate);
                                    // Bid volumes are summed and, at the last bid level, written
                                    // as TotalBestBidSize before the sum restarts for the asks;
                                    // volumes 100, 152 and 74 give 326.
                                    nTickTotalVol += nVolTol;
                                    if (nStopIdx == nLowCount)
                                    {
                                        SetTotalBAVolume(nTickTotalVol, true, ref mapQuoteUpdate, ref listFieldUpdate);
                                        nTickTotalVol = 0;
                                    }
                                }
                            }
                            else
                            {
                                // The first ask resets nLast to its own absolute price, and later
                                // asks add their offsets to it.
                                if (nStopIdx == nModCount)
                                {
                                    nLast = nVol;
                                }
                                else if (nVol == -1)
                                {
                                    nVol = 0;
                                }
                                else
                                {
                                    nVol = nLast + nVol;
                                }
                                SetBAPrice(nStopIdx - nModCount, nVol, false, ref mapQuoteUpdate, ref listFieldUpdate);
                                if (bWithVol)
                                {
                                    SetBAVolume(nStopIdx - nModCount, nVolTol, false, ref mapQuoteUpdate, ref listFieldUpdate);
                                    nTickTotalVol += nVolTol;
                                    // The ask total is written only at the last ask level, so a
                                    // frame with fewer ask levels than announced sets no ask
                                    // total.
                                    if (nStopIdx == nUpCount)
                                    {
                                        SetTotalBAVolume(nTickTotalVol, false, ref mapQuoteUpdate, ref listFieldUpdate);
                                    }
                                }//endif 買或者賣
                            }
                            nStopIdx++;
                        }//endif 委託價
                    }//endif 解析
                    idxCharPos = i + 1;
                    idxCount = 0;
                    idx++;
                }
                else
                {
                    idxCount++;
                }
            }
        }
        /// <summary>
        /// Maps a zero-based level to a field id by enum arithmetic. Levels 0 to 4 count from
        /// BestBidPxQlf1 or BestAskPxQlf1, and levels from 5 on count from BidPxQlf6 or AskPxQlf6,
        /// so bid level 7 becomes BidPxQlf6 + 2. The update map and list receive the id only once,
        /// keeping the first value, while the integer store is overwritten each time.
        /// </summary>
        protected void SetBAPrice(int nIdx, int nValue, bool bBid, ref Dictionary<RTField, object> map, ref List<RTField> list)
        {
            RTField id;
            if (bBid)
                id = nIdx < 5 ? RTField.BestBidPxQlf1 + nIdx : RTField.BidPxQlf6 + (nIdx - 5);
            else
                id = nIdx < 5 ? RTField.BestAskPxQlf1 + nIdx : RTField.AskPxQlf6 + (nIdx - 5);            
            if (map!=null&&!map.ContainsKey(id))
                map.Add(id, nValue);
            if (list!=null&&!list.Contains(id))
                list.Add(id);
            SetFieldData(id, nValue);
        }
        /// <summary>
        /// Same level-to-field mapping as SetBAPrice, over the BestBidVol1/BidVol6 and
        /// BestAskVol1/AskVol6 members.
        /// </summary>
        protected void SetBAVolume(int nIdx, int nValue, bool bBid, ref Dictionary<RTField, object> map, ref List<RTField> list)
        {
            RTField id;
            if (bBid)
                id = nIdx < 5 ? RTField.BestBidVol1 + nIdx : RTField.BidVol6 + (nIdx - 5);                
            else
                id = nIdx < 5 ? RTField.BestAskVol1 + nIdx : RTField.AskVol6 + (nIdx - 5);                
            if (map != null && !map.ContainsKey(id))
                map.Add(id, nValue);
            if (list != null && !list.Contains(id))
                list.Add(id);
            SetFieldData(id, nValue);
        }
        /// <summary>
        /// Stores the per-side volume total in the integer map and reports it in the map and list
        /// the same way as a level value.
        /// </summary>
        protected void SetTotalBAVolume(int nValue, bool bBid, ref Dictionary<RTField, object> map, ref List<RTField> list)
        {
            RTField id;
            if (bBid)
                id = RTField.TotalBestBidSize;
            else
                id = RTField.TotalBestAskSize;
            if (map != null && !map.ContainsKey(id))
                map.Add(id, nValue);
            if (list != null && !list.Contains(id))
                list.Add(id);
            SetFieldData(id, nValue);
        }
        #endregion
        #region BT BA
        /// <summary>
        /// Unlike SetBAPrice, every level counts straight up from one base member, with no split at
        /// level 5.
        /// </summary>
        protected void BT_SetBAPrice(int nIdx, int nValue, bool bBid, ref Dictionary<RTField, object> map, ref List<RTField> list)
        {
            RTField id;
            if (bBid)
                id = RTField.BestBidPxQ9804b1 + nIdx;
            else
                id = RTField.BestAskPxQ9804b1 + nIdx;
            if (map != null && !map.ContainsKey(id))
                map.Add(id, nValue);
            if (list != null && !list.Contains(id))
                list.Add(id);
            SetFieldData(id, nValue);
        }
        protected void BT_SetBAVolume(int nIdx, int nValue, bool bBid, ref Dictionary<RTField, object> map, ref List<RTField> list)
        {
            RTField id;
            if (bBid)
                id = RTField.BestBidQty9802b1 + nIdx;
            else
                id = RTField.BestAskQty9802b1 + nIdx;
            if (map != null && !map.ContainsKey(id))
                map.Add(id, nValue);
            if (list != null && !list.Contains(id))
                list.Add(id);
            SetFieldData(id, nValue);
        }
        /// <summary>
        /// Same token layout and offset decoding as ProcBidAskFrame, but levels go to the BT_
        /// fields and no side totals are computed. bestPriceCount is the level count per side, so
        /// asks begin when nStopIdx equals it. With 2 per side and no volumes, tokens
        /// 2,0,500,3,504,2 give bids 500, 497 and asks 504, 506.
        /// </summary>
        public void BT_ProcBidAskFrame(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover, ref Dictionary<RTField, object> mapQuoteUpdate, ref List<RTField> listFieldUpdate)
        {
            if (mapQuoteUpdate == null)
                mapQuoteUpdate = new Dictionary<RTField, object>();
            if (listFieldUpdate == null)
                listFieldUpdate = new List<RTField>();
            int i = idxStart;
            int nEnd = idxStart + nLength;
            int idxCharPos = idxStart;
            int idxCount = 0;
            int idx = 0;
            int nValue = 0;

            //===解析變數
            int bestPriceCount = 0;
            bool bWithVol = false;
            int nStopIdx = 0;
            int nLast = 0;
            int nVol = 0;
            int nVolTol = 0;
            for (; i <= nEnd; i++)
            {
                if (i == nEnd || bufFrame[i] == 6)
                {
                    // int.Parse throws on an empty or non-numeric token, so a range that ends in
                    // byte 6 fails here, and this method has no handler.
                    nValue = int.Parse(Encoding.Default.GetString(bufFrame, idxCharPos, idxCount));
                    if (idx == 0)//委託總數
                    {
                        bestPriceCount = nValue;
                    }
                    else if (idx == 1)//是否可取得最佳委託量
                    {
                        bWithVol = nValue == 1;
                    }
                    else
                    {//解析委託價 委託量
                        bool bUpdateBAPrice = true;
                        if (bWithVol)
                        {
                            if (idx % 2 == 0)
                            {//pxidx:2,4,6... ,values:11.25,11.24,11.23,...  
                                nVol = nValue;
                                bUpdateBAPrice = false;
                            }
                            else
                            {//pxidx:3,5,7... ,values:100,152,74,...
                                nVolTol = nValue;
                            }
                        }
                        else
                        {
                            nVol = nValue;
                        }
                        if (bUpdateBAPrice)
                        {
                            if (nStopIdx < bestPriceCount)
                            {//買
                                if (nStopIdx == 0)
                                {
                                    nLast = nVol;
                                }
                                else if (nVol == -1)
                                {
                                    nVol = 0;
                                }
                                else
                                {
                                    nVol = nLast - nVol;
                                }
                                BT_SetBAPrice(nStopIdx, nVol, true, ref mapQuoteUpdate, ref listFieldUpdate);
                                if (bWithVol)
                                {
                                    BT_SetBAVolume(nStopIdx, nVolTol, true, ref mapQuoteUpdate, ref listFieldUpdate);
                                }
                            }
                            else
                            {//賣
                                if (nStopIdx == bestPriceCount)
                                {
                                    nLast = nVol;
                                }
                                else if (nVol == -1)
                                {
                                    nVol = 0;
                                }
                                else
                                {
                                    nVol = nLast + nVol;
                                }
                                BT_SetBAPrice(nStopIdx - bestPriceCount, nVol, false, ref mapQuoteUpdate, ref listFieldUpdate);
                                if (bWithVol)
                                {
                                    BT_SetBAVolume(nStopIdx - bestPriceCount, nVolTol, false, ref mapQuoteUpdate, ref listFieldUpdate);
                                }
                            }
                            nStopIdx++;
                        }
                    }
                    idxCharPos = i + 1;
                    idxCount = 0;
                    idx++;
                }//end if(convert)
                else
                {
                    idxCount++;
                }
            }//next-for loop
        }//函式尾;
        #endregion
        /// <summary>
        /// Each overload takes the write lock for a single assignment, so callers must not already
        /// hold m_RWLock. A frame therefore updates the maps one field at a time, and a reader can
        /// see a frame half applied.
        /// </summary>
        public bool SetFieldData(RTField nID, int value)
        {
            m_RWLock.EnterWriteLock();
            m_mapNumHeader[nID] = value;
            m_RWLock.ExitWriteLock();
            return true;
        }
        public bool SetFieldData(RTField nID, double value)
        {
            m_RWLock.EnterWriteLock();
            m_mapDblHeader[nID] = value;
            m_RWLock.ExitWriteLock();
            return true;
        }
        /// <summary>
        /// A char is stored as a one-character string in the string map, so CHAR fields are read
        /// back through the string getters.
        /// </summary>
        public bool SetFieldData(RTField nID, char value)
        {
            var tmpValue = $"{value}";
            m_RWLock.EnterWriteLock();
            m_mapStrHeader[nID] = tmpValue;
            m_RWLock.ExitWriteLock();
            return true;
        }
        /// <summary>
        /// A null string is stored as given and then reads back as null, the same value the getters
        /// use for a missing field.
        /// </summary>
        public bool SetFieldData(RTField nID, string value)
        {
            m_RWLock.EnterWriteLock();
            m_mapStrHeader[nID] = value;
            m_RWLock.ExitWriteLock();
            return true;
        }
    }
}

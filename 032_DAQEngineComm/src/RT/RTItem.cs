/*
 * Holds the real-time state for one symbol: a header object (RTHeader) and a set of tick boxes
 * built from exchange tick definitions, and routes incoming frame bytes to them. Frames arrive
 * through ProcFrame (0x04-delimited segments), ProcPullFrame (pull responses) or
 * ProcServerQuoteOrTickList (server pushes). Each path either hands header bytes to m_Header and
 * raises sunrise or quote callbacks through DAQEngineCommMgr's callback manager, or picks a tick
 * box by index and passes it a byte range. Tick boxes are created and registered only in the
 * constructor, under m_rwTickBoxLock, in two maps: one keyed by box index for frame dispatch and
 * one keyed by tick ID for callers. The rest of the file defines tick record classes: a
 * time-sequenced base, a non-time base, and a price, volume and total-volume chain that the
 * numbered tick types extend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAQEngineComm.Data;

namespace DAQEngineComm.RT
{
    public class RTItem
    {
        /// <summary>
        /// Nullable copy of the quote fields. It stays null until SetSymbolInfo is called, and
        /// every read or write of it goes through m_rwLock; GetDP and GetSymbolType return -1 while
        /// it is null.
        /// </summary>
        private SymbolInfo_QuoteFields? m_SymbolInfo = null;
        /// <summary>
        /// Parser and store for the symbol's header fields. The constructor creates it for every
        /// input, including a malformed symbol ID, so the frame handlers call it without a null
        /// check.
        /// </summary>
        private RTHeader m_Header = null;

        /// <summary>
        /// Set from the comma-split ID in the constructor and left at these initial values ("" and
        /// -1) when the ID does not have exactly two parts. m_sSymbolFullID is the identifier
        /// passed to every callback.
        /// </summary>
        public String m_sSymbolID = "";
        public String m_sSymbolFullID = "";
        public int m_nExchID = -1;
        public int m_nSymbolType = -1;

        /// <summary>
        /// Guards only m_SymbolInfo; the header and the tick box maps are not covered by it.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim m_rwLock = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Guards the two tick box maps in the constructor and in the public query methods. The
        /// frame dispatchers below read m_mapTickBox without it; in the code shown, entries are
        /// only ever added, and only in the constructor.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim m_rwTickBoxLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// Keyed by TickBoxIdx. Every frame dispatcher (ProcTick, ProcTickList, ProcPullTickList
        /// and the rest) and ClearTickBox use this map.
        /// </summary>
        private Dictionary<int, TickBox> m_mapTickBox = new Dictionary<int, TickBox>();
        /// <summary>
        /// Holds the same boxes keyed by tick ID, for GetSymbolTickBox. Each map skips duplicate
        /// keys on its own, so a box dropped from one map for a repeated key can still be present
        /// in the other.
        /// </summary>
        private Dictionary<int, TickBox> m_mapIDTickBox = new Dictionary<int, TickBox>();

        /// <summary>
        /// Expects an ID of the form "&lt;symbol&gt;,&lt;exchange number&gt;"; for example, "ABC,3"
        /// gives m_sSymbolID "ABC", m_sSymbolFullID "ABC,3" and m_nExchID 3. With any other number
        /// of commas the error is logged and construction goes on with the default fields. The ref
        /// parameter is only read.
        /// </summary>
        public RTItem(ref String strSymbolID, int nSymbolType, List<ExchTickDef> tickBoxDefList)
        {
            var aySymbolDef = strSymbolID.Split(',');
            if (aySymbolDef.Length != 2)
            {
                GlobalData.LogError("Create RTItem Fail, SymbolID={0} SymbolType={1}", strSymbolID, nSymbolType);
            }
            else
            {
                m_sSymbolID = aySymbolDef[0];
                m_sSymbolFullID = strSymbolID;
                // Int32.Parse throws on a non-numeric exchange part. This runs outside the try
                // block, so that exception leaves the constructor.
                m_nExchID = Int32.Parse(aySymbolDef[1]);
                m_nSymbolType = nSymbolType;
            }
            // Receives the raw ID and m_nSymbolType. m_nSymbolType is still -1 when the split
            // failed, because nSymbolType is assigned only in the else branch.
            m_Header = new RTHeader(strSymbolID, m_nSymbolType);

            // Count() is the LINQ extension on the list, so this is the number of definitions to
            // try.
            int nTickBoxCount = tickBoxDefList.Count();
            ExchTickDef tickDef = null;

            m_rwTickBoxLock.EnterWriteLock();
            // An exception from a tick box is swallowed by the empty catch below. Boxes registered
            // before it stay in the maps, and the remaining definitions are not processed; the
            // finally still releases the write lock.
            try
            {
                for (int i = 0; i < nTickBoxCount; i++)
                {
                    tickDef = tickBoxDefList[i];
                    // An unknown tick type makes CreateTickBox return null, and the definition is
                    // skipped without a log entry. An Init failure is logged and skipped, so a box
                    // is registered only after Init succeeded.
                    TickBox tickBox = CreateTickBox(tickDef.TickType, tickDef.TickBoxIdx);
                    if (tickBox != null)
                    {
                        if (!tickBox.Init(this, tickDef.TickType, tickDef.TickID, tickDef.IsTimeSeq))
                        {
                            GlobalData.LogError("TickBox Init Fail, StockID={0} TickType={1}", strSymbolID, tickDef.TickType);
                            continue;
                        }
                        // For a repeated TickBoxIdx the first box wins and later ones are left out
                        // of this map. Frame data for that index always reaches the first box.
                        if (!this.m_mapTickBox.ContainsKey(tickBox.TickBoxIdx))
                        {
                            this.m_mapTickBox.Add(tickBox.TickBoxIdx, tickBox);
                        }
                        // Registration by tick ID is checked on its own key, independent of the
                        // index check above.
                        if (!this.m_mapIDTickBox.ContainsKey(tickBox.GetTickID()))
                        {
                            this.m_mapIDTickBox.Add(tickBox.GetTickID(), tickBox);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                m_rwTickBoxLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// Returns nDP from the stored symbol info, or -1 before SetSymbolInfo has run. It takes
        /// the write lock, so its calls are serialized with GetSymbolType, SetSymbolInfo and any
        /// readers.
        /// </summary>
        public int GetDP()
        {
            int dp = -1;

            m_rwLock.EnterWriteLock();
            try
            {
                if (m_SymbolInfo != null)
                {
                    dp = m_SymbolInfo.Value.nDP;
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return dp;
        }

        /// <summary>
        /// Reads the type from m_SymbolInfo, not from the m_nSymbolType given to the constructor.
        /// The two values come from different sources, and this one is -1 until SetSymbolInfo has
        /// stored info.
        /// </summary>
        public int GetSymbolType()
        {
            int symbolType = -1;
            m_rwLock.EnterWriteLock();
            try
            {
                if( m_SymbolInfo != null)
                {
                    symbolType = m_SymbolInfo.Value.SymInfo.nSymbolType;
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return symbolType;
        }

        /// <summary>
        /// SymbolInfo_QuoteFields is a value type, as the nullable field requires, so assignment
        /// stores a copy of the struct and replaces any earlier value. symbol is only read; after
        /// this call HasSymbolInfo returns true.
        /// </summary>
        public void SetSymbolInfo(ref SymbolInfo_QuoteFields symbol)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                m_SymbolInfo = symbol;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The nullable struct is returned by value, so the caller gets a snapshot taken under the
        /// read lock and cannot change the stored info through it.
        /// </summary>
        public SymbolInfo_QuoteFields? GetSymbolInfo()
        {
            m_rwLock.EnterReadLock();
            try
            {
                return m_SymbolInfo;
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns true once SetSymbolInfo has run; nothing in this class sets the info back to
        /// null.
        /// </summary>
        public bool HasSymbolInfo()
        {
            bool hasSymbolInfo = false;
            m_rwLock.EnterReadLock();
            try
            {
                hasSymbolInfo = m_SymbolInfo != null ? true : false;
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return hasSymbolInfo;
        }

        /// <summary>
        /// Clears the caller's list, then adds the tick ID of each box in m_mapTickBox (the index
        /// map, not the ID map) in dictionary enumeration order. Returns false when no box is
        /// registered.
        /// </summary>
        public bool GetSymbolAllTickBoxID(ref List<int> list)
        {
            m_rwTickBoxLock.EnterReadLock();
            try
            {
                list.Clear();

                foreach (KeyValuePair<int, TickBox> item in m_mapTickBox)
                {
                    list.Add(item.Value.GetTickID());
                }
            }
            catch (System.Exception)
            {
            }
            m_rwTickBoxLock.ExitReadLock();

            return list.Count > 0 ? true : false;
        }

        /// <summary>
        /// Collects tick types in the same way GetSymbolAllTickBoxID collects tick IDs. Both walk
        /// the same dictionary, and entries are added only in the constructor, so position i in
        /// both lists refers to the same box.
        /// </summary>
        public bool GetSymbolAllTickBoxTickType(ref List<int> list)
        {
            m_rwTickBoxLock.EnterReadLock();
            try
            {
                list.Clear();

                foreach (KeyValuePair<int, TickBox> item in m_mapTickBox)
                {
                    list.Add(item.Value.GetTickType());
                }
            }
            catch (System.Exception)
            {
            }
            m_rwTickBoxLock.ExitReadLock();

            return list.Count > 0 ? true : false;
        }

        /// <summary>
        /// Looks the box up by tick ID in m_mapIDTickBox, not by box index, and returns null when
        /// no box was registered under that ID.
        /// </summary>
        public ITickBox GetSymbolTickBox(int nTickID)
        {
            ITickBox tickBox = null;
            m_rwTickBoxLock.EnterReadLock();
            try
            {
                if (this.m_mapIDTickBox.ContainsKey(nTickID))
                {
                    tickBox = this.m_mapIDTickBox[nTickID];
                }
            }
            catch (System.Exception)
            {
            }
            m_rwTickBoxLock.ExitReadLock();
            return tickBox;
        }

        /// <summary>
        /// Maps tick types 1 through 75 to TickBox_1 through TickBox_75. The definition's box index
        /// is stamped on the new box so the constructor can key m_mapTickBox by it; for example,
        /// type 7 with index 2 gives a TickBox_7 whose TickBoxIdx is 2.
        /// </summary>
        TickBox CreateTickBox(int nTickType, int nTickBoxIdx)
        {
            TickBox tickBox = null;
            switch (nTickType)
            {
                case 1:
                    tickBox = new TickBox_1();
                    break;
                case 2:
                    tickBox = new TickBox_2();
                    break;
                case 3:
                    tickBox = new TickBox_3();
                    break;
                case 4:
                    tickBox = new TickBox_4();
                    break;
                case 5:
                    tickBox = new TickBox_5();
                    break;
                case 6:
                    tickBox = new TickBox_6();
                    break;
                case 7:
                    tickBox = new TickBox_7();
                    break;
                case 8:
                    tickBox = new TickBox_8();
                    break;
                case 9:
                    tickBox = new TickBox_9();
                    break;
                case 10:
                    tickBox = new TickBox_10();
                    break;
                case 11:
                    tickBox = new TickBox_11();
                    break;
                case 12:
                    tickBox = new TickBox_12();
                    break;
                case 13:
                    tickBox = new TickBox_13();
                    break;
                case 14:
                    tickBox = new TickBox_14();
                    break;
                case 15:
                    tickBox = new TickBox_15();
                    break;
                case 16:
                    tickBox = new TickBox_16();
                    break;
                case 17:
                    tickBox = new TickBox_17();
                    break;
                case 18:
                    tickBox = new TickBox_18();
                    break;
                case 19:
                    tickBox = new TickBox_19();
                    break;
                case 20:
                    tickBox = new TickBox_20();
                    break;
                case 21:
                    tickBox = new TickBox_21();
                    break;
                case 22:
                    tickBox = new TickBox_22();
                    break;
                case 23:
                    tickBox = new TickBox_23();
                    break;
                case 24:
                    tickBox = new TickBox_24();
                    break;
                case 25:
                    tickBox = new TickBox_25();
                    break;
                case 26:
                    tickBox = new TickBox_26();
                    break;
                case 27:
                    tickBox = new TickBox_27();
                    break;
                case 28:
                    tickBox = new TickBox_28();
                    break;
                case 29:
                    tickBox = new TickBox_29();
                    break;
                case 30:
                    tickBox = new TickBox_30();
                    break;
                case 31:
                    tickBox = new TickBox_31();
                    break;
                case 32:
                    tickBox = new TickBox_32();
                    break;
                case 33:
                    tickBox = new TickBox_33();
                    break;
                case 34:
                    tickBox = new TickBox_34();
                    break;
                case 35:
                    tickBox = new TickBox_35();
                    break;
                case 36:
                    tickBox = new TickBox_36();
                    break;
                case 37:
                    tickBox = new TickBox_37();
                    break;
                case 38:
                    tickBox = new TickBox_38();
                    break;
                case 39:
                    tickBox = new TickBox_39();
                    break;
                case 40:
                    tickBox = new TickBox_40();
                    break;
                case 41:
                    tickBox = new TickBox_41();
                    break;
                case 42:
                    tickBox = new TickBox_42();
                    break;
                case 43:
                    tickBox = new TickBox_43();
                    break;
                case 44:
                    tickBox = new TickBox_44();
                    break;
                case 45:
                    tickBox = new TickBox_45();
                    break;
                case 46:
                    tickBox = new TickBox_46();
                    break;
                case 47:
                    tickBox = new TickBox_47();
                    break;
                case 48:
                    tickBox = new TickBox_48();
                    break;
                case 49:
                    tickBox = new TickBox_49();
                    break;
                case 50:
                    tickBox = new TickBox_50();
                    break;
                case 51:
                    tickBox = new TickBox_51();
                    break;
                case 52:
                    tickBox = new TickBox_52();
                    break;
                case 53:
                    tickBox = new TickBox_53();
                    break;
                case 54:
                    tickBox = new TickBox_54();
                    break;
                case 55:
                    tickBox = new TickBox_55();
                    break;
                case 56:
                    tickBox = new TickBox_56();
                    break;
                case 57:
                    tickBox = new TickBox_57();
                    break;
                case 58:
                    tickBox = new TickBox_58();
                    break;
                case 59:
                    tickBox = new TickBox_59();
                    break;
                case 60:
                    tickBox = new TickBox_60();
                    break;
                case 61:
                    tickBox = new TickBox_61();
                    break;
                case 62:
                    tickBox = new TickBox_62();
                    break;
                case 63:
                    tickBox = new TickBox_63();
                    break;
                case 64:
                    tickBox = new TickBox_64();
                    break;
                case 65:
                    tickBox = new TickBox_65();
                    break;
                case 66:
                    tickBox = new TickBox_66();
                    break;
                case 67:
                    tickBox = new TickBox_67();
                    break;
                case 68:
                    tickBox = new TickBox_68();
                    break;
                case 69:
                    tickBox = new TickBox_69();
                    break;
                case 70:
                    tickBox = new TickBox_70();
                    break;
                case 71:
                    tickBox = new TickBox_71();
                    break;
                case 72:
                    tickBox = new TickBox_72();
                    break;
                case 73:
                    tickBox = new TickBox_73();
                    break;
                case 74:
                    tickBox = new TickBox_74();
                    break;
                case 75:
                    tickBox = new TickBox_75();
                    break;
                // Any other type, such as 0, a negative value or 76 and above, leaves tickBox
                // null.
                default:
                    break;
            }
            // Only a created box gets an index; the null result goes back unchanged for the
            // constructor to skip.
            if (tickBox != null)
            {
                tickBox.TickBoxIdx = nTickBoxIdx;
            }
            return tickBox;
        }

        /// <summary>
        /// Handles pull responses by nFrameType. Refresh frames go through the delimited-segment
        /// parser ProcFrame. New-symbol tick-list frames carry either header data (extend type 0)
        /// or a bid/ask tick list (extend type 1). Other frame or extend types return false, and an
        /// exception is logged with the frame's symbol and also gives false.
        /// </summary>
        public bool ProcPullFrame(FrameData frameData)
        {
            bool bRet = false;
            try
            {
                switch ((DAQEngineCommMgr.RTPullDataType)frameData.nFrameType)
                {
                    case DAQEngineCommMgr.RTPullDataType.PullDataType_ProcRefresh:
                        {
                            bRet = ProcFrame(frameData);
                        }
                        break;
                    case DAQEngineCommMgr.RTPullDataType.PullDataType_ProcNewSymbolTickList:
                        {
                            // Parses from CurrentPos to the frame end with the recover argument
                            // set to true. A sunrise reported by the header clears every tick box
                            // before the sunrise callback runs. Any field changes are then sent as
                            // recovered quote updates.
                            if (frameData.nExtendFrameType == 0)//Header
                            {
                                Dictionary<RTField, object> mapQuoteUpdate = null;
                                List<RTField> listFieldUpdate = null;
                                bool bIsSunrise;
                                bRet = m_Header.ProcFrame(frameData.Frame, frameData.CurrentPos, frameData.FrameSize - frameData.CurrentPos, true, false, ref mapQuoteUpdate, ref listFieldUpdate, out bIsSunrise);
                                if (bIsSunrise)
                                {
                                    ClearTickBox();
                                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTSymbolSunrise(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate);
                                }
                                if (mapQuoteUpdate != null && mapQuoteUpdate.Count > 0)
                                {
                                    DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTQuoteUpdate(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate, true);
                                }
                            }
                            else if (frameData.nExtendFrameType == 1)//BidAsk
                            {
                                // Fixed bid/ask prefix, read with BitConverter. A 4-byte value is
                                // read and discarded, then a 19-byte symbol ID is read and
                                // discarded, then five 4-byte ints and a 2-byte index follow: 45
                                // bytes in all, with CurrentPos advanced past each field.
                                BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 4;
                                frameData.GetFrameSymbolID(frameData.CurrentPos, 19);
                                frameData.CurrentPos += 19;
                                // Records start FrameStructLength bytes after the end of the fixed
                                // prefix. For example, with CurrentPos at 145 after the prefix and
                                // FrameStructLength 8, the first record is read from 153.
                                var FrameStructLength = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 4;
                                var RecordSize = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 4;
                                var StartIndex = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 4;
                                var RecordCount = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 4;
                                var FrameIndex = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 4;
                                var BidAskIdx = BitConverter.ToInt16(frameData.Frame, frameData.CurrentPos);
                                frameData.CurrentPos += 2;
                                // Only BidAskIdx 0 is forwarded to a tick box. Any other index has
                                // its prefix consumed and nothing processed, and the method still
                                // returns true.
                                if (BidAskIdx == 0)
                                {
                                    // FrameSize lands in nLength and FrameIndex in nTickBoxIdx,
                                    // so the tick box is looked up by FrameIndex; RecordSize,
                                    // StartIndex and RecordCount follow in parameter order.
                                    ProcPullTickList(frameData.Frame, frameData.CurrentPos + FrameStructLength, frameData.FrameSize, FrameIndex, RecordSize, StartIndex, RecordCount);
                                }
                                bRet = true;
                            }
                        }
                        break;
                    default: break;
                }
            }
            catch (Exception e)
            {
                GlobalData.LogError("RTItem ProcPullFrame Fail, Symbol={0},({1}) ST={2} Error={3}", frameData.sID, frameData.nExchID, frameData.nSymbolType, e.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Handles server-pushed frames. When IsHeader is set, the rest of the frame goes to
        /// m_Header in the same way as the pull header path, with recover true. Otherwise a 12-byte
        /// prefix selects a tick box and a record range. Returns false only on an exception or a
        /// failed header parse; a missing tick box still gives true.
        /// </summary>
        public bool ProcServerQuoteOrTickList(FrameData frameData)
        {
            bool bRet = false;
            try
            {
                if (frameData.IsHeader)
                {
                    Dictionary<RTField, object> mapQuoteUpdate = null;
                    List<RTField> listFieldUpdate = null;
                    bool bIsSunrise;
                    bRet = m_Header.ProcFrame(frameData.Frame, frameData.CurrentPos, frameData.FrameSize - frameData.CurrentPos, true, false, ref mapQuoteUpdate, ref listFieldUpdate, out bIsSunrise);
                    if (bIsSunrise)
                    {
                        ClearTickBox();
                        DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTSymbolSunrise(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate);
                    }
                    if (mapQuoteUpdate != null && mapQuoteUpdate.Count > 0)
                    {
                        DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTQuoteUpdate(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate, true);
                    }
                }
                else
                {
                    // The first field is read as a 16-bit value, but the cursor moves past 4
                    // bytes. The value is then used as the tick box index.
                    var nFrameType = BitConverter.ToInt16(frameData.Frame, frameData.CurrentPos);
                    frameData.CurrentPos += 4;
                    var nStartIndex = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                    frameData.CurrentPos += 4;
                    var nRecordCount = BitConverter.ToInt32(frameData.Frame, frameData.CurrentPos);
                    frameData.CurrentPos += 4;
                    // nLength receives FrameSize as is, not FrameSize minus CurrentPos as in the
                    // header branch. In this branch the recover flag comes from the frame instead
                    // of being forced to true.
                    ProcServerQuoteOrTickList(frameData.Frame, frameData.CurrentPos, frameData.FrameSize, nFrameType, nStartIndex, nRecordCount, frameData.IsRecover);
                    bRet = true;
                }                
            }
            catch (Exception e)
            {
                GlobalData.LogError("RTItem ProcPullFrame Fail, Symbol={0},({1}) ST={2} Error={3}", frameData.sID, frameData.nExchID, frameData.nSymbolType, e.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Splits the bytes from CurrentPos up to FrameSize (an end index, not a length) at each
        /// 0x04 and hands each segment to ProcSegment. Example: bytes A B 04 C 04 D E F starting at
        /// 0 with FrameSize 8. The 0x04 at position 2 yields segment [0,2); the 0x04 at position 4
        /// closes a 1-byte segment, which is skipped; the tail [5,8) is processed after the loop.
        /// Returns false for an empty frame or an exception, otherwise true.
        /// </summary>
        public bool ProcFrame( FrameData frameData)
        {
			bool bRet= false;
			try
			{
				// FrameSize 0 means no data, and the method returns false without touching the
				// header or the boxes.
				if( frameData.FrameSize==0)
				{
					return bRet;
				}

				int segStartIdx = frameData.CurrentPos;
				int idx = frameData.CurrentPos;
				while (idx < frameData.FrameSize)
				{
					if (frameData.Frame[idx] == 0x04)
					{
						int seqLength = (idx - segStartIdx);
						// Segments shorter than two bytes, including the empty gap between two
						// adjacent 0x04 bytes, are dropped and the next segment starts after the
						// delimiter.
						if (seqLength < 2)
						{
							segStartIdx = idx + 1;
							idx++;
							continue;
						}
						ProcSegment(frameData.nFrameType, frameData.Frame, segStartIdx, seqLength, frameData.IsRecover);

						segStartIdx = idx + 1;
					}
					idx++;
				}
				// The last segment has no trailing 0x04, so it is flushed here. Unlike segments
				// inside the loop, it is processed even when it is only 1 byte long.
				if (segStartIdx < idx)
				{
					ProcSegment(frameData.nFrameType, frameData.Frame, segStartIdx, (idx-segStartIdx), frameData.IsRecover);
				}
				bRet = true;
			}
			catch (Exception e)
			{
                GlobalData.LogError("RTItem ProcFrame Fail, Symbol={0},({1}) ST={2} Error={3}", frameData.sID, frameData.nExchID, frameData.nSymbolType, e.Message);
            }
			return bRet;
        }

        /// <summary>
        /// Decodes one segment. RTGetType reads a type from its start and reports in typeLength how
        /// many bytes it used; one more byte after the type is skipped, and the rest is the
        /// payload. For example, idxStart 10, nLength 12 and typeLength 2 give a payload starting
        /// at 13 with length 9. Exceptions are logged and swallowed here, so later segments of the
        /// same frame still run.
        /// </summary>
        void ProcSegment(int nFrameType, byte[] bufFrame, int idxStart, int nLength, bool bIsRecover)
        {
			try
			{
				int typeLength = 0;
				int type = FrameData.RTGetType(bufFrame, idxStart, nLength, 5, ref typeLength);
				idxStart += typeLength;

				int dataStartIdx = idxStart + 1;
				int dataLength = nLength - typeLength - 1;

                Dictionary<RTField, object> mapQuoteUpdate = null;
                List<RTField> listFieldUpdate = null;

                switch ( type)
				{
					case 0:
                        {
                            bool bIsSunrise;
                            // The last bool passes whether the frame type is 1. A sunrise clears
                            // all tick boxes before the sunrise callback, and the resulting quote
                            // changes carry this segment's recover flag.
                            m_Header.ProcFrame(bufFrame, dataStartIdx, dataLength, bIsRecover, nFrameType == 1, ref mapQuoteUpdate, ref listFieldUpdate, out bIsSunrise);
                            if (bIsSunrise)
                            {
                                ClearTickBox();
                                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTSymbolSunrise(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate);
                            }
                            if (mapQuoteUpdate != null && mapQuoteUpdate.Count > 0)
                            {
                                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTQuoteUpdate(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate, bIsRecover);
                            }
                        }
						break;
					case 97:
                        {
                            // Types 97 and 99 go to different header methods, BT_ProcBidAskFrame
                            // and ProcBidAskFrame, but report changes the same way. Neither path
                            // can trigger a sunrise or clear tick boxes.
                            m_Header.BT_ProcBidAskFrame(bufFrame, dataStartIdx, dataLength, bIsRecover, ref mapQuoteUpdate, ref listFieldUpdate);
                            if (mapQuoteUpdate != null && mapQuoteUpdate.Count > 0)
                            {
                                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTQuoteUpdate(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate, bIsRecover);
                            }
                        }
						break;
					case 99:
                        {
                            m_Header.ProcBidAskFrame(bufFrame, dataStartIdx, dataLength, bIsRecover, ref mapQuoteUpdate, ref listFieldUpdate);
                            if (mapQuoteUpdate != null && mapQuoteUpdate.Count > 0)
                            {
                                DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTQuoteUpdate(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate, bIsRecover);
                            }
                        }
						break;
					default:
						// Type 0 never reaches this branch because case 0 handles it, so types 1
						// to 24 select a tick box here, with the type value used as the box index.
						// Any other type is ignored.
						if (0 <= type && type <= 24)
						{
							switch (nFrameType)
							{
								case 1:
									// Frame type 1 resets the header and every tick box through
									// Sunrise. It raises the sunrise callback only when the header
									// produced field updates.
									Sunrise(bufFrame, dataStartIdx, dataLength, bIsRecover, ref mapQuoteUpdate, ref listFieldUpdate);
                                    if (mapQuoteUpdate != null && mapQuoteUpdate.Count > 0)
                                    {
                                        DAQEngineCommMgr.instance.GetCallbackMgr().NotifyRTSymbolSunrise(m_sSymbolFullID, m_nSymbolType, mapQuoteUpdate);
                                    }
                                    break;
								case 2:
                                    ProcTick(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
									break;
								case 3:
                                    ProcRefresh(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 5:
                                case 6:
                                    ProcFixPage(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 4:
                                    // Frame type 4 always treats the tick list as recovered data,
                                    // whatever bIsRecover says; frame types 7 and 10 pass the
                                    // segment's own flag.
                                    ProcTickList(bufFrame, dataStartIdx, dataLength, type, true);
									break;
								case 7:
                                case 10:
                                    ProcTickList(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 8:
                                    ProcTickArray(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 9:
                                    // Frame type 9 calls ProcTick2, 19 calls ProcTick4 and 20
                                    // calls ProcTick3; the handler numbers do not follow the frame
                                    // type order.
                                    ProcTick2(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 19:
                                    ProcTick4(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 20:
                                    ProcTick3(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 21:
                                    ProcTickFrame21(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 24:
                                    ProcTickFrame24(bufFrame, dataStartIdx, dataLength, type, bIsRecover);
                                    break;
                                case 25:
                                    // Frame type 25 goes to the same handler as 24 with recover
                                    // forced to true. Frame types not listed here, such as 11 to
                                    // 18, 22 and 23, drop the segment.
                                    ProcTickFrame24(bufFrame, dataStartIdx, dataLength, type, true);
                                    break;
                            }
                        }
						break;
				}
			}
			catch( Exception e)
			{
                GlobalData.LogError("[Error] {0} {1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Returns false for every input and reads nothing from frameData.
        /// </summary>
        public bool ProcExtendFrame(FrameData frameData)
        {
            return false;
        }

        /// <summary>
        /// Resets the header, clears every tick box, then parses the payload as header data with
        /// the final bool set to true. The out flag is not used here; the caller decides whether to
        /// raise the sunrise callback from mapQuoteUpdate.
        /// </summary>
        void Sunrise(byte[] bufFrame, int idxStart, int nLength, bool bIsRecover, ref Dictionary<RTField, object> mapQuoteUpdate, ref List<RTField> listFieldUpdate)
        {
            m_Header.Sunrise();
            ClearTickBox();
            bool bHeaderUpdate;
            m_Header.ProcFrame(bufFrame, idxStart, nLength, bIsRecover, true, ref mapQuoteUpdate, ref listFieldUpdate, out bHeaderUpdate);
        }

        /// <summary>
        /// Calls Clear on each box in the index map. A box present only in m_mapIDTickBox, because
        /// its index repeated an earlier one, is not cleared.
        /// </summary>
        void ClearTickBox()
        {
            foreach (KeyValuePair<int, TickBox> item in this.m_mapTickBox)
            {
                TickBox tickBox = item.Value;
                tickBox.Clear();
            }
        }

        /// <summary>
        /// ProcTick and ProcRefresh both call TickBox.ProcTick and differ only in its last
        /// argument: false here, true for a refresh. As in every dispatcher below, an index with no
        /// registered box is ignored without logging.
        /// </summary>
        void ProcTick(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTick( bufFrame, idxStart, nLength, bIsRecover, false);
        }

        void ProcRefresh(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTick(bufFrame, idxStart, nLength, bIsRecover, true); 
        }

        /// <summary>
        /// Used for frame types 4, 7 and 10; the caller has already decided the recover flag.
        /// </summary>
        void ProcTickList(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTickList(bufFrame, idxStart, nLength, bIsRecover);
        }

        /// <summary>
        /// Serves frame types 5 and 6 alike.
        /// </summary>
        void ProcFixPage(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcFixPage(bufFrame, idxStart, nLength, bIsRecover);
        }

        /// <summary>
        /// Serves frame type 8.
        /// </summary>
        void ProcTickArray(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTickArray(bufFrame, idxStart, nLength, bIsRecover);
        }

        void ProcTick2(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTick2(bufFrame, idxStart, nLength, bIsRecover);
        }

        void ProcTick3(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTick3(bufFrame, idxStart, nLength, bIsRecover);
        }

        void ProcTick4(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTick4(bufFrame, idxStart, nLength, bIsRecover);
        }

        void ProcTickFrame21(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTickFrame21(bufFrame, idxStart, nLength, bIsRecover);
        }

        /// <summary>
        /// Serves frame types 24 and 25; type 25 arrives with recover forced to true.
        /// </summary>
        void ProcTickFrame24(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcTickFrame24(bufFrame, idxStart, nLength, bIsRecover);
        }

        /// <summary>
        /// Called from ProcPullFrame with FrameIndex as the box index, and passes that index on to
        /// the box together with the record size, start and count.
        /// </summary>
        void ProcPullTickList(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx, int nRecordSize,
            int nStartIdx, int nRecordCount)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcPullTickList(bufFrame, idxStart, nLength, nTickBoxIdx, nRecordSize, nStartIdx, nRecordCount);
        }

        /// <summary>
        /// Called with the leading value of a server frame as the box index, which is also
        /// forwarded to the box with the record range and recover flag.
        /// </summary>
        void ProcServerQuoteOrTickList(byte[] bufFrame, int idxStart, int nLength, int nTickBoxIdx,
            int nStartIdx, int nRecordCount, bool bIsRecover)
        {
            if (!this.m_mapTickBox.ContainsKey(nTickBoxIdx))
            {
                return;
            }
            TickBox tickBox = this.m_mapTickBox[nTickBoxIdx];
            tickBox.ProcServerQuoteOrTickList(bufFrame, idxStart, nLength, nTickBoxIdx, nStartIdx, nRecordCount, bIsRecover);
        }

        /// <summary>
        /// The header update and read methods below forward directly to m_Header and take neither
        /// of this class's locks.
        /// </summary>
        public bool UpdateHeaderIntValue(int nTickIdx, RTField field, int value, bool bIsRecover)
        {
            return m_Header.UpdateHeaderIntValue(nTickIdx, field, value, bIsRecover);
        }

        public bool UpdateHeaderDoubleValue(int nTickIdx, RTField field, double value, bool bIsRecover)
        {
            return m_Header.UpdateHeaderDoubleValue(nTickIdx, field, value, bIsRecover);
        }
        public bool UpdateHeaderStrValue(int nTickIdx, RTField field, String sValue, bool bIsRecover)
        {
            return m_Header.UpdateHeaderStrValue(nTickIdx, field, sValue, bIsRecover);
        }

        public bool GetSymbolHeaderValue(RTField field, out object value)
        {
            return m_Header.GetSymbolHeaderValue(field, out value);
        }

        public bool GetSymbolHeaderIntValue(RTField field, out int value)
        {
            return m_Header.GetSymbolHeaderIntValue(field, out value);
        }

        public bool GetSymbolHeaderDoubleValue(RTField field, out double value)
        {
            return m_Header.GetSymbolHeaderDoubleValue(field, out value);
        }

        public bool GetSymbolHeaderStrValue(RTField field, out String value)
        {
            return m_Header.GetSymbolHeaderStrValue(field, out value);
        }

        /// <summary>
        /// These overloads differ by the map's value type (object, String, int, double). Each fills
        /// the caller's map through the matching header method.
        /// </summary>
        public bool GetSymbolHeaderValue(ref Dictionary<RTField, object> mapField)
        {
            return m_Header.GetSymbolHeaderValue(ref mapField);
        }
        public bool GetSymbolHeaderValue(ref Dictionary<RTField, String> mapField)
        {
            return m_Header.GetSymbolHeaderMapStrValue(ref mapField);
        }

        public bool GetSymbolHeaderValue(ref Dictionary<RTField, int> mapField)
        {
            return m_Header.GetSymbolHeaderMapIntValue(ref mapField);
        }

        public bool GetSymbolHeaderValue(ref Dictionary<RTField, double> mapField)
        {
            return m_Header.GetSymbolHeaderMapDoubleValue(ref mapField);
        }
    }

    /// <summary>
    /// Base for ticks without a time sequence. IsTimeSeq is false, GetTickIdx always returns -1 and
    /// SetTickIdx discards its argument, so such ticks have no usable index.
    /// </summary>
    public class RTTickBase_NonTimebase : IRTTick
    {
        public String sID { get; set; }
        /// <summary>
        /// -1 until SetTickType is called.
        /// </summary>
        private int m_nTickType = -1;

        public int lVolume { get; set; }

        public RTTickBase_NonTimebase()
        {
        }

        public bool IsTimeSeq()
        {
            return false;
        }

        public int GetTickIdx()
        {
            return -1;
        }

        public void SetTickIdx(int nTickIdx)
        {
        }

        public int GetTickType()
        {
            return m_nTickType;
        }

        public void SetTickType(int nTickType)
        {
            m_nTickType = nTickType;
        }
    }

    /// <summary>
    /// Base for time-sequenced ticks. It keeps a tick time, an index that SetTickIdx stores and
    /// GetTickIdx returns, and the tick type, all three of which ToString prints.
    /// </summary>
    public class RTTickBase_Timebase : IRTTick
    {
        public int m_nTickTime { get; set; }
        public int m_nIdx { get; set; }

        /// <summary>
        /// Protected so the derived ToString overrides can print it.
        /// </summary>
        protected int m_nTickType = -1;

        public RTTickBase_Timebase()
        {
        }

        public bool IsTimeSeq()
        {
            return true;
        }

        public int GetTickIdx()
        {
            return m_nIdx;
        }

        public void SetTickIdx(int nTickIdx)
        {
            m_nIdx = nTickIdx;
        }

        public int GetTickType()
        {
            return m_nTickType;
        }

        public void SetTickType(int nTickType)
        {
            m_nTickType = nTickType;
        }

        public override String ToString()
        {
            return String.Format("TickType={0} Idx={1} TickTime={2}", m_nTickType, m_nIdx, m_nTickTime);
        }
    }

    /// <summary>
    /// First link of the chain P, then PV, then PVT, where each class adds one field (price,
    /// volume, total volume) and extends ToString with it. For example, a PVT with type 1, index 5,
    /// time 93000, price 100, volume 2 and total 50 prints "TickType=1 Idx=5 TickTime=93000
    /// Price=100 Vol=2 TotalVol=50".
    /// </summary>
    public class RTTick_P : RTTickBase_Timebase
    {
        public int lPrice { get; set; }

        public RTTick_P()
            : base()
        {
        }
        public override String ToString()
        {
            return String.Format("TickType={0} Idx={1} TickTime={2} Price={3}", m_nTickType, m_nIdx, m_nTickTime, lPrice);
        }
    }

    /// <summary>
    /// Adds volume on top of price.
    /// </summary>
    public class RTTick_PV : RTTick_P
    {
        public int lVolume { get; set; }

        public RTTick_PV()
            :base()
        {
        }
        public override String ToString()
        {
            return String.Format("TickType={0} Idx={1} TickTime={2} Price={3} Vol={4}", m_nTickType, m_nIdx, m_nTickTime, lPrice, lVolume);
        }
    }

    /// <summary>
    /// Adds total volume; RTTick_1, RTTick_2, RTTick_7 and RTTick_10 derive from here.
    /// </summary>
    public class RTTick_PVT : RTTick_PV
    {
        public int lTotalVolume { get; set; }
        
        public RTTick_PVT()
            : base()
        {
        }
        public override String ToString()
        {
            return String.Format("TickType={0} Idx={1} TickTime={2} Price={3} Vol={4} TotalVol={5}", m_nTickType, m_nIdx, m_nTickTime, lPrice, lVolume, lTotalVolume);
        }
    }

    /// <summary>
    /// Type=1
    /// </summary>
    public class RTTick_1 : RTTick_PVT
    {
        /// <summary>
        /// These extra members are properties, while the other numbered ticks use public fields.
        /// ToString is inherited from RTTick_PVT, so none of them are printed.
        /// </summary>
        public int lBid { get; set; }
        public int lAsk { get; set; }
        public char cInOut { get; set; }
        public int lRS { get; set; }
        public char cTickInfoFlag { get; set; }
        public int lMicroSecond { get; set; }

        public RTTick_1()
            : base()
        {
        }
    }

    /// <summary>
    /// Type=2
    /// </summary>
    public class RTTick_2 : RTTick_PVT
    {
        /// <summary>
        /// Public field; ToString is inherited from RTTick_PVT and does not show it.
        /// </summary>
        public char cComplete;

        public RTTick_2()
            : base()
        {
        }
    }

    /// <summary>
    /// Type=3
    /// </summary>
    public class RTTick_3 : RTTickBase_Timebase
    {
        /// <summary>
        /// Derives straight from the time base, so it has no price or volume, and its ToString
        /// prints only type, index and time.
        /// </summary>
        public int lTotalBidContract;

        public int lTotalBidSize;

        public int lTotalAskContract;

        public int lTotalAskSize;

        public int lTotalMakeContract;

        public int lTotalMakeSize;

        public int lTotalBidContract_UpDownLimit;

        public int lTotalBidSize_UpDownLimit;

        public int lTotalAskContract_UpDownLimit;

        public int lTotalAskSize_UpDownLimit;

        public RTTick_3()
        {
        }
    }

    /// <summary>
    /// Type=4
    /// </summary>
    public class RTTick_4 : RTTickBase_Timebase
    {
        /// <summary>
        /// Type 4 carries only these two short counts besides time and index.
        /// </summary>
        public short nOutNo;

        public short nInNo;

        public RTTick_4()
        {
        }
    }

    /// <summary>
    /// Type=5
    /// </summary>
    public class RTTick_5 : RTTickBase_Timebase
    {
        public short nUpLimitStk;

        public short nUpStk;

        public short nEqualStk;

        public short nDownStk;

        public short nDownLimitStk;

        public RTTick_5()
        {
        }
    }

    /// <summary>
    /// Type=6
    /// </summary>
    public class RTTick_6 : RTTickBase_Timebase
    {
        public int lUpLimitVolume;

        public int lUpVolume;

        public int lEqualVolume;

        public int lDownVolume;

        public int lDownLimitVolume;

        public RTTick_6()
        {
        }
    }

    /// <summary>
    /// Type=7
    /// </summary>
    public class RTTick_7 : RTTick_PVT
    {
        /// <summary>
        /// Adds bid, ask and more on the PVT chain; like RTTick_1, its ToString does not include
        /// these fields.
        /// </summary>
        public int lBid;

        public int lAsk;

        public int lBaseDif;

        public char cInOut;

        public int lDate;

        public int lMicroSecond;

        public RTTick_7()
            : base()
        {
        }
    }

    /// <summary>
    /// Type=8
    /// </summary>
    public class RTTick_8 : RTTick_P
    {
        /// <summary>
        /// Adds no fields: a price-only tick on the time base.
        /// </summary>
        public RTTick_8()
        {
        }
    }

    /// <summary>
    /// Type=9
    /// </summary>
    public class RTTick_9 : RTTickBase_Timebase
    {
        /// <summary>
        /// Four totals on the time base; unlike RTTick_3, it has no up/down-limit variants.
        /// </summary>
        public int lTotalBidContract;

        public int lTotalBidSize;

        public int lTotalAskContract;

        public int lTotalAskSize;

        public RTTick_9()
        {
        }
    }

    /// <summary>
    /// Type=10
    /// </summary>
    public class RTTick_10 : RTTick_PVT
    {
        /// <summary>
        /// Like RTTick_7, this extends the PVT chain; only the inherited fields appear in ToString.
        /// </summary>
        public int lBid;
        public int lAsk;
        public char cInOut;
        public int lOddVolume;
        public int lOddTotalVolume;

        public RTTick_10()
            : base()
        {
        }
    }

    /// <summary>
    /// Type=11
    /// </summary>
    public class RTTick_11 : RTTickBase_Timebase
    {
        public int lBid;

        public int lAsk;

        /// <summary>
        /// Declares its own volume fields because it derives from the time base rather than
        /// RTTick_PVT.
        /// </summary>
        public int lVolume;

        public int lTotalVolume;

        public string sContributor;

        public RTTick_11()
        {
        }
    }

    /// <summary>
    /// Type=12
    /// </summary>
    public class RTTick_12 : RTTickBase_Timebase
    {
        /// <summary>
        /// Two sizes on the time base, with no price.
        /// </summary>
        public int lFiveBidSize;

        public int lFiveAskSize;

        public RTTick_12()
        {
        }
    }

    /// <summary>
    /// Type=13
    /// </summary>
    public class RTTick_13 : RTTickBase_NonTimebase
    {
        /// <summary>
        /// Based on the non-time base, so it has no tick time and its index is always -1; sID and
        /// lVolume come from that base.
        /// </summary>
        public char cBidAskType;

        public int lPrice;

        public RTTick_13()
            : base()
        {
        }
    }

    /// <summary>
    /// Type=14
    /// </summary>
    public class RTTick_14 : RTTickBase_Timebase
    {
        /// <summary>
        /// Two sizes on the time base; ToString shows only type, index and time.
        /// </summary>
        public int lInSize;

        public int lOutSize;

        public RTTick_14()
        {
        }
    }
}

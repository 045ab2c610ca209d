/*
 * Provides a process-wide pool of reusable FrameData packet buffers and static helpers that
 * classify frame type codes and pull delimited fields out of a byte buffer. PopFrameData takes an
 * object from the queue, or allocates one when the queue is empty, makes sure its array is large
 * enough, resets FrameSize and adds one reference. Each holder later calls PushFrameData. The
 * object goes back into the queue only when the interlocked reference count reaches zero, after
 * Clear has reset its parsed header fields. The parsing helpers scan up to nLength bytes from
 * idxStart and report through ref idx where scanning stopped, relative to idxStart, so callers can
 * advance their position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DAQEngineComm
{
    /// <summary>
    /// 記憶體資源池-緩供網路封包使用
    /// </summary>
    public class FrameResourceMgr
    {
        /// <summary>
        /// Created during type initialization; the constructor is private, so this instance and its
        /// preallocated objects are the only pool.
        /// </summary>
        public static FrameResourceMgr instance = new FrameResourceMgr();

        private int _MaxCountInQueue =5000;
        private int _DefaultPoolCount = 500;

        private ConcurrentQueue<FrameData> m_FrameDataQueue = new ConcurrentQueue<FrameData>();

        private FrameResourceMgr()
        {
            // The 500 prefilled objects start with a null Frame; their arrays are allocated on
            // first use in PopFrameData at whatever size the caller requests.
            for (int i = 0; i < _DefaultPoolCount; i++)
            {
                var data = new FrameData();
                m_FrameDataQueue.Enqueue(data);
            }
        }

        public FrameData PopFrameData(int nframeSize)
        {
            FrameData data = null;
            try
            {
                if(!m_FrameDataQueue.TryDequeue(out data))
                {
                    data = new FrameData();
                }
                // Arrays only grow and never shrink. For example, a pooled 4096-byte Frame serves
                // a request for 1024 as it is, while a request for 8192 replaces it with a new
                // 8192-byte array. Old bytes are not zeroed, and FrameSize = 0 marks the buffer as
                // empty.
                if (data.Frame == null)
                {
                    data.Frame = new byte[nframeSize];
                }
                else if (data.Frame.Length < nframeSize)
                {
                    data.Frame = new byte[nframeSize];
                }
                data.FrameSize = 0;
                // A pooled object sits at count 0, so after this call it holds 1. Any extra holder
                // must call AddRef itself, so that each PushFrameData has a matching reference.
                data.AddRef();
            }
            catch (System.Exception ex)
            {
                GlobalData.LogException( ex);
            }

            return data;
        }

        public void PushFrameData(FrameData data)
        {
            try
            {
                // Earlier pushes only decrement the count. Only the push that brings it to zero
                // recycles the object, keeping its Frame array for reuse.
                if (data.UnRef())
                {
                    data.Clear();
                    m_FrameDataQueue.Enqueue(data);
                }
            }
            catch (System.Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }
    }

    /// <summary>
    /// 網路封包串流
    /// </summary>
    public class FrameData
    {
        public byte[] Frame; //原始FRame
        public int FrameSize;//有效Frame長度
        public int CurrentPos;
        public bool IsRecover; //是否清機
        public bool IsLocalServerData;  //是否本地Local Server資訊
        public bool IsHeader; //是否心別包

        public int nFrameType = -1;
        public int nExchID = -1;
        public int nSymbolType = -1;
        public int nExtendFrameType = -1;
        public int nFunctionCode = -1;
        public string sID = "";
        
        //需要支援多執行緒Push and Pop因此Reference Counting需要Thread Safe
        private long m_nRefCount = 0;  

        
        /// <summary>
        /// Resets the parse state and header fields to their initial values but keeps the Frame
        /// array and the reference count.
        /// </summary>
        public void Clear()
        {
            this.FrameSize = 0;
            this.CurrentPos = 0;
            this.nFrameType = -1;
            this.nExchID = -1;
            this.nSymbolType = -1;
            this.nExtendFrameType = -1;
            this.nFunctionCode = -1;
            this.sID = "";
            this.IsRecover = false;
            this.IsLocalServerData = false;
            this.IsHeader = false;
        }
        //增加Reference Count
        public void AddRef()
        {
            System.Threading.Interlocked.Increment(ref m_nRefCount);
        }

        //減少Reference Count, Release 當Reference Count歸 0
        public bool UnRef()
        {
            // True exactly on the transition to zero; a further UnRef gives -1 and returns false.
            return System.Threading.Interlocked.Decrement(ref m_nRefCount) == 0;
        }
        //取得Reference Count
        public long GetRefCount()
        {
            return System.Threading.Interlocked.Read(ref m_nRefCount);
        }


        /// <summary>
        ///  Frame ID 前側12碼（長度不足12碼補空白）
        /// </summary>
        /// <param name="nStartIdx"></param>
        /// <param name="nMaxSize"></param>
        /// <returns></returns>
        public string GetFrameSymbolID(int nStartIdx , int nMaxSize)
        {
            // Reads ASCII text from a window of nMaxSize bytes at nStartIdx and stops before the
            // first byte outside 30..125. For example, with nStartIdx 2, nMaxSize 12 and a byte
            // below 30 at index 6, idx becomes 5 and bytes 2..5 are decoded. A null Frame, or a
            // window that reaches or passes the end of the array, gives an empty string.
            string ret = "";
            try
            {
                if (this.Frame == null) return ret;
                if (nStartIdx + nMaxSize >= this.Frame.Length)    return ret;
                // By default the ID ends at the last byte of the window.
                int idx = nStartIdx + nMaxSize - 1;
                for (int i = nStartIdx; i < nStartIdx+nMaxSize; i++)
                {
                    // 遇到ASCII 30-125以外的字元即為ID結束
                    if ((Frame[i]) < 30 || (Frame[i]) > 125)
                    {
                     
                        //ID idx 要後推一個
                        idx = i-1;
                        break;
                    }
                }
                // If no byte ends the ID, all nMaxSize characters are returned. A terminator at
                // nStartIdx gives length zero and an empty string.
                ret = System.Text.Encoding.ASCII.GetString(Frame, nStartIdx, idx - nStartIdx + 1);
            }
            catch (System.Exception ex)
            {
                // 解析錯誤 skip
            }
            return ret;
        }

        /// <summary>
        /// SunRise 日出包
        /// A
        /// </summary>
        public static bool IsSymbolSunrise(int nType)
        {
            return (nType == 1);
        }

        /// <summary>
        /// 是商品內容
        /// N S 傳統封包
        /// 20 <=  n <= 21  Ascii碼 版本
        /// OP O0 O1 O2   OP,OPTION_FLOORPRICING = 24,OPTION_DAILY_RANGE = 25
        /// </summary>
        public static bool IsSymbol(int nType)
        {
            // Range tests depend on the numeric order of the FrameType members. AscTWFPrice closes
            // the second range, so it counts as a symbol frame here and also as a sequential frame
            // in IsSequential.
            return ((nType >= (int)FrameType.Normal) && (nType <= (int)FrameType.WarrantPRCRatio))
                || ((nType >= (int)FrameType.AsciiNormal) && (nType <= (int)FrameType.AscTWFPrice))
                || (nType == (int)FrameType.OPTION_FLOORPRICING)
                || (nType == (int)FrameType.OPTION_DAILY_RANGE)
                || (nType == (int)FrameType.COMMON_DEFINE);
        }

        /// <summary>
        /// 擴充
        /// NO NP
        /// </summary>
        public static bool IsExtendFrame(int nType)
        {
            return (nType == (int)FrameType.OrganMarket) || (nType == (int)FrameType.SuspendCode) ;
        }

        /// <summary>
        /// 校時封包
        /// TC
        /// </summary>
        public static bool IsTimeFix(int nType)
        {
            return (nType == (int)FrameType.TimeFixFrame) ;
        }

        /// <summary>
        /// 是新聞
        /// News1 ~ News5
        /// N1 ~ N5
        /// </summary>
        public static bool IsNews(int nType)
        {
            return nType >= (int)FrameType.News1 && nType <= (int)FrameType.News5;
        }

        public static bool IsMSG(int nType)
        {
            return (nType == ((int)FrameType.MultiLanguageMSG)) ||
                (nType == ((int)FrameType.Broadcast)) ;
        }

        public static bool IsControl(int nType)
        {
            // MultiLanguageMSG ends the first range and Broadcast is listed separately, so every
            // type IsMSG accepts is also a control type.
            return (nType >= ((int)FrameType.ControlBegin) &&
                nType <= ((int)FrameType.MultiLanguageMSG)) ||
                (nType >= (int)FrameType.ObservationHour &&
                nType <= (int)FrameType.TStatusTable) ||
                nType == (int)FrameType.Broadcast;
        }

        public static bool IsSequential(int nType)
        {
            return (nType == (int)FrameType.Sequential) 
                || (nType == (int)FrameType.SequentialUp) 
                || (nType == (int)FrameType.SequentialDown)
                || (nType == (int)FrameType.AscTWFPrice);
        }



        /// <summary>
        /// 是心跳
        /// NU
        /// </summary>
        public static bool IsUserData(int nType)
        {
            return (nType == ((int)FrameType.Heartbreak));
        }

        public static bool IsXsSensor(int nType)
        {
            return (nType == ((int)FrameType.XsSensor));
        }

        /// <summary>
        /// 轉換字串到日期
        /// </summary>
        public static int GetDate(string value)
        {
            // An 8-character string is parsed straight to an int and throws if it is not numeric.
            // An empty string or "0" yields the sentinel 19700101, and any other length throws.
            if (value.Length == 8)
            {
                return Int32.Parse(value);

            }
            else
            {
                if (string.IsNullOrEmpty(value) || value=="0")
                {
                    // 給一個特別日期
                    return 19700101;
                }
                else
                {
                    throw new System.Exception("Date Format Error");
                }
            }
        }

        /// <summary>
        /// 轉換字串到時間
        /// </summary>
        public static int GetTime(string value)
        {
            int result = 0;
            // Non-numeric input gives 0 instead of an exception.
            if (!Int32.TryParse(value, out result))
            {
                result = 0;
            }
            return result;
        }


        public static int GetTimeV2(string value, int nBase)
        {
            int t = 0;
            Int32.TryParse(value, out t);
            // value is a seconds offset added to nBase. A sum above 86400 resets to 0, while
            // exactly 86400 passes through and formats as 240000. For example, value "3600" with
            // nBase 32400 gives 36000 s and the result 100000 (HHMMSS). Unparseable text counts as
            // 0, so the result is nBase alone.
            if (t + nBase > 24 * 3600)
            {
                //這裡要考慮隔夜有開盤的商品
                t = 0;
            }
            else
            {
                t += nBase;
            }
            return ((t / 3600) * 10000 + ((t / 60) % 60) * 100 + (t % 60));
        }

        public static int GetTimeV4(string value)
        {
            // Same HHMMSS packing as GetTimeV2 with no base, and Parse throws on non-numeric text.
            // For example, 3725 s gives 10205, that is 01:02:05.
            int t = Int32.Parse(value);
            return ((t / 3600) * 10000 + ((t / 60) % 60) * 100 + (t % 60));
        }
        public static int GetTimeV4(int nValue)
        {
            int t = nValue;
            return ((t / 3600) * 10000 + ((t / 60) % 60) * 100 + (t % 60));
        }

        public static int RTGetType(byte[] bufFrame, int idxStart, int nLength, Byte cSplit, ref int idx)
        {
            // idx stops at the first cSplit or at nLength. The text before it is trimmed and
            // parsed, and empty or non-integer text returns -1. Unlike the TryGet helpers, idx is
            // not pulled back when no separator is found.
            idx = 0;

            while (idx < nLength)
            {
                if (bufFrame[idxStart + idx] == cSplit) break;
                idx++;
            }
            int nResult = 0;
            if (!Int32.TryParse(System.Text.Encoding.Default.GetString(bufFrame, idxStart, idx).Trim(), out nResult))
            {
                nResult = -1;
            }
          
            return nResult;
        }


        /// <summary>
        /// 整數陣列
        /// </summary>
        public static List<int> TryGetIntArray(byte[] bufFrame, int idxStart, int nLength, Byte cSplit, Byte cEndSplit, ref int idx)
        {
            // Splits on cSplit and stops at the first cEndSplit, mapping each trimmed field that
            // fails to parse to 0. For example, "1,2;" with ',' and ';' gives [1,2] with idx 3,
            // and "1,,x" with no end byte gives [1,0,0] with idx 3. A trailing empty field is
            // dropped here: "1," gives [1].
            List<int> intlist = new List<int>();
            idx = 0;

            int j = 0;
            int startColIndex = idxStart;
            int tmpColLengh = 0;
            int val = 0;
            while (idx < nLength)
            {
                j = idxStart + idx;
                if (bufFrame[j] == cSplit)
                {
                    if (!Int32.TryParse(System.Text.Encoding.Default.GetString(bufFrame, startColIndex, tmpColLengh).Trim(), out val))
                    {
                        val = 0;
                    }
                    intlist.Add(val);
                    startColIndex = j + 1;
                    tmpColLengh = 0;
                }
                else if (bufFrame[j] == cEndSplit)
                {
                    if (!Int32.TryParse(System.Text.Encoding.Default.GetString(bufFrame, startColIndex, tmpColLengh).Trim(), out val))
                    {
                        val = 0;
                    }
                    intlist.Add(val);
                    startColIndex = j + 1;
                    tmpColLengh = -1;
                    break;
                }
                else
                {
                    tmpColLengh++;
                }
                idx++;
            }
            // Reached only when no end byte stopped the loop. idx is pulled back to the last byte
            // scanned, nLength-1, to match the break case where it points at a byte inside the
            // range.
            if(idx == nLength)
            {
                // 全部都沒有切到
                idx--;
                if (tmpColLengh > 0)
                {
                    if (!Int32.TryParse(System.Text.Encoding.Default.GetString(bufFrame, startColIndex, tmpColLengh).Trim(), out val))
                    {
                        val = 0;
                    }
                    intlist.Add(val);
                }
            }
            
            
            return intlist;
        }

        /// <summary>
        /// 將連續的位元組 切分解碼
        /// </summary>
        public static List<string> TryGetStrArray(byte[] bufFrame, int idxStart, int nLength, Byte cSplit, Byte cEndSplit, ref int idx)
        {
            // Same splitting as TryGetIntArray, but fields stay as trimmed strings decoded with
            // Encoding.Default, whose code page depends on the runtime and system.
            List<string> strlist = new List<string>();
            idx = 0;

            int j = 0;
            int startColIndex = idxStart;
            int numCol = 0;
            string val = "";
            while (idx < nLength)
            {
                j = idxStart + idx;
                if (bufFrame[j] == cSplit)
                {
                    val = System.Text.Encoding.Default.GetString(bufFrame, startColIndex, numCol).Trim();
                    strlist.Add(val);
                    startColIndex = j + 1;
                    numCol = 0;
                }
                else if (bufFrame[j] == cEndSplit)
                {
                    val = System.Text.Encoding.Default.GetString(bufFrame, startColIndex, numCol).Trim();
                    strlist.Add(val);
                    startColIndex = j + 1;
                    numCol = -1;
                    break;
                }
                else
                {
                    numCol++;
                }
                idx++;
            }

            if (idx == nLength)
            {
                // 全部都沒有切到
                idx--;
                // Unlike the int version, an empty trailing field is kept: "a," with no end byte
                // gives ["a",""].
                if (numCol >= 0 )
                {
                    val = System.Text.Encoding.Default.GetString(bufFrame, startColIndex, numCol).Trim();
                    strlist.Add(val);
                }
            }


            return strlist;
        }

        /// <summary>
        /// 將連續的位元組 切分解碼2
        /// </summary>
        public static List<string> TryGetStrArray(System.Text.Encoding encode, byte[] bufFrame, int idxStart, int nLength, Byte cSplit, Byte cEndSplit, ref int idx)
        {
            List<string> strlist = new List<string>();
            idx = 0;

            int j = 0;
            int startColIndex = idxStart;
            int numCol = 0;
            string val = "";
            while (idx < nLength)
            {
                j = idxStart + idx;
                if (bufFrame[j] == cSplit)
                {
                    val = encode.GetString(bufFrame, startColIndex, numCol).Trim();
                    strlist.Add(val);
                    startColIndex = j + 1;
                    numCol = 0;
                }
                else if (bufFrame[j] == cEndSplit)
                {
                    val = encode.GetString(bufFrame, startColIndex, numCol).Trim();
                    strlist.Add(val);
                    startColIndex = j + 1;
                    numCol = -1;
                    break;
                }
                else
                {
                    numCol++;
                }
                idx++;
            }

            if (idx == nLength)
            {
                // 全部都沒有切到
                idx--;
                if (numCol >= 0)
                {
                    val = encode.GetString(bufFrame, startColIndex, numCol).Trim();
                    strlist.Add(val);
                }
            }


            return strlist;
        }



        /// <summary>
        /// Always returns true. idx is the separator offset, or nLength-1 when none is found, which
        /// is -1 for an empty range.
        /// </summary>
        public static bool TryGetString(byte[] bufFrame, int idxStart, int nLength, Byte cSplit, ref int idx, out string sResult)
        {
            idx = 0;
            while (idx < nLength)
            {
                if (bufFrame[idxStart + idx] == cSplit) break;
                idx++;
            }
            sResult = System.Text.Encoding.Default.GetString(bufFrame, idxStart, idx).Trim();
            if (idx == nLength)
            {
                idx--;
            }
            return true;
        }

        public static bool TryGetInt(byte[] bufFrame, int idxStart, int nLength, Byte cSplit, ref int idx, out int nResult)
        {
            string sResult;
            TryGetString(bufFrame, idxStart, nLength, cSplit, ref idx, out sResult);

            // idx has already advanced even when parsing fails, so callers can skip a bad field;
            // the result is then 0 and the return value false.
            if (!Int32.TryParse(sResult, out nResult))
            {
                nResult = 0;
                return false;
            }
            return true;
        }

        public static bool TryGetDouble(byte[] bufFrame, int idxStart, int nLength, Byte cSplit, ref int idx, out double dResult)
        {
            string sResult;
            TryGetString(bufFrame, idxStart, nLength, cSplit, ref idx, out sResult);

            // double.TryParse uses the current culture, so the decimal separator the text must use
            // follows the thread's culture settings.
            if (!double.TryParse(sResult, out dResult))
            {
                dResult = 0.0f;
                return false;
            }
            return true;
        }


        public static int TryGetBlockCount(byte[] bufFrame, int idxStart, int nLength, Byte cSplit)
        {
            int nCount = 0;
            for (int c = 0; c < nLength; c++)
            {
                if (bufFrame[idxStart + c] == cSplit)
                {
                    nCount++;
                }
            }

            // Counts separators plus one. For example, "a|b|c" gives 3, and a range with no
            // separator, even an empty one, gives 1.
            return nCount + 1;
        }



    }
}

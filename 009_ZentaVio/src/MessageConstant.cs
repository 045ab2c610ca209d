/*
 * Packs binary messages into length-prefixed frames with a one-byte additive checksum, and builds
 * and parses text reports whose fields are split by the control bytes 0x05, 0x06 and 0x07. It also
 * holds pooled buffer streams that go back to their pool only after an expected number of
 * check-ins. Sockets handed over as base64 protocol information are rebuilt, wrapped in peers and
 * added to a channel container. An HttpListener-based acceptor either answers short control
 * requests that carry a serial, or keeps the connection open as a chunked response that streams
 * events as raw frames or as JSONP script blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using System.Net.Sockets;

namespace ZentaVio
{
namespace MessageBasic
{
    /// <summary>
    /// Static helpers and field sizes for the binary frame built by PackageMessageIntoFrame: a
    /// 4-byte frame length, a 2-byte data length, a 1-byte checksum, then the message bytes.
    /// </summary>
    public class MessageConstant
    {
        public static Encoding ENCODING = DJConstant.ENCODING;
        /// <summary>
        /// Both values are kept as 10 * 1000 and 120 * 1000; nothing in this class reads them.
        /// </summary>
        public static int MESSAGE_ALIVE_TIME = 10 * 1000;
        public static int MESSAGE_ALIVE_TIMEOUT = 120 * 1000;

        /// <summary>
        /// The frame layout sizes; PackageMessageIntoFrame writes at the literal indices 0-3, 4-5,
        /// 6 and 7, so changing a size here does not move those positions.
        /// </summary>
        public static int FRAMELENINDEX = 0;
        public static int FRAMELENSIZE = 4;
        public static int DATALENSIZE = 2;

        public static int CODELENSIZE = 2;

        public static int CHECKSUMSIZE = 1;
        /// <summary>
        /// Sums the whole buffer; the buffer is read for its Length before the null check in the
        /// overload below runs.
        /// </summary>
        public static byte GetCheckSum(byte[] buffer)
        {
            return GetCheckSum(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Adds bytes startIdx through startIdx+len-1 into a byte that wraps modulo 256, so 0xFF +
        /// 0x02 gives 0x01. A null or empty buffer gives 0x00, and a range past the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte GetCheckSum(byte[] buffer, int startIdx, int len)
        {
            byte chkSum = 0x00;
            if (buffer == null || buffer.Length == 0)
            {
                return chkSum;
            }

            for (int i = startIdx; i < startIdx + len; ++i)
            {
                chkSum += buffer[i];
            }

            return chkSum;
        }

        /// <summary>
        /// Joins the two parts with an underscore, so ("7", "A") gives "7_A".
        /// </summary>
        public static string GetRefWatchListKey(string msgID, string msgKey)
        {
            return string.Format("{0}_{1}", msgID, msgKey);
        }

        /// <summary>
        /// Builds a frame of 7 + n bytes for an n-byte message. For a 10-byte message the frame is
        /// 17 bytes, bytes 0-3 hold 13 (everything after the length field), bytes 4-5 hold 11
        /// (message plus checksum), byte 6 holds the checksum and bytes 7-16 hold the message.
        /// </summary>
        public static byte[] PackageMessageIntoFrame(byte[] messageBytes)
        {
            byte[] frameBytes = new byte[FRAMELENSIZE + DATALENSIZE + CHECKSUMSIZE + messageBytes.Length];

            byte[] byteHeadLen, byteDataLen;
            // Convert.ToInt16 throws OverflowException once the message plus checksum passes 32767
            // bytes, which caps the message at 32766 bytes.
            short shDataLen = Convert.ToInt16(messageBytes.Length + CHECKSUMSIZE);
            // BitConverter writes in the machine's byte order, unlike the GetNetWorkByteFromHost
            // helpers, so the reader must use the same order.
            byteHeadLen = BitConverter.GetBytes(frameBytes.Length - FRAMELENSIZE);
            byteDataLen = BitConverter.GetBytes(shDataLen);

            InsertByteHelper(0, 3, byteHeadLen, ref frameBytes);
            InsertByteHelper(4, 5, byteDataLen, ref frameBytes);
            // The checksum covers only the message bytes, not the two length fields.
            frameBytes[6] = GetCheckSum(messageBytes);
            InsertByteHelper(7, frameBytes.Length - 1, messageBytes, ref frameBytes);
            return frameBytes;
        }

        /// <summary>
        /// Copies endIndex - startIndex + 1 bytes from the start of source into target from
        /// startIndex on, so (4, 5) copies two bytes into target[4] and target[5].
        /// </summary>
        public static void InsertByteHelper(int startIndex, int endIndex, byte[] source, ref byte[] target)
        {
            int sIndex = endIndex - startIndex + 1;
            // Each byte is copied inside its own try, so an index out of range is logged with the
            // four sizes and the loop goes on with the next byte instead of throwing.
            for (int i = 0; i < sIndex; i++)
            {
                try
                {
                    target[startIndex + i] = source[i];
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("startIndex='{0}' ", startIndex.ToString());
                    sb.AppendFormat("endIndex='{0}' ", endIndex.ToString());
                    sb.AppendFormat("sourceLength='{0}' ", source.Length.ToString());
                    sb.AppendFormat("targetLength='{0}' ", target.Length.ToString());
                    FenroDex.LogException(sb.ToString(), ex);
                }
            }
        }

        /// <summary>
        /// HostToNetworkOrder turns the value big-endian before GetBytes, so 1 comes out as 00 00
        /// 00 01 on any host.
        /// </summary>
        public static byte[] GetNetWorkByteFromHostInt32(Int32 data)
        {
            byte[] intByte = new byte[4];
            data = System.Net.IPAddress.HostToNetworkOrder(data);
            intByte = BitConverter.GetBytes(data);
            return intByte;
        }

        /// <summary>
        /// Same as the Int32 form, with two bytes: 0x0102 comes out as 01 02.
        /// </summary>
        public static byte[] GetNetWorkByteFromHostInt16(Int16 data)
        {
            byte[] intByte = new byte[2];
            data = System.Net.IPAddress.HostToNetworkOrder(data);
            intByte = BitConverter.GetBytes(data);
            return intByte;
        }

        /// <summary>
        /// Adds number2 to Sum unless the result would pass int.MaxValue; in that case the result
        /// restarts at number2 alone. For example, SumAdd(int.MaxValue - 1, 5) returns 5.
        /// </summary>
        public static int SumAdd(int Sum, int number2)
        {
            int iSum = Sum;
            if ((number2) > ((int.MaxValue - (Sum))))
            {
                iSum = number2;
            }
            else
            {
                iSum = Sum + number2;
            }

            return iSum;
        }
    }

    /// <summary>
    /// Parses a text frame in the form head 0x05 data, where each part is a list of items split by
    /// 0x07 and each item is index 0x06 value. The two parts go into the Head and Data tables, with
    /// string keys and values.
    /// </summary>
    public class SDFrame
    {
        /// <summary>
        /// The head end, index and item separators also used by DJReportSDData; they are public
        /// static fields, so a change here affects every later parse.
        /// </summary>
        public static byte szHeadSeparated = 0x05;
        public static byte szIndexSeparated = 0x06;
        public static byte szDataSeparated = 0x07;
        private Hashtable _head = null;
        public Hashtable Head
        {
            get
            {
                return _head;
            }
        }

        private Hashtable _data = null;
        public Hashtable Data
        {
            get
            {
                return _data;
            }
        }

        private string _orgFrame = null;
        public string OrgFrame
        {
            get
            {
                return _orgFrame;
            }
        }

        /// <summary>
        /// Returns the table for section kind (0 is head, 1 is data), or null when kind is neither,
        /// when the frame has no 0x05, when the chosen section has fewer than two items, or when no
        /// item splits into exactly two parts.
        /// </summary>
        private Hashtable ProcSDFrame(string frame, int kind)
        {
            Hashtable htSDData = null;

            // Each separator is a single byte below 0x80, so decoding it through this encoding
            // yields one char, which the Split calls below use.
            Encoding encoding = Encoding.GetEncoding("big5");

            if (kind != 0 && kind != 1)
            {
                return htSDData;
            }

            byte[] tempByte = new byte[1];
            tempByte[0] = szHeadSeparated;
            string szHeadSeparatedValue = encoding.GetString(tempByte);
            char[] szHeadSeparatedValueToChar = encoding.GetChars(tempByte);

            tempByte[0] = szDataSeparated;
            string szDataSeparatedValue = encoding.GetString(tempByte);
            char[] szDataSeparatedValueToChar = encoding.GetChars(tempByte);

            tempByte[0] = szIndexSeparated;
            string szIndexSeparatedValue = encoding.GetString(tempByte);
            char[] szIndexSeparatedValueToChar = encoding.GetChars(tempByte);

            //分割almessage.
            string[] arrFrame = frame.Split(szHeadSeparatedValueToChar);
            // Only the count of at least two sections is checked, so any text after a second 0x05
            // is ignored.
            if (arrFrame.Length < 2)
            {
                return htSDData;
            }

            // For frame "1\x06A\x072\x06B\x053\x06C\x074\x06D", kind 0 takes "1\x06A\x072\x06B"
            // and kind 1 takes "3\x06C\x074\x06D".
            string strHead = arrFrame[kind];

            string[] arrClassify = strHead.Split(szDataSeparatedValueToChar);

            // A section with a single item and no 0x07 gives null, not a one-entry table.
            if (arrClassify.Length < 2)
            {
                return htSDData;
            }

            for (int intIndex = 0; intIndex < arrClassify.Length; intIndex++)
            {
                string[] arrClassifyDetail = arrClassify[intIndex].Split(szIndexSeparatedValueToChar);
                // Items with no 0x06 or with more than one 0x06 are dropped quietly; the table is
                // created only when the first valid item is found.
                if (arrClassifyDetail.Length == 2)
                {
                    if (htSDData == null)
                    {
                        htSDData = new Hashtable();
                    }
                    // A repeated index overwrites the earlier value, so the last one wins.
                    htSDData[arrClassifyDetail[0]] = arrClassifyDetail[1];
                }

            }

            return htSDData;
        }

        /// <summary>
        /// Stores the raw frame even when it is empty, then fills Head and Data. It returns true
        /// only when both tables are non-null and Head has entries.
        /// </summary>
        public bool ParseFrame(string frame)
        {
            bool logic = false;
            _orgFrame = frame;
            if (string.IsNullOrEmpty(frame))
            {
                return logic;
            }

            _head = ProcSDFrame(frame, 0);
            _data = ProcSDFrame(frame, 1);
            if(_head != null && _data != null && _head.Count > 0)
            {
                logic = true;
            }
            return logic;
        }
    }

    /// <summary>
    /// Integer keys for report head fields, used with AddHeadItem; the values give their order in
    /// the built report.
    /// </summary>
    public class DJReportHeadIndex
    {
        public static readonly int DATATYPE = 1;
        public static readonly int MSGSENDDATE = 2;        
        public static readonly int MSGID = 3;        
        public static readonly int MSGKEY = 4;        
        public static readonly int GROUP = 5;
        public static readonly int DATALENGTH = 6;
        public static readonly int MSGSENDTIME = 7;
        public static readonly int SDTOFIXTYPE = 8;
        public static readonly int MSGRECVTIME = 9;
        public static readonly int DECODE_IP = 10;
    }

    /// <summary>
    /// Builds report and frame text in the separator format that SDFrame parses, keeping head and
    /// data items by integer index.
    /// </summary>
    public class DJReportSDData
    {
        private static readonly byte[] m_byteHeadEnd = { 0x05 };
        private static readonly byte[] m_byteIndexSeparated = { 0x06 };
        private static readonly byte[] m_byteDataSeparated = { 0x07 };

        /// <summary>
        /// The three separators as one-char strings for use in format calls.
        /// </summary>
        public static readonly string HEADEND = Encoding.ASCII.GetString(m_byteHeadEnd);
        public static readonly string INDEXSEPARATED = Encoding.ASCII.GetString(m_byteIndexSeparated);
        public static readonly string DATASEPARATED = Encoding.ASCII.GetString(m_byteDataSeparated);

        /// <summary>
        /// SortedDictionary keeps both lists in ascending index order, so built text lists items by
        /// index whatever order they were added in.
        /// </summary>
        private SortedDictionary<int, string> m_headItems = new SortedDictionary<int, string>();
        private SortedDictionary<int, string> m_dataItems = new SortedDictionary<int, string>();

        public bool ContainsItem(int index)
        {
            return m_dataItems.ContainsKey(index);
        }

        /// <summary>
        /// Each AddItem overload replaces any value already stored at the index; the numeric
        /// overloads format with ToString under the current culture, so a double may come out as
        /// "1,5" on some locales.
        /// </summary>
        public void AddItem(int index, int value)
        {
            m_dataItems[index] = value.ToString();
        }

        public void AddItem(int index, double value)
        {
            m_dataItems[index] = value.ToString();
        }

        public void AddItem(int index, decimal value)
        {
            m_dataItems[index] = value.ToString();
        }

        public void AddItem(int index, string value)
        {
            m_dataItems[index] = value;
        }

        /// <summary>
        /// Returns an empty string for a missing index, the same as for an index that holds an
        /// empty value; ContainsItem tells the two apart.
        /// </summary>
        public string GetItem(int index) 
        {
            string ret = string.Empty;
            if (m_dataItems.ContainsKey(index))
            {
                ret = m_dataItems[index];
            }
            return ret;
        }

        public void AddHeadItem(int index, string value)
        {
            m_headItems[index] = value;
        }

        public string BuildMsgReport()
        {
            return BuildMsgReport(false);
        }

        /// <summary>
        /// Writes "09", the head items, a single 0x05 and then the data items, with 0x07 between
        /// items and 0x06 between index and value. Head {1:"A"} and data {3:"x", 5:""} give "09"
        /// "1\x06A" "\x05" "3\x06x" "\x07" "5\x06"; with filterEmpty set, index 5 is dropped.
        /// </summary>
        public string BuildMsgReport(bool filterEmpty)
        {
            string sResult = "";
            bool inAddFirstItem = true;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The literal prefix goes straight before the first head index with no separator.
            sb.Append("09");

            foreach (KeyValuePair<int, string> KV in m_headItems)
            {
                if (inAddFirstItem)
                {
                    // inAddFirstItem keeps a 0x07 from coming before the first item of each list;
                    // it is set back to true after the head end so the data list starts the same
                    // way.
                    sb.AppendFormat("{0}{1}{2}", KV.Key.ToString(), INDEXSEPARATED, KV.Value);
                    inAddFirstItem = false;
                }
                else
                {
                    sb.AppendFormat("{0}{1}{2}{3}", DATASEPARATED, KV.Key.ToString(), INDEXSEPARATED, KV.Value);
                }
            }

            // The head end is written even when there are no head items, so the data list always
            // comes after a 0x05.
            sb.Append(HEADEND);
            inAddFirstItem = true;

            foreach (KeyValuePair<int, string> KV in m_dataItems)
            {
                // Filtering applies only to data items; head items are written even when empty.
                if (filterEmpty && string.IsNullOrEmpty(KV.Value))
                {
                    continue;
                }

                if (inAddFirstItem)
                {
                    sb.AppendFormat("{0}{1}{2}", KV.Key.ToString(), INDEXSEPARATED, KV.Value);
                    inAddFirstItem = false;
                }
                else
                {
                    sb.AppendFormat("{0}{1}{2}{3}", DATASEPARATED, KV.Key.ToString(), INDEXSEPARATED, KV.Value);
                }
            }

            sResult = sb.ToString();

            return sResult;
        }

        /// <summary>
        /// Writes only the data items as index 0x06 value, joined by 0x07, with no prefix and no
        /// head end. It uses the builder length to tell whether a separator is needed, and returns
        /// an empty string when there are no items.
        /// </summary>
        public string GetMsgFrame()
        {
            string sResult = string.Empty;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (KeyValuePair<int, string> KV in m_dataItems)
            {
                if (sb.Length != 0)
                {
                    sb.AppendFormat("{0}", DATASEPARATED);
                }

                sb.AppendFormat("{0}{1}{2}", KV.Key.ToString(), INDEXSEPARATED, KV.Value);
            }

            sResult = sb.ToString();

            return sResult;
        }

        /// <summary>
        /// Replaces all data items with the table's entries, then builds the frame from them. Keys
        /// must parse as int or the entry is skipped, and null values become "". For example
        /// {"10":"a", "2":"b", "x":"c"} gives "2\x06b\x0710\x06a".
        /// </summary>
        public string GetMsgFrame(Hashtable htItem)
        {
            // Clearing first means items added earlier through AddItem are lost.
            m_dataItems.Clear();

            foreach (DictionaryEntry de in htItem)
            {
                string sIdx = de.Key.ToString();
                string sValue = "";

                if (de.Value != null)
                {
                    sValue = de.Value.ToString();
                }

                int iKey = -1;
                if (int.TryParse(sIdx, out iKey))
                {
                    AddItem(iKey, sValue);
                }
            }

            return GetMsgFrame();
        }
    }
}

namespace IO
{
    /// <summary>
    /// A pooled buffer stream that can be shared by several users: it goes back to its pool only
    /// after WaitCheckoutCount of them have called CheckInResource.
    /// </summary>
    public class DJBufferStreamResource : DJBufferStream, IDJResourceContext
    {
        private DJResourcePool<DJBufferStreamResource> m_streamPool = null;
        private int m_waitCheckoutCount = 0;
        private int m_checkoutCount = 0;

        #region RESOURCE_CONTEXT
        public object Context
        {
            set;
            get;
        }

        public int Status
        {
            set;
            get;
        }

        public int Index
        {
            set;
            get;
        }

        public object Token
        {
            set;
            get;
        }

        public object Pool
        {
            set;
            get;
        }

        public int WaitCheckoutCount
        {
            set
            {
                m_waitCheckoutCount = value;
            }
            get
            {
                return m_waitCheckoutCount;
            }
        }

        public DJResourcePool<DJBufferStreamResource> StreamPool
        {
            get
            {
                return m_streamPool;
            }
        }
        #endregion

        /// <summary>
        /// Takes the owning pool from Pool and the buffer pool from Token before the base init. The
        /// as casts leave either one null when the object is of another type.
        /// </summary>
        public override void Init()
        {
            m_streamPool = Pool as DJResourcePool<DJBufferStreamResource>;
            BufferPool = Token as DJBufferPool;
            base.Init();
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Clears both counters so the next round of shared use counts from zero.
        /// </summary>
        public override void Reset()
        {
            m_waitCheckoutCount = 0;
            m_checkoutCount = 0;
            base.Reset();
        }

        /// <summary>
        /// With WaitCheckoutCount 0 every call returns the stream at once. With WaitCheckoutCount
        /// 3, the first two calls only count and the third returns it to the pool. The result is
        /// SUCCESS in every case.
        /// </summary>
        public virtual int CheckInResource()
        {
            int ret = (int)DJConstant.PROC_RESULT.SUCCESS;

            if (m_waitCheckoutCount > 0)
            {
                // Interlocked.Increment gives each concurrent caller its own count, so only one
                // caller sees the value equal to WaitCheckoutCount and checks the stream in.
                int checkouted = System.Threading.Interlocked.Increment(ref m_checkoutCount);

                // Calls after that count go past it and do not check the stream in again until
                // Reset clears the counter.
                if (checkouted == m_waitCheckoutCount)
                {
                    m_streamPool.CheckInResource(this);
                }
            }
            else
            {
                m_streamPool.CheckInResource(this);
            }

            return ret;
        }
    }

    /// <summary>
    /// Pairs a block buffer pool with a pool of buffer stream resources built on it, and lends
    /// streams out from the second pool.
    /// </summary>
    public class DJBufferStreamResourcePool
    {
        public string Name
        {
            set
            {
                m_name = value;
            }
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// The buffer pool is set up first because it is passed into the stream pool's Init. Name
        /// must be set before this call, since both pool names are formed from it here.
        /// </summary>
        public void Init(int blockSize, int blockCount, int streamCount)
        {
            // Both pools get the name "<this object's ToString()>::<Name>".
            m_bufferPool.Name = string.Format("{0}::{1}", ToString(), m_name);
            m_bufferPool.Init(blockSize, blockCount, true);

            m_streamPool.Name = string.Format("{0}::{1}", ToString(), m_name);
            m_streamPool.Init(streamCount, m_bufferPool, true);
        }

        /// <summary>
        /// Returns whatever the stream pool hands out through its out parameter.
        /// </summary>
        public DJBufferStreamResource CheckoutBufferStream()
        {
            DJBufferStreamResource resource = null;

            m_streamPool.CheckOutResource(out resource);

            return resource;
        }

        public void CheckInBufferStream(DJBufferStreamResource resource)
        {
            m_streamPool.CheckInResource(resource);
        }
        private DJBufferPool m_bufferPool = new DJBufferPool();
        private DJResourcePool<DJBufferStreamResource> m_streamPool = new DJResourcePool<DJBufferStreamResource>();
        private string m_name = string.Empty;
    }
    /// <summary>
    /// On each accepted socket, wraps it in a new proxy peer and passes that peer to
    /// Container.DuplicatePeer instead of adding it as a channel.
    /// </summary>
    public class DJDuplicateSocketAccept : DJSocketAsyncAccept<DJDuplicateSocketProxyPeer>
    {
        public override void SetSocketToContainer(System.Net.Sockets.Socket socket)
        {
            var peer = CreateAcceptPeer();
            peer.SocketBase.Socket = socket;
            Container.DuplicatePeer(peer);
        }
    }

    /// <summary>
    /// Rebuilds sockets handed over inside event messages and adds each one as a new peer of type T
    /// to Container.
    /// </summary>
    public class DJDuplicateSocketProcessor<T> : DJEventProcessor
        where T : DJSocketAsyncPeer, new()
    {
        public MELVINIXAsyncChannelContainer Container
        {
            set;
            get;
        }

        public override int InitializeTask()
        {
            return base.InitializeTask();
        }

        public override int ProcessEventBefore()
        {
            return (int)DJConstant.PROC_RESULT.SUCCESS;
        }

        public override int ProcessEventAfter()
        {
            return (int)DJConstant.PROC_RESULT.SUCCESS;
        }

        /// <summary>
        /// Parses the event message into a table with DJXmlSaxParse.SerializeS and reads its
        /// protocolInformation entry; when that entry is empty, nothing is created.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            Hashtable htAll = new Hashtable();
            DJXmlSaxParse.SerializeS(head.Mesg, ref htAll);

            // The value is base64 text; Convert.FromBase64String below throws FormatException on
            // anything else, and this method does not catch it.
            string protocolInformation = FenroDex.GetDataValue(htAll, "protocolInformation", string.Empty);

            if (!string.IsNullOrEmpty(protocolInformation))
            {
                // SocketInformation with protocol bytes is the .NET form for rebuilding a socket
                // that Socket.DuplicateAndClose passed out of another process.
                SocketInformation info = new SocketInformation();
                info.ProtocolInformation = Convert.FromBase64String(protocolInformation);
                // Marks the socket as already connected and limited to overlapped I/O before it is
                // built.
                info.Options = SocketInformationOptions.Connected | SocketInformationOptions.UseOnlyOverlappedIO;

                var socket = new System.Net.Sockets.Socket(info);
                T peer = new T();
                peer.SocketBase.Socket = socket;
                Container.AddChannel(peer);
            }
        }

        /// <summary>
        /// Wraps the base monitor attributes in a DJDuplicateSocketProcessor element and returns 1.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJDuplicateSocketProcessor ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" />");
            return 1;
        } // end of GetMonitorInfo()
    }

    /// <summary>
    /// A consumer connection that puts its own process ID into its config before the base class
    /// reads that config.
    /// </summary>
    public class DJDuplicateSocketProxyConnect : DJSocketConsumerConnect
    {
        public override int Init()
        {
            var conf = Config.ConfNode;
            int pID = System.Diagnostics.Process.GetCurrentProcess().Id;
            // The ID goes into the subscribeMessage attribute, so base.Init below sees it as the
            // subscription value.
            FenroDex.SetAttribute(conf, "subscribeMessage", pID.ToString());
            return base.Init();
        }
    }

    /// <summary>
    /// A supplier peer that reads incoming events only to pick up its key, and shows DuplicateCount
    /// in its monitor output.
    /// </summary>
    public class DJDuplicateSocketProxyPeer : DJSocketSupplierPeer
    {
        public int DuplicateCount
        {
            set;
            get;
        }

        /// <summary>
        /// Decodes the received bytes into an event. For head ID 4 the event message becomes this
        /// peer's key through SetKey and is logged; every other event is ignored. The result is 1
        /// in every case.
        /// </summary>
        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            DJEventContent e = FenroDex.ProcessorSocketEventReceive(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, 0);

            if (e.Head.ID == 4)
            {
                SetKey(e.Head.Mesg);
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJChildSocketPeer::EndReceiveMessage ({0})", e.Head.Mesg);
                GenerateLogMessage(sb);
                FenroDex.Log(sb);
            }

            return 1;
        }

        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" duplicateCount='{0}' ", DuplicateCount.ToString());

            base.GetMonitorInfo(mesg, type);
        }
    }

    /// <summary>
    /// Holds the connection config, query table and URL shared by HTTP channel helpers. Init,
    /// StartOK and Close do nothing here, and the two text methods add the URL.
    /// </summary>
    public class DJHttpBase
    {
        private string m_url = string.Empty;
        public MELVINIXConnConfig ConnConfig
        {
            set;
            get;
        }
        public Hashtable QueryMap
        {
            set;
            get;
        }
        public string Url
        {
            set
            {
                m_url = value;
            }
            get
            {
                return m_url;
            }
        }
        public virtual void Init()
        {

        }
        public virtual void StartOK()
        {

        }
        public virtual void Close()
        {
        }
        public virtual void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" url='{0}'", m_url);
        }
        public virtual void GenerateLogMessage(StringBuilder sb)
        {
            sb.AppendFormat(",(url:{0})", m_url);
        }
    }
    /// <summary>
    /// Runs an HttpListener on the configured HttpChunked prefix. Each request either controls an
    /// existing streaming channel, named by its serial, or becomes a new chunked response channel
    /// in Container.
    /// </summary>
    public class DJHttpChunkedAsyncAccept : MELVINIXAsyncChannel
    {
        private string m_httpChunked = string.Empty;
        private System.Net.HttpListener m_httpListener = null;

        /// <summary>
        /// Returns SUCCESS only when the listener started. Any exception is logged and FAILURE is
        /// returned.
        /// </summary>
        public override int Init()
        {
            int ret = (int)DJConstant.PROC_RESULT.FAILURE;
            try
            {
                base.Init();

                // The prefix comes from ConnConfig.HttpChunked and is also written into log
                // messages by GenerateLogMessage.
                m_httpChunked = FenroDex.GetDataValue(ConnConfig.HttpChunked, string.Empty);

                if (!string.IsNullOrEmpty(m_httpChunked))
                {
                    m_httpListener = new System.Net.HttpListener();
                    m_httpListener.Prefixes.Add(m_httpChunked);
                }

                m_httpListener.Start();

                ret = (int)DJConstant.PROC_RESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpChunkedAsyncAccept::Close Error");
                GenerateLogMessage(sb);

                FenroDex.LogException(sb, ex);
            }
            return ret;
        }

        public override void Close()
        {
            try
            {
                if (m_httpListener != null)
                {
                    m_httpListener.Stop();
                }
                base.Close();
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpChunkedAsyncAccept::Close Error");
                GenerateLogMessage(sb);

                FenroDex.LogException(sb, ex);
            }
        }
        /// <summary>
        /// Blocks the calling thread, handling one request at a time, for as long as the listener
        /// is listening.
        /// </summary>
        public override int Start()
        {
            int ret = (int)DJConstant.PROC_RESULT.FAILURE;
            try
            {
                // Close stops the listener; the pending GetContext then throws, that error is
                // logged, IsListening reads false and the loop ends with SUCCESS.
                while (m_httpListener.IsListening)
                {
                    try
                    {
                        // GetContext waits for the next request; an error with one request is
                        // logged and the loop goes on to the next.
                        System.Net.HttpListenerContext content = m_httpListener.GetContext();
                        OnAccept(content);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJHttpChunkedAsyncAccept::GetContext Error");
                        FenroDex.LogException(sb.ToString(), ex);
                    }
                }

                ret = (int)DJConstant.PROC_RESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpChunkedAsyncAccept::Start Error");
                GenerateLogMessage(sb);

                FenroDex.LogException(sb, ex);
            }
            return ret;
        }

        /// <summary>
        /// A request with a serial query value is a control request for an existing channel and
        /// gets a short XML reply. A request without one becomes a new streaming channel. Any
        /// exception is logged and makes the result FAILURE.
        /// </summary>
        public int OnAccept(System.Net.HttpListenerContext content)
        {
            int ret = (int)DJConstant.PROC_RESULT.SUCCESS;
            try
            {
                StringBuilder sb = new StringBuilder();

                // Besides serial, the query may carry query_url, subscribeCookie, subscribeMessage
                // and subscribeKey.
                Hashtable htQueryStr = DJHttpListenContent.GetQueryMap(content.Request);

                string urlPath = FenroDex.GetDataValue(htQueryStr, "query_url", string.Empty);
                string strSerial = FenroDex.GetDataValue(htQueryStr, "serial", string.Empty);
                string strSubscribeCookie = FenroDex.GetDataValue(htQueryStr, "subscribeCookie", string.Empty);
                string strSubscribeMessage = FenroDex.GetDataValue(htQueryStr, "subscribeMessage", string.Empty);
                string strSubscribeKey = FenroDex.GetDataValue(htQueryStr, "subscribeKey", string.Empty);

                // For example "?serial=12&subscribeCookie=c" changes the subscription of channel
                // 12, and "?serial=12" alone closes it.
                if (!string.IsNullOrEmpty(strSerial))
                {
                    long result = 0;

                    var httpResponse = content.Response;

                    httpResponse.ContentType = "text/xml";
                    httpResponse.StatusCode = (int)DJConstant.HTTP_CODE.HTTP_OK;

                    DJHttpChunkedAsyncResponse asyncResponse = null;
                    // The serial is the one each response channel sends in its DJSERIAL header; a
                    // missing channel or one of another type gives null here.
                    asyncResponse = Container.ChannelSerialMap[strSerial] as DJHttpChunkedAsyncResponse;
                    if (asyncResponse != null)
                    {
                        // An empty cookie is the signal to close the channel instead of changing
                        // its subscription.
                        if (!string.IsNullOrEmpty(strSubscribeCookie))
                        {
                            asyncResponse.SetSubscribe(strSubscribeCookie, strSubscribeMessage, strSubscribeKey);
                        }
                        else
                        {
                            Container.CloseChannel(asyncResponse);
                        }

                        // result stays 0 when no channel matched, so the reply tells the caller
                        // whether the serial was found.
                        result = 1;
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("DJHttpChunkedAsyncAccept::ModifyPeer OK (Serial:{0})(SubscribeCookie:{1})(SubscribeMessage:{2})(SubscribeKey:{3})", strSerial, strSubscribeCookie, strSubscribeMessage, strSubscribeKey);
                        asyncResponse.GenerateLogMessage(sb);
                        FenroDex.Log(sb);
                    }
                    else
                    {
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("DJHttpChunkedAsyncAccept::ModifyPeer Error (Serial:{0})(SubscribeCookie:{1})(SubscribeMessage:{2})(SubscribeKey:{3})", strSerial, strSubscribeCookie, strSubscribeMessage, strSubscribeKey);
                        GenerateLogMessage(sb);
                        FenroDex.Log(sb);
                    }

                    sb.Remove(0, sb.Length);
                    // The serial is escaped with SecurityElement.Escape before it goes into the
                    // XML attribute, so quotes or angle brackets in it cannot break the reply.
                    sb.AppendFormat("{0}<Result result='{1}' serial='{2}' />", "<?xml version='1.0' encoding='utf-8' ?>", result.ToString(), System.Security.SecurityElement.Escape(strSerial.ToString()));
                   
                    byte[] buffer = DJConstant.ENCODING.GetBytes(sb.ToString());

                    httpResponse.ContentLength64 = buffer.Length;
                    var output = httpResponse.OutputStream;

                    output.Write(buffer, 0, buffer.Length);

                    // Closing the output stream ends this short response; the control request does
                    // not become a channel.
                    output.Close();

                }
                else
                {
                    // The new channel keeps the listener context so it can later stream on the
                    // same open response; the query table is kept for its Init.
                    DJHttpChunkedAsyncResponse peer = CreateAcceptPeer();

                    peer.HttpBase.Content = content;
                    peer.HttpBase.QueryMap = htQueryStr;
                    Container.AddChannel(peer);
                }
            } // end of try
            catch (Exception ex)
            {
                ret = (int)DJConstant.PROC_RESULT.FAILURE;

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpChunkedAsyncAccept::OnAccept Error");
                GenerateLogMessage(sb);

                FenroDex.LogException(sb, ex);
            } // end of catch (Exception ex)

            return ret;
        }

        public override void GenerateLogMessage(System.Text.StringBuilder sb)
        {
            sb.AppendFormat(",(httpChunked:{0})", m_httpChunked);
            base.GenerateLogMessage(sb);
        }

        /// <summary>
        /// Returns null here; the generic subclass below supplies a real peer, and this class needs
        /// such an override to open channels.
        /// </summary>
        public virtual DJHttpChunkedAsyncResponse CreateAcceptPeer()
        {
            return null;
        }
    }
    /// <summary>
    /// Creates a new T for each streaming request.
    /// </summary>
    public class DJHttpChunkedAsyncAccept<T> : DJHttpChunkedAsyncAccept
        where T : DJHttpChunkedAsyncResponse, new()
    {
        public override DJHttpChunkedAsyncResponse CreateAcceptPeer()
        {
            return new T();
        }
    }

    /// <summary>
    /// A long-lived chunked HTTP response that pushes events to one client, either as raw event
    /// frames or as JSONP script blocks, filtered by the client's subscription.
    /// </summary>
    public class DJHttpChunkedAsyncResponse : MELVINIXAsyncChannel
    {
        private DJHttpListenContent m_httpBase = new DJHttpListenContent();
        private string m_json = string.Empty;
        private string m_domain = string.Empty;
        private int m_rFilter = 0;
        private int m_sFilter = 0;
        private int m_filter = 0;

        private string m_subscribeCookie = string.Empty;
        private string m_subscribeMessage = string.Empty;
        private string m_subscribeKey = string.Empty;

        DJXmlSaxParse m_xmlParse = new DJXmlSaxParse();
        DJJsonParse m_jsonParse = new DJJsonParse();
        
        /// <summary>
        /// Built by SetSubscribe and read by Filter to decide which events reach this client.
        /// </summary>
        private DJSocketEventHeadSubscribe m_headSubscribe = null;

        public DJHttpListenContent HttpBase
        {
            get
            {
                return m_httpBase;
            }
        }

        /// <summary>
        /// Must run after the acceptor has set HttpBase.Content and QueryMap. It sets up the
        /// response and reads the client options from the query and the filter settings from the
        /// config node.
        /// </summary>
        public override int Init()
        {
            HttpBase.ConnConfig = ConnConfig;
            HttpBase.Request = HttpBase.Content.Request;
            HttpBase.Response = HttpBase.Content.Response;

            // Chunked transfer lets the response stay open and be written piece by piece without a
            // content length.
            HttpBase.Response.SendChunked = true;
            HttpBase.Response.ContentType = "text/html";

            // 200
            HttpBase.Response.StatusCode = (int)DJConstant.HTTP_CODE.HTTP_OK;
            // Headers can only be set before the first write, so the serial is sent here; the
            // client uses it in later control requests.
            HttpBase.Response.Headers.Add("DJSERIAL", Serial.ToString());
            HttpBase.Init();

            // A non-empty json value switches SendMessage to JSONP output; domain and filter
            // change that output too.
            m_json = FenroDex.GetDataValue(m_httpBase.QueryMap, "json", string.Empty);
            m_domain = FenroDex.GetDataValue(m_httpBase.QueryMap, "domain", string.Empty);
            m_filter = FenroDex.GetDataValueInt(m_httpBase.QueryMap, "filter", "0");
            // rFilter and sFilter come from config, not from the query; sFilter is passed into the
            // raw frame encoder.
            m_rFilter = FenroDex.GetDataValueInt(Config.ConfNode, "rFilter", "0");
            m_sFilter = FenroDex.GetDataValueInt(Config.ConfNode, "sFilter", "0");

            string subscribeCookie = FenroDex.GetDataValue(m_httpBase.QueryMap, "subscribeCookie", string.Empty);
            string subscribeMessage = FenroDex.GetDataValue(m_httpBase.QueryMap, "subscribeMessage", string.Empty);
            string subscribeKey = FenroDex.GetDataValue(m_httpBase.QueryMap, "subscribeKey", string.Empty);

            // The first subscription comes from the same query parameters that later control
            // requests can change.
            SetSubscribe(subscribeCookie, subscribeMessage, subscribeKey);

            return base.Init();
        }

        /// <summary>
        /// Rebuilds the subscription filter and, when GetHeadSubscribe returns non-empty text,
        /// replaces every watch list with the ones in that text. It then stores the three values
        /// for monitor output and logs them.
        /// </summary>
        public void SetSubscribe(string cookie, string message, string key)
        {
            string retMsg = DJEventDataFilter.GetHeadSubscribe(cookie, message, key, ref m_headSubscribe);

            if (!string.IsNullOrEmpty(retMsg))
            {
                RemoveWatchListAll();
                AddWatchLists(retMsg);
            }

            m_subscribeCookie = cookie;
            m_subscribeMessage = message;
            m_subscribeKey = key;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("DJHttpChunkedAsyncResponse::SetSubscribe ({0})({1})({2})", m_subscribeCookie, m_subscribeMessage, m_subscribeKey);
            GenerateLogMessage(sb);
            FenroDex.Log(sb);
        }

        public override void Close()
        {
            if (HttpBase != null)
            {
                HttpBase.Close();
            }
            base.Close();
        }

        public override void StartOK(string serial, string key)
        {
            HttpBase.StartOK();
            base.StartOK(serial, key);
        }

        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" filter='{0}' rFilter='{1}' sFilter='{2}' ", m_filter.ToString(), m_rFilter.ToString(), m_sFilter.ToString());
            mesg.AppendFormat(" subscribeCookie='{0}' ", m_subscribeCookie.ToString());
            mesg.AppendFormat(" subscribeMessage='{0}' ", m_subscribeMessage.ToString());
            mesg.AppendFormat(" subscribeKey='{0}' ", m_subscribeKey.ToString());

            HttpBase.GetMonitorInfo(mesg, type);

            base.GetMonitorInfo(mesg, type);
        }

        /// <summary>
        /// Passes the event to DJEventDataFilter with the current subscription; the result decides
        /// whether it is published.
        /// </summary>
        public override int Filter(DJEventHead head, Hashtable itemMap)
        {
            return DJEventDataFilter.CheckEventPublish(head, itemMap, m_headSubscribe);
        }

        /// <summary>
        /// The keep-alive is an empty PLAIN event sent through SendMessage, so it uses the same raw
        /// or JSONP format as other events.
        /// </summary>
        public override int SendAlive()
        {
            Hashtable itemMap = new Hashtable();
            DJEventHead head = FenroDex.CreateEventHead((int)DJEventSearchType.PLAIN, 0);
            return SendMessage(head, itemMap);
        }

        /// <summary>
        /// Returns the number of bytes queued, or 0 when encoding or sending threw; errors are
        /// logged, not rethrown.
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            int ret = 0;
            try
            {
                byte[] buffer = new byte[0];
                int send = 0;
                // Raw mode: the event is encoded as a binary frame.
                if (string.IsNullOrEmpty(m_json))
                {
                    // A query filter of 0 leaves head.Filter as it is, -1 sets it to 0, and other
                    // values are cast to byte, so 300 would become 44.
                    if (m_filter != 0)
                    {
                        int newFilter = m_filter == -1 ? 0 : m_filter;
                        head.Filter = (byte)newFilter;
                    }
                    send = FenroDex.ProcessorSocketEventSend(head, itemMap, m_sFilter, out buffer);
                }
                else
                {
                    // JSONP mode: the prefix info fields, plus any XML data parsed into entries,
                    // make up the JSON object.
                    DJSocketEventPrefixInfo info = FenroDex.ParseSocketEventPrefixInfo(head, itemMap, string.Empty, string.Empty);
                    Hashtable ht = new Hashtable();
                    if (info != null)
                    {
                        string data = info.Data;
                        // Only data that starts with '<' is parsed as XML; other data is not added
                        // to the object.
                        if (!string.IsNullOrEmpty(data) && data.StartsWith("<"))
                        {
                            m_xmlParse.Serialize(data, ref ht);
                        }

                        ht["prefix_token"] = info.Token;
                        ht["prefix_ip"] = info.Ip;
                        ht["prefix_cookie"] = info.Cookie;
                        ht["prefix_eventName"] = info.EventName;
                        ht["prefix_cate"] = info.Cate;
                        ht["prefix_log"] = info.Log;
                        ht["prefix_type"] = info.Type;
                    }
                    else
                    {
                        // Without prefix info, only a time stamp and the event name go out.
                        ht["time"] = FenroDex.GetCurrentTime((int)DJConstant.DATETIME_FORMAT.YYYYYYMMDD_HHMMSS);
                    }

                    // The event name is added in every JSONP message, whatever the prefix info is.
                    ht["head_eventName"] = FenroDex.GetHeadEventName(head.ID);

                    // The callback name is checked on each message; an invalid name throws, which
                    // the general catch below logs and turns into a 0 result.
                    if (!IsCallbackName(m_json))
                    {
                        throw new ArgumentException("invalid json callback name", "json");
                    }

                    string value1 = string.Empty;
                    // The document.domain script is sent once; clearing m_domain keeps it out of
                    // later messages on this channel.
                    if (!string.IsNullOrEmpty(m_domain))
                    {
                        value1 += "<script>document.domain='" + EncodeScriptString(m_domain) + "'</script>";
                        m_domain = string.Empty;
                    }
                    string jsonData = m_jsonParse.Deserialize(ht);
                    if (jsonData != null)
                    {
                        // Escaping "</" as "<\/" keeps text inside the JSON from closing the
                        // script element early, and JavaScript reads "<\/" as "</".
                        jsonData = jsonData.Replace("</", "<\\/");
                    }
                    value1 += "<script>" + m_json + "(" + jsonData + ")</script>";

                    buffer = DJConstant.ENCODING.GetBytes(value1);

                    // In JSONP mode the full encoded byte count is sent.
                    send = buffer.Length;
                }

                // Send queues the bytes; the write itself is done by SendAsync.
                Send(buffer, 0, send);
                ret = send;
            }
            catch (System.Net.HttpListenerException ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpChunkedAsyncResponse::SendMessage Failure");

                FenroDex.LogException(sb, ex);

                ret = 0;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpChunkedAsyncResponse::SendMessage Error");

                FenroDex.LogException(sb, ex);

                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// Accepts a non-empty name made only of letters, digits, '_', '$' and '.', so "app.cb$1"
        /// passes and "f()" or "a;b" fail. char.IsLetterOrDigit also admits non-Latin letters.
        /// </summary>
        private static bool IsCallbackName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '$' && c != '.')
                {
                    return false;
                }
            }
            return true;
        }

        private static string EncodeScriptString(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == '.' || c == '-' || c == '_')
                {
                    sb.Append(c);
                }
                else
                {
                    // A UTF-16 char never passes 0xFFFF, so four hex digits always fit.
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Starts an asynchronous write to the response stream. When it completes, a SENDCOMPLETED
        /// event carrying this channel and the byte count is posted; when it fails, the channel is
        /// closed.
        /// </summary>
        public override void SendAsync(byte[] buffer, int offset, int count, int maxSize)
        {
            // A zero count writes nothing and posts no completion event.
            if (count > 0)
            {
                try
                {
                    System.IO.Stream stream = HttpBase.Response.OutputStream;

                    stream.BeginWrite(buffer, offset, count, new AsyncCallback((ar) =>
                    {
                        try
                        {
                            stream.EndWrite(ar);
                            // Flushing after each write sends the data to the client now instead
                            // of leaving it in the stream buffer.
                            stream.Flush();

                            // The worker tells the processor which channel finished and how many
                            // bytes it sent.
                            MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                            worker.Channel = this;
                            worker.Transferred = count;

                            DJEventContent content = new DJEventContent();
                            content.Head.EventName = DJSocketEventHeadID.SENDCOMPLETED;
                            content.Obj = worker;
                            SendProcessorEvent(content);
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("DJSocketPeerProactor::BeginWrite Error ");
                            GenerateLogMessage(sb);

                            FenroDex.LogException(sb, ex);
                            // A failed write or flush closes this channel, which also closes its
                            // HTTP response.
                            Container.CloseChannel(this);
                        }
                    }), null);
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJSocketPeerProactor::SendAsync Error ");
                    GenerateLogMessage(sb);

                    FenroDex.LogException(sb, ex);
                    Container.CloseChannel(this);
                }
            }
        }
    }
    /// <summary>
    /// A pull consumer typed to chunked HTTP requests; all its behaviour comes from the generic
    /// base.
    /// </summary>
    public class DJHttpChunkedPullConsumer : MELVINIXPullConsumer<MELVINIXResourceManager, DJHttpChunkedRequest>
    {
    }
    /// <summary>
    /// A pull supplier that accepts chunked HTTP clients through the generic acceptor and serves
    /// each as a DJHttpChunkedAsyncResponse.
    /// </summary>
    public class DJHttpChunkedPullSupplier : MELVINIXPullSupplier<MELVINIXAsyncResourceManager, DJHttpChunkedAsyncAccept<DJHttpChunkedAsyncResponse>, DJHttpChunkedAsyncResponse>
    {
        /// <summary>
        /// Wraps the listener's monitor info in a DJHttpChunkedPullSupplier element that carries
        /// the configured prefix, and returns 1.
        /// </summary>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJHttpChunkedPullSupplier httpChunked='{0}' >", FenroDex.GetDataValue(ListenerServer.ConnConfig.HttpChunked, string.Empty));
            ListenerServer.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("</DJHttpChunkedPullSupplier>");
            return 1;
        }
    }
}
}

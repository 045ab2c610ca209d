/*
 * Provides the base for a byte channel: it keeps identity values, timestamps and byte totals, and
 * wraps the overridable raw transfer methods SendSync and ReceiveSync with counting, retrying and
 * logging. Owners call Init, which reads the alive intervals from Config, and then Start. StartOK
 * stamps all times and sets Status to OK, and Close sets CLOSE. Incoming data flows from
 * ReceiveMessage into ProcessReceiveMessage, which joins bytes held in the resource's receive
 * stream with the new ones, splits out messages and keeps any incomplete tail for the next call.
 * CheckSendAlive and CheckReceiveAlive act only while Status is OK.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ZentaVio.IO
{
    /// <summary>
    /// Every virtual member has a default body, so the channel runs without overrides; but SendSync
    /// and ReceiveSync return 0 by default, so no data moves until they are overridden.
    /// </summary>
    public class MELVINIXChannel 
    {
        /// <summary>
        /// Status values: StartOK sets OK and Close sets CLOSE. The alive checks probe only while
        /// Status equals OK.
        /// </summary>
        public const int OK = 1;
        public const int INIT = 0;
        public const int CLOSE = -1;

        public const int RECEIVE_ZERO_ERROR = -10000;
        /// <summary>
        /// Used both as the receive retry budget in Receive and as the level argument passed to
        /// every FenroDex.Log call in this class.
        /// </summary>
        public const int RECEIVE_RETRY = 10;

        /// <summary>
        /// Owners call SetConfig on this before Init, which reads sendAliveTime and
        /// receiveAliveTime from its ConfNode.
        /// </summary>
        private DJXmlConfig m_config = new DJXmlConfig();

        private string m_cookie = string.Empty;
        private string m_serial = string.Empty;
        private string m_key = string.Empty;

        /// <summary>
        /// These hold DateTime tick values, counted in 100-nanosecond units. A value of 0 means the
        /// time is not stamped yet, and GetMonitorInfo prints an empty string for it.
        /// </summary>
        private long m_initTimeTick = 0;
        private long m_lastReceiveTimeTick = 0;
        private long m_lastSendTimeTick = 0;

        /// <summary>
        /// Running byte totals. They change only through Interlocked.Add in AddTotalReceiveCount
        /// and AddTotalSendCount, and GetMonitorInfo reports them.
        /// </summary>
        private int m_totalReceiveCount = 0;
        private int m_totalSendCount = 0;

        /// <summary>
        /// GetMonitorInfo lists these names and Close empties the list. The WatchList getter
        /// returns this same list object, so callers change it in place.
        /// </summary>
        private List<string> m_watchList = new List<string>();

        public MELVINIXConnConfig ConnConfig { get; set; }

        public int Status { get; set; }
        public object Owner { get; set; }

        public DJEventProcessor Processor { get; set; }

        public MELVINIXResourceContent Resource { get; set; }

        /// <summary>
        /// Alive intervals in milliseconds, because the Check*Alive methods compare them with
        /// elapsed ticks divided by 10,000. A value of 0 or less turns the matching probe off.
        /// </summary>
        public int SendAliveTime { get; set; }
        public int ReceiveAliveTime { get; set; }

        public int ReceiveMessageSync { get; set; }

        public DJXmlConfig Config
        {
            get
            {
                return m_config;
            }
        }

        public long InitTimeTick
        {
            get
            {
                return m_initTimeTick;
            }
            set
            {
                m_initTimeTick = value;
            }
        }
        /// <summary>
        /// The setter swaps the value in atomically, but the getter reads the long directly.
        /// </summary>
        public long LastReceiveTimeTick
        {
            get
            {
                return m_lastReceiveTimeTick;
            }
            set
            {
                System.Threading.Interlocked.Exchange(ref m_lastReceiveTimeTick, value);
            }
        }

        public long LastSendTimeTick
        {
            get
            {
                return m_lastSendTimeTick;
            }
            set
            {
                System.Threading.Interlocked.Exchange(ref m_lastSendTimeTick, value);
            }
        }

        public string Cookie
        {
            get
            {
                return m_cookie;
            }
            set
            {
                m_cookie = value;
            }
        }
        public string Serial
        {
            get
            {
                return m_serial;
            }
            set
            {
                m_serial = value;
            }
        }
        public string Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        public List<string> WatchList
        {
            get
            {
                return m_watchList;
            }
        }

        public virtual int Init()
        {
            XmlNode confNode = Config.ConfNode;

            // A missing entry gives 0, which leaves the matching alive check disabled.
            SendAliveTime = FenroDex.GetDataValueInt(confNode, "sendAliveTime", "0");
            ReceiveAliveTime = FenroDex.GetDataValueInt(confNode, "receiveAliveTime", "0");

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MELVINIXChannel::Init OK");
            GenerateLogMessage(sb);
            FenroDex.Log(sb, RECEIVE_RETRY);

            return OK;
        }

        // Start
        public virtual int Start()
        {
            return OK;
        }

        // StartOK
        public virtual void StartOK(string serial, string key)
        {
            // All three times are stamped at start. The first alive checks then measure from this
            // moment rather than from tick 0.
            InitTimeTick = System.DateTime.Now.Ticks;
            LastReceiveTimeTick = System.DateTime.Now.Ticks;
            LastSendTimeTick = System.DateTime.Now.Ticks;

            Serial = serial;
            Key = key;

            // Setting OK is what lets CheckSendAlive and CheckReceiveAlive call the alive probes.
            Status = OK;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MELVINIXChannel::StartOK ");
            GenerateLogMessage(sb);
            FenroDex.Log(sb, RECEIVE_RETRY);
        }

        // Begin
        public virtual void Begin()
        {
        }

        // Close
        public virtual void Close()
        {
            // Once Status is CLOSE, both alive checks return OK without probing.
            WatchList.Clear();
            Status = CLOSE;
        }

        // GetMonitorInfo
        public virtual void GetMonitorInfo(StringBuilder mesg, int type)
        {
            // 기본정보
            mesg.AppendFormat(" cookie='{0}'", Cookie.ToString());
            // Like Cookie, Serial and Key must not be null here, because ToString is called on
            // each.
            mesg.AppendFormat(" serial='{0}'", Serial.ToString());
            mesg.AppendFormat(" key='{0}'", Key.ToString());
            mesg.AppendFormat(" status='{0}'", Status.ToString());

            string tiemInfo = string.Empty;
            long timeTick = 0;

            // 시간출력
            timeTick = m_initTimeTick;
            // Each timestamp is written twice: once as a time through GetTimeInfo and once as a
            // date-time through GetDateTimeInfo. A tick of 0 gives an empty value for both.
            tiemInfo = (timeTick > 0 ? DJDateInfo.GetTimeInfo(new System.DateTime(timeTick), 0) : string.Empty);
            mesg.AppendFormat(" initTime='{0}'", tiemInfo);

            timeTick = LastReceiveTimeTick;
            tiemInfo = (timeTick > 0 ? DJDateInfo.GetTimeInfo(new System.DateTime(timeTick), 0) : string.Empty);
            mesg.AppendFormat(" lastReceivTime='{0}'", tiemInfo);

            timeTick = LastSendTimeTick;
            tiemInfo = (timeTick > 0 ? DJDateInfo.GetTimeInfo(new System.DateTime(timeTick), 0) : string.Empty);
            mesg.AppendFormat(" lastSendTim='{0}'", tiemInfo);

            // 날짜시간출력
            timeTick = m_initTimeTick;
            tiemInfo = (timeTick > 0 ? DJDateInfo.GetDateTimeInfo(new System.DateTime(timeTick), RECEIVE_RETRY, 1) : string.Empty);
            mesg.AppendFormat(" initDateTime='{0}'", tiemInfo);

            timeTick = LastReceiveTimeTick;
            tiemInfo = (timeTick > 0 ? DJDateInfo.GetDateTimeInfo(new System.DateTime(timeTick), RECEIVE_RETRY, 1) : string.Empty);
            mesg.AppendFormat(" lastReceivDateTime='{0}'", tiemInfo);

            timeTick = LastSendTimeTick;
            tiemInfo = (timeTick > 0 ? DJDateInfo.GetDateTimeInfo(new System.DateTime(timeTick), RECEIVE_RETRY, 1) : string.Empty);
            mesg.AppendFormat(" lastSendDateTime='{0}'", tiemInfo);

            // These are byte totals from AddTotal*Count, not message counts.
            mesg.AppendFormat(" totalReceivByte='{0}'", m_totalReceiveCount.ToString());
            mesg.AppendFormat(" totalSendByte='{0}'", m_totalSendCount.ToString());

            // alive time
            mesg.AppendFormat(" sendAliveTime='{0}'", SendAliveTime.ToString());
            mesg.AppendFormat(" receiveAliveTime='{0}'", ReceiveAliveTime.ToString());

            // watch list
            mesg.AppendFormat(" watchLists='");
            // Each name is followed by a comma, so the names a and b print as watchLists='a,b,'
            // and an empty list prints watchLists=''.
            foreach (string name in m_watchList)
            {
                mesg.AppendFormat("{0},", name);
            }
            mesg.AppendFormat("'");
        }

        // Send
        public virtual int Send(DJBuffer djBuffer, int timeout)
        {
            // Sends Current bytes starting at Offset, so Current must already hold the length of
            // the data to send.
            return Send(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, timeout);
        }

        // Receive
        public virtual int Receive(DJBuffer djBuffer, int timeout)
        {
            // Uses Current as the number of bytes to receive, so the caller sets it to the
            // expected length first.
            return Receive(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, timeout);
        }

        // Send
        public virtual int Send(byte[] buffer, int offset, int count, int timeout = 0)
        {
            int sendSize = 0;
            try
            {
                // Makes a single SendSync call with no retry, unlike Receive.
                sendSize = SendSync(buffer, offset, count, timeout);
                // Bytes that SendSync reports are added to the send total even when the send is
                // short.
                if (sendSize > 0)
                {
                    AddTotalSendCount(sendSize);
                }

                // A short send returns 0. Example: with count 100 and SendSync returning 60, the
                // total grows by 60 and the method returns 0. An exception from SendSync is logged
                // and also leaves 0.
                if (sendSize != count)
                {
                    sendSize = 0;
                }
            }
            catch (System.Exception exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXChannel::Send Error {0}", exception.Message);
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, exception, RECEIVE_RETRY);
            }

            return sendSize;
        }

        // Receive
        public virtual int Receive(byte[] buffer, int offset, int count, int timeout)
        {
            int receiveSize = 0;
            try
            {
                // Up to RECEIVE_RETRY (10) ReceiveSync calls fill the range piece by piece. Each
                // call moves offset forward and shrinks count by what it got.
                int receiveTimeCount =  RECEIVE_RETRY;
                int receiveTotalCount = 0;
                do
                {
                    receiveTimeCount--;
                    receiveSize = ReceiveSync(buffer, offset, count, timeout);
                    // A call returning 0 or less ends the loop. The total gathered so far is still
                    // returned, and the negative value itself is not passed on.
                    if (receiveSize < 1)
                    {
                        break;
                    }

                    receiveTotalCount += receiveSize;

                    offset += receiveSize;
                    count -= receiveSize;

                    // Example: with count 100, reads of 40, 35 and 25 stop after the third call
                    // with count 0 and return 100. Reads of 40 and then 0 return 40.
                    if (count <= 0)
                    {
                        break;
                    }

                    // After the tenth call the loop stops even if count is still positive, so the
                    // result can be less than requested.
                    if (receiveTimeCount == 0)
                    {
                        break;
                    }
                } while (true);

                // Received bytes are added once for the whole loop, and this also updates the
                // last-receive tick, but only when the total is above 0.
                if (receiveTotalCount > 0)
                {
                    AddTotalReceiveCount(receiveTotalCount);
                }

                receiveSize = receiveTotalCount;
            }
            catch (System.Exception exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXChannel::Receive Error {0}", exception.Message);
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, exception, RECEIVE_RETRY);
            }

            return receiveSize;
        }

        // Filter
        public virtual int Filter(DJEventHead head, Hashtable itemMap)
        {
            return OK;
        }

        // SendMessage
        public virtual int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            return OK;
        }

        // ReceiveMessage
        public virtual int ReceiveMessage()
        {
            int ret = 0;
            try
            {
                // 데이터수신
                DJBuffer djBuffer = Resource.ReceiveBuffer;
                // Makes one ReceiveSync call over the whole buffer Size with timeout 0. The
                // received length is stored in Current before processing.
                int receiveSize = ReceiveSync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Size, 0);
                // When nothing is received the method returns 0. The pull consumer's ServiceTask
                // treats that as failure and ends its loop.
                if (receiveSize > 0)
                {
                    djBuffer.Current = receiveSize;
                    AddTotalReceiveCount(receiveSize);
                    ret = ProcessReceiveMessage(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current);
                }
            }
            catch (System.Exception exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXChannel::ReceiveMessage Error ({0})", exception.Message);
                GenerateLogMessage(sb);
                FenroDex.LogException(sb.ToString(), exception, RECEIVE_RETRY);
            }

            return ret;
        }

        // ProcessReceiveMessage 
        public int ProcessReceiveMessage(byte[] buffer, int offset, int count)
        {
            int ret = OK;

            try
            {
                // The receive stream holds bytes of an incomplete message left over from earlier
                // calls, and FillSize is how many are waiting.
                DJBufferStream djStream = Resource.ReceiveBufferStream;

                // 수신시작
                BeginReceiveMessage(buffer, offset, count);

                // 수신데이터 분리
                List<DJBuffer> djBufferList = null;

                // 먼저 쌓인 데이터가 있으면
                if (djStream.FillSize > 0)
                {
                    // The new bytes go into the stream first, so the stream holds old and new data
                    // in arrival order. This must come before ReceiveBuffer is refilled below,
                    // because on ReceiveMessage's path the new bytes sit in that same buffer.
                    if (djStream.Write(buffer, offset, count) > 0)
                    {
                        int fillSize = djStream.FillSize;
                        // 토달된 데이터가 Receive버퍼보다 작으면
                        if (Resource.ReceiveBuffer.Size >= fillSize)
                        {
                            // When the joined data fits, it is read back into ReceiveBuffer, and
                            // buffer, offset and count now describe it. A read that returns other
                            // than FillSize bytes fails the call, and splitting is then skipped.
                            DJBuffer recBuffer = Resource.ReceiveBuffer;
                            recBuffer.Current = 0;
                            buffer = recBuffer.Buffer;
                            offset = recBuffer.Offset;
                            count = djStream.Read(recBuffer);
                            if (fillSize != count)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("MELVINIXChannel::ProcessReceiveMessage AppendByte 0 Error");
                                GenerateLogMessage(sb);
                                FenroDex.Log(sb.ToString(), RECEIVE_RETRY);
                                ret = 0;
                            }
                        }
                        // 큰데이터면
                        else
                        {
                            // Joined data larger than ReceiveBuffer comes back as one new array
                            // from ReadAll, starting at offset 0.
                            buffer = djStream.ReadAll();
                            offset = 0;
                            count = buffer.Length;
                        }
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("MELVINIXChannel::ProcessReceiveMessage AppendByte 1 Error");
                        GenerateLogMessage(sb);
                        FenroDex.Log(sb.ToString(), RECEIVE_RETRY);
                        ret = 0;
                    }
                }

                // 먼저쌓인 데이터에 버퍼에 추가설정한 데이터의 count가 있는경우 다시 쓴다.
                if (ret > 0)
                {
                    // SplitReceiveMessage returns the complete messages it found. The sum of their
                    // Current lengths is the number of bytes consumed from the front of the range.
                    djBufferList = SplitReceiveMessage(buffer, offset, count);
                    int totalSplitCount = 0;
                    foreach (DJBuffer djBuff in djBufferList)
                    {
                        totalSplitCount += djBuff.Current;
                        // A failing EndReceiveMessage sets ret to 0, but the remaining messages
                        // are still delivered.
                        if (EndReceiveMessage(djBuff) < 1)
                        {
                            ret = 0;
                        }
                    }

                    // 데이터분리를 하던지 안하던지 수신데이터가 충분하지 않으면
                    if (totalSplitCount < count)
                    {
                        // Unconsumed tail bytes are kept for the next call. Example: with count
                        // 150 and messages of 60 and 50, the 40 bytes starting at offset + 110 go
                        // to the stream.
                        count -= totalSplitCount;
                        offset += totalSplitCount;

                        // ReceiveStream에 Write
                        if (count > DJConstant.IO_RECEIVE_BUFFER_MAX)
                        {
                            // A tail larger than IO_RECEIVE_BUFFER_MAX is not stored, and the call
                            // fails.
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("MELVINIXChannel::ProcessReceiveMessage IO_RECEIVE_BUFFER_MAX Error");
                            GenerateLogMessage(sb);
                            FenroDex.Log(sb.ToString(), RECEIVE_RETRY);
                            ret = 0;
                        }
                        else
                        {
                            if (djStream.Write(buffer, offset, count) < 1)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("MELVINIXChannel::ProcessReceiveMessage AppendByte 2 Error");
                                GenerateLogMessage(sb);
                                FenroDex.Log(sb.ToString(), RECEIVE_RETRY);
                                ret = 0;
                            }
                        }
                    }
                    else if (totalSplitCount == count)
                    {
                        // 수신완료
                    }
                    else
                    {
                        // Split lengths that add up to more than count are logged and fail the
                        // call.
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("MELVINIXChannel::ProcessReceiveMessage AppendByte 3 Error (Total:{0})(Count:{1})", totalSplitCount.ToString(), count.ToString());
                        GenerateLogMessage(sb);
                        FenroDex.Log(sb.ToString(), RECEIVE_RETRY);
                        ret = 0;
                    }
                }
            }
            catch (System.Exception exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("MELVINIXChannel::ProcessReceiveMessage Error ({0})", exception.Message);
                GenerateLogMessage(sb);
                FenroDex.LogException(sb.ToString(), exception, RECEIVE_RETRY);
                ret = 0;
            }

            return ret;
        }

        // BeginReceiveMessage 
        public virtual void BeginReceiveMessage(byte[] buffer, int offset, int count)
        {
        }

        // SplitReceiveMessage 
        public virtual List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            // The default finds no messages, so ProcessReceiveMessage puts every received byte
            // into the receive stream.
            return new List<DJBuffer>();
        }

        // EndReceiveMessage 
        public virtual int EndReceiveMessage(DJBuffer djBuffer)
        {
            // The default accepts every message.
            return OK;
        }

        // SendSync
        public virtual int SendSync(DJBuffer djBuffer, int timeout)
        {
            return SendSync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, timeout);
        }

        // ReceiveSync
        public virtual int ReceiveSync(DJBuffer djBuffer, int timeout)
        {
            return ReceiveSync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, timeout);
        }

        // SendSync
        public virtual int SendSync(byte[] buffer, int offset, int count, int timeout)
        {
            // The default transfers nothing and returns 0, so Send returns 0.
            return 0;
        }

        // ReceiveSync
        public virtual int ReceiveSync(byte[] buffer, int offset, int count, int timeout)
        {
            // Likewise returns 0, so Receive and ReceiveMessage end at once with 0.
            return 0;
        }

        // SendAlive
        public virtual int SendAlive()
        {
            // CheckSendAlive passes this result on, and the push supplier's IdleTask stops on a
            // result of 0 or less.
            return OK;
        }

        // ReceiveAlive
        public virtual int ReceiveAlive()
        {
            return OK;
        }

        // ReceiveTest
        public virtual int ReceiveTest()
        {
            return OK;
        }

        // GenerateLogMessage
        public virtual void GenerateLogMessage(StringBuilder sb)
        {
            // Every log line in this class ends with these two fields. For example, serial S1 and
            // key K1 give ",(Serial:S1),(Key:K1)".
            sb.AppendFormat(",(Serial:{0})", Serial);
            sb.AppendFormat(",(Key:{0})", Key);
        }

        // AddTotalReceiveCount
        public void AddTotalReceiveCount(int count)
        {
            // The time and the total are each updated atomically, but not together as one step, so
            // a reader can see the new time before the new total.
            System.Threading.Interlocked.Exchange(ref m_lastReceiveTimeTick, System.DateTime.Now.Ticks);

            System.Threading.Interlocked.Add(ref m_totalReceiveCount, count);
        }

        // AddTotalSendCount
        public void AddTotalSendCount(int count)
        {
            System.Threading.Interlocked.Exchange(ref m_lastSendTimeTick, System.DateTime.Now.Ticks);

            System.Threading.Interlocked.Add(ref m_totalSendCount, count);
        }

        // CheckSendAlive
        public virtual int CheckSendAlive()
        {
            int ret = OK;
            // Ticks divided by 10,000 give milliseconds. Example: a last send 45 seconds ago gives
            // 45,000. With SendAliveTime 30,000, SendAlive is called and its result returned;
            // otherwise OK is returned.
            int aliveTime = (int)(((System.DateTime.Now.Ticks - LastSendTimeTick) / 10000L));
            if (Status == OK)
            {
                if (SendAliveTime > 0)
                {
                    if (aliveTime > SendAliveTime)
                    {
                        ret = SendAlive();
                    }
                }
            }

            return ret;
        }

        // CheckReceiveAlive
        public virtual int CheckReceiveAlive()
        {
            int ret = OK;
            // Follows the same rule as CheckSendAlive, measured from the last receive and compared
            // with ReceiveAliveTime.
            int aliveTime = (int)(((System.DateTime.Now.Ticks - LastReceiveTimeTick) / 10000L));
            if (Status == OK)
            {
                if (ReceiveAliveTime > 0)
                {
                    if (aliveTime > ReceiveAliveTime)
                    {
                        ret = ReceiveAlive();
                    }
                }
            }

            return ret;
        }

        // GetGian
        public string GetGian()
        {
            // Returns the current Key value.
            string gian = string.Empty;

            gian = m_key;

            return gian;
        }
    }
}

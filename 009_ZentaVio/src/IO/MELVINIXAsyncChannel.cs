/*
 * Sends and receives bytes over a channel in one of two modes, chosen by IsQueue, and turns worker
 * events back into channel actions. With IsQueue 0, outgoing data is split into send-buffer-sized
 * chunks and each chunk is started as its own asynchronous send, capped by an in-flight counter.
 * With IsQueue 1, data is appended to a shared send stream and drained one buffer at a time, with
 * at most one asynchronous send in progress; each SENDCOMPLETED clears the flag and starts the
 * next. A positive timeout uses the synchronous calls instead. Close clears m_hasResource, and
 * m_resourceLockObj guards the send stream and the send flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using ZentaVio;

namespace ZentaVio.IO
{
    public class MELVINIXAsyncChannel : MELVINIXChannel
    {
        /// <summary>
        /// Raised by OnSend after each completed send, with the byte count and the caller's token.
        /// </summary>
        private MELVINIXAsyncSendHandler m_sendEvent = null;
        /// <summary>
        /// Raised by OnReceive; ReceiveMessage and ReceiveTest subscribe to it so that each
        /// completed receive posts the next one.
        /// </summary>
        private MELVINIXAsyncReceiveHandler m_receiveEvent = null;

        /// <summary>
        /// Limit on chunks counted as unfinished in direct mode (IsQueue 0); a value of 0 or below
        /// turns the check off.
        /// </summary>
        private int m_sendUnFinishMaxCount = 512;
        /// <summary>
        /// Limit in bytes, 5 * 1024 * 1024 = 5,242,880, on data waiting in the queued send stream;
        /// a value of 0 or below turns the check off.
        /// </summary>
        private int m_sendUnFinishMaxSize = 1024 * 1024 * 5;
        
        /// <summary>
        /// Changed only through Interlocked: raised once per chunk in direct-mode Send and lowered
        /// by DecrementSendUnFinishCount.
        /// </summary>
        private int m_sendUnFinishCount = 0;
        /// <summary>
        /// 1 while a queued-mode asynchronous send is in progress, so TrySend never starts a second
        /// one; ProcessSENDCOMPLETED resets it to 0.
        /// </summary>
        private int m_sending = 0;

        /// <summary>
        /// Snapshots of the send stream's FillSize and FreeSize, taken after each write or read,
        /// for the size limit and the monitor output.
        /// </summary>
        private int m_fillSize = 0;
        private int m_freeSize = 0;

        /// <summary>
        /// Guards the send stream, m_sending and m_hasResource, and keeps chunks of one call from
        /// interleaving with another caller's chunks.
        /// </summary>
        protected Object m_resourceLockObj = new Object();
        /// <summary>
        /// Cleared by Close; queued writes and TrySend do nothing once it is false.
        /// </summary>
        private bool m_hasResource = true;

        /// <summary>
        /// 1 selects queued sending, 0 selects direct asynchronous sends; with any other value a
        /// send without timeout does nothing and returns 0.
        /// </summary>
        private int m_isQueue = 0;
        /// <summary>
        /// Set by SetCloseing; once true, TrySend starts no further sends from the queue.
        /// </summary>
        private bool m_isClosing = false;

        public MELVINIXAsyncWorkerProcessor WorkerProcess { get; set; }

        public MELVINIXAsyncChannelContainer Container { get; set; }

        public bool IsClosing
        {
            get
            {
                return m_isClosing;
            }
        }

        public MELVINIXAsyncSendHandler SendEvent 
        {
            get
            {
                return m_sendEvent;
            }
            set
            {
                m_sendEvent = value;
            }
        }
        public MELVINIXAsyncReceiveHandler ReceiveEvent
        {
            get
            {
                return m_receiveEvent;
            }
            set
            {
                m_receiveEvent = value;
            }
        }

        public int IsQueue
        {
            get
            {
                return m_isQueue;
            }
            set
            {
                m_isQueue = value;
            }
        }

        public int SendUnFinishMaxCount
        {
            get
            {
                return m_sendUnFinishMaxCount;
            }
            set
            {
                m_sendUnFinishMaxCount = value;
            }
        }

        public int SendUnFinishMaxSize
        {
            get
            {
                return m_sendUnFinishMaxSize;
            }
            set
            {
                m_sendUnFinishMaxSize = value;
            }
        }

        /// <summary>
        /// Reads both send limits from the channel's XML config node, passing the current values as
        /// defaults, so a missing entry keeps 512 and 5 MiB. This runs before base.Init.
        /// </summary>
        public override Int32 Init()
        {
            XmlNode confNode = this.Config.ConfNode;
            this.m_sendUnFinishMaxCount = FenroDex.GetDataValueInt(confNode, "unFinishMaxCount", this.m_sendUnFinishMaxCount.ToString());
            this.m_sendUnFinishMaxSize = FenroDex.GetDataValueInt(confNode, "unFinishMaxSize", this.m_sendUnFinishMaxSize.ToString());
            return base.Init();
        }

        /// <summary>
        /// Clears m_hasResource under the lock first, so a TrySend on another thread cannot start a
        /// new send. Removing a newly built delegate works because delegates with the same method
        /// and target compare equal. Any exception is ignored so that base.Close always runs.
        /// </summary>
        public override void Close()
        {
            try
            {
                lock (m_resourceLockObj)
                {
                    m_hasResource = false;
                }
                ReceiveEvent -= new MELVINIXAsyncReceiveHandler(this.ReceiveMessageEvent);
                ReceiveEvent -= new MELVINIXAsyncReceiveHandler(ReceiveTestEvent);
            }
            catch (Exception)
            {
            }
            base.Close();
        }

        /// <summary>
        /// After the base start, wraps this channel in a new worker and posts it as a
        /// STARTCOMPLETED event. The event is dropped if WorkerProcess is null.
        /// </summary>
        public override Int32 Start()
        {
            Int32 ret = base.Start();
            MELVINIXAsyncWorker w = new MELVINIXAsyncWorker();
            w.Channel = this;
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "STARTCOMPLETED";
            c.Obj = w;
            SendProcessorEvent(c);
            return ret;
        }

        /// <summary>
        /// Appends attribute-style fields: fill and free sizes in queued mode, the unfinished count
        /// otherwise, followed by the base class's fields.
        /// </summary>
        public override void GetMonitorInfo(StringBuilder mesg, Int32 type)
        {
            mesg.AppendFormat(" isClosing='{0}'", m_isClosing.ToString());
            mesg.AppendFormat(" hasResource='{0}'", m_hasResource.ToString());
            mesg.AppendFormat(" isQueue='{0}'", m_isQueue.ToString());
            mesg.AppendFormat(" sending='{0}'", m_sending.ToString());
            if (IsQueue == 1)
            {
                mesg.AppendFormat(" fillSize='{0}'", m_fillSize);
                mesg.AppendFormat(" freeSize='{0}'", m_freeSize);
            }
            else
            {
                mesg.AppendFormat(" sendUnFinishCount='{0}'", m_sendUnFinishCount);
            }
            base.GetMonitorInfo(mesg, type);
        }

        /// <summary>
        /// Feeds each buffer segment of the stream to the five-argument Send and hands each result
        /// back to GetBuffers. The method returns 1 if GetBuffers does not throw, and 0 after
        /// logging an exception.
        /// </summary>
        public virtual Int32 Send(DJBufferStream stream, int timeout, object token)
        {
            Int32 ret = 0;
            try
            {
                stream.GetBuffers(delegate(byte[] bufferSend, int offsetSend, int countSend)
                {
                    return Send(bufferSend, offsetSend, countSend, timeout, token);
                }
                );
                ret = 1;
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("MELVINIXAsyncChannel::Send Stream Error ({0})", e.Message);
                this.GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, e, 10);
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Returns the byte count of the last chunk sent synchronously, the stream write result in
        /// queued mode, or the last ProcessSendAsync result in direct mode. A failure in any path
        /// closes the channel and returns 0.
        /// </summary>
        public virtual Int32 Send(Byte[] buffer, Int32 offset, Int32 count, Int32 timeout, object token)
        {
            Int32 ret = 0;
            try
            {
                int size = 0;
                // Synchronous path: splits the data into pieces no larger than the send buffer and
                // sends them one by one under the lock.
                if (timeout > 0)
                {
                    List<DJBuffer> list = new List<DJBuffer>();
                    size = FenroDex.SplitBuffer(buffer, offset, count, this.Resource.SendBuffer.Size, delegate(byte[] bufferSend, int offsetSend, int countSend)
                    {
                        DJBuffer djBuffer = new DJBuffer(bufferSend, offsetSend, countSend);
                        list.Add(djBuffer);
                        return 1;
                    }
                    );
                    // Splitting produced no chunks, so nothing is sent and 0 is returned without
                    // closing.
                    if (list.Count == 0)
                    {
                        return 0;
                    }
                    lock (m_resourceLockObj)
                    {
                        foreach (DJBuffer temp in list)
                        {
                            Byte[] tbuffer = temp.Buffer;
                            int toffset = temp.Offset;
                            int tsize = temp.Current;
                            try
                            {
                                ret = SendSync(tbuffer, toffset, tsize, timeout);
                                AddTotalSendCount(ret);
                                // A short synchronous send leaves the peer with partial data, so
                                // the channel is closed and the loop stops. For example, 1000
                                // bytes asked and 600 written returns 0.
                                if (ret != tsize)
                                {
                                    StringBuilder mesg = new StringBuilder();
                                    mesg.AppendFormat("MELVINIXAsyncChannel::Send Size Error ({0})({1})", ret, tsize);
                                    this.GenerateLogMessage(mesg);
                                    FenroDex.Log(mesg, 10);
                                    this.Container.CloseChannel(this);
                                    ret = 0;
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                StringBuilder mesg = new StringBuilder();
                                mesg.AppendFormat("MELVINIXAsyncChannel::Send Error ({0})", e.Message);
                                this.GenerateLogMessage(mesg);
                                FenroDex.LogException(mesg, e, 10);
                                this.Container.CloseChannel(this);
                                ret = 0;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Queued mode: the data is only appended here, and TrySend moves it to the
                    // socket.
                    if (this.IsQueue == 1)
                    {
                        // If Close has already run, nothing is written and ret stays 0, so the
                        // fill-error branch below closes the channel.
                        if (m_hasResource)
                        {
                            lock (m_resourceLockObj)
                            {
                                try
                                {
                                    ret = this.Resource.SendBufferStream.Write(buffer, offset, count);
                                    m_freeSize = this.Resource.SendBufferStream.FreeSize;
                                    m_fillSize = this.Resource.SendBufferStream.FillSize;
                                }
                                catch (Exception e)
                                {
                                    StringBuilder mesg = new StringBuilder();
                                    mesg.AppendFormat("MELVINIXAsyncChannel::Send Write Error ({0})", e.Message);
                                    this.GenerateLogMessage(mesg);
                                    FenroDex.LogException(mesg, e, 10);
                                    this.Container.CloseChannel(this);
                                    ret = 0;
                                }
                            }
                        }
                        // A write of 0 means the stream had no room or was skipped, so the channel
                        // is closed.
                        if (ret == 0)
                        {
                            StringBuilder mesg = new StringBuilder();
                            mesg.AppendFormat("MELVINIXAsyncChannel::Send Stream Fill Error ");
                            mesg.AppendFormat(",(FreeSize:{0})", m_freeSize);
                            mesg.AppendFormat(",(FillSize:{0})", m_fillSize);
                            this.GenerateLogMessage(mesg);
                            FenroDex.Log(mesg, 10);
                            this.Container.CloseChannel(this);
                        }
                        else if (SendUnFinishMaxSize > 0 && m_fillSize > SendUnFinishMaxSize)
                        {
                            StringBuilder mesg = new StringBuilder();
                            mesg.AppendFormat("MELVINIXAsyncChannel::Send Stream Fill Max Error ");
                            mesg.AppendFormat(",(FreeSize:{0})", m_freeSize);
                            mesg.AppendFormat(",(FillSize:{0})", m_fillSize);
                            mesg.AppendFormat(",(MaxSize:{0})", SendUnFinishMaxSize);
                            this.GenerateLogMessage(mesg);
                            FenroDex.Log(mesg, 10);
                            this.Container.CloseChannel(this);
                            ret = 0;
                        }
                        else
                        {
                            // Starts draining only if no queued send is already in progress.
                            TrySend();
                        }
                    }
                    else if (this.IsQueue == 0)
                    {
                        // Direct mode: each chunk is its own asynchronous send, counted as
                        // unfinished before it starts.
                        List<DJBuffer> list = new List<DJBuffer>();
                        size = FenroDex.SplitBuffer(buffer, offset, count, this.Resource.SendBuffer.Size, delegate(byte[] bufferSend, int offsetSend, int countSend)
                        {
                            DJBuffer djBuffer = new DJBuffer(bufferSend, offsetSend, countSend);
                            list.Add(djBuffer);
                            return 1;
                        }
                        );
                        if (list.Count == 0)
                        {
                            return 0;
                        }
                        lock (m_resourceLockObj)
                        {
                            foreach (DJBuffer temp in list)
                            {
                                Byte[] tbuffer = temp.Buffer;
                                int toffset = temp.Offset;
                                int tsize = temp.Current;
                                try
                                {
                                    // The increment comes before the check, so the chunk that goes
                                    // over the limit is also counted. With a limit of 512, the
                                    // 513th outstanding chunk closes the channel.
                                    int temp1 = Interlocked.Increment(ref m_sendUnFinishCount);
                                    if (this.SendUnFinishMaxCount > 0 && temp1 > this.SendUnFinishMaxCount)
                                    {
                                        StringBuilder mesg = new StringBuilder();
                                        mesg.AppendFormat("MELVINIXAsyncChannel::Send SendUnFinishCount Error ");
                                        mesg.AppendFormat(",(UnFinishCount:{0})", temp1);
                                        mesg.AppendFormat(",(UnFinishMaxCount:{0})", this.SendUnFinishMaxCount);
                                        this.GenerateLogMessage(mesg);
                                        FenroDex.Log(mesg, 10);
                                        this.Container.CloseChannel(this);
                                        ret = 0;
                                        break;
                                    }
                                    ret = ProcessSendAsync(tbuffer, toffset, tsize, timeout, token);
                                }
                                catch (Exception e)
                                {
                                    StringBuilder mesg = new StringBuilder();
                                    mesg.AppendFormat("MELVINIXAsyncChannel::Send Error ({0})", e.Message);
                                    this.GenerateLogMessage(mesg);
                                    FenroDex.LogException(mesg, e, 10);
                                    this.Container.CloseChannel(this);
                                    ret = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("MELVINIXAsyncChannel::Send Error ({0})", e.Message);
                this.GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, e, 10);
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Without a timeout argument, this always takes the asynchronous path with a null token.
        /// </summary>
        public override Int32 Send(Byte[] buffer, Int32 offset, Int32 count, Int32 timeout = 0)
        {
            return Send(buffer, offset, count, timeout, null);
        }

        /// <summary>
        /// Starts the asynchronous send with maxSize equal to count and returns 1 at once; the
        /// result arrives later through ProcessSENDCOMPLETED or ProcessSENDERROR.
        /// </summary>
        public virtual Int32 ProcessSendAsync(Byte[] buffer, Int32 offset, Int32 count, Int32 timeout, object token)
        {
            SendAsync(buffer, offset, count, count);
            return 1;
        }

        /// <summary>
        /// Moves at most one send-buffer's worth from the stream into Resource.SendBuffer and
        /// starts one asynchronous send. It only does so when the channel is open, has resources,
        /// has no send in progress and has data waiting.
        /// </summary>
        private void TrySend()
        {
            lock (m_resourceLockObj)
            {
                if (m_hasResource)
                {
                    if (!this.IsClosing)
                    {
                        if (m_sending == 0)
                        {
                            if (m_fillSize > 0)
                            {
                                DJBuffer buffer = this.Resource.SendBuffer;
                                if (buffer != null)
                                {
                                    int ret = 0;
                                    Byte[] tbuffer = buffer.Buffer;
                                    int toffset = buffer.Offset;
                                    int tsize = buffer.Size;
                                    // Refreshes the snapshots straight after the read so the size
                                    // limit in Send sees the reduced backlog.
                                    ret = this.Resource.SendBufferStream.Read(tbuffer, toffset, tsize);
                                    m_fillSize = this.Resource.SendBufferStream.FillSize;
                                    m_freeSize = this.Resource.SendBufferStream.FreeSize;
                                    if (ret > 0)
                                    {
                                        // Set before SendAsync so that a completion arriving at
                                        // once can clear it and call TrySend again.
                                        m_sending = 1;
                                        SendAsync(tbuffer, toffset, ret, ret);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a positive timeout, reads synchronously until count bytes arrive, with at most 10
        /// reads. Otherwise the arguments are ignored and an asynchronous receive is posted into
        /// Resource.ReceiveBuffer, returning 1.
        /// </summary>
        public override Int32 Receive(byte[] buffer, int offset, int count, int timeout)
        {
            Int32 ret = 0;
            try
            {
                if (timeout > 0)
                {
                    Int32 tryCount = 10;
                    Int32 totalSize = 0;
                    while (true)
                    {
                        tryCount--;
                        // Each read goes on from where the last one ended. For count 100 with
                        // reads of 40 and 60, totalSize is 100 and the loop stops.
                        ret = ReceiveSync(buffer, offset, count, timeout);
                        // A read below 1 discards the bytes already read and returns 0, so callers
                        // never see a partial result from a failed read.
                        if (ret < 1)
                        {
                            totalSize = 0;
                            break;
                        }
                        totalSize = totalSize + ret;
                        offset = offset + ret;
                        count -= ret;
                        if (count <= 0)
                        {
                            break;
                        }
                        // After ten reads the partial total is returned, which may be less than
                        // the count asked for.
                        if (tryCount == 0)
                        {
                            break;
                        }
                    }
                    ret = totalSize;
                }
                else
                {
                    var temp = Resource.ReceiveBuffer;
                    ReceiveAsync(temp.Buffer, temp.Offset, temp.Size);
                    ret = 1;
                }
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("MELVINIXAsyncChannel::Receive Error ({0})", e.Message);
                this.GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, e, 10);
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Subscribes before posting the first receive so that its completion reaches
        /// ReceiveMessageEvent, which keeps the receive loop going.
        /// </summary>
        public override int ReceiveMessage()
        {
            ReceiveEvent += new MELVINIXAsyncReceiveHandler(ReceiveMessageEvent);
            Receive(null, 0, 0, 0);
            return 1;
        }

        /// <summary>
        /// Keeps the loop going only while ProcessReceiveMessage returns a positive value; a zero
        /// or negative result closes the channel instead of posting another receive.
        /// </summary>
        private void ReceiveMessageEvent(Object sender, byte[] buffer, int offset, int transferred)
        {
            if (ProcessReceiveMessage(buffer, offset, transferred) > 0)
            {
                Receive(null, 0, 0, 0);
            }
            else
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("MELVINIXAsyncChannel::ReceiveMessageEvent Zero ");
                this.GenerateLogMessage(mesg);
                FenroDex.Log(mesg, 10);
                this.Container.CloseChannel(this);
            }
        }

        /// <summary>
        /// Sets up the same loop as ReceiveMessage, but completed data is not parsed and each
        /// completion just posts the next receive.
        /// </summary>
        public override int ReceiveTest()
        {
            int ret = 1;
            ReceiveEvent += new MELVINIXAsyncReceiveHandler(ReceiveTestEvent);
            Receive(null, 0, 0, 0);
            return ret;
        }

        private void ReceiveTestEvent(Object sender, byte[] buffer, int offset, int transferred)
        {
            Receive(null, 0, 0, 0);
        }

        /// <summary>
        /// Sends only the filled part of the buffer, djBuffer.Current, starting at its Offset.
        /// </summary>
        public virtual void SendAsync(DJBuffer djBuffer, int maxSize)
        {
            SendAsync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, maxSize);
        }

        public virtual void ReceiveAsync(DJBuffer djBuffer)
        {
            ReceiveAsync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current);
        }

        /// <summary>
        /// Empty in this class, so the asynchronous sends started by Send and TrySend have an
        /// effect only through an override.
        /// </summary>
        public virtual void SendAsync(Byte[] buffer, Int32 offset, Int32 count, int maxSize)
        {
        }

        /// <summary>
        /// Empty in this class, so Receive without a timeout posts nothing unless a subclass
        /// overrides this.
        /// </summary>
        public virtual void ReceiveAsync(Byte[] buffer, Int32 offset, Int32 count)
        {
        }

        /// <summary>
        /// Adds the bytes to the receive total, then calls all ReceiveEvent subscribers on the
        /// caller's thread. It always returns 1.
        /// </summary>
        public virtual Int32 OnReceive(Byte[] buffer, Int32 offset, Int32 transferred)
        {
            int ret = 1;
            AddTotalReceiveCount(transferred);
            if (ReceiveEvent != null)
            {
                ReceiveEvent(this, buffer, offset, transferred);
            }
            return ret;
        }

        /// <summary>
        /// Adds the bytes to the send total, then raises SendEvent with the token given when the
        /// send began.
        /// </summary>
        public virtual Int32 OnSend(Int32 transferred, object token)
        {
            int ret = 1;
            AddTotalSendCount(transferred);
            if (SendEvent != null)
            {
                SendEvent(this, transferred, token);
            }
            return ret;
        }

        /// <summary>
        /// ADDCHANNEL starts the channel; Start in turn posts STARTCOMPLETED to the worker.
        /// </summary>
        public virtual Int32 ProcessADDCHANNEL()
        {
            return Start();
        }

        public virtual void ProcessCLOSECHANNEL()
        {
            Close();
        }

        /// <summary>
        /// Finishes the start sequence that Start began by reporting success with Serial and Key,
        /// then calling Begin.
        /// </summary>
        public virtual void ProcessSTARTCOMPLETED()
        {
            StartOK(this.Serial, this.Key);
            Begin();
        }

        public virtual void ProcessSTARTERROR()
        {
        }

        /// <summary>
        /// Reports the completion first, then in queued mode clears the send flag and drains the
        /// next block, so the stream keeps emptying one send at a time.
        /// </summary>
        public virtual void ProcessSENDCOMPLETED(int count, object token)
        {
            this.OnSend(count, token);
            if (m_isQueue == 1)
            {
                m_sending = 0;
                TrySend();
            }
        }

        public virtual void ProcessSENDERROR(int count, object token)
        {
        }

        public virtual void ProcessRECEIVECOMPLETED(byte[] buffer, int offset, int transferred)
        {
            this.OnReceive(buffer, offset, transferred);
        }

        public virtual void ProcessRECEIVEERROR(int transferred)
        {
        }

        /// <summary>
        /// Runs the send check first and then the receive check.
        /// </summary>
        public virtual void ProcessALIVE()
        {
            CheckSendAlive();
            CheckReceiveAlive();
        }

        /// <summary>
        /// Only messages for which Filter returns a positive value are sent.
        /// </summary>
        public virtual void ProcessSENDMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            if (Filter(head, itemMap) > 0)
            {
                SendMessage(head, itemMap);
            }
        }

        /// <summary>
        /// Posts a SETKEY event with the key and this channel to the container rather than changing
        /// it directly. The watch-list methods below follow the same pattern with their own event
        /// names.
        /// </summary>
        public void SetKey(String key)
        {
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "SETKEY";
            c.Head.Value = key;
            c.Obj = this;
            Container.SendMessage(c);
        }

        public void AddWatchList(String list)
        {
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "ADDWATCHLIST";
            c.Head.Value = list;
            c.Obj = this;
            Container.SendMessage(c);
        }

        public void AddWatchLists(String list)
        {
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "ADDWATCHLISTS";
            c.Head.Value = list;
            c.Obj = this;
            Container.SendMessage(c);
        }

        public void RemoveWatchList(String list)
        {
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "REMOVEWATCHLIST";
            c.Head.Value = list;
            c.Obj = this;
            Container.SendMessage(c);
        }

        /// <summary>
        /// Carries no value, only this channel.
        /// </summary>
        public void RemoveWatchListAll()
        {
            DJEventContent c = new DJEventContent();
            c.Head.EventName = "REMOVEWATCHLISTALL";
            c.Obj = this;
            Container.SendMessage(c);
        }

        /// <summary>
        /// Hands the event to the worker processor, or drops it if none is set.
        /// </summary>
        public virtual void SendProcessorEvent(DJEventContent content)
        {
            if (WorkerProcess != null)
            {
                WorkerProcess.SendMessage(content);
            }
        }

        /// <summary>
        /// Stops TrySend from starting further queued sends.
        /// </summary>
        public virtual void SetCloseing()
        {
            m_isClosing = true;
        }

        /// <summary>
        /// Lowers the in-flight count raised in direct-mode Send, making room under
        /// SendUnFinishMaxCount.
        /// </summary>
        public void DecrementSendUnFinishCount()
        {
            Interlocked.Decrement(ref m_sendUnFinishCount);
        }

    }
}

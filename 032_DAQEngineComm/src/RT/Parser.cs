/*
 * Runs a fixed pool of worker threads that parse incoming FrameData. ParserMgr picks a Parser for
 * each frame, and the Parser queues it and wakes its own thread. That thread dequeues the frame,
 * dispatches it to RTData by kind, then hands it to FrameResourceMgr. Symbol frames are routed by
 * a hash of their ID, so one symbol's frames always land on the same thread and are handled in
 * arrival order. Call ParserMgr.Init before ProcFrameData, because both the parser list and each
 * Parser's event are created there.
 */
using DAQEngineComm.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DAQEngineComm.RT
{
    public class RTFieldValue
    {
        public const int _RT_NullValue = -999999999;
        /// <summary>
        /// Equals int.MinValue.
        /// </summary>
        public const int _RT_Int_InvalidValue = (-2147483647 - 1);//-2147483648
        public const double _RT_Double_InvalidValue = -2147483648.0;
    }

    public class Parser
    {
        /// <summary>
        /// Index of this parser in ParserMgr's list. It is also passed to the worker as its start
        /// argument.
        /// </summary>
        private int m_nID = -1;
        private Thread m_ProcThread = null;
        private AutoResetEvent m_AutoResetEvent = null;
        /// <summary>
        /// Written by Fini on the caller's thread and read by the worker loop, hence volatile.
        /// </summary>
        volatile private bool m_bDoProcExit = false;
        private ConcurrentQueue<FrameData> m_FrameQueue = new ConcurrentQueue<FrameData>();
        private RTData m_RTData = null;
        public Parser(RTData rtdata, int nID)
        {
            m_nID = nID;
            m_RTData = rtdata;
        }
        public bool Init()
        {
            // The event must exist before the thread starts, because DoProcess waits on it.
            m_AutoResetEvent = new AutoResetEvent(false);
            m_ProcThread = new Thread(DoProcess);
            m_ProcThread.Start(m_nID);
            return true;
        }
        public bool Fini()
        {
            // The flag is set before the signal, so a worker woken by Set sees the exit request on
            // its next check. Fini does not wait for the thread to end.
            m_bDoProcExit = true;
            m_AutoResetEvent.Set();
            return true;
        }

        public void ProcFrameData(FrameData data)
        {
            if(data == null || data.Frame == null)
            {
                return;
            }
            // Paired with the FrameResourceMgr.PushFrameData call the worker makes after
            // processing the frame.
            data.AddRef();
            m_FrameQueue.Enqueue(data);
            // If the worker is already awake, the event stays signaled and its next WaitOne
            // returns at once, so no frame is left waiting.
            m_AutoResetEvent.Set();
        }

        public int GetQueueSize()
        {
            // Counts by enumerating the queue, which gives a moment-in-time snapshot.
            var q = from A in m_FrameQueue
                    select A;
            return q.Count();
        }
        public int ThreadID
        {
            get { return m_nID; }
        }

        private void DoProcess(object arg)
        {
            int nID = (int)arg;
            try
            {
                while (true)
                {
                    // The flag is checked before each dequeue, so frames still queued when it is
                    // seen are not processed.
                    if (m_bDoProcExit)
                    {
                        break;
                    }
                    FrameData data = null;
                    try
                    {
                        // If a frame arrives between a failed TryDequeue and WaitOne, the Set
                        // already happened and WaitOne returns immediately.
                        if (m_FrameQueue.TryDequeue(out data))
                        {
                            ProcFrame(data);
                            //release frame, and data
                            FrameResourceMgr.instance.PushFrameData(data);
                        }
                        else
                        {
                            m_AutoResetEvent.WaitOne();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one frame is logged and the loop continues with the next
                        // one.
                        GlobalData.LogError("{0} {1}", ex.Message, ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("{0} {1} (Loop outside)", ex.Message, ex.StackTrace);
            }
            GlobalData.LogInfo("Leave Loop");
        }

        private void ProcFrame(FrameData data)
        {
            try
            {
                if (m_RTData != null)
                {
                    // Local server data is chosen first whatever IsRecover says. Otherwise live
                    // and recovered frames go to different RTData methods.
                    if (data.IsLocalServerData)
                    {
                        //via connect portal will feed message to here.
                        m_RTData.ProcServerQuoteOrTickList(data);
                    }
                    else if (!data.IsRecover)
                    {
                        //from RT feed
                        m_RTData.ProcFrame(data);
                    }
                    else
                    {
                        //from pulling recover data
                        m_RTData.ProcPullFrame(data);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("ProcFrame Fail, Ex={0} {1}", ex.Message, ex.StackTrace);
            }
        }

        public void ProcRecoverFrame(string strID, int nExchID, byte[] frameData, bool bIsSplitRecover = false)
        {
        }
        public ParserInfo GetInfo()
        {
            ParserInfo info = new ParserInfo();
            info.ThreadID = m_nID;
            // Reports "null" when Init has not created the thread.
            info.Status = m_ProcThread == null ? "null" : m_ProcThread.ThreadState.ToString();
            info.QueueSize = this.m_FrameQueue.Count();
            return info;
        }
    }

    public class ParserInfo
    {
        public int ThreadID
        {
            get;
            set;
        }
        public int QueueSize
        {
            get;
            set;
        }
        public string Status
        {
            get;
            set;
        }
    }

    public class ParserMgr
    {
        /// <summary>
        /// Used as the modulus when routing frames. With a count of 0 no parsers exist, so routing
        /// throws and the catch logs it.
        /// </summary>
        private int m_nThreads = 1;
        private bool m_bInit = false;
        private List<Parser> m_ParserList = new List<Parser>();
        private RTData m_RTData = null;
        public bool Init(int nThreadCount, RTData rtdata)
        {
            m_nThreads = nThreadCount;
            m_RTData = rtdata;
            // Parser i sits at index i, which the routing in ProcFrameData depends on.
            for(int i = 0; i < m_nThreads; i++)
            {
                Parser parser = new Parser(rtdata, i);
                m_ParserList.Add(parser);
                parser.Init();
            }
            m_bInit = true;
            return m_bInit;
        }

        public bool Fini()
        {
            foreach(Parser p in m_ParserList)
            {
                p.Fini();
            }
            // Workers are not joined. The pause only gives them time to see the exit flag before
            // the list is cleared.
            Thread.Sleep(200);
            m_ParserList.Clear();
            return true;
        }
        public int GetQueueSize()
        {
            int nTotal = 0;
            foreach (Parser p in m_ParserList)
            {
                nTotal += p.GetQueueSize();
            }
            return nTotal;
        }
        public void ProcFrameData(FrameData data)
        {
            try
            {
                int nIdx = 0;
                // Only symbol and extended frames are hashed. Every other frame goes to parser 0.
                if (FrameData.IsSymbol(data.nFrameType) || FrameData.IsExtendFrame(data.nFrameType))
                {
                    // The byte sum wraps modulo 256, and each char adds only its low byte. For
                    // example, "AB" gives 65 + 66 = 131, and with 4 threads 131 % 4 = 3, so it
                    // goes to parser 3. With more than 256 threads, the higher indices never
                    // receive symbol frames.
                    byte bySum = 0;
                    char[] arr = data.sID.ToCharArray();
                    for (int i = 0; i < arr.Length; i++)
                    {
                        bySum += (byte)arr[i];
                    }
                    nIdx = bySum % m_nThreads;
                    m_ParserList[nIdx].ProcFrameData(data);
                }
                else
                {
                    //If server send qupte&tick& rt info, those data will be send this chunk
                    m_ParserList[0].ProcFrameData(data);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        public void ProcRTMergeFrameData(FrameData data)
        {
            try
            {
                if (!FrameData.IsSymbol(data.nFrameType))
                {
                    FrameData.IsExtendFrame(data.nFrameType);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogError("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds a snapshot of each parser's thread index, thread state and queue length.
        /// </summary>
        public List<ParserInfo> GetParsersInfo()
        {
            List<ParserInfo> list = new List<ParserInfo>();
            foreach(Parser p in this.m_ParserList)
            {
                list.Add(p.GetInfo());
            }
            return list;
        }

    }
}

/*
 * Keeps a registry of asynchronous channels and spreads their work over a set of
 * MELVINIXAsyncWorkerProcessor instances, built in InitializeTask from the "worker" setting.
 * Public helpers such as AddChannel and CloseChannel only post events. ProcessEventContent applies
 * those events later to three shared indexes: serial to channel, key to serial list, and watch
 * name to serial list. An added channel gets a serial and the least-loaded worker, and that worker
 * is told at once. Close, alive and broadcast-send events are collected per worker during one
 * service call and sent as one BATCH event per worker at the end. Outgoing messages go to every
 * worker, or to channels chosen by key, serial or watch name, and incoming data reaches a channel
 * as a RECEIVECOMPLETED event.
 */
using System;
using System.Net.Sockets;
using System.Xml;
using ZentaVio.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using ZentaVio;

//数据处理：生成单个容器，发出创建连接进程的信号，设置环境常数，最多连接数，buffer数，保存连接，将连接安排到连接进程中去等待事处理事件，处理异步返回事件,
namespace ZentaVio.IO
{
    /// <summary>
    /// Runs as an event processor itself, and it owns the worker processors it creates. Lifecycle
    /// calls pass through to those workers before the base implementation runs.
    /// </summary>
    public class MELVINIXAsyncChannelContainer : DJEventProcessor
    {
        /// <summary>
        /// Counter that yields the next channel serial; it only grows, so it also shows how many
        /// channels have ever been added and appears in the monitor output.
        /// </summary>
        private int m_channelIndex;
        /// <summary>
        /// Read from the "isQueue" setting, default 1. It is copied onto each added channel and
        /// chooses the default async send event count in InitializeTask.
        /// </summary>
        private int m_isQueue;
        /// <summary>
        /// Default connection settings, given to channels that arrive without their own;
        /// InitializeTask also reads the connection limit and buffer sizes from it, so it must be
        /// set before initialization.
        /// </summary>
        public MELVINIXConnConfig ConnConfig
        {
            set;
            get;
        }
        /// <summary>
        /// Processor given to an added channel only when that channel has no Processor of its own.
        /// </summary>
        public DJEventProcessor Processor
        {
            set;
            get;
        }
        /// <summary>
        /// Receives the send and receive buffer pools in InitializeTask, so it must be assigned
        /// before that call.
        /// </summary>
        public MELVINIXResourceManager ResourceManager
        {
            set;
            get;
        }
        public DJEventProcessor Server
        {
            set;
            get;
        }
        /// <summary>
        /// Index in this list equals each worker's Seq, because InitializeTask assigns Seq = i
        /// while adding in order; DoBatchWorkerContent relies on that to look workers up by Seq.
        /// </summary>
        private List<MELVINIXAsyncWorkerProcessor> m_workerProcessList = new List<MELVINIXAsyncWorkerProcessor>();
        /// <summary>
        /// Maps serial string to channel object; a channel counts as registered only while its
        /// serial is here, and every Process handler checks this before acting.
        /// </summary>
        private Hashtable m_channelSerialMap = new Hashtable();
        /// <summary>
        /// Maps a key to a List&lt;string&gt; of serials, so several channels may share one key;
        /// lists can become empty and stay in the table.
        /// </summary>
        private Hashtable m_channelKeyMap = new Hashtable();
        /// <summary>
        /// Returns the live table that the event handlers change, not a snapshot.
        /// </summary>
        public Hashtable ChannelSerialMap
        {
            get
            {
                return m_channelSerialMap;
            }
        }
        public Hashtable ChannelKeyMap
        {
            get
            {
                return m_channelKeyMap;
            }
        }
        /// <summary>
        /// Worker Seq to the events waiting for that worker during the current service call;
        /// cleared at the start of each call and flushed at its end.
        /// </summary>
        private Dictionary<int, List<object>> m_batchWorkerContents = new Dictionary<int, List<object>>();
        /// <summary>
        /// Watch name to the serials subscribed to it; the reverse direction is kept in each
        /// channel's WatchList and both must be changed together.
        /// </summary>
        private Dictionary<string, List<string>> m_channelWatchListDic = new Dictionary<string, List<string>>();
        
        //初始化
        public override int InitializeTask()
        {
            TaskMode = 1;
            XmlNode confNode = Config.ConfNode;
            //创建worker
            int workers = FenroDex.GetDataValueInt(confNode, "worker", "1");
            for (int i = 0; i < workers; i++)
            {
                MELVINIXAsyncWorkerProcessor workerProcessor = new MELVINIXAsyncWorkerProcessor();
                workerProcessor.Seq = i;
                workerProcessor.Container = this;
                // Every worker shares this container's configuration node.
                workerProcessor.Config.SetConfig(confNode);
                workerProcessor.InitializeTask();
                m_workerProcessList.Add(workerProcessor);
                // Each worker's batch list is created here, so SetWorkerBatchContent can index by
                // Seq without a check.
                m_batchWorkerContents[i] = new List<object>();
            }

            m_isQueue = FenroDex.GetDataValueInt(confNode, "isQueue", "1");
            int maxConnection = ConnConfig.MaxConnection;
            int sendBufferPoolCount = FenroDex.GetDataValueInt(confNode, "sendCount", DJConstant.IO_SEND_BUFFER_COUNT.ToString());
            int receiveBufferPoolCount = FenroDex.GetDataValueInt(confNode, "receiveCount", DJConstant.IO_RECEIVE_BUFFER_COUNT.ToString());
            int sendBufferSize = ConnConfig.SendBufferSize;
            int receiveBufferSize = ConnConfig.ReceiveBufferSize;
            // With isQueue 0 the default is DJConstant.SOCKET_SEND_ASYNC_EVNET_COUNT, otherwise 0;
            // either way the "sendAsyncEventCount" setting overrides it.
            int sendAsyncEventDefaultCount = m_isQueue == 0 ? DJConstant.SOCKET_SEND_ASYNC_EVNET_COUNT : 0;
            int sendAsyncEventCount = FenroDex.GetDataValueInt(confNode, "sendAsyncEventCount", sendAsyncEventDefaultCount.ToString());
            //创建资源池
            ResourceManager.SendBufferPool = new DJBufferPool();
            // Pool names join this container's ToString() with "SEND" or "RECEIVE", for example
            // "X::SEND", which tells pools of different containers apart.
            ResourceManager.SendBufferPool.Name = String.Format("{0}::{1}", ToString(), "SEND");
            ResourceManager.ReceiveBufferPool = new DJBufferPool();
            ResourceManager.ReceiveBufferPool.Name = String.Format("{0}::{1}", ToString(), "RECEIVE");
            // Pools are created and named before Init so that Init works on these instances, sized
            // by the connection limit, pool counts, buffer sizes and async event count read above.
            ResourceManager.Init(maxConnection, sendBufferPoolCount, receiveBufferPoolCount, sendBufferSize, receiveBufferSize, sendAsyncEventCount);

            return base.InitializeTask();
        }
        //开始
        public override int StartTask(int threads)
        {
            // Each worker is started with the same thread count before the container's own task
            // starts.
            foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
            {
                workerProcessor.StartTask(threads);
            }
            return base.StartTask(threads);
        }

        //暂停
        public override int SuspendTask(int value)
        {
            // Suspend and finish follow the same order: workers first, then the base task.
            foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
            {
                workerProcessor.SuspendTask(value);
            }
            return base.SuspendTask(value);
        }
        //结束
        public override int FinishTask()
        {
            foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
            {
                workerProcessor.FinishTask();
            }
            return base.FinishTask();
        }
        /// <summary>
        /// Writes an XML-like fragment: the container element with channelIndex, the base monitor
        /// attributes, then each worker's own fragment nested in a wrapper element.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<MELVINIXAsyncChannelContainer channelIndex='{0}'", m_channelIndex.ToString());
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            //worker信息
            mesg.AppendFormat("<MELVINIXAsyncWorkerProcessors>");
            foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
            {
                workerProcessor.GetMonitorInfoSafe(mesg, type);
            }
            mesg.AppendFormat("</MELVINIXAsyncWorkerProcessors>");

            mesg.AppendFormat("</MELVINIXAsyncChannelContainer>");
            return 1;
        }
        /// <summary>
        /// Empties every per-worker list but keeps the lists, so the keys created in InitializeTask
        /// remain valid.
        /// </summary>
        private void CleanBatchWorkerContent()
        {
            foreach (KeyValuePair<int, List<object>> keyPair in m_batchWorkerContents)
            {
                keyPair.Value.Clear();
            }
        }
        /// <summary>
        /// Sends at most one BATCH event per worker per service call; workers with nothing
        /// collected get no event.
        /// </summary>
        private void DoBatchWorkerContent()
        {
            foreach (KeyValuePair<int, List<object>> keyPair in m_batchWorkerContents)
            {
                if (keyPair.Value.Count > 0)
                {
                    // The dictionary key is the worker's Seq, which equals its index in
                    // m_workerProcessList.
                    int key = keyPair.Key;
                    DJEventContent batchContent = new DJEventContent();
                    batchContent.Head.EventName = "BATCH";
                    // ToArray copies the collected events, so the next CleanBatchWorkerContent can
                    // clear the list without changing what was sent.
                    batchContent.Obj = keyPair.Value.ToArray();
                    //批量发送
                    m_workerProcessList[key].SendMessage(batchContent);
                }
            }
        }
        /// <summary>
        /// Queues an event for a worker instead of sending it, so it goes out in that worker's
        /// BATCH after all events of this call are handled.
        /// </summary>
        private void SetWorkerBatchContent(int seq, DJEventContent content)
        {
            m_batchWorkerContents[seq].Add(content);
        }
        //服务任务
        public override int ServiceTask()
        {
            // Always returns 1, even when an exception was caught and logged.
            int result = 1;
            try
            {
                // Order matters: clear, process, flush. If an exception escapes, the flush is
                // skipped and the next call's clean step drops whatever was collected.
                CleanBatchWorkerContent();

                ProcessEventContent(m_content);

                DoBatchWorkerContent();
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.Append("ServiceTask Error");
                FenroDex.LogException(mesg.ToString(), e);
            }
            return result;
        }
        /// <summary>
        /// Batch form of ServiceTask: every queued event is handled before one flush, so close,
        /// alive and broadcast events from the whole queue share one BATCH per worker.
        /// </summary>
        public override void ServiceTasks(int count, Queue<object> contents)
        {
            try
            {
                CleanBatchWorkerContent();

                foreach (object obj in contents)
                {
                    //处理事件
                    DJEventContent content = (DJEventContent)obj;
                    // Each queued object is cast to DJEventContent, so any other type raises an
                    // exception that ends the loop and is logged below.
                    ProcessEventContent(content);
                }

                DoBatchWorkerContent();
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.Append("ServiceTasks Error");
                FenroDex.LogException(mesg.ToString(), e);
            }
        }
        /// <summary>
        /// Dispatches on Head.EventName; unknown names are ignored. Obj is read as a channel up
        /// front, so for events that carry no channel the value is simply null.
        /// </summary>
        private void ProcessEventContent(DJEventContent content)
        {
            // For SETKEY, the watch-list events and SENDMESSAGE, Obj is read again inside the
            // handlers; this cast only serves the channel-based cases.
            MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;

            switch (content.Head.EventName)
            {
                case MELVINIXAsyncChannelContainerEventName.ADDCHANNEL:
                    ProcessADDCHANNEL(channel);
                    break;
                case MELVINIXAsyncChannelContainerEventName.CLOSECHANNEL:
                    // A CLOSECHANNEL event carries either a serial in Head.Value (from
                    // CloseChannel(string)) or the channel itself in Obj; the serial takes
                    // priority when present.
                    if (!String.IsNullOrEmpty(content.Head.Value))
                    {
                        ProcessCLOSECHANNEL(content.Head.Value);
                    }
                    else
                    {
                        ProcessCLOSECHANNEL(channel);
                    }
                    break;
                case MELVINIXAsyncChannelContainerEventName.CLOSECHANNELBYKEY:
                    ProcessCLOSECHANNELBYKEY(content.Head.Value);
                    break;
                case MELVINIXAsyncChannelContainerEventName.CLOSEALLCHANNEL:
                    ProcessCLOSEALLCHANNEL();
                    break;
                case MELVINIXAsyncChannelContainerEventName.DUPLICATEPEER:
                    ProcessDUPLICATEPEER(channel);
                    break;
                case MELVINIXAsyncChannelContainerEventName.SETKEY:
                    ProcessSETKEY(content);
                    break;
                case MELVINIXAsyncChannelContainerEventName.ADDWATCHLIST:
                    ProcessADDWATCHLIST(content);
                    break;
                case MELVINIXAsyncChannelContainerEventName.ADDWATCHLISTS:
                    ProcessADDWATCHLISTS(content);
                    break;
                case MELVINIXAsyncChannelContainerEventName.REMOVEWATCHLIST:
                    ProcessREMOVEWATCHLIST(content);
                    break;
                case MELVINIXAsyncChannelContainerEventName.REMOVEWATCHLISTALL:
                    ProcessREMOVEWATCHLISTALL(content);
                    break;
                case MELVINIXAsyncChannelContainerEventName.ALIVE:
                    ProcessALIVE(content);
                    break;
                case MELVINIXAsyncChannelContainerEventName.SENDMESSAGE:
                    ProcessSENDMESSAGE(content.Head, FenroDex.GetDJEventItemMap(content));
                    break;
                case MELVINIXAsyncChannelContainerEventName.RECEIVEMESSAGE:
                    ProcessRECEIVEMESSAGE(content.Head, FenroDex.GetDJEventItemMap(content));
                    break;
                case MELVINIXAsyncChannelContainerEventName.GENERATEMONITOR:
                    ProcessGENERATEMONITOR(content.Head, FenroDex.GetDJEventItemMap(content));
                    break;
                case MELVINIXAsyncChannelContainerEventName.GETOBJECTINFO:
                    ProcessGETOBJECTINFO(content.Head, FenroDex.GetDJEventItemMap(content));
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Channels are reported by the workers, not from this container's maps, so the callback
        /// sees each worker's own view.
        /// </summary>
        public void GetChannels(DJEventProcessorCallback callback)
        {
            foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
            {
                workerProcessor.GetChannels(callback);
            }
        }
        /// <summary>
        /// Registers a new channel and hands it to the least-loaded worker. Unlike close events,
        /// the worker's ADDCHANNEL is sent at once rather than batched, so a close for the same
        /// channel later in the same batch reaches the worker after the add.
        /// </summary>
        private void ProcessADDCHANNEL(MELVINIXAsyncChannel channel)
        {
            //设置关联SERIAL
            channel.Serial = (m_channelIndex++).ToString();
            //设置关联容器
            channel.Container = this;
            //设置处理进程
            channel.Processor = channel.Processor == null ? Processor : channel.Processor;
            //设置异步方式
            channel.IsQueue = m_isQueue;
            //设置连接参数
            if (channel.ConnConfig == null)
            {
                // A channel that brings its own ConnConfig or configuration node keeps it; only
                // missing ones are filled from the container.
                channel.ConnConfig = ConnConfig;
            }
            //设置配置
            if (channel.Config.ConfNode == null)
            {
                channel.Config.SetConfig(Config.ConfNode);
            }
            //保存连接：以SERIAL为key
            string serial = channel.Serial;
            // Key is read as the channel has it at registration; later changes go through SETKEY
            // so the key index stays in step.
            string key = channel.Key;
            // Serials come from the growing counter, for example "0", "1", "2", so Hashtable.Add
            // does not meet an existing entry here.
            if (!String.IsNullOrEmpty(serial))
            {
                //保存连接
                m_channelSerialMap.Add(serial, channel);
                //保存连接KEY
                if (!String.IsNullOrEmpty(key))
                {
                    // The key list is created on first use, and a serial is added only once, so a
                    // channel that is added again under the same key does not appear twice.
                    if (!m_channelKeyMap.ContainsKey(key))
                    {
                        m_channelKeyMap.Add(key, new List<string>());
                    }
                    List<string> channelSerialList = m_channelKeyMap[key] as List<string>;
                    //添加
                    if (!channelSerialList.Contains(serial))
                    {
                        channelSerialList.Add(serial);
                    }
                }
            }

            //添加worker：安排工作
            MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
            // A new worker object wraps the channel; closing later builds a separate one, so the
            // worker process must match channels, not worker objects.
            worker.Channel = channel;            
            //让worker安排在子处理进程中去执行SEND和RECEIVE
            DJEventContent wcontent = new DJEventContent();
            wcontent.Head.EventName = MELVINIXAsyncWorkerEventName.ADDCHANNEL;
            wcontent.Obj = worker;
            // The chosen worker is stored on the channel, because close and SETKEY later route to
            // channel.WorkerProcess.
            channel.WorkerProcess = GetWorketProcessor();
            // The count is raised before sending so the next GetWorketProcessor call already sees
            // this channel in the load.
            channel.WorkerProcess.ChannelCount++;
            channel.WorkerProcess.SendMessage(wcontent);
        }
        private void ProcessCLOSECHANNEL(string serial)
        {
            if (!String.IsNullOrEmpty(serial))
            {
                if (m_channelSerialMap.Contains(serial))
                {
                    MELVINIXAsyncChannel channel = m_channelSerialMap[serial] as MELVINIXAsyncChannel;
                    //设置关闭标志
                    channel.SetCloseing();
                    // The closing flag is set before unregistering, so send paths that test
                    // IsClosing skip the channel even before the worker has processed the close.
                    ProcessCLOSECHANNEL(channel);
                }
            }
        }
        /// <summary>
        /// Closes every channel registered under the key; an unknown or empty key does nothing.
        /// </summary>
        private void ProcessCLOSECHANNELBYKEY(string key)
        {
            if (!String.IsNullOrEmpty(key))
            {
                if (m_channelKeyMap.Contains(key))
                {
                    List<string> channelSerialList = m_channelKeyMap[key] as List<string>;
                    // The serial list is copied first because each ProcessCLOSECHANNEL removes its
                    // serial from this same list, and changing a List<T> during foreach throws.
                    string[] serials = channelSerialList.ToArray();
                    foreach (string serial in serials)
                    {
                        ProcessCLOSECHANNEL(serial);
                    }
                }
            }
        }
        /// <summary>
        /// Unregisters the channel from all three indexes and queues a CLOSECHANNEL for its worker.
        /// A channel whose serial is no longer in the map is skipped, so repeated close requests
        /// for the same channel have no further effect.
        /// </summary>
        private void ProcessCLOSECHANNEL(MELVINIXAsyncChannel channel)
        {
            //传递关闭事件: RECEIVE不会主动收到关闭事件，需要通过SEND传递过来，目的是为了让SEND先正常发送数据

            string serial = channel.Serial;
            // Key and watch entries are removed by the channel's current Key and WatchList, so
            // these must still match the indexes at this point.
            string key = channel.Key;
            //检查是否存在
            if (!String.IsNullOrEmpty(serial) && m_channelSerialMap.Contains(serial))
            {
                //移除SERIAL
                m_channelSerialMap.Remove(serial);
                //移除KEY
                if (!String.IsNullOrEmpty(key) && m_channelKeyMap.Contains(key))
                {
                    List<string> channelSerialList = m_channelKeyMap[key] as List<string>;
                    if (channelSerialList != null && channelSerialList.Contains(serial))
                    {
                        channelSerialList.Remove(serial);
                    }
                }
                //移除订阅            
                foreach (string watch in channel.WatchList)
                {
                    if (m_channelWatchListDic.ContainsKey(watch) && m_channelWatchListDic[watch].Contains(serial))
                    {
                        m_channelWatchListDic[watch].Remove(serial);
                    }
                }

                // As in ProcessADDCHANNEL, a fresh worker object carries the channel to the worker
                // process.
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = channel;
                //让worker停止工作
                DJEventContent wcontent = new DJEventContent();
                wcontent.Head.EventName = MELVINIXAsyncWorkerEventName.CLOSECHANNEL;
                wcontent.Obj = worker;
                // Lowering the count here, and not when the worker finishes, lets the next added
                // channel see the freed slot at once.
                channel.WorkerProcess.ChannelCount--;

                //发送worker关闭事件
                SetWorkerBatchContent(channel.WorkerProcess.Seq, wcontent);
            }
        }
        /// <summary>
        /// Closes every registered channel; a copy of the serial map is walked because each close
        /// removes its entry, and changing a Hashtable during enumeration throws.
        /// </summary>
        public void ProcessCLOSEALLCHANNEL()
        {
            // The copy holds the same channel objects, so the closes act on the live channels.
            Hashtable tempMaps = new Hashtable();
            foreach (DictionaryEntry entry in m_channelSerialMap)
            {
                tempMaps[entry.Key] = entry.Value;
            }
            foreach (DictionaryEntry entry in tempMaps)
            {
                MELVINIXAsyncChannel channel = entry.Value as MELVINIXAsyncChannel;
                ProcessCLOSECHANNEL(channel);
            }
        }
        /// <summary>
        /// Hands the peer's socket to a proxy peer by duplicating it for the proxy's process; a
        /// channel that is not a DJSocketAsyncPeer is ignored.
        /// </summary>
        private void ProcessDUPLICATEPEER(MELVINIXAsyncChannel channel)
        {
            DJSocketAsyncPeer peer = channel as DJSocketAsyncPeer;
            if (peer != null)
            {
                try
                {
                    // Proxy peers are found among the registered channels, so at least one must
                    // have been added through ADDCHANNEL.
                    DJDuplicateSocketProxyPeer proxyPeer = GetDuplicateProxyPeer();
                    if (proxyPeer != null)
                    {
                        // The proxy's Key is read as the target process id, with 0 when it cannot
                        // be read.
                        int pid = FenroDex.GetDataValueInt(proxyPeer.Key, "0");
                        //crate information
                        Socket socket = peer.SocketBase.Socket;
                        // Overlapped-only mode is set on the socket before it is duplicated.
                        socket.UseOnlyOverlappedIO = true;
                        //create a new proxy key definited as the proxy pid
                        SocketInformation socketInformation = socket.DuplicateAndClose(pid);
                        // Socket.DuplicateAndClose closes the local socket, so after this point
                        // only the proxy process can use the connection.
                        Hashtable itemMap = new Hashtable();
                        // Protocol information is sent as Base64 text under "protocolInformation"
                        // so it can travel in the item map.
                        itemMap["protocolInformation"] = Convert.ToBase64String(socketInformation.ProtocolInformation);
                        //iocp object process
                        //one way transfermission
                        DJEventContent content = FenroDex.CreateSystemEventContent(itemMap, 1);
                        // The item map is read back from the created content so that the head and
                        // items sent to the proxy are the system event's own.
                        itemMap = FenroDex.GetDJEventItemMap(content);
                        proxyPeer.SendMessage(content.Head, itemMap);
                        // Raising the count steers the next duplication to a different proxy when
                        // counts are close.
                        proxyPeer.DuplicateCount++;
                    }
                    else
                    {
                        // With no proxy registered the peer is closed, so the connection is
                        // dropped rather than kept.
                        peer.Close();
                        //map missed and then close the socket
                    }
                }
                catch (Exception e)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("MELVINIXAsyncChannelContainer::ProcessDUPLICATESOCKETPEER Error ");
                    channel.GenerateLogMessage(mesg);
                    FenroDex.LogException(mesg, e);
                }
            }
        }
        /// <summary>
        /// Picks the registered proxy peer with the lowest DuplicateCount, or null when none is
        /// registered.
        /// </summary>
        private DJDuplicateSocketProxyPeer GetDuplicateProxyPeer()
        {
            DJDuplicateSocketProxyPeer minPeer = null;
            //by the minmum duplicate count
            foreach (DictionaryEntry entry in m_channelSerialMap)
            {
                DJDuplicateSocketProxyPeer nextProxyPeer = entry.Value as DJDuplicateSocketProxyPeer;
                if (nextProxyPeer == null)
                {
                    continue;
                }
                // The first proxy found seeds the minimum.
                minPeer = minPeer == null ? nextProxyPeer : minPeer;
                // The comparison is >=, so on a tie the proxy met later in the Hashtable
                // enumeration wins; with counts 3 and 3, the second one enumerated is returned.
                if (minPeer.DuplicateCount >= nextProxyPeer.DuplicateCount)
                {
                    minPeer = nextProxyPeer;
                }
            }
            return minPeer;
        }
        /// <summary>
        /// Moves the channel's serial from its old key list to the one named in Head.Value, then
        /// forwards the same event to the channel's worker; the container does not assign
        /// channel.Key here.
        /// </summary>
        private void ProcessSETKEY(DJEventContent content)
        {
            MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
            string serial = channel.Serial;
            string oldKey = channel.Key;
            string newKey = content.Head.Value;
            //检查是否存在
            if (!String.IsNullOrEmpty(serial) && m_channelSerialMap.Contains(serial))
            {
                //处理就的KEY
                if (!String.IsNullOrEmpty(oldKey) && m_channelKeyMap.ContainsKey(oldKey))
                {
                    // The old key's list stays in the map even when it becomes empty.
                    List<string> channelSerialList = m_channelKeyMap[oldKey] as List<string>;
                    if (channelSerialList != null && channelSerialList.Contains(serial))
                    {
                        channelSerialList.Remove(serial);
                    }
                }
                //处理新的KEY
                if (!String.IsNullOrEmpty(newKey))
                {
                    // An empty new key only removes the serial from the old key, so SETKEY with no
                    // value leaves the channel under no key.
                    if (!m_channelKeyMap.ContainsKey(newKey))
                    {
                        m_channelKeyMap.Add(newKey, new List<string>());
                    }
                    List<string> channelSerialList = m_channelKeyMap[newKey] as List<string>;
                    //添加
                    if (!channelSerialList.Contains(serial))
                    {
                        channelSerialList.Add(serial);
                    }
                }

                // Forwarding happens only for registered channels, and only after both indexes are
                // updated.
                channel.WorkerProcess.SendMessage(content);
            }
        }
        /// <summary>
        /// Subscribes the channel to one watch name in Head.Value, recording it both in the watch
        /// dictionary and in the channel's WatchList; repeats are ignored on both sides.
        /// </summary>
        private void ProcessADDWATCHLIST(DJEventContent content)
        {
            MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
            string serial = channel.Serial;
            string newWatch = content.Head.Value;
            //检查是否存在
            if (!String.IsNullOrEmpty(channel.Serial) && m_channelSerialMap.ContainsKey(channel.Serial))
            {
                if (!String.IsNullOrEmpty(newWatch))
                {
                    if (!m_channelWatchListDic.ContainsKey(newWatch))
                    {
                        m_channelWatchListDic.Add(newWatch, new List<string>());
                    }
                    // The serial saved at the top is used here; it is the same value as
                    // channel.Serial checked above.
                    if (!m_channelWatchListDic[newWatch].Contains(serial))
                    {
                        m_channelWatchListDic[newWatch].Add(serial);
                    }
                    // The channel's own WatchList is what ProcessCLOSECHANNEL and
                    // ProcessREMOVEWATCHLISTALL walk to undo these entries.
                    if (!channel.WatchList.Contains(newWatch))
                    {
                        channel.WatchList.Add(newWatch);
                    }
                }
            }
        }
        /// <summary>
        /// Same as ADDWATCHLIST for a comma-separated list; for example "a,,b" splits into "a", ""
        /// and "b", and only "a" and "b" are subscribed.
        /// </summary>
        private void ProcessADDWATCHLISTS(DJEventContent content)
        {
            MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
            string serial = channel.Serial;
            // The value passes through FenroDex.GetDataValue with an empty-string default before
            // splitting.
            string newWatch = FenroDex.GetDataValue(content.Head.Value, string.Empty);
            // The split happens before the registration check, so an unregistered channel only
            // costs the split.
            string[] watchs = newWatch.Split(new char[]{','});
            //检查是否存在
            if (!String.IsNullOrEmpty(channel.Serial) && m_channelSerialMap.ContainsKey(channel.Serial))
            {
                // Each name is handled on its own, so one empty entry does not stop the rest.
                for (int i = 0; i < watchs.Length; i++)
                {
                    newWatch = watchs[i];
                    if (!String.IsNullOrEmpty(newWatch))
                    {
                        if (!m_channelWatchListDic.ContainsKey(newWatch))
                        {
                            m_channelWatchListDic.Add(newWatch, new List<string>());
                        }
                        if (!m_channelWatchListDic[newWatch].Contains(serial))
                        {
                            m_channelWatchListDic[newWatch].Add(serial);
                        }
                        if (!channel.WatchList.Contains(newWatch))
                        {
                            channel.WatchList.Add(newWatch);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unsubscribes the channel from the one watch name in Head.Value; a name it never had
        /// changes nothing.
        /// </summary>
        private void ProcessREMOVEWATCHLIST(DJEventContent content)
        {
            MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
            string serial = channel.Serial;
            string oldWatch = content.Head.Value;
            //检查是否存在
            if (!String.IsNullOrEmpty(channel.Serial) && m_channelSerialMap.ContainsKey(channel.Serial))
            {
                if (!String.IsNullOrEmpty(oldWatch))
                {
                    // The watch entry itself stays in the dictionary even when its serial list
                    // becomes empty.
                    if (m_channelWatchListDic.ContainsKey(oldWatch) && m_channelWatchListDic[oldWatch].Contains(serial))
                    {
                        m_channelWatchListDic[oldWatch].Remove(serial);
                    }
                    if (channel.WatchList.Contains(oldWatch))
                    {
                        channel.WatchList.Remove(oldWatch);
                    }
                }
            }
        }
        /// <summary>
        /// Removes every subscription of the channel; the channel stays registered.
        /// </summary>
        private void ProcessREMOVEWATCHLISTALL(DJEventContent content)
        {
            MELVINIXAsyncChannel channel = content.Obj as MELVINIXAsyncChannel;
            string serial = channel.Serial;
            //检查是否存在
            if (!String.IsNullOrEmpty(channel.Serial) && m_channelSerialMap.ContainsKey(channel.Serial))
            {
                // WatchList is copied with ToArray because entries are removed from it inside the
                // loop.
                foreach (string oldWatch in channel.WatchList.ToArray())
                {
                    if (!String.IsNullOrEmpty(oldWatch))
                    {
                        if (m_channelWatchListDic.ContainsKey(oldWatch) && m_channelWatchListDic[oldWatch].Contains(serial))
                        {
                            m_channelWatchListDic[oldWatch].Remove(serial);
                        }
                        if (channel.WatchList.Contains(oldWatch))
                        {
                            channel.WatchList.Remove(oldWatch);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The same content object is queued for every worker, so all workers get one reference to
        /// it in their BATCH.
        /// </summary>
        private void ProcessALIVE(DJEventContent content)
        {
            //发送给所有worker判断是否存活,监测连接是否被破坏
            foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
            {
                // Queued, not sent, so alive checks reach workers after any closes handled earlier
                // in the same service call.
                SetWorkerBatchContent(workerProcessor.Seq, content);
            }
        }
        /// <summary>
        /// Routes an outgoing message by Head.Type: 0 goes to every worker, 1 to channels under a
        /// key, 2 to one serial, 3 to subscribers of a watch name. Other types do nothing.
        /// </summary>
        private void ProcessSENDMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            //传输类型
            int transferType = head.Type;
            //传输值
            string value = head.Value;
            // For types 0 to 3 the outer content wraps the real message in Obj; types 1 to 3
            // unwrap it and send the inner head and items.
            switch (transferType)
            {
                case 0:
                    DJEventContent fcontent = FenroDex.GetDJEventContent(head, itemMap);
                    // For broadcast the wrapper itself is queued, not the inner content; the inner
                    // one is read only to reach the shared buffer resource.
                    DJEventContent scontent = (DJEventContent)fcontent.Obj;
                    DJBufferStreamResource resourceBC = scontent.Obj as DJBufferStreamResource;
                    if (resourceBC != null)
                    {
                        // The resource expects one checkout per worker; with 4 workers it is set
                        // to 4, matching the 4 queued copies below.
                        resourceBC.WaitCheckoutCount = m_workerProcessList.Count;
                    }
                    //发送给所有workerprocessor进程
                    foreach (MELVINIXAsyncWorkerProcessor receiver in m_workerProcessList)
                    {
                        // Broadcast is queued per worker and leaves in that worker's BATCH at the
                        // end of the service call.
                        SetWorkerBatchContent(receiver.Seq, fcontent);
                    }
                    break;
                case 1:
                    // The inner content replaces the wrapper, and its Obj may hold a shared buffer
                    // resource.
                    DJEventContent k1content = FenroDex.GetDJEventContent(head, itemMap);
                    k1content = (DJEventContent)k1content.Obj;
                    DJBufferStreamResource resourceKey = k1content.Obj as DJBufferStreamResource;
                    //根据关键字选出对应连接
                    if (m_channelKeyMap.ContainsKey(value))
                    {
                        List<string> serialList = m_channelKeyMap[value] as List<string>;
                        if (serialList != null)
                        {
                            head = k1content.Head;
                            itemMap = FenroDex.GetDJEventItemMap(k1content);
                            foreach (string serial in serialList)
                            {
                                // A serial still in a key list but gone from the serial map is
                                // skipped.
                                if (m_channelSerialMap.ContainsKey(serial))
                                {
                                    MELVINIXAsyncChannel receiver = m_channelSerialMap[serial] as MELVINIXAsyncChannel;
                                    // Channels already marked closing are skipped, and Filter must
                                    // return a positive value before a message is sent.
                                    if (receiver != null && !receiver.IsClosing)
                                    {
                                        // Filter sees the inner head and items, not the wrapper.
                                        if (receiver.Filter(head, itemMap) > 0)
                                        {
                                            receiver.SendMessage(head, itemMap);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The resource is checked in once after the loop, whether or not any channel
                    // matched the key.
                    if (resourceKey != null)
                    {
                        resourceKey.CheckInResource();
                    }
                    break;
                // Same as type 1 for the single channel whose serial is in Head.Value.
                case 2:
                    DJEventContent k2content = FenroDex.GetDJEventContent(head, itemMap);
                    k2content = (DJEventContent)k2content.Obj;
                    DJBufferStreamResource resourceSk = k2content.Obj as DJBufferStreamResource;
                    // An unknown serial still reaches the check-in below.
                    if (m_channelSerialMap.ContainsKey(value))
                    {
                        //重新处理事件内部包含字典
                        head = k2content.Head;
                        itemMap = FenroDex.GetDJEventItemMap(k2content);
                        MELVINIXAsyncChannel receiver = m_channelSerialMap[value] as MELVINIXAsyncChannel;
                        if (receiver != null && !receiver.IsClosing)
                        {
                            if (receiver.Filter(head, itemMap) > 0)
                            {
                                receiver.SendMessage(head, itemMap);
                            }
                        }
                    }
                    if (resourceSk != null)
                    {
                        resourceSk.CheckInResource();
                    }
                    break;
                // Same as type 1, but the serial list comes from the watch dictionary, so only
                // subscribers of the watch name in Head.Value receive it.
                case 3:
                    DJEventContent k3content = FenroDex.GetDJEventContent(head, itemMap);
                    k3content = (DJEventContent)k3content.Obj;
                    DJBufferStreamResource resourceWk = k3content.Obj as DJBufferStreamResource;
                    //根据关键字选出对应连接
                    if (m_channelWatchListDic.ContainsKey(value))
                    {
                        // The as-cast has no effect here because the dictionary already holds
                        // List<string> values.
                        List<string> serialList = m_channelWatchListDic[value] as List<string>;
                        if (serialList != null)
                        {
                            head = k3content.Head;
                            itemMap = FenroDex.GetDJEventItemMap(k3content);
                            foreach (string serial in serialList)
                            {
                                if (m_channelSerialMap.ContainsKey(serial))
                                {
                                    MELVINIXAsyncChannel receiver = m_channelSerialMap[serial] as MELVINIXAsyncChannel;
                                    if (receiver != null && !receiver.IsClosing)
                                    {
                                        if (receiver.Filter(head, itemMap) > 0)
                                        {
                                            receiver.SendMessage(head, itemMap);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // As with keys and serials, the resource goes back once whether or not any
                    // subscriber matched.
                    if (resourceWk != null)
                    {
                        resourceWk.CheckInResource();
                    }
                    break;
            }
        }
        /// <summary>
        /// Feeds data into a channel as though it had been received: Head.Type 1 picks by key, 2 by
        /// serial, and the content's Obj holds the bytes.
        /// </summary>
        private void ProcessRECEIVEMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            // Unlike SENDMESSAGE there is no inner wrapper; the content built from head and items
            // carries the byte array directly.
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            byte[] buffer = content.Obj as byte[];
            //传输类型
            int transferType = head.Type;
            //传输值
            string value = head.Value;
            MELVINIXAsyncChannel channel = null;
            // Types other than 1 and 2 leave the channel null, so nothing is delivered.
            if (transferType == 1)
            {
                if (m_channelKeyMap.ContainsKey(value))
                {
                    List<string> serialList = m_channelKeyMap[value] as List<string>;
                    // Only the first serial under the key is used. An empty list yields
                    // String.Empty, and no serial is ever empty, so the lookup fails and nothing
                    // is delivered.
                    string serial = serialList.Count > 0 ? serialList[0] : String.Empty;
                    if (m_channelSerialMap.ContainsKey(serial))
                    {
                        channel = m_channelSerialMap[serial] as MELVINIXAsyncChannel;
                    }
                }
            }
            else if (transferType == 2)
            {
                if (m_channelSerialMap.ContainsKey(value))
                {
                    channel = m_channelSerialMap[value] as MELVINIXAsyncChannel;
                }
            }
            if (channel != null)
            {
                // The worker is filled in like a completed receive: the buffer wraps the bytes and
                // Transferred is their full length, for example 512 for a 512-byte array.
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = channel;
                worker.Buffer = new DJBuffer(buffer);
                worker.Transferred = buffer.Length;
                //让SEND进程接收数据
                DJEventContent rcontent = new DJEventContent();
                rcontent.Head.EventName = "RECEIVECOMPLETED";
                rcontent.Obj = worker;
                // The event goes through the channel's own processor, not through a worker
                // processor.
                channel.SendProcessorEvent(rcontent);
            }
        }
        /// <summary>
        /// Queues a DUPLICATEPEER request instead of duplicating at once, so the work happens
        /// during ProcessEventContent alongside other changes to the maps.
        /// </summary>
        public void DuplicatePeer(MELVINIXAsyncChannel channel)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = MELVINIXAsyncChannelContainerEventName.DUPLICATEPEER;
            content.Obj = channel;
            SendMessage(content);
        }
        //发送给多个容器的辅助方法
        public void AddChannel(MELVINIXAsyncChannel channel)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = MELVINIXAsyncChannelContainerEventName.ADDCHANNEL;
            content.Obj = channel;
            SendMessage(content);
        }
        /// <summary>
        /// Sets the closing flag right away, so send routing skips the channel even before the
        /// queued close is handled.
        /// </summary>
        public void CloseChannel(MELVINIXAsyncChannel channel)
        {
            channel.SetCloseing();
            DJEventContent content = new DJEventContent();
            content.Head.EventName = MELVINIXAsyncChannelContainerEventName.CLOSECHANNEL;
            content.Obj = channel;
            SendMessage(content);
        }
        /// <summary>
        /// Closing by serial sets no flag now; ProcessCLOSECHANNEL(string) sets it when the event
        /// is handled, and an unknown serial is ignored then.
        /// </summary>
        public void CloseChannel(string serial)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = MELVINIXAsyncChannelContainerEventName.CLOSECHANNEL;
            content.Head.Value = serial;
            SendMessage(content);
        }
        /// <summary>
        /// Every channel under the key is closed when the event is handled; the set is the one
        /// registered at that time, not at posting.
        /// </summary>
        public void CloseChannelByKey(string key)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = MELVINIXAsyncChannelContainerEventName.CLOSECHANNELBYKEY;
            content.Head.Value = key;
            SendMessage(content);
        }
        /// <summary>
        /// Closes whatever is registered when the event is handled, including channels added after
        /// this call but before it.
        /// </summary>
        public void CloseAllChannel()
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = MELVINIXAsyncChannelContainerEventName.CLOSEALLCHANNEL;
            SendMessage(content);
        }

        /// <summary>
        /// Builds a monitor dump and writes it to the log. Head.Mode is a bit mask, and both
        /// optional sections test bit 0.
        /// </summary>
        private void ProcessGENERATEMONITOR(DJEventHead head, Hashtable itemMap)
        {
            StringBuilder mesg = new StringBuilder();
            int type = 0;
            // Only bit 0 of Mode is tested; for example Mode 1 or 3 includes the sections and Mode
            // 2 leaves just the container element.
            int mode = head.Mode;
            mesg.AppendFormat("\r\n<MELVINIXAsyncChannelContainer channelIndex='{0}' isQueue='{1}' ", m_channelIndex.ToString(), m_isQueue);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            // (int)Math.Pow(2, 0) is 1, so this is the same as testing mode & 1.
            if ((mode & ((int)Math.Pow(2, 0))) > 0)
            {
                //serial列表
                mesg.AppendFormat("<Serials count='{0}'>", m_channelSerialMap.Count);
                foreach (DictionaryEntry entry in m_channelSerialMap)
                {
                    mesg.AppendFormat("<Serial serial='{0}'>", entry.Key.ToString());
                }
                mesg.AppendFormat("</Serials>");
                //key列表
                mesg.AppendFormat("<Keys count='{0}'>", m_channelKeyMap.Count);
                foreach (DictionaryEntry entry in m_channelKeyMap)
                {
                    mesg.AppendFormat("<Key key='{0}'>", entry.Key.ToString());
                    List<string> serialList = entry.Value as List<string>;
                    if (serialList != null)
                    {
                        mesg.AppendFormat("<Serials count='{0}'>", serialList.Count);
                        foreach (string serial in serialList)
                        {
                            mesg.AppendFormat("<Serial serial='{0}' />", serial);
                        }
                        mesg.AppendFormat("</Serials>");
                    }
                    mesg.AppendFormat("</Key>");
                }
                mesg.AppendFormat("</Keys>");
                //监视字典列表
                mesg.AppendFormat("<WatchLists count='{0}'>", m_channelWatchListDic.Count);
                foreach (KeyValuePair<string, List<string>> keyPair in m_channelWatchListDic)
                {
                    mesg.AppendFormat("<List list='{0}'>", keyPair.Key.ToString());
                    List<string> serialList = keyPair.Value as List<string>;
                    if (serialList != null)
                    {
                        mesg.AppendFormat("<Serials count='{0}'>", serialList.Count);
                        foreach (string serial in serialList)
                        {
                            mesg.AppendFormat("<Serial serial='{0}' />", serial);
                        }
                        mesg.AppendFormat("</Serials>");
                    }
                    mesg.AppendFormat("</List>");
                }
                mesg.AppendFormat("</WatchLists>");
            }
            // This test is the same as the one above, so worker details appear exactly when the
            // index lists do.
            if ((mode & ((int)Math.Pow(2, 0))) > 0)
            {
                //worker信息
                mesg.AppendFormat("<MELVINIXAsyncWorkerProcessors>");
                foreach (MELVINIXAsyncWorkerProcessor workerProcessor in m_workerProcessList)
                {
                    workerProcessor.GetMonitorInfoSafe(mesg, type);
                }
                mesg.AppendFormat("</MELVINIXAsyncWorkerProcessors>");
            }
            mesg.AppendFormat("</MELVINIXAsyncChannelContainer>");
            // Putting a line break after every '>' places each tag on its own line in the log.
            string logmesg = mesg.ToString().Replace(">", ">\r\n");
            // The dump is logged at the ERROR level under the "container" and "monitor"
            // categories.
            FenroDex.Log(logmesg, DJLogType.ERROR, "container", "monitor");
        }
        /// <summary>
        /// Returns the worker with the fewest channels, or null when there are no workers.
        /// </summary>
        private MELVINIXAsyncWorkerProcessor GetWorketProcessor()
        {
            MELVINIXAsyncWorkerProcessor workerProcessor = null;
            //by the miniimum channel count
            foreach (MELVINIXAsyncWorkerProcessor nextWorkerProcessor in m_workerProcessList)
            {
                // The first worker seeds the choice, so ties keep the earliest worker in the list.
                workerProcessor = (workerProcessor == null) ? nextWorkerProcessor : workerProcessor;
                // The comparison is strict, so with counts 2, 1 and 1 the worker at index 1 is
                // chosen, not index 2.
                if (nextWorkerProcessor.ChannelCount < workerProcessor.ChannelCount)
                {
                    workerProcessor = nextWorkerProcessor;
                }
            }
            return workerProcessor;
        }        
    }
}

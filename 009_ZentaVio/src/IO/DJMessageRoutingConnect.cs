/*
 * Runs one routing socket connection that reconnects itself. Begin records the remote endpoint,
 * checks the accept protocol and starts receiving. Each framed packet goes to the processor as a
 * "ROUTINGRECEIVE" event that carries this connection's serial, its endpoint and the packet bytes.
 * Outgoing messages are turned into bytes by FenroDex and written with Send. Close sends a
 * "ROUTINGSUPPLIERCLOSE" event, waits one second and then uses CreateConnect to add a new
 * connection to the same address to the container, so every close, including a failed Begin,
 * leaves a replacement behind.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ZentaVio.IO
{
    /// <summary>
    /// 消息路由连接
    /// </summary>
    public class DJMessageRoutingConnect : DJSocketAsyncConnect
    {
        #region 成员变量

        /// <summary>
        /// Remote endpoint text that Begin captures; it is empty until then and becomes the Mesg of
        /// every received event.
        /// </summary>
        private string m_remoteIP = string.Empty;

        #endregion

        #region 虚拟接口实现

        #region 管理方法

        /// <summary>
        /// 初始化方法
        /// </summary>
        public override int Init()
        {
            System.Xml.XmlNode confNode = this.Config.ConfNode;
            return base.Init();
        }

        /* 连接管理 */

        /// <summary>
        /// 开始
        /// </summary>
        public override void Begin()
        {
            // The socket must already be connected, because RemoteEndPoint is read here; for an IP
            // endpoint the text has the form "address:port".
            this.m_remoteIP = this.SocketBase.Socket.RemoteEndPoint.ToString();

            // 处理连接
            if (this.DoAcceptProtocal() > 0)
            {
                // The base setup runs before ReceiveMessage so that the receive loop starts on a
                // fully begun connection.
                base.Begin();
                this.ReceiveMessage();
            }
            else
            {
                // This branch is reached only when an override of DoAcceptProtocal returns 0 or
                // less. Close already queues a replacement connection, and the exception then
                // aborts the caller's start.
                this.Close();
                throw new Exception();
            }
        }

        /// <summary>
        /// Base close runs first, then the notification and the reconnect. The one-second sleep
        /// blocks the thread that called Close.
        /// </summary>
        public override void Close()
        {
            base.Close();

            // 重新创建连接
            if (this.Processor != null)
            {
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "ROUTINGSUPPLIERCLOSE";
                content.Head.Value = this.ConnConfig.RemoteIP + ":" + this.ConnConfig.RemotePort;
                this.Processor.SendMessage(content);
            }
            System.Threading.Thread.Sleep(1000);
            // The replacement gets the same processor, config node, IP and port. Processor is
            // passed on even when it is null; only the notification above checks for null.
            DJMessageRoutingConnect channel = DJMessageRoutingConnect.CreateConnect(this.Processor, this.Config.ConfNode, this.ConnConfig.RemoteIP, this.ConnConfig.RemotePort);
            this.Container.AddChannel(channel);
        }
        #endregion

        #region 数据通信

        /// <summary>
        /// 同步阻塞数据接收
        /// </summary>
        public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
        {
        }

        /// <summary>
        /// 拆分批量接收数据
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> list = new List<DJBuffer>();

            // Framing is delegated entirely; the result is whatever GeneratePacketBuffers returns
            // for buffer[offset, offset+count).
            list = NORTALIN.DJXQMPacketMessage.GeneratePacketBuffers(buffer, offset, count);

            return list;
        }

        /// <summary>
        /// 接收过程
        /// </summary>
        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "ROUTINGRECEIVE";
            content.Head.Value = this.Serial;
            content.Head.Mesg = this.m_remoteIP;
            content.Obj = djBuffer.GetByte();
            // Always returns 1. Processor must be non-null here, or the call throws.
            this.Processor.SendMessage(content);

            return 1;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            // Returns 1 only when Send reports a positive length. It returns 0 when the payload is
            // not a byte array, when Send fails, or when an exception is caught.
            int ret = 0;

            try
            {
                DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                byte[] ss = content.Obj as byte[];
                // A null or non-byte[] Obj is dropped without any log entry.
                if (ss != null)
                {
                    int count = ss.Length;
                    int sendLen = this.Send(ss, 0, count);
                    // A zero or negative length counts as failure and is logged, for example
                    // "(LEN:0) (SIZE:128)". A positive short write still counts as success.
                    if (sendLen <= 0)
                    {
                        System.Text.StringBuilder logs = new System.Text.StringBuilder();
                        logs.AppendFormat("DJMessageRoutingConnect::SendMessage Error (LEN:{0}) (SIZE:{1})", sendLen.ToString(), count.ToString());
                        this.GenerateLogMessage(logs);
                        FenroDex.Log(logs);
                    }
                    else
                    {
                        ret = 1;
                    }
                }
            }
            catch (Exception e)
            {
                System.Text.StringBuilder logs = new System.Text.StringBuilder();
                logs.AppendFormat("DJMessageRoutingConnect::SendMessage Error ");
                this.GenerateLogMessage(logs);
                FenroDex.LogException(logs, e);
            }

            return ret;
        }
        #endregion

        #region 协议管理

        /// <summary>
        /// 处理接受协议, 1表示成功, -1表示错误
        /// </summary>
        public virtual int DoAcceptProtocal()
        {
            // The default always accepts by returning 1. The method is virtual, so a subclass can
            // reject the connection.
            int ret = 1;

            return ret;
        }
        #endregion

        #region 监控接口

        /// <summary>
        /// 获取监控
        /// </summary>
        public override void GetMonitorInfo(System.Text.StringBuilder mesg, int type)
        {
            base.GetMonitorInfo(mesg, type);
        }
        #endregion

        #endregion

        #region 静态方法

        /// <summary>
        /// Only builds and configures the channel; Init and Begin are not called here. The Key is
        /// the IP alone, so two connections to different ports on the same host share a Key.
        /// </summary>
        public static DJMessageRoutingConnect CreateConnect(DJEventProcessor processor, System.Xml.XmlNode configNode, string remoteIP, int remotePort)
        {
            DJMessageRoutingConnect hostConnect = null;

            // 生成内容
            MELVINIXConnConfig poolInfo = new MELVINIXConnConfig();
            poolInfo.MaxConnection = 100000; 
            poolInfo.RemoteIP = remoteIP;
            poolInfo.RemotePort = remotePort; 
            poolInfo.SendBufferSize = DJConstant.IO_SEND_BUFFER_SIZE; 
            poolInfo.ReceiveBufferSize = DJConstant.IO_RECEIVE_BUFFER_SIZE; 
            DJMessageRoutingConnect channel = new DJMessageRoutingConnect();
            channel.Processor = processor;
            channel.ConnConfig = poolInfo;
            channel.Config.SetConfig(configNode);
            channel.Key = remoteIP;
            hostConnect = channel;

            return hostConnect;
        }
        #endregion
    }
}

/*
 * Serves one accepted routing connection. Init takes the event processor from ConnConfig.Token,
 * and Begin starts receiving. Received packets go out as "ROUTINGRECEIVE" events in the same form
 * that DJMessageRoutingConnect uses. Unlike that class, a rejected accept asks the container to
 * close this channel instead of throwing, and Close does not reconnect.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace ZentaVio.IO
{
    /// <summary>
    /// 消息路由连接工厂
    /// </summary>
    public class DJMessageRoutingPeer : DJSocketAsyncPeer
    {
        #region 成员变量

        private string m_remoteIP = string.Empty;
        /// <summary>
        /// Set only in Init. If Token is not a DJEventProcessor it stays null, and the first
        /// received packet throws.
        /// </summary>
        private DJEventProcessor m_processor;
        #endregion

        #region 虚拟接口

        #region 管理方法

        /// <summary>
        /// 初始化方法
        /// </summary>
        public override int Init()
        {
            this.m_processor = this.ConnConfig.Token as DJEventProcessor;
            return base.Init();
        }

        /* 连接管理 */

        /// <summary>
        /// 开始
        /// </summary>
        public override void Begin()
        {
            this.m_remoteIP = this.SocketBase.Socket.RemoteEndPoint.ToString();

            // 处理连接
            if (this.DoAcceptProtocal() > 0)
            {
                base.Begin();
                this.ReceiveMessage();
            }
            else
            {
                // Hands the close to the container instead of throwing, so the accept path goes
                // on.
                this.Container.CloseChannel(this);
            }
        }

        /// <summary>
        /// A plain close with no event and no replacement connection.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }
        #endregion

        #region 数据通信

        /// <summary>
        /// 同步阻塞接收数据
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
            // Uses the processor taken from Token in Init, so Init must run before any packet
            // arrives.
            this.m_processor.SendMessage(content);

            return 1;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            // Success returns 0 and never 1. Only a non-positive Send length returns -1; a missing
            // byte payload or a caught exception also returns 0.
            int ret = 0;

            try
            {
                DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                byte[] ss = content.Obj as byte[];
                if (ss != null)
                {
                    int count = ss.Length;
                    int sendLen = this.Send(ss, 0, count);
                    if (sendLen <= 0)
                    {
                        ret = -1;

                        System.Text.StringBuilder logs = new System.Text.StringBuilder();
                        logs.AppendFormat("DJMessageRoutingPeer::SendMessage Error (LEN:{0}) (SIZE:{1})", sendLen.ToString(), count.ToString());
                        this.GenerateLogMessage(logs);
                        FenroDex.Log(logs);
                    }
                }
            }
            catch (Exception e)
            {
                System.Text.StringBuilder logs = new System.Text.StringBuilder();
                logs.AppendFormat("DJMessageRoutingPeer::SendMessage Error ");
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
        public int DoAcceptProtocal()
        {
            // Not virtual and always returns 1, so Begin always goes on to receive.
            int ret = 1;

            return ret;
        }
        #endregion
        #endregion
    }
}

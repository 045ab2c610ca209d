/*
 * Handles an accepted supplier-side socket peer that reads a first message synchronously and then
 * receives asynchronously, while sending events filtered by the peer's subscription. Begin runs
 * the accept step. If it received data, Begin starts the async receive and the base begin;
 * otherwise the container closes the channel. SplitReceiveMessage splits inbound data into
 * messages, and EndReceiveMessage decodes each one; an ID 4 event replaces the subscription and
 * the watch list. Outgoing events pass through Filter and SendMessage, which decrements TTL and
 * drops expired events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections;

namespace ZentaVio.IO
{
    public class DJSocketSupplierPeer : DJSocketAsyncPeer
    {
        /// <summary>
        /// Counts events dropped for expired TTL; reported only in monitor output.
        /// </summary>
        private int m_ttlErrorCount = 0;
        private int m_rFilter;
        private int m_sFilter;
        private string m_subscribe = string.Empty;
        private DJSocketEventHeadSubscribe m_headSubscribe;
        private string m_subscribeCookie = string.Empty;
        private string m_subscribeMessage = string.Empty;
        private string m_subscribeKey = string.Empty;

        /// <summary>
        /// Both filters default to 0. No send timeout is read, and sends use timeout 0.
        /// </summary>
        public override int Init()
        {
            m_rFilter = FenroDex.GetDataValueInt(this.Config.ConfNode, "rFilter", "0");
            m_sFilter = FenroDex.GetDataValueInt(Config.ConfNode, "sFilter", "0");
            return base.Init();
        }
        /// <summary>
        /// ReceiveMessage is started before the base Begin, and only when the accept step read at
        /// least one byte; a failed accept removes the peer through its container.
        /// </summary>
        public override void Begin()
        {
            if (DoAcceptProtocal() > 0)
            {
                ReceiveMessage();
                base.Begin();
            }
            else
            {
                Container.CloseChannel(this);
            }
        }
        /// <summary>
        /// Only the subscription check applies here; this method makes no watch-list key test,
        /// unlike DJSocketSupplierConnect.
        /// </summary>
        public override int Filter(DJEventHead head, Hashtable itemMap)
        {
            return DJEventDataFilter.CheckEventPublish(head, itemMap, m_headSubscribe);
        }

        /// <summary>
        /// Returns null instead of a partial list when splitting throws, after logging the error.
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> list = new List<DJBuffer>();

            try
            {
                list = FenroDex.SocketEventSplitReceiveMessage(buffer, offset, count);
            }
            catch (Exception e)
            {
                list = null;
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketSupplierPeer::SplitReceiveMessage Error ");
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, e, 10);
            }

            return list;
        }

        /// <summary>
        /// Decodes the message with the receive filter. Only an ID 4 event changes state: it stores
        /// cookie, message and key and rebuilds m_headSubscribe. When the returned key list is
        /// non-empty, it also replaces the whole watch list. Other events are not acted on here,
        /// and the method always returns 1.
        /// </summary>
        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            DJEventContent content = FenroDex.ProcessorSocketEventReceive(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, m_rFilter);

            if (content.Head.ID == 4)
            {
                m_subscribeCookie = content.Head.Cookie.ToString();
                m_subscribeMessage = content.Head.Mesg;
                m_subscribeKey = content.Head.Key;
                string subscribe = DJEventDataFilter.GetHeadSubscribe(content, ref m_headSubscribe);

                if (!string.IsNullOrEmpty(subscribe))
                {
                    RemoveWatchListAll();
                    AddWatchLists(subscribe);
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketSupplierPeer::EndReceiveMessage Subscribe ({0})({1})({2})", m_subscribeCookie, m_subscribeMessage, m_subscribeKey);
                GenerateLogMessage(sb);
                FenroDex.Log(sb, 10);
            }
            return 1;
        }

        /// <summary>
        /// The keep-alive is built with CreateEventHead(2, 0) and an empty map and goes through
        /// SendMessage, so TTL and the send filter apply.
        /// </summary>
        public override int SendAlive()
        {
            Hashtable itemMap = new Hashtable();
            DJEventHead head = FenroDex.CreateEventHead(2, 0);

            int ret = SendMessage(head, itemMap);

            return ret;
        }


        /// <summary>
        /// An event arriving with TTL 1 becomes 0 and is dropped, counted and reported as 1; TTL 2
        /// or more is encoded with the send filter and sent. Unlike DJSocketSupplierConnect, any
        /// Send result of at least 1 counts as success, not only the full size.
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            int ret = 0;
            head.TTL--;

            if (head.TTL > 0)
            {
                try
                {
                    byte[] sendBuffer;
                    int size = FenroDex.ProcessorSocketEventSend(head, itemMap, m_sFilter, out sendBuffer);
                    int ret1 = Send(sendBuffer, 0, size, 0);

                    if (ret1 < 1)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJSocketSupplierPeer::SendMessage Error Len:({0}) Size:({1})", ret1.ToString(), size.ToString());
                        GenerateLogMessage(sb);
                        FenroDex.Log(sb, 10);
                    }
                    else
                    {
                        ret = 1;
                    }
                }
                catch (Exception se)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJSocketSupplierPeer::SendMessage Error ");
                    GenerateLogMessage(sb);
                    FenroDex.LogException(sb, se, 10);
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketSupplierPeer::SendMessage TTL Error ");
                GenerateLogMessage(sb);
                FenroDex.Log(sb, 10);
                m_ttlErrorCount++;
                ret = 1;
            }


            return ret;
        }

        /// <summary>
        /// Blocks on one receive bounded by IO_RECEIVE_TIMEOUT. Returns 1 only when bytes arrived
        /// and EndReceiveMessage ran. A read of zero or fewer bytes clears the subscription and
        /// returns 0; an exception is logged and also gives 0.
        /// </summary>
        public int DoAcceptProtocal()
        {
            int ret = 0;
            DJBuffer djBuffer = Resource.ReceiveBuffer;

            try
            {
                int len = ReceiveSync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Size, DJConstant.IO_RECEIVE_TIMEOUT);
                if (len > 0)
                {
                    djBuffer.Current = len;
                    EndReceiveMessage(djBuffer);
                    ret = 1;
                }
                else
                {
                    m_headSubscribe = null;
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJSocketSupplierPeer::DoAcceptProtocal Error ({0})", len.ToString());
                    GenerateLogMessage(sb);
                    FenroDex.Log(sb, 10);
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketSupplierPeer::DoAcceptProtocal Error ");
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, e, 10);
            }

            return ret;
        }

        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" ttlErrorCount='{0}' rFilter='{1}' sFilter='{2}' ", m_ttlErrorCount.ToString(), m_rFilter.ToString(), m_sFilter.ToString());
            mesg.AppendFormat(" subscribeCookie='{0}' ", m_subscribeCookie.ToString());
            mesg.AppendFormat(" subscribeMessage='{0}' ", m_subscribeMessage.ToString());
            mesg.AppendFormat(" subscribeKey='{0}' ", m_subscribeKey.ToString());
            base.GetMonitorInfo(mesg, type);
        }
    }
}

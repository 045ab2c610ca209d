/*
 * Handles a supplier-side socket connection. It first reads one inbound event synchronously and
 * forwards it to the owning event processor, then sends events out under a subscription filter.
 * Init reads the receive filter, send filter and send timeout from configuration before the base
 * init. Begin runs the accept step and closes and throws if it fails. A subscription event with ID
 * 4 is not transmitted: it replaces the stored subscription and the key watch list, which Filter
 * then applies to the other outgoing events. Other events are sent only while their TTL, after
 * decrementing, stays above zero.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections;

namespace ZentaVio.IO
{
    public class DJSocketSupplierConnect : DJSocketConnect
    {
        /// <summary>
        /// Counts events dropped because their TTL ran out; it is only reported through
        /// GetMonitorInfo.
        /// </summary>
        private int m_ttlErrorCount = 0;
        private int m_rFilter;
        private int m_sFilter;
        private int m_sTimeout;
        /// <summary>
        /// Subscription rebuilt by GetHeadSubscribe from the last ID 4 event; set to null when the
        /// accept step receives nothing.
        /// </summary>
        private DJSocketEventHeadSubscribe m_headSubscribe;
        private string m_subscribeCookie = string.Empty;
        private string m_subscribeMessage = string.Empty;
        private string m_subscribeKey = string.Empty;

        private DJEventProcessor m_ownerProcessor;

        /// <summary>
        /// All three settings default to 0 when absent from the config node. If Owner is not a
        /// DJEventProcessor, m_ownerProcessor is null, so the accept step's forward throws and
        /// Begin closes and throws.
        /// </summary>
        public override int Init()
        {
            m_ownerProcessor = Owner as DJEventProcessor;
            m_rFilter = FenroDex.GetDataValueInt(this.Config.ConfNode, "rFilter", "0");
            m_sFilter = FenroDex.GetDataValueInt(Config.ConfNode, "sFilter", "0");
            m_sTimeout = FenroDex.GetDataValueInt(Config.ConfNode, "sTimeout", "0");

            return base.Init();
        }
        /// <summary>
        /// The base Begin runs only after the accept step succeeded; on failure the connection is
        /// closed and a bare Exception is thrown to the caller.
        /// </summary>
        public override void Begin()
        {
            if (DoAcceptProtocal() > 0)
            {
                base.Begin();
            }
            else
            {
                Close();
                throw new Exception();
            }
        }
        /// <summary>
        /// The watch list is emptied before the base close, so no key filter from this connection
        /// remains.
        /// </summary>
        public override void Close()
        {
            WatchList.Clear();

            base.Close();
        }

        /// <summary>
        /// The keep-alive goes through SendMessage with an empty item map, so it is encoded with
        /// the send filter and faces the same TTL check.
        /// </summary>
        public override int SendAlive()
        {
            Hashtable itemMap = new Hashtable();
            DJEventHead head = FenroDex.CreateEventHead(2, 0);

            return (SendMessage(head, itemMap));

        }

        /// <summary>
        /// ID 4 events always pass. Others must pass the subscription check and, when a watch list
        /// exists, carry a key that is in it; an empty key is let through. Example: with watch list
        /// {A, B}, key C gives 0, while key A or an empty key keeps the check's result.
        /// </summary>
        public override int Filter(DJEventHead head, Hashtable itemMap)
        {
            int ret = 1;

            if (head.ID == 4)
            {
                ret = 1;
            }
            else
            {
                ret = DJEventDataFilter.CheckEventPublish(head, itemMap, m_headSubscribe);

                if (ret > 0)
                {
                    string key = FenroDex.GetDataValue(head.Key);
                    if ((WatchList.Count > 0) && (!string.IsNullOrEmpty(key)) && (!WatchList.Contains(key)))
                    {
                        ret = 0;
                    }
                }
            }
            return ret;
        }

        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            int ret = 0;

            // A subscription event only updates local state and is reported as sent with 1;
            // nothing goes on the wire.
            if (head.ID == 4)
            {
                m_subscribeCookie = head.Cookie.ToString();
                m_subscribeMessage = head.Mesg;
                m_subscribeKey = head.Key;
                string subscribe = DJEventDataFilter.GetHeadSubscribe(m_subscribeCookie, m_subscribeMessage, m_subscribeKey, ref m_headSubscribe);

                // An empty result keeps the previous watch list. Otherwise the comma-separated
                // keys replace it without duplicates: "A,B,A" yields {A, B}.
                if (!string.IsNullOrEmpty(subscribe))
                {
                    WatchList.Clear();
                    string[] keys = subscribe.Split(',');
                    for (int i = 0; i < keys.Length; i++)
                    {
                        subscribe = keys[i];
                        if (!WatchList.Contains(subscribe))
                        {
                            WatchList.Add(subscribe);
                        }
                    }
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketSupplierConnect::SendMessage Subscribe ({0})({1})({2})", m_subscribeCookie, m_subscribeMessage, m_subscribeKey);
                GenerateLogMessage(sb);
                FenroDex.Log(sb, 10);
                ret = 1;
            }
            else
            {
                // TTL is decremented before the check. An event arriving with TTL 1 becomes 0 and
                // is dropped; one arriving with TTL 3 is sent with 2.
                head.TTL--;
                if (head.TTL > 0)
                {
                    try
                    {
                        byte[] sendBuffer;
                        int size = FenroDex.ProcessorSocketEventSend(head, itemMap, m_sFilter, out sendBuffer);
                        int sendLen = Send(sendBuffer, 0, size, m_sTimeout);

                        // Success needs the whole encoded size to be sent; a short send is logged
                        // and returns 0.
                        if (sendLen != size)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("DJSocketSupplierConnect::SendMessage Error Len:({0}) Size:({1})", sendLen.ToString(), size.ToString());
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
                        sb.AppendFormat("DJSocketSupplierConnect::SendMessage Error ");
                        GenerateLogMessage(sb);
                        FenroDex.LogException(sb, se, 10);
                    }
                }
                else
                {
                    // An expired TTL is counted and still returns 1, so callers do not see it as a
                    // send failure.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJSocketSupplierConnect::SendMessage Error TTL ");
                    GenerateLogMessage(sb);
                    FenroDex.Log(sb, 10);
                    m_ttlErrorCount++;
                    ret = 1;
                }
            }


            return ret;
        }

        /// <summary>
        /// Reads the first inbound message with a blocking receive bounded by IO_RECEIVE_TIMEOUT,
        /// decodes it with the receive filter and passes it to the owning processor. A receive of
        /// zero or fewer bytes clears the subscription and is logged but still returns 1. Only an
        /// exception gives 0, which makes Begin close the connection.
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
                    // Current records how many bytes of the buffer hold received data.
                    djBuffer.Current = len;

                    DJEventContent content = FenroDex.ProcessorSocketEventReceive(djBuffer.Buffer, djBuffer.Offset, len, m_rFilter);
                    m_ownerProcessor.SendMessage(content);
                }
                else
                {
                    m_headSubscribe = null;
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJSocketSupplierConnect::DoAcceptProtocal Error ({0})", len.ToString());
                    GenerateLogMessage(sb);
                    FenroDex.Log(sb, 10);
                }

                ret = 1;
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketSupplierConnect::DoAcceptProtocal Error ");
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

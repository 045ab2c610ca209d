/*
 * Provides an outbound TCP peer: Init resolves the remote endpoint from ConnConfig and creates a
 * matching socket, and Start issues an asynchronous connect to it. Begin checks the established
 * socket and closes the channel when its local and remote ports are equal. Init must succeed
 * before Start does anything, because Start needs the endpoint it sets.
 */
namespace ZentaVio.IO
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    public class DJSocketAsyncConnect : DJSocketAsyncPeer
    {
        private IPEndPoint m_remoteEndPoint;

        /// <summary>
        /// If both endpoints are known and share a port number, the channel is closed through the
        /// container and the event is logged.
        /// </summary>
        public override void Begin()
        {
            if (base.SocketBase.Socket != null)
            {
                IPEndPoint remoteEndPoint = base.SocketBase.Socket.RemoteEndPoint as IPEndPoint;
                IPEndPoint localEndPoint = base.SocketBase.Socket.LocalEndPoint as IPEndPoint;
                if (((localEndPoint != null) && (remoteEndPoint != null)) && (localEndPoint.Port == remoteEndPoint.Port))
                {
                    base.Container.CloseChannel(this);
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJSocketAsyncConnect::Begin Error Same Port ", new object[0]);
                    base.GenerateLogMessage(mesg);
                    FenroDex.Log(mesg, 10, null);
                }
            }
        }

        /// <summary>
        /// Returns base.Init's result on success and 0 when resolving the endpoint or creating the
        /// socket throws.
        /// </summary>
        public override int Init()
        {
            int num = 0;
            MELVINIXConnConfig connConfig = base.ConnConfig;
            string strSrc = FenroDex.GetDataValue(connConfig.RemoteIP, string.Empty, 0);
            int port = connConfig.RemotePort;
            try
            {
                num = base.Init();
                this.m_remoteEndPoint = DJSocketBase.GetIPEndPoint(strSrc, port, 0x2710, 1);
                base.SocketBase.Socket = new Socket(this.m_remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (SocketException exception)
            {
                num = 0;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJSocketAsyncConnect::Init Error ({0})({1})({2}:{3})", new object[] { exception.ErrorCode.ToString(), exception.Message, strSrc, port.ToString() });
                FenroDex.LogException(mesg, exception, 10, null);
            }
            catch (Exception exception2)
            {
                num = 0;
                StringBuilder builder2 = new StringBuilder();
                builder2.AppendFormat("DJSocketAsyncConnect::Init Error ({0})({1}:{2})", exception2.Message, strSrc, port.ToString());
                FenroDex.LogException(builder2, exception2, 10, null);
            }
            return num;
        }

        /// <summary>
        /// A zero-length buffer is set, so the connect sends no data with it. A false return from
        /// ConnectAsync means the connect finished synchronously with no completion callback, so
        /// base.Start runs directly. The method returns 1 once the connect is issued, before it has
        /// necessarily completed.
        /// </summary>
        public override int Start()
        {
            int num = 0;
            try
            {
                if (this.m_remoteEndPoint != null)
                {
                    base.SocketResource.SendAsync.RemoteEndPoint = this.m_remoteEndPoint;
                    base.SocketResource.SendAsync.SetBuffer(new byte[0], 0, 0);
                    if (!base.SocketBase.Socket.ConnectAsync(base.SocketResource.SendAsync))
                    {
                        base.Start();
                    }
                    num = 1;
                }
            }
            catch (SocketException exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJSocketAsyncConnect::Start Error ({0})({1})({2}))", exception.ErrorCode.ToString(), exception.Message, this.m_remoteEndPoint.ToString());
                base.GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            catch (Exception exception2)
            {
                StringBuilder builder2 = new StringBuilder();
                builder2.AppendFormat("DJSocketAsyncConnect::Start Error ({0}))({1})", exception2.Message, this.m_remoteEndPoint.ToString());
                base.GenerateLogMessage(builder2);
                FenroDex.LogException(builder2, exception2, 10, null);
            }
            return num;
        }
    }
}

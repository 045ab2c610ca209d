/*
 * Provides a listening-socket peer: Init binds and listens on the configured local endpoint, and
 * Start issues asynchronous accepts. Each accepted socket is wrapped in a new peer from
 * CreateAcceptPeer and added to the container. The generic subclass supplies the concrete peer
 * type. ListenServer comes from ConnConfig.Token and receives an ACCEPTRESTART event when
 * re-arming the accept fails.
 */
namespace ZentaVio.IO
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;

    public class DJSocketAsyncAccept : DJSocketAsyncPeer, IDJIOAsyncAccept
    {
        /// <summary>
        /// Bound endpoint; it stays null if Init fails before binding, and then Start does nothing
        /// and returns 0.
        /// </summary>
        private IPEndPoint m_localEndPoint;
        /// <summary>
        /// Set to 1 once bind and listen have succeeded.
        /// </summary>
        private int m_acceptState = 0;

        /// <summary>
        /// Returns null here; DJSocketAsyncAccept&lt;T&gt; overrides it to create the peer used for
        /// each accepted socket.
        /// </summary>
        public virtual DJSocketAsyncPeer CreateAcceptPeer()
        {
            return null;
        }

        /// <summary>
        /// Reads the local IP (empty when unset) and port from ConnConfig, then creates, binds and
        /// listens on a TCP socket. It returns base.Init's result on success and 0 on any
        /// exception.
        /// </summary>
        public override int Init()
        {
            int num = 0;
            MELVINIXConnConfig connConfig = base.ConnConfig;
            this.ListenServer = connConfig.Token as DJEventProcessor;
            string strSrc = FenroDex.GetDataValue(connConfig.LocalIP, string.Empty, 0);
            int port = connConfig.LocalPort;
            try
            {
                num = base.Init();
                this.m_localEndPoint = DJSocketBase.GetIPEndPoint(strSrc, port, 1, 1);
                base.SocketBase.Socket = new Socket(this.m_localEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                base.SocketBase.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                // For an IPv6 endpoint, the endpoint is rebuilt with mode 2 and IPv6Only is
                // cleared, so the dual-mode socket also accepts IPv4 clients.
                if (this.m_localEndPoint.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    this.m_localEndPoint = DJSocketBase.GetIPEndPoint(strSrc, port, 1, 2);
                    base.SocketBase.Socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
                    base.SocketBase.Socket.Bind(this.m_localEndPoint);
                }
                else
                {
                    base.SocketBase.Socket.Bind(this.m_localEndPoint);
                }
                // Asks for int.MaxValue as the backlog; the operating system limits it to its own
                // maximum.
                base.SocketBase.Socket.Listen(0x7fffffff);
                this.m_acceptState = 1;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJSocketAsyncAccept::Init OK ({0}:{1})", strSrc, port.ToString());
                FenroDex.Log(mesg, 10, null);
            }
            catch (SocketException exception)
            {
                num = 0;
                StringBuilder b = new StringBuilder();
                b.AppendFormat("DJSocketAsyncAccept::Init Error ({0})({1})({2}:{3})", new object[] { exception.ErrorCode.ToString(), exception.Message, strSrc, port.ToString() });
                // For this specific error code, every active TCP connection and listener on the
                // same port is added to the log text, to show what already holds the port.
                if (exception.ErrorCode == 0x271d)
                {
                    IPGlobalProperties iPGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                    TcpConnectionInformation[] activeTcpConnections = iPGlobalProperties.GetActiveTcpConnections();
                    if (activeTcpConnections != null)
                    {
                        foreach (TcpConnectionInformation information in activeTcpConnections)
                        {
                            if (information.LocalEndPoint.Port == port)
                            {
                                b.AppendFormat("[User LocalPort:({0}),RemotePort:({1}),State:({2})]", information.LocalEndPoint, information.RemoteEndPoint, information.State);
                            }
                        }
                    }
                    IPEndPoint[] activeTcpListeners = iPGlobalProperties.GetActiveTcpListeners();
                    if (activeTcpListeners != null)
                    {
                        foreach (IPEndPoint point2 in activeTcpListeners)
                        {
                            if (point2.Port == port)
                            {
                                b.AppendFormat("[Listen:({0})]", point2);
                            }
                        }
                    }
                }
                FenroDex.LogException(b, exception, 10, null);
            }
            catch (Exception exception2)
            {
                num = 0;
                StringBuilder builder2 = new StringBuilder();
                builder2.AppendFormat("DJSocketAsyncAccept::Init Error ({0})({1}:{2})", exception2.Message, strSrc, port.ToString());
                FenroDex.LogException(builder2, exception2, 10, null);
            }
            return num;
        }

        /// <summary>
        /// Hands the completed socket to a new peer and re-arms the accept; if re-arming returns
        /// less than 1, ListenServer is asked to restart.
        /// </summary>
        public override int OnAccept(Socket socket)
        {
            int num = 1;
            this.SetSocketToContainer(socket);
            if ((num = this.Start()) < 1)
            {
                this.Restart();
            }
            return num;
        }

        /// <summary>
        /// Posts an ACCEPTRESTART event carrying this accept object to ListenServer.
        /// </summary>
        public void Restart()
        {
            DJEventContent content;
            content = new DJEventContent();
            content.Head.EventName = "ACCEPTRESTART";
            content.Obj = this;
            this.ListenServer.SendMessage(content);
        }

        public virtual void SetSocketToContainer(Socket socket)
        {
            DJSocketAsyncPeer acceptPeer = this.CreateAcceptPeer();
            acceptPeer.SocketBase.Socket = socket;
            base.Container.AddChannel(acceptPeer);
        }

        /// <summary>
        /// AcceptSocket must be null before each AcceptAsync call. A false return means the accept
        /// finished synchronously with no completion callback, so the loop handles that socket
        /// inline and re-arms until a call stays pending.
        /// </summary>
        public override int Start()
        {
            int num = 0;
            try
            {
                if (this.m_localEndPoint != null)
                {
                    base.SocketResource.ReceiveAsync.AcceptSocket = null;
                    while (!base.SocketBase.Socket.AcceptAsync(base.SocketResource.ReceiveAsync))
                    {
                        Socket acceptSocket = base.SocketResource.ReceiveAsync.AcceptSocket;
                        this.SetSocketToContainer(acceptSocket);
                        base.SocketResource.ReceiveAsync.AcceptSocket = null;
                    }
                    // The current tick count serves as the start identifier.
                    base.StartOK(DateTime.Now.Ticks.ToString(), string.Empty);
                    num = 1;
                }
            }
            catch (SocketException exception)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJSocketAsyncAccept::Start Error ({0})({1})({2}))", exception.ErrorCode.ToString(), exception.Message, this.m_localEndPoint.ToString());
                base.GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, exception, 10, null);
            }
            catch (Exception exception2)
            {
                StringBuilder builder2 = new StringBuilder();
                builder2.AppendFormat("DJSocketAsyncAccept::Start Error ({0}))({1})", exception2.Message, this.m_localEndPoint.ToString());
                base.GenerateLogMessage(builder2);
                FenroDex.LogException(builder2, exception2, 10, null);
            }
            return num;
        }

        public DJEventProcessor ListenServer { get; set; }

        public int AcceptState
        {
            get
            {
                return this.m_acceptState;
            }
            set
            {
                this.m_acceptState = value;
            }
        }
    }

    /// <summary>
    /// T needs a public parameterless constructor, which Activator.CreateInstance uses to build one
    /// peer per accepted socket.
    /// </summary>
    public class DJSocketAsyncAccept<T> : DJSocketAsyncAccept where T : DJSocketAsyncPeer, new()
    {
        public override DJSocketAsyncPeer CreateAcceptPeer()
        {
            return Activator.CreateInstance<T>();
        }
    }
}

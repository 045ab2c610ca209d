/*
 * Sets up a UDP socket for multicast or broadcast traffic and exposes it as a channel with
 * synchronous send and receive. Init first initialises the base channel and the shared
 * DJSocketBase. SocketInit then creates, configures and binds the socket. Last, fixed send and
 * receive endpoints are built from the configured remote address and port. Start begins the
 * channel only when Init produced a local endpoint, and the send and receive overrides hand those
 * stored endpoints to DJSocketBase. Logging and monitor output combine this channel's base data
 * with the socket wrapper's.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJSocketMulticast : MELVINIXChannel
    {
        public DJSocketBase SocketBase { get { return m_socketBase; } }
        public EndPoint SendEndPoint { get { return m_sendEndPoint; } }
        public EndPoint ReceiveEndPoint { get { return m_receiveEndPoint; } }

        private DJSocketBase m_socketBase = new DJSocketBase();
        private IPEndPoint m_localEndPoint;
        private EndPoint m_sendEndPoint;
        private EndPoint m_receiveEndPoint;

        /// <summary>
        /// Compares text forms only, so the address counts as broadcast only when its string equals
        /// the standard broadcast address text.
        /// </summary>
        public static bool IsBroadcastIP(string ipAddress)
        {
            return (ipAddress == IPAddress.Broadcast.ToString());
        }

        /// <summary>
        /// Creates, configures and binds the UDP socket held by socketBase and returns the resolved
        /// local endpoint. A missing remote IP falls back to the broadcast address. A broadcast
        /// target gets broadcasting enabled and joins no group; any other remote address is joined
        /// as a multicast group. The socket is bound to the wildcard address of the local
        /// endpoint's family, not to the local IP itself. Exceptions are not caught here and reach
        /// Init.
        /// </summary>
        public static IPEndPoint SocketInit(MELVINIXConnConfig config, DJSocketBase socketBase)
        {
            IPEndPoint retIPEndPoint = null;
            IPEndPoint localEndPoint;

            string remoteIP = FenroDex.GetDataValue(config.RemoteIP, IPAddress.Broadcast.ToString());
            int remotePort = config.RemotePort;
            string localIP = FenroDex.GetDataValue(config.LocalIP);
            int localPort = config.LocalPort;

            // A local port of zero means reuse the remote port: RemotePort 5000 with LocalPort 0
            // binds to 5000.
            localPort = localPort == 0 ? remotePort : localPort;

            // localAddress holds the parsed remote address and later serves as the multicast
            // group; an unparsable remote IP throws here, before any socket is created.
            IPAddress localAddress = IPAddress.Parse(remoteIP);
            localEndPoint = DJSocketBase.GetIPEndPoint(localIP, localPort, 1, 1); 

            socketBase.Socket = new Socket(localEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            socketBase.Socket.SetSocketOption(SocketOptionLevel.Udp, SocketOptionName.Debug, 1);
            // ReuseAddress allows other sockets on the host to bind the same port.
            socketBase.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            socketBase.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            if (IsBroadcastIP(remoteIP))
            {
                socketBase.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                socketBase.Socket.EnableBroadcast = true;
                // Replacing localAddress with the IPAddress.Broadcast instance is what makes the
                // later membership checks skip joining a group, since != on IPAddress compares
                // references.
                localAddress = IPAddress.Broadcast;
            }

            if (localEndPoint.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // For IPv6 the endpoint is resolved again with 2 as the last argument, and
                // IPv6Only is turned off so the socket also accepts IPv4-mapped traffic.
                localEndPoint = DJSocketBase.GetIPEndPoint(localIP, localPort, 1, 2);
                socketBase.Socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
                IPEndPoint anyEndPoint = new IPEndPoint(IPAddress.IPv6Any, localPort);
                socketBase.Socket.Bind(anyEndPoint);

                if (localAddress != IPAddress.Broadcast)
                {
                    // The IPv6 join picks its interface from the resolved local endpoint's scope
                    // ID.
                    socketBase.Socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership, new IPv6MulticastOption(localAddress, localEndPoint.Address.ScopeId));
                }
            }
            else
            {
                IPEndPoint anyEndPoint = new IPEndPoint(IPAddress.Any, localPort);
                socketBase.Socket.Bind(anyEndPoint);

                if (localAddress != IPAddress.Broadcast)
                {
                    // The IPv4 join uses the resolved local endpoint's address to choose the
                    // interface.
                    socketBase.Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(localAddress, localEndPoint.Address));
                }
            }

            retIPEndPoint = localEndPoint;

            return retIPEndPoint;
        }

        /// <summary>
        /// Order matters: the base channel and DJSocketBase are initialised before SocketInit
        /// builds the socket, and the endpoints are built afterwards. Any exception is logged and
        /// swallowed. ret then keeps base.Init's value, while m_localEndPoint stays unset if
        /// SocketInit failed, which is what Start checks.
        /// </summary>
        public override int Init()
        {
            int ret = 0;
            MELVINIXConnConfig config = ConnConfig;
            string remoteIP = FenroDex.GetDataValue(config.RemoteIP, IPAddress.Broadcast.ToString());
            int remotePort = config.RemotePort;

            try
            {
                ret = base.Init();

                SocketBase.ConnConfig = ConnConfig;
                SocketBase.Init();

                m_localEndPoint = SocketInit(config, SocketBase);

                // Receiving accepts datagrams from any address on the remote port; sending goes to
                // broadcast or to the parsed remote address on that same port.
                m_receiveEndPoint = new IPEndPoint(IPAddress.Any, remotePort);
                if (IsBroadcastIP(remoteIP))
                {
                    m_sendEndPoint = new IPEndPoint(IPAddress.Broadcast, remotePort);
                }
                else
                {
                    m_sendEndPoint = new IPEndPoint(DJSocketBase.DJParseIPAddress(remoteIP), remotePort); 
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketMulticast::Init OK ({0}:{1})", remoteIP, remotePort.ToString());
                FenroDex.Log(sb, 10);
            }
            catch (SocketException se)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketMulticast::Init Error ({0})({1})({2}:{3})", se.ErrorCode.ToString(), se.Message, remoteIP, remotePort.ToString());
                FenroDex.LogException(sb, se, 10);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketMulticast::Init Error ({0})({1}:{2})", e.Message, remoteIP, remotePort.ToString());
                FenroDex.LogException(sb, e, 10);
            }

            return ret;
        }

        /// <summary>
        /// Returns 1 only when Init produced a local endpoint and StartOK and Begin ran without
        /// throwing; otherwise 0. The current tick count is passed to StartOK as the serial, with
        /// an empty key.
        /// </summary>
        public override int Start()
        {
            int ret = 0;

            try
            {
                if (m_localEndPoint != null)
                {
                    StartOK(DateTime.Now.Ticks.ToString(), string.Empty);
                    Begin();
                    ret = 1;
                }
            }
            catch (SocketException se)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketMulticast::Start Error ({0})({1})({2}))", se.ErrorCode.ToString(), se.Message, m_localEndPoint.ToString());
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, se, 10);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJSocketMulticast::Start Error ({0}))({1})", e.Message, m_localEndPoint.ToString());
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, e, 10);
            }

            return ret;
        }
        
        public override void StartOK(string serial, string key)
        {
            SocketBase.StartOK();
            base.StartOK(serial, key);
        }

        public override void GenerateLogMessage(StringBuilder sb)
        {
            base.GenerateLogMessage(sb);
            SocketBase.GenerateLogMessage(sb);
        }

        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            SocketBase.GetMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
        }

        /// <summary>
        /// Both sync calls use the endpoints stored by Init, so before Init has set them they pass
        /// null endpoints.
        /// </summary>
        public override int SendSync(byte[] buffer, int offset, int count, int timeout)
        {
            return SocketBase.SendToSync(buffer, offset, count, timeout, m_sendEndPoint);
        }
        public override int ReceiveSync(byte[] buffer, int offset, int count, int timeout)
        {
            return SocketBase.ReceiveFromSync(buffer, offset, count, timeout, m_receiveEndPoint);
        }
    }
}

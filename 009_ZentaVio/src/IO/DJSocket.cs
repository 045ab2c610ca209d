/*
 * Wraps a TCP socket and builds client and subscriber channels on top of it. DJSocketBase holds
 * the socket, its config and the endpoint strings. It offers blocking send and receive with
 * per-call timeouts, async calls that send synchronous completions to
 * DJSocketAsyncProactor.IO_Completed, endpoint resolution and a PROXY protocol v2 header parser.
 * DJSocketConnect owns one DJSocketBase: Init builds the socket, and Start connects and then calls
 * StartOK and Begin in that order. The two consumer classes read subscription settings in Init and
 * send a subscribe message in Begin before anything else, closing the channel if it is not fully
 * sent. Their received bytes are split into frames, parsed with the configured receive filter, and
 * non-empty events go to the Processor.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Collections.Generic;
using ZentaVio;
using System.Net.NetworkInformation;

namespace ZentaVio.IO
{
    /// <summary>
    /// Socket holder used by composition, as in DJSocketConnect. Init resets the address strings,
    /// StartOK fills them from the live socket, and Close closes the socket and clears them again.
    /// </summary>
    public class DJSocketBase
    {
        /// <summary>
        /// Connection settings read by GetMonitorInfoSuffix and GenerateLogMessage. It stays null
        /// until a channel assigns it; GenerateLogMessage checks for null but GetMonitorInfoSuffix
        /// does not.
        /// </summary>
        private MELVINIXConnConfig m_connConfig = null;
        public MELVINIXConnConfig ConnConfig
        {
            get
            {
                return m_connConfig;
            }

            set
            {
                m_connConfig = value;
            }
        }

        /// <summary>
        /// The wrapped socket, read by every I/O method here. CloseSocket closes it without
        /// clearing this reference, so the closed socket can still be reached through the property.
        /// </summary>
        private Socket m_socket = null;
        public Socket Socket
        {
            set
            {
                m_socket = value;
            }
            get
            {
                return m_socket;
            }
        }

        /// <summary>
        /// Text form of the local endpoint. StartOK fills it and Init and Close set it to empty; it
        /// is shown in log and monitor output.
        /// </summary>
        public string LocalAddress { get; set; }
        public string RemoteAddress { get; set; }


        public virtual void Init()
        {       
                                 
            LocalAddress = string.Empty;
            RemoteAddress = string.Empty;
        }

        /// <summary>
        /// Copies the endpoint strings after a connect. If an endpoint is null, or reading it
        /// throws (for example on a disposed socket), that string keeps its earlier value, which is
        /// empty after Init.
        /// </summary>
        public virtual void StartOK()
        {
            if (m_socket != null)
            {
                try
                {
                    if (m_socket.LocalEndPoint != null)
                    {
                        LocalAddress = m_socket.LocalEndPoint.ToString();
                    }
                    if (m_socket.RemoteEndPoint != null)
                    {
                        RemoteAddress = m_socket.RemoteEndPoint.ToString();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// The address strings are cleared after the socket closes, so later log lines show no
        /// stale endpoint.
        /// </summary>
        public virtual void Close()
        {
            CloseSocket();

            LocalAddress = string.Empty;
            RemoteAddress = string.Empty;
        }

        /// <summary>
        /// Returns 1 when the socket closed without error or there was no socket, and 0 when an
        /// exception was logged. The failure paths call Close again so the handle is still
        /// released.
        /// </summary>
        private int CloseSocket()
        {
            int ret = 0;
            if (m_socket != null)
            {
                try
                {                  
                    // Shutdown is tried only on a connected socket because Socket.Shutdown throws
                    // on an unconnected one; Close alone then releases it.
                    if (m_socket.Connected)
                    {
                        m_socket.Shutdown(SocketShutdown.Both);
                    }
                    m_socket.Close();

                    StringBuilder logBuffer = new StringBuilder();
                    logBuffer.AppendFormat("DJSocketBase::CloseSocket OK");
                    // Endpoint and config details are appended before the line is logged.
                    GenerateLogMessage(logBuffer);
                    FenroDex.Log(logBuffer, 10, null);

                    ret = 1;
                }
                catch (SocketException ex)
                {              
                    if (m_socket != null)
                    {
                        m_socket.Close();
                    }              

                    StringBuilder logBuffer = new StringBuilder();
                    logBuffer.AppendFormat("DJSocketBase::CloseSocket Failure ({0})({1})", ex.SocketErrorCode.ToString(), ex.Message);
                    GenerateLogMessage(logBuffer);
                    FenroDex.LogException(logBuffer, ex, 10, null);
                }
                catch (Exception ex)
                {
                    
                    if (m_socket != null)
                    {
                        m_socket.Close();
                    }

                    StringBuilder logBuffer = new StringBuilder();
                    logBuffer.AppendFormat("DJSocketBase::CloseSocket Error {0}", ex.Message);
                    GenerateLogMessage(logBuffer);
                    FenroDex.LogException(logBuffer, ex, 10, null);
                }
            }
            else
            {
                ret = 1;
            }

            return ret;
        }


        /// <summary>
        /// A false return from a SocketAsyncEventArgs call means the operation finished
        /// synchronously and the args' Completed event will not fire. IO_Completed is called
        /// directly in that case, so completion handling runs either way. A true return leaves
        /// completion to the Completed event.
        /// </summary>
        public void SendPacketsAsync(SocketAsyncEventArgs async)
        {
            bool completed = m_socket.SendPacketsAsync(async);
            if (completed == false)
            {
                DJSocketAsyncProactor.IO_Completed(async, async);
            }
        }

        /// <summary>
        /// Same completion rule as SendPacketsAsync. With no socket this throws, unlike the sync
        /// methods, which return 0.
        /// </summary>
        public void SendAsync(SocketAsyncEventArgs async)
        {
            bool completed = m_socket.SendAsync(async);
            if (completed == false)
            {
                DJSocketAsyncProactor.IO_Completed(async, async);
            }

        }

        /// <summary>
        /// For SendToAsync and ReceiveFromAsync the target or source endpoint travels in the args'
        /// RemoteEndPoint, not as a parameter.
        /// </summary>
        public void SendToAsync(SocketAsyncEventArgs async)
        {
            bool completed = m_socket.SendToAsync(async);
            if (completed == false)
            {
                DJSocketAsyncProactor.IO_Completed(async, async);
            }
        }

        public void ReceiveAsync(SocketAsyncEventArgs async)
        {
            bool completed = m_socket.ReceiveAsync(async);
            if (completed == false)
            {
                DJSocketAsyncProactor.IO_Completed(async, async);
            }
        }

        public void ReceiveFromAsync(SocketAsyncEventArgs async)
        {
            bool completed = m_socket.ReceiveFromAsync(async);
            if (completed == false)
            {
                DJSocketAsyncProactor.IO_Completed(async, async);
            }
        }

        /// <summary>
        /// Blocking send through a local copy of the socket reference. Returns 0 when there is no
        /// socket, else the byte count from Send. A positive timeout in milliseconds replaces
        /// SendTimeout for this call only and the old value is put back afterwards. Zero or
        /// negative keeps the socket's current timeout. Exceptions from Send reach the caller.
        /// </summary>
        public int SendSync(byte[] buffer, int offset, int count, int timeout)
        {
            int ret = 0;
            Socket socket = m_socket;
            if (socket != null)
            {
                if (timeout > 0)
                {
                    // Example: with SendTimeout 5000 and timeout 200, this send may block up to
                    // 200 ms, and SendTimeout is 5000 again afterwards.
                    int tri = socket.SendTimeout;
                    socket.SendTimeout = timeout;
                    ret = socket.Send(buffer, offset, count, SocketFlags.None);
                    socket.SendTimeout = tri;
                }
                else
                {
                    ret = socket.Send(buffer, offset, count, SocketFlags.None);
                }
            }
            return ret;
        }

        /// <summary>
        /// Mirror of SendSync for Receive. A socket returns 0 when the peer has shut down its side,
        /// which is the same value returned when there is no socket.
        /// </summary>
        public int ReceiveSync(byte[] buffer, int offset, int count, int timeout)
        {
            int ret = 0;
            Socket socket = m_socket;
            if (socket != null)
            {
                if (timeout > 0)
                {
                    int trr=socket.ReceiveTimeout;
                    socket.ReceiveTimeout = timeout;
                    ret = socket.Receive(buffer, offset, count, SocketFlags.None);
                    socket.ReceiveTimeout = trr;
                }
                else
                {
                    ret = socket.Receive(buffer, offset, count, SocketFlags.None);
                }
            }
            return ret;
        }
        /// <summary>
        /// Datagram form of SendSync; endPoint is the destination for this one send.
        /// </summary>
        public int SendToSync(byte[] buffer, int offset, int count, int timeout, EndPoint endPoint)
        {
            int ret = 0;
            Socket socket = m_socket;
            if (socket != null)
            {
                if (timeout > 0)
                {
                    int tri = socket.SendTimeout;
                    socket.SendTimeout = timeout;
                    ret = socket.SendTo(buffer, offset, count, SocketFlags.None, endPoint);
                    socket.SendTimeout = tri;
                }
                else
                {
                    ret = socket.SendTo(buffer, offset, count, SocketFlags.None, endPoint);
                }
            }
            return ret;
        }

        /// <summary>
        /// endPoint is passed to ReceiveFrom by ref, and its address family must match the socket's
        /// or ReceiveFrom throws. The timeout works as in ReceiveSync.
        /// </summary>
        public int ReceiveFromSync(byte[] buffer, int offset, int count, int timeout, EndPoint endPoint)
        {
            int ret = 0;
            Socket socket = m_socket;
            if (socket != null)
            {                
                if (timeout > 0)
                {
                    int trr = socket.ReceiveTimeout;
                    socket.ReceiveTimeout = timeout;
                    ret = socket.ReceiveFrom(buffer, offset, count, SocketFlags.None, ref endPoint);
                    socket.ReceiveTimeout = trr;
                }
                else
                {
                    ret = socket.ReceiveFrom(buffer, offset, count, SocketFlags.None, ref endPoint);
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns on TCP keep-alive with the 12-byte input that KeepAliveValues expects: three
        /// 32-bit ints for on/off, idle time and probe interval, written by BitConverter in machine
        /// byte order. Example: (30000, 1000) starts probing after 30 s idle, with one probe per
        /// second. Socket must already be set.
        /// </summary>
        public void SetSocketKeepAliveValues(int time, int step)
        {
            //Enable
            byte[] inValue = new byte[12];
            BitConverter.GetBytes(1).CopyTo(inValue, 0);
            BitConverter.GetBytes(time).CopyTo(inValue, 4);//时间，单位毫秒
            BitConverter.GetBytes(step).CopyTo(inValue, 8);//探测时间间隔，单位毫秒
            Socket.IOControl(IOControlCode.KeepAliveValues, inValue, null);
        }

        /// <summary>
        /// type 10000 marks a connect target: an empty ip gives loopback, IPv4 when kind is 1 and
        /// IPv6 otherwise. For other types a loopback ip is cleared, so the endpoint falls back to
        /// Any (type 1) or to an address chosen by FenroDex.GetIpAddress.
        /// </summary>
        public static IPEndPoint GetIPEndPoint(string ip, int port, int type, int kind)
        {
            IPEndPoint ipEndPoint = null;
            if (type == 10000)
            {
                if (string.IsNullOrEmpty(ip))
                {
                    IPAddress ipAddress = (kind == 1) ? IPAddress.Loopback : IPAddress.IPv6Loopback;
                    ipEndPoint = new IPEndPoint(ipAddress, port);
                }
                else
                {
                    // A non-literal ip is resolved through DNS by DJParseIPAddress, so host names
                    // work as connect targets too.
                    ipEndPoint = new IPEndPoint(DJParseIPAddress(ip), port);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ip) && IPAddress.IsLoopback(DJParseIPAddress(ip)))
                {
                    ip = string.Empty;
                }
                if (!string.IsNullOrEmpty(ip))
                {
                    ipEndPoint = new IPEndPoint(DJParseIPAddress(ip), port);
                }
                else
                {
                    IPAddress ipAddress = null;
                    if (type == 1)
                    {
                        ipAddress = (kind == 1) ? IPAddress.Any : IPAddress.IPv6Any;
                    }
                    else
                    {
                        ipAddress = FenroDex.GetIpAddress(type, kind);
                    }
                    ipEndPoint = new IPEndPoint(ipAddress, port);
                }
            }
            return ipEndPoint;
        }

        /// <summary>
        /// Monitor output with no key suffix; DJSocketConnect sends its socket fields through here.
        /// </summary>
        public virtual void GetMonitorInfo(StringBuilder mesg, int type)
        {
            GetMonitorInfoSuffix(mesg, type, string.Empty);
        }

        /// <summary>
        /// Appends key='value' pairs with suffix added to each key, so several sockets can be told
        /// apart in one message; for example, suffix 2 gives localIP2='…'. ConnConfig must be set,
        /// because its fields are read without a null check.
        /// </summary>
        public void GetMonitorInfoSuffix(StringBuilder mesg, int type, string suffix)
        {
            suffix = FenroDex.GetDataValue(suffix, string.Empty, 0);

          
            mesg.AppendFormat(" localIP{0}='{1}'", suffix, FenroDex.GetDataValue(m_connConfig.LocalIP, string.Empty, 0));
            mesg.AppendFormat(" localPort{0}='{1}'", suffix, m_connConfig.LocalPort.ToString());
            mesg.AppendFormat(" remoteIP{0}='{1}'", suffix, FenroDex.GetDataValue(m_connConfig.RemoteIP, string.Empty, 0));
            mesg.AppendFormat(" remotePort{0}='{1}'", suffix, m_connConfig.RemotePort.ToString());
            mesg.AppendFormat(" receiveBufferSize{0}='{1}'", suffix, m_connConfig.ReceiveBufferSize.ToString());
            mesg.AppendFormat(" sendBufferSize{0}='{1}'", suffix, m_connConfig.SendBufferSize.ToString());
            mesg.AppendFormat(" receiveTimeout{0}='{1}'", suffix, m_connConfig.ReceiveTimeout.ToString());
            mesg.AppendFormat(" sendTimeout{0}='{1}'", suffix, m_connConfig.SendTimeout.ToString());
            mesg.AppendFormat(" localAddress{0}='{1}'", suffix, LocalAddress);
            mesg.AppendFormat(" remoteAddress{0}='{1}'", suffix, RemoteAddress);
        }

        /// <summary>
        /// Adds comma-prefixed fields to an existing log line. The config fields appear only when
        /// ConnConfig is set.
        /// </summary>
        public void GenerateLogMessage(StringBuilder sb)
        {
            sb.AppendFormat(",(LocalAddress:{0})", LocalAddress);
            sb.AppendFormat(",(RemoteAddress:{0})", RemoteAddress);

            MELVINIXConnConfig icc = m_connConfig;
            if (icc != null)
            {
                sb.AppendFormat(",(LocalIP:{0})", FenroDex.GetDataValue(icc.LocalIP, string.Empty, 0));
                sb.AppendFormat(",(LocalPort:{0})", icc.LocalPort.ToString());
                sb.AppendFormat(",(RemoteIP:{0})", FenroDex.GetDataValue(icc.RemoteIP, string.Empty, 0));
                sb.AppendFormat(",(RemotePort:{0})", icc.RemotePort.ToString());
            }
        }

        /// <summary>
        /// Takes an IP literal or a host name. A literal is parsed directly. Otherwise
        /// Dns.GetHostEntry is called, which throws for an unknown name, and the first address it
        /// lists is used; that may be IPv4 or IPv6. If the lookup lists no addresses, address is
        /// still null from the failed TryParse, so null is returned.
        /// </summary>
        public static IPAddress DJParseIPAddress(string ip)
        {
            IPAddress address;
            if (!IPAddress.TryParse(ip, out address))
            {
                IPHostEntry iphe = Dns.GetHostEntry(ip);
                if (iphe.AddressList.Length != 0)
                {
                    address = iphe.AddressList[0];
                }
            }
            return address;
        }

        /// <summary>
        /// Parses a PROXY protocol v2 header in buffer[offset, offset+count). Results: 1 means
        /// parsed, with iPEndPoint set to the original source and proxySize to the header bytes to
        /// skip. 0 means the bytes so far fit but more are needed. Negative codes: -1 signature
        /// mismatch, -2 not a version 2 PROXY command, -3 not IPv4 or IPv6 over TCP, -5 logged
        /// exception. The ref arguments are written only when the result is 1.
        /// </summary>
        public static int GetIPEndPointProxyProtocolV2(ref IPEndPoint iPEndPoint, ref int proxySize, byte[] buffer, int offset, int count)
        {
            int ret = 1;

            //DJ_PROTOCOL_VERSION_2
            //https://www.haproxy.org/download/2.2/doc/proxy-protocol.txt 2.2.4. Proxy Protocol Header
            byte[] proxyV2Head = new byte[] {  
                                        0x0D,0x0A,0x0D,0x0A,0x00,0x0D,0x0A,0x51,0x55,0x49,0x54,0x0A
                                            };
            //struct proxy_hdr_v2 {
            //    uint8_t sig[12];  /* hex 0D 0A 0D 0A 00 0D 0A 51 55 49 54 0A */
            //    uint8_t ver_cmd;  /* protocol version and command */
            //    uint8_t fam;      /* protocol family and address */
            //    uint16_t len;     /* number of following bytes part of the header */
            //};
            int len_cmd_fam = 16;

            //Version     0x02 --by haproxy 2.4
            //Command     0x1 PROXY: the connection was established on behalf of another node,and reflects the original connection endpoints. The receiver must then use the information provided in the protocol to get the original address.
            //Address Family      0x1 AF_INET
            //Address Family      0x2 AF_INET6
            //Transport Protocol      0x1 STREAM (TCP)

            int len_ipv4 = len_cmd_fam + (4 + 4 + 2 + 2);  //28
            int len_ipv6 = len_cmd_fam + (16 + 16 + 2 + 2); //52

            try
            {
                //---------------------------------------------------------------------------------------
                int maxLen = Math.Min(count, proxyV2Head.Length);
                // Only min(count, 12) bytes are compared, so a short buffer that matches so far
                // still passes. For example, 5 matching bytes keep ret at 1, and the count < 16
                // check below turns it into 0.
                for(int i=0; i < maxLen; i++)
                {
                    if(buffer[offset + i] != proxyV2Head[i])
                    {
                        ret = -1;
                        break;
                    }
                }

                //---------------------------------------------------------------------------------------
                if (ret > 0)
                {
                    int oneLen = len_cmd_fam;
                    // With fewer than 16 bytes, ver_cmd, fam and the length field are not yet
                    // present, so the header is reported incomplete.
                    if (count < oneLen)
                    {
                        ret = 0;
                    }
                }

                //---------------------------------------------------------------------------------------
                if (ret > 0)
                {
                    byte verCmd = buffer[offset + proxyV2Head.Length];
                    // 0x21 holds version 2 in the high nibble and the PROXY command in the low
                    // nibble. LOCAL (0x20) and any other version give -2.
                    if(verCmd != 33) //0x21
                    {
                        ret = -2;
                    }
                }

                int tagIS_IPV4 = -1;
                int headerLen = 0;
                if (ret > 0)
                {
                    byte flag = buffer[offset + proxyV2Head.Length + 1];
                    // fam holds the address family in the high nibble and the transport in the low
                    // nibble. 0x11 is IPv4 over TCP and 0x21 is IPv6 over TCP; UDP, UNIX and
                    // unspecified families give -3.
                    if(flag == 0x11)
                    {
                        tagIS_IPV4 = 1;
                    }
                    else if(flag == 0x21)
                    {
                        tagIS_IPV4 = 0;
                    }
                    else
                    {
                        ret = -3;
                    }
                }

                //---------------------------------------------------------------------------------------
                if (ret > 0)
                {
                    int oneLen = tagIS_IPV4 == 1 ? len_ipv4 : len_ipv6;
                    // Header size is 16 plus the big-endian length at bytes 14-15, floored at the
                    // family's fixed size. IPv4 examples: length 12 gives max(28, 28) = 28, length
                    // 20 gives 36, and a length of 4 still gives 28. An incomplete header returns
                    // 0 so the caller can wait for more bytes.
                    headerLen = Math.Max(oneLen, len_cmd_fam + ((buffer[offset + 14] << 8) | buffer[offset + 15]));
                    if (count < headerLen)
                    {
                        ret = 0;
                    }
                }

                if (ret > 0)
                {
                    // The address block starts at byte 16 with source address, destination
                    // address, source port and destination port. Only the source address and port
                    // are read; for IPv4 that is bytes 16-19 and bytes 24-25.
                    int dataLen_IP = tagIS_IPV4 == 1 ? 4 : 16;
                    int dataLen_Port = 2;

                    byte[] dataIp = new byte[dataLen_IP];
                    byte[] dataPort = new byte[dataLen_Port];

                    Array.Copy(buffer, offset + len_cmd_fam, dataIp, 0, dataLen_IP);
                    Array.Copy(buffer, offset + len_cmd_fam + dataLen_IP * 2, dataPort, 0, dataLen_Port);

                    // The port bytes are in network order and are turned into a host value by
                    // FenroDex.GetHostUInt16FromNetWorkByte.
                    int port = FenroDex.GetHostUInt16FromNetWorkByte(dataPort, 0, dataPort.Length);

                    IPAddress ipAddress = new IPAddress(dataIp);

                    iPEndPoint = new IPEndPoint(ipAddress, port);
                    // proxySize is set from the 2-byte length field, never less than the fixed
                    // lengths 28 or 52, so any TLVs after the addresses are skipped as well.
                    proxySize = headerLen;
                }

                //---------------------------------------------------------------------------------------
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past the end of buffer when count overstates it,
                // becomes -5.
                ret = -5;
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketBase::GetIPEndPointProxyProtocolV2 Error ({0}){1}", ret, ex.Message);
                FenroDex.LogException(logBuffer, ex, 10, null);
            }

            return ret;
        }
    }

    /// <summary>
    /// Client TCP channel. Init resolves the remote endpoint and creates the socket, and Start does
    /// a blocking connect followed by StartOK and Begin. All socket work goes through m_socketBase.
    /// </summary>
    public class DJSocketConnect : MELVINIXChannel
    {
        private DJSocketBase m_socketBase = new DJSocketBase();
        public DJSocketBase SocketBase { get { return m_socketBase; } }

        /// <summary>
        /// Null until Init gets past GetIPEndPoint; Start does nothing while it is null.
        /// </summary>
        private IPEndPoint m_remoteEndPoint = null;
       
        /// <summary>
        /// Returns base.Init's result on success and 0 on any exception. Type 10000 with kind 1
        /// sends an empty RemoteIP to IPv4 loopback. The socket's address family follows the
        /// resolved address, so a name whose first address is IPv6 yields an IPv6 socket. The
        /// timeouts set here apply whenever SendSync or ReceiveSync gets a timeout of 0 or less.
        /// </summary>
        public override int Init()
        {
            int ret = 0;

            MELVINIXConnConfig icc = ConnConfig;

            string remoteAddress = FenroDex.GetDataValue(icc.RemoteIP, string.Empty, 0);
            int remotePort = icc.RemotePort;

            try
            {
                ret = base.Init();

                // SocketBase shares this channel's config, so its log and monitor fields show the
                // same values.
                SocketBase.ConnConfig = this.ConnConfig;
                SocketBase.Init();

                m_remoteEndPoint = DJSocketBase.GetIPEndPoint(remoteAddress, remotePort, 10000, 1);

                SocketBase.Socket = new Socket(m_remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                SocketBase.Socket.ReceiveTimeout = ConnConfig.ReceiveTimeout;
                SocketBase.Socket.SendTimeout = ConnConfig.SendTimeout;
            }
            catch (SocketException ex)
            {
                ret = 0;
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConnect::Init Error ({0})({1})({2}:{3})", ex.ErrorCode.ToString(), ex.Message, remoteAddress, remotePort.ToString());
                FenroDex.LogException(logBuffer, ex, 10, null);
            }
            catch (Exception ex)
            {
                ret = 0;
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConnect::Init Error ({0})({1}:{2})", ex.Message, remoteAddress, remotePort.ToString());
                GenerateLogMessage(logBuffer);
                FenroDex.LogException(logBuffer, ex, 10, null);
            }

            return ret;
        }

        /// <summary>
        /// The socket is closed and the address strings cleared before the base channel closes.
        /// </summary>
        public override void Close()
        {
            if (SocketBase != null)
            {
                SocketBase.Close();
            }

            base.Close();
        }

        /// <summary>
        /// Returns 1 only when Connect, StartOK and Begin all finish without throwing, otherwise 0.
        /// An exception thrown by Begin, such as the one from the same-port check, is handled by
        /// the generic catch. m_remoteEndPoint is non-null in both handlers because only the
        /// guarded block can throw.
        /// </summary>
        public override int Start()
        {
            int ret = 0;
            try
            {
                if(m_remoteEndPoint != null)
                {
                    SocketBase.Socket.Connect(m_remoteEndPoint);

                    // The current tick count is passed to base.StartOK as the serial, with an
                    // empty key.
                    StartOK(DateTime.Now.Ticks.ToString(), string.Empty);

                    Begin();
                    ret = 1;
                }               
            }
            catch (SocketException ex)
            {
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConnect::Start Error ({0})({1})({2})", ex.ErrorCode.ToString(), ex.Message, m_remoteEndPoint.ToString());
                GenerateLogMessage(logBuffer); 
                FenroDex.LogException(logBuffer, ex, 10, null);

                // Besides the text log, the failure is reported with structured tags (class,
                // method, message, target ip and port) through LogExceptionToOther.
                Dictionary<string, string> tagDict = new Dictionary<string, string>();    
                tagDict[DJLogDetailTag.Base_ClassName] = "DJSocketConnect";
                tagDict[DJLogDetailTag.Base_MethodName] = "Start";
                tagDict[DJLogDetailTag.Base_ErrMsg] = "Socket Connect Fail";
                tagDict[DJLogDetailTag.SOCKET_IP] = m_remoteEndPoint.Address.ToString();
                tagDict[DJLogDetailTag.SOCKET_Port] = m_remoteEndPoint.Port.ToString();

                FenroDex.LogExceptionToOther(ex, DJLogDetailTag.Type_Socket, tagDict);
            }
            catch (Exception ex)
            {
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConnect::Start Error ({0})({1})", ex.Message, m_remoteEndPoint.ToString());
                GenerateLogMessage(logBuffer);
                FenroDex.LogException(logBuffer, ex, 10, null);

                Dictionary<string, string> tagDict = new Dictionary<string, string>();
                tagDict[DJLogDetailTag.Base_ClassName] = "DJSocketConnect";
                tagDict[DJLogDetailTag.Base_MethodName] = "Start";
                tagDict[DJLogDetailTag.Base_ErrMsg] = "Socket Connect Fail";
                tagDict[DJLogDetailTag.SOCKET_IP] = m_remoteEndPoint.Address.ToString();
                tagDict[DJLogDetailTag.SOCKET_Port] = m_remoteEndPoint.Port.ToString();

                FenroDex.LogExceptionToOther(ex, DJLogDetailTag.Type_Socket, tagDict);
            }

            return ret;
        }

        /// <summary>
        /// SocketBase captures its endpoint strings first, so they are already filled when
        /// base.StartOK runs.
        /// </summary>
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

        /// <summary>
        /// Socket fields are written before the base channel's fields in the message.
        /// </summary>
        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            SocketBase.GetMonitorInfo(mesg, type);

            base.GetMonitorInfo(mesg, type);
        }


        public override int SendSync(byte[] buffer, int offset, int count, int timeout)
        {
            return SocketBase.SendSync(buffer, offset, count, timeout);
        }
        public override int ReceiveSync(byte[] buffer, int offset, int count, int timeout)
        {
            return SocketBase.ReceiveSync(buffer, offset, count, timeout);
        }


        /// <summary>
        /// Probes the connection with a receive that waits about 1 ms, reading into
        /// Resource.ReceiveBuffer. Returns 1 when the wait timed out, meaning no data but the
        /// connection was treated as alive. Otherwise it returns the byte count, which is 0 when
        /// the peer shut down or on other socket errors, and 0 on an exception. This Receive
        /// overload reports socket errors through error instead of throwing.
        /// </summary>
        public override int ReceiveTest()
        {
            int ret = 1;
            try
            {
                DJBuffer receiveBuffer = Resource.ReceiveBuffer;

                SocketError error;
                bool blocking = SocketBase.Socket.Blocking;
                int trr = SocketBase.Socket.ReceiveTimeout;
                SocketBase.Socket.ReceiveTimeout = 1;
                int count = SocketBase.Socket.Receive(receiveBuffer.Buffer, receiveBuffer.Offset, receiveBuffer.Size, SocketFlags.None, out error);

                // The previous ReceiveTimeout is restored after the probe.
                SocketBase.Socket.ReceiveTimeout = trr;
                if (error == SocketError.TimedOut)
                {
                    // Blocking is written back to the value read before the probe.
                    SocketBase.Socket.Blocking = blocking;
                    count = 1;
                }

                ret = count;
            }
            catch (Exception ex)
            {
                ret = 0;
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConnect::ReceiveTest Error {0}", ex.Message);
                GenerateLogMessage(logBuffer);
                FenroDex.LogException(logBuffer, ex, 10, null);
            }

            return ret;
        }

        /// <summary>
        /// Throws when local and remote ports are equal; Start catches this, logs it and returns 0.
        /// Subclasses call this after their own subscribe step.
        /// </summary>
        public override void Begin()
        {
            if (SocketBase.Socket != null)
            {
                IPEndPoint remote = SocketBase.Socket.RemoteEndPoint as IPEndPoint;
                IPEndPoint local = SocketBase.Socket.LocalEndPoint as IPEndPoint;

                if (local != null && remote != null)
                {
                    if (local.Port == remote.Port)
                    {
                        StringBuilder logBuffer = new StringBuilder();
                        logBuffer.AppendFormat("DJSocketConnect::Begin Error Same Port ");
                        GenerateLogMessage(logBuffer);
                        FenroDex.Log(logBuffer, 10, null);
                        throw new Exception();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Client channel that subscribes right after connecting. Init loads subscribeCookie,
    /// subscribeMessage, subscribeKey and the integer rFilter and sFilter from its config node.
    /// Begin sends the subscribe message before the port check runs.
    /// </summary>
    public class DJSocketConsumerConnect : DJSocketConnect
    {  
        private string m_subscribeCookie = string.Empty;
        private string m_subscribeMessage = string.Empty;
        private string m_subscribeKey = string.Empty;

        /// <summary>
        /// Receive filter passed to ProcessorSocketEventReceive for every frame; it defaults to 0.
        /// </summary>
        private int m_rFilter;
        /// <summary>
        /// Send filter read from config and shown in monitor output.
        /// </summary>
        private int m_sFilter;

        /// <summary>
        /// Subscription values are loaded first. base.Init then builds the socket, and its result
        /// is returned.
        /// </summary>
        public override int Init()
        {
            m_subscribeCookie = FenroDex.GetDataValue(Config.ConfNode, "subscribeCookie", string.Empty, 0);
            m_subscribeMessage = FenroDex.GetDataValue(Config.ConfNode, "subscribeMessage", string.Empty, 0);
            m_subscribeKey = FenroDex.GetDataValue(Config.ConfNode, "subscribeKey", string.Empty, 0);

            m_rFilter = FenroDex.GetDataValueInt(Config.ConfNode, "rFilter", "0");
            m_sFilter = FenroDex.GetDataValueInt(Config.ConfNode, "sFilter", "0");

            return base.Init();
        }

        /// <summary>
        /// The channel is closed when the subscribe message is not fully sent; this path does not
        /// throw.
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
            }

        }

        /// <summary>
        /// Framing is done by FenroDex.SocketEventSplitReceiveMessage. On an exception null is
        /// returned instead of a list, so callers see either a list or null.
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> list = new List<DJBuffer>();

            try
            {
                list = FenroDex.SocketEventSplitReceiveMessage(buffer, offset, count);
            }
            catch (Exception ex)
            {
                list = null;
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConsumerConnect::SplitReceiveMessage Error ");
                GenerateLogMessage(logBuffer);
                FenroDex.LogException(logBuffer, ex, 10, null);
            }

            return list;
        }

        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            // Parses Current bytes from Offset using m_rFilter. The event is forwarded only when
            // its head message is non-empty, and events with an empty one are dropped. The method
            // always returns 1.
            DJEventContent ec = FenroDex.ProcessorSocketEventReceive(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, m_rFilter);
            if (!string.IsNullOrEmpty(ec.Head.Mesg))
            {
                Processor.SendMessage(ec);
            }
            return 1;
        }

        /// <summary>
        /// Builds the subscribe bytes from the three settings and copies them into
        /// Resource.SendBuffer at its Offset; the buffer must hold the whole message or Array.Copy
        /// throws. It then sends them in one blocking call. Returns 1 only when that single call
        /// sent every byte, so a partial send counts as failure. Timeout 0 means the SendTimeout
        /// set from ConnConfig applies.
        /// </summary>
        public int DoAcceptProtocal()
        {
            int ret = 0;
            string mesg = string.Empty;

            DJBuffer djBuffer = Resource.SendBuffer;

            byte[] buffer = DJEventDataFilter.GetSendSubscribe(m_subscribeCookie, m_subscribeMessage, m_subscribeKey);

            int len = buffer.Length;
            Array.Copy(buffer, 0, djBuffer.Buffer, djBuffer.Offset, len);
            djBuffer.Current = len;

            int hasSend = SendSync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, 0);

            if(hasSend == djBuffer.Current)
            {
                ret = 1;
                StringBuilder lb = new StringBuilder();
                lb.AppendFormat("DJSocketConsumerConnect::DoAcceptProtocal OK ({0})({1})({2})", m_subscribeCookie, m_subscribeMessage, m_subscribeKey);
                GenerateLogMessage(lb);
                FenroDex.Log(lb, 10, null);
            }
            else
            {
                StringBuilder lb = new StringBuilder();
                lb.AppendFormat("DJSocketConsumerConnect::DoAcceptProtocal Error ({0})", hasSend.ToString());
                GenerateLogMessage(lb);
                FenroDex.Log(lb, 10, null);
            }
            return ret;
        }

        /// <summary>
        /// Filter and subscription fields are written before the socket and channel fields.
        /// </summary>
        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" rFilter='{0}' sFilter='{1}' ", m_rFilter.ToString(), m_sFilter.ToString());     
            mesg.AppendFormat(" subscribeCookie='{0}' ", m_subscribeCookie.ToString());
            mesg.AppendFormat(" subscribeMessage='{0}' ", m_subscribeMessage.ToString());
            mesg.AppendFormat(" subscribeKey='{0}' ", m_subscribeKey.ToString());

            base.GetMonitorInfo(mesg, type);
        }
    }


    /// <summary>
    /// Async-peer counterpart of DJSocketConsumerConnect, with the same config keys, framing and
    /// event parsing. It differs in four ways: Begin also posts a receive, the channel is closed
    /// through Container.CloseChannel, the subscribe send uses a fixed timeout, and it overrides
    /// ReceiveAlive.
    /// </summary>
    public class DJSocketConsumerPeer : DJSocketAsyncPeer
    {       
        private string m_subscribeCookie = string.Empty;
        private string m_subscribeMessage = string.Empty;
        private string m_subscribeKey = string.Empty;

        private int m_rFilter;
        private int m_sFilter;

        public override int Init()
        {
            m_subscribeCookie = FenroDex.GetDataValue(Config.ConfNode, "subscribeCookie", string.Empty, 0);
            m_subscribeMessage = FenroDex.GetDataValue(Config.ConfNode, "subscribeMessage", string.Empty, 0);
            m_subscribeKey = FenroDex.GetDataValue(Config.ConfNode, "subscribeKey", string.Empty, 0);

            m_rFilter = FenroDex.GetDataValueInt(Config.ConfNode, "rFilter", "0");
            m_sFilter = FenroDex.GetDataValueInt(Config.ConfNode, "sFilter", "0");

            return base.Init();
        }

        /// <summary>
        /// After the subscribe message is sent, the first receive is posted before base.Begin. On
        /// failure the container closes the channel.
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
        /// Whenever ReceiveAlive is called, this peer asks its container to close it, logs an error
        /// line and returns 1.
        /// </summary>
        public override int ReceiveAlive()
        {
            Container.CloseChannel(this);
            StringBuilder logBuffer = new StringBuilder();
            logBuffer.AppendFormat("DJSocketConsumerPeer::ReceiveAlive Error ");
            GenerateLogMessage(logBuffer);
            FenroDex.Log(logBuffer, 10, null);
            return 1;
        }

        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> list = new List<DJBuffer>();

            try
            {
                list = FenroDex.SocketEventSplitReceiveMessage(buffer, offset, count);
            }
            catch (Exception ex)
            {
                list = null;
                StringBuilder logBuffer = new StringBuilder();
                logBuffer.AppendFormat("DJSocketConsumerPeer::SplitReceiveMessage Error ");
                GenerateLogMessage(logBuffer);
                FenroDex.LogException(logBuffer, ex, 10, null);
            }

            return list;
        }

        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            // Same parsing and forwarding rule as the connect variant: rFilter applies, and only
            // events with a non-empty head message reach the Processor.
            DJEventContent ec = FenroDex.ProcessorSocketEventReceive(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, m_rFilter);
            if (!string.IsNullOrEmpty(ec.Head.Mesg))
            {
                Processor.SendMessage(ec);
            }
            return 1;
        }

        public int DoAcceptProtocal()
        {
            int ret = 0;
            string mesg = string.Empty;

            DJBuffer djBuffer = Resource.SendBuffer;

            byte[] buffer = DJEventDataFilter.GetSendSubscribe(m_subscribeCookie, m_subscribeMessage, m_subscribeKey);

            int len = buffer.Length;
            Array.Copy(buffer, 0, djBuffer.Buffer, djBuffer.Offset, len);
            djBuffer.Current = len;

            // Passes DJConstant.IO_SEND_TIMEOUT where the connect variant passes 0; success still
            // needs every byte sent in this one call.
            int hasSend = SendSync(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, DJConstant.IO_SEND_TIMEOUT);

            if(hasSend == djBuffer.Current)
            {
                ret = 1;
                StringBuilder lb = new StringBuilder();
                lb.AppendFormat("DJSocketConsumerPeer::DoAcceptProtocal OK ({0})({1})({2})", m_subscribeCookie, m_subscribeMessage, m_subscribeKey);
                GenerateLogMessage(lb);
                FenroDex.Log(lb, 10, null);
            }
            else
            {
                StringBuilder lb = new StringBuilder();
                lb.AppendFormat("DJSocketConsumerPeer::DoAcceptProtocal Error ({0})", hasSend.ToString());
                GenerateLogMessage(lb);
                FenroDex.Log(lb, 10, null);
            }
            return ret;
        }

        /// <summary>
        /// Filter and subscription fields are written before the base peer's fields.
        /// </summary>
        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" rFilter='{0}' sFilter='{1}' ", m_rFilter.ToString(), m_sFilter.ToString());
            mesg.AppendFormat(" subscribeCookie='{0}' ", m_subscribeCookie.ToString());
            mesg.AppendFormat(" subscribeMessage='{0}' ", m_subscribeMessage.ToString());
            mesg.AppendFormat(" subscribeKey='{0}' ", m_subscribeKey.ToString());

            base.GetMonitorInfo(mesg, type);
        }
    }

}

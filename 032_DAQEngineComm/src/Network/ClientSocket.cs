/*
 * Keeps one TCP client connection to a configured host, collects incoming bytes in a growable
 * RingBuffer and reconnects when the peer closes or resets. Connect resolves the host, takes its
 * first IPv4 address, applies socket options and starts BeginConnect; ConnectCallback raises
 * OnConnectedEvent and starts the receive chain, in which each ReceiveCallback appends to
 * SocketBuffer, signals AsyncRecvWaitHandle and posts the next receive. A consumer waits on the
 * handle, then reads SocketBuffer. Connects that fail inside a callback are retried every
 * ReconnectInterval milliseconds, and Disconnect swaps in a fresh SocketBuffer, so callers should
 * re-read the property rather than keep the old buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DAQEngineComm.Network
{
    public class SocketConfig
    {
        /// <summary>
        /// nRingBufferSize is only the starting capacity; ReceiveCallback grows the buffer when a
        /// receive does not fit.
        /// </summary>
        public SocketConfig(string sHost, int nPort, int nReconnectInterval, int nRingBufferSize = 8192 )
        {
            Host = sHost;
            Port = nPort;
            ReconnectInterval = nReconnectInterval;
            RingBufferSize = nRingBufferSize;
        }

        public void AddSocketOption(SocketOptionName optionName, object value)
        {
            // Dictionary.Add throws ArgumentException if the same option name is added twice.
            SocketOptionList.Add(optionName, value);
        }

        public readonly string Host;
        public readonly int Port;
        public readonly int RingBufferSize;
        public readonly int ReconnectInterval;
        /// <summary>
        /// Applied in Connect after the fixed ReceiveBuffer setting, so a ReceiveBuffer entry here
        /// overrides the 256 KB value.
        /// </summary>
        public Dictionary<SocketOptionName, object> SocketOptionList = new Dictionary<SocketOptionName, object>();
    }

    public class ConnectedEventArgs : EventArgs
    {
        public ConnectedEventArgs(string sHost, int nPort)
        {
            Host = sHost;
            Port = nPort;
        }

        public readonly string Host;
        public readonly int Port;
    }

    public class DisconnectedEventArgs : EventArgs
    {
        public DisconnectedEventArgs(string sHost, int nPort)
        {
            Host = sHost;
            Port = nPort;
        }

        public readonly string Host;
        public readonly int Port;
    }

    public class RecvEventArgs : EventArgs
    {
        public RecvEventArgs(byte[] data, int nDataSize)
        {
            Data = data;
            DataSize = nDataSize;
        }

        public readonly byte[] Data;
        public readonly int DataSize;
    }

    public class RecvErrorEventArgs : EventArgs
    {
        public RecvErrorEventArgs(Exception ex)
        {
            Ex = ex;
        }

        public readonly Exception Ex;
    }

    public class SendErrorEventArgs : EventArgs
    {
        public SendErrorEventArgs(Exception ex)
        {
            Ex = ex;
        }

        public readonly Exception Ex;
    }

    public class ClientSocket
    {
        public readonly string Host;
        public readonly int Port;
        public readonly int ReconnectInterval;

        public event EventHandler<ConnectedEventArgs> OnConnectedEvent;
        public event EventHandler<DisconnectedEventArgs> OnDisconnectedEvent;
        
        // properties
        public bool IsConnected { get; private set; }
        /// <summary>
        /// AutoResetEvent releases one waiter per Set, and several arrivals before a wait collapse
        /// into one signal, so a reader should drain everything queued rather than expect one
        /// wake-up per chunk.
        /// </summary>
        public System.Threading.WaitHandle AsyncRecvWaitHandle { get { return m_RecvCompleteEvent; } }      // 確認有收到資料可以開始讀取,讀取完需自行負責呼叫SocketBuffer.Purge清除資料
        public RingBuffer SocketBuffer { get; private set; }

        // private members
        private Socket m_Socket;
        private SocketConfig m_Config;
        private AutoResetEvent m_RecvCompleteEvent = new AutoResetEvent(false);
        /// <summary>
        /// Each receive reads at most 256 KB into m_ReadBuffer, which the single outstanding
        /// receive reuses every time.
        /// </summary>
        private const int m_nReadBufSize = 1024 * 256;
        private byte[] m_ReadBuffer = new byte[m_nReadBufSize];

        // constructor
        public ClientSocket(SocketConfig config)
        {
            m_Config = config;
            Host = m_Config.Host;
            Port = m_Config.Port;
            ReconnectInterval = m_Config.ReconnectInterval;
            SocketBuffer = new RingBuffer(m_Config.RingBufferSize);
        }

        public void SetSocketOption(SocketOptionName name)
        {
            m_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, m_nReadBufSize);
        }
        // methods
        public void Connect()
        {
            // Dns.GetHostEntry blocks and throws on failure. When Connect runs from a callback,
            // the failure is logged and the connect is retried after ReconnectInterval.
            var ip_host = Dns.GetHostEntry(Host);
            // With no addresses Connect logs and returns normally, without creating a socket, so a
            // ConnectWithRetry loop ends here too.
            if (ip_host.AddressList.Length == 0)  
            {
                LogError("Connect Error: DNS cannot resolve " + Host);
                return;
            }

            // First throws InvalidOperationException when the host has no IPv4 address;
            // ConnectWithRetry catches that and tries again after the interval.
            IPEndPoint ep = new IPEndPoint(ip_host.AddressList.First(o => o.AddressFamily == AddressFamily.InterNetwork), Port);

            m_Socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Set before connecting, so the larger receive buffer is in place before the first
            // data arrives.
            m_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, m_nReadBufSize);
            foreach (var option in m_Config.SocketOptionList)
            {
                m_Socket.SetSocketOption(SocketOptionLevel.Socket, option.Key, option.Value);
            }

            // Returns at once; success or failure surfaces in ConnectCallback on a thread-pool
            // thread.
            m_Socket.BeginConnect(ep, new AsyncCallback(ConnectCallback), null);
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // EndConnect throws on a failed connect, which sends control to the retry path
                // below.
                m_Socket.EndConnect(ar);
                
                IsConnected = m_Socket.Connected;
                OnConnectedEvent?.Invoke(this, new ConnectedEventArgs(Host, Port));
                // The receive chain starts only after connected-event handlers have run.
                ReceiveAsync();
            }
            catch (Exception ex)
            {
                LogError("ConnectCallback Error " + ex.ToString());
                // Sleeps on the callback thread, so each failed attempt blocks that thread for
                // ReconnectInterval milliseconds before the retry loop begins.
                System.Threading.Thread.Sleep(ReconnectInterval);
                ConnectWithRetry();
            }
        }

        public void Disconnect()
        {
            // Signalled first, even when no socket exists, so a thread waiting on
            // AsyncRecvWaitHandle wakes up.
            m_RecvCompleteEvent.Set();//send signal for exit unblock wait

            if (m_Socket != null)
            {
                try
                {                    
                    // Handlers run while the socket is still open, before Shutdown and Close.
                    OnDisconnectedEvent?.Invoke(this, new DisconnectedEventArgs(Host, Port));

                    m_Socket.Shutdown(SocketShutdown.Both);
                    m_Socket.Close();

                    IsConnected = m_Socket.Connected;
                    // The replacement buffer is back at the configured size, dropping unread data
                    // and any growth from earlier receives.
                    SocketBuffer = new RingBuffer(m_Config.RingBufferSize);
                }
                catch (Exception)
                {
                }
            }
        }

        private void ReceiveAsync()
        {
            try
            {
                m_Socket.BeginReceive(m_ReadBuffer, 0, m_ReadBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch (Exception ex)
            {
                LogError("ReceiveAsync Error " + ex.ToString());
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // On a socket that is no longer connected EndReceive is skipped and no new receive
                // is posted, so the chain ends here.
                if (m_Socket.Connected)
                {
                    int nRecv = m_Socket.EndReceive(ar);
                    if (nRecv > 0)
                    {
                        // Grows to twice the old size plus the incoming bytes: with BufSize 8192,
                        // FreeSize 100 and nRecv 5000 the new size is (8192 + 5000) * 2 = 26384;
                        // AdjustBufferSize keeps the queued bytes at the front.
                        if (SocketBuffer.FreeSize < nRecv)
                        {
                            int sizeNew = (SocketBuffer.BufSize + nRecv) * 2;
                            SocketBuffer.AdjustBufferSize(sizeNew);
                            LogInfo(String.Format("RingBuffer resize to {0}", sizeNew));
                        }

                        // Written before the event is set, so a woken reader finds the bytes
                        // already queued.
                        SocketBuffer.Write(m_ReadBuffer, nRecv);
                        m_RecvCompleteEvent.Set();                      // send signal to data is arrive

                        // The next receive is posted only after this chunk is stored, so callbacks
                        // run one after another over the shared m_ReadBuffer.
                        m_Socket.BeginReceive(m_ReadBuffer, 0, m_ReadBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
                    }
                    else
                    {
                        // A zero-byte receive means the peer closed the connection in an orderly
                        // way.
                        LogError("Remote disconnected");
                        Reconnect();
                    }
                }
            }
            catch (SocketException ex)
            {
                // Only a reset connection triggers a reconnect; any other socket error is logged
                // and the receive chain stops.
                if (ex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    LogError("Remote disconnected: " + ex.ToString());
                    Reconnect();
                }
                else
                {
                    LogError("ReceiveCallback Error, SocketException: " + ex.ToString());
                }
            }
            catch (Exception ex)
            {
                LogError("ReceiveCallback Error, Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// True means the send was started, not that it finished; a later failure is only logged by
        /// SendCallback. nTimeout defaults to 30000 ms.
        /// </summary>
        public bool SendAsync(byte[] byteData, int nLength, int nTimeout = 1000 * 30)
        {
            try
            {
                if ( m_Socket == null || !m_Socket.Connected)
                {
                    return false;
                }

                m_Socket.SendTimeout = nTimeout;
                m_Socket.BeginSend(byteData, 0, nLength, SocketFlags.None, new AsyncCallback(SendCallback), null);
                return true;
            }
            catch (Exception ex)
            {
                LogError("Send Error " + ex.ToString());
                return false;
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                m_Socket.EndSend(ar);
            }
            catch (Exception ex)
            {
                LogError("SendCallback Error " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs on the receive callback thread and blocks it until a connect attempt is started.
        /// </summary>
        private void Reconnect()
        {
            LogInfo("Reconnecting...");
            Disconnect();
            ConnectWithRetry();
        }

        private void ConnectWithRetry()
        {
            // Loops until Connect returns without throwing, sleeping ReconnectInterval
            // milliseconds between attempts, with no limit on their number.
            while (true)
            {
                try
                {
                    Connect();
                    return;
                }
                catch (Exception ex)
                {
                    LogError("Connect Error " + ex.ToString());
                    System.Threading.Thread.Sleep(ReconnectInterval);
                }
            }
        }


        private void LogInfo(String sMsg)
        {
            GlobalData.LogInfo("[Socket] {0}", sMsg);
        }

        private void LogError(String sMsg)
        {
            GlobalData.LogError("[Socket] {0}", sMsg);
        }
    }
}

/*
 * Adds optional TLS to an asynchronous socket peer by layering an SslStream over the peer's socket
 * once the connection is known to be SSL. CheckSSL decides how: kind 1 treats the connection as
 * SSL at once, and kind 2 issues a peek receive tagged CHECKSSL that
 * DJSocketAsyncProactor.IO_Completed inspects before calling Authenticate or plain ReceiveMessage.
 * Authenticate starts a server-side handshake with the certificate, and AuthenticateComplete
 * begins receiving once it finishes. While IsSSL is 1, SendAsync and ReceiveAsync go through
 * SslStream's Begin and End methods, and their callbacks post the same RECEIVECOMPLETED,
 * RECEIVEERROR and SENDERROR events as the socket path; otherwise every call goes to the base
 * peer.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using ZentaVio.IO;

namespace ZentaVio.IO
{
    public class DJSocketAsyncSecurePeer : DJSocketAsyncPeer
    {
        //1 ssl ,0 not ssl.
        private int m_isSSL = -1;
        /// <summary>
        /// Selects how CheckSSL decides: 1 assumes SSL and 2 peeks at the first bytes. Any other
        /// value leaves IsSSL at its initial -1 even with a certificate set, so the plain base path
        /// is used.
        /// </summary>
        private int m_checkSSLKind = 1;
        //证书.
        private X509Certificate2 m_certificate;
        /// <summary>
        /// Created by Authenticate and disposed in Close; it stays null until a handshake has been
        /// started.
        /// </summary>
        private SslStream m_sslStream;

        #region properties

        public X509Certificate2 Certificate
        {
            get
            {
                return m_certificate;
            }
            set
            {
                m_certificate = value;
            }
        }

        public SslStream SslStream
        {
            get
            {
                return m_sslStream;
            }
            set
            {
                m_sslStream = value;
            }
        }

        public int CheckSSLKind
        {
            get
            {
                return m_checkSSLKind;
            }
            set
            {
                m_checkSSLKind = value;
            }
        }

        /// <summary>
        /// IsSSL starts at -1. Every send and receive override checks only for 1, so -1 and 0 both
        /// take the plain socket path.
        /// </summary>
        public int IsSSL
        {
            get
            {
                return m_isSSL;
            }
            set
            {
                m_isSSL = value;
            }
        }

        #endregion

        /// <summary>
        /// Disposing the SslStream also disposes its NetworkStream, which was created without
        /// owning the socket, so this does not close the socket itself.
        /// </summary>
        public override void Close()
        {
            if (m_sslStream != null)
            {
                m_sslStream.Dispose();
            }

            base.Close();
        }

        //Authenticate as the server.
        public virtual int Authenticate()
        {
            // Returns 1 once the handshake has been started and 0 if setup threw, in which case
            // the channel is already closed. The handshake outcome itself arrives in
            // AuthenticateComplete.
            int result = 0;

            try
            {
                // Because ownsSocket is false, the socket stays open when the streams are
                // disposed; leaveInnerStreamOpen false makes disposing the SslStream dispose this
                // NetworkStream too.
                NetworkStream networkStream = new NetworkStream(this.SocketBase.Socket, false);
                m_sslStream = new SslStream(networkStream, false);

                SslProtocols kind = GetSSLProtocols();

                // The handshake uses the peer's certificate, requires no client certificate,
                // offers the protocols from GetSSLProtocols and skips the revocation check.
                m_sslStream.BeginAuthenticateAsServer(m_certificate, false, kind, false, AuthenticateComplete, null);

                result = 1;
            }
            catch (Exception ex)
            {
                this.Container.CloseChannel(this);

                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::Authenticate Error ");

                this.GenerateLogMessage(stringBuilder);
                FenroDex.LogException(stringBuilder, ex, 10, null);
            }

            return result;
        }

        /// <summary>
        /// Overriding this changes the protocol versions Authenticate offers.
        /// </summary>
        public virtual SslProtocols GetSSLProtocols()
        {
            return SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls;
        }

        /// <summary>
        /// Receiving starts only after EndAuthenticateAsServer succeeds. A failed handshake throws
        /// there, closes the channel and is logged, with no event posted.
        /// </summary>
        public virtual void AuthenticateComplete(IAsyncResult result)
        {
            try
            {
                m_sslStream.EndAuthenticateAsServer(result);
                this.ReceiveMessage();
            }
            catch (Exception ex)
            {
                this.Container.CloseChannel(this);

                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::AuthenticateComplete Error ");

                this.GenerateLogMessage(stringBuilder);
                FenroDex.LogException(stringBuilder, ex, 10, null);
            }
        }

        # region socket async Encrypt

        /// <summary>
        /// In SSL mode the content argument is not used, and the write goes through the SslStream.
        /// count is passed as the async state because EndWrite returns no byte count, and
        /// SendAsyncComplete reads it back.
        /// </summary>
        public override void SendAsync(DJSocketAsyncEventArgsContent content, byte[] buffer, int offset, int count)
        {
            if (m_isSSL == 1)
            {
                try
                {
                    m_sslStream.BeginWrite(buffer, offset, count, new AsyncCallback(SendAsyncComplete), count);
                }
                catch (Exception ex)
                {
                    this.Container.CloseChannel(this);

                    StringBuilder stringBuilder = new StringBuilder();

                    stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::SendAsync Error ");

                    this.GenerateLogMessage(stringBuilder);
                    FenroDex.LogException(stringBuilder, ex, 10, null);
                }
            }
            else
            {
                base.SendAsync(content, buffer, offset, count);
            }
        }

        /// <summary>
        /// In SSL mode this forwards to the four-argument overload with null content.
        /// </summary>
        public override void SendAsync(byte[] buffer, int offset, int count, int maxSize)
        {
            if (m_isSSL == 1)
            {
                SendAsync(null, buffer, offset, count);
            }
            else
            {
                base.SendAsync(buffer, offset, count, maxSize);
            }
        }

        /// <summary>
        /// If the socket is no longer connected, EndWrite is skipped and the send goes straight to
        /// SENDERROR and a close. Otherwise the count saved in the async state is reported through
        /// ProcessSENDCOMPLETED with a null token. An exception from EndWrite or from that
        /// processing also posts SENDERROR with Transferred 0 and closes the channel.
        /// </summary>
        public virtual void SendAsyncComplete(IAsyncResult result)
        {
            try
            {
                bool success = false;
                StringBuilder stringBuilder = new StringBuilder();

                if (!success)
                {
                    if (!this.SocketBase.Socket.Connected)
                    {
                        success = true;
                    }
                }

                if (!success)
                {
                    m_sslStream.EndWrite(result);
                    int bytesTransferred = (int)result.AsyncState;

                    object asyncToken = null;
                    this.ProcessSENDCOMPLETED(bytesTransferred, asyncToken);
                }
                else
                {
                    object asyncToken = null;
                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                    worker.Channel = this;
                    worker.Transferred = 0;
                    worker.Token = asyncToken;

                    DJEventContent evnt = new DJEventContent();
                    evnt.Head.EventName = "SENDERROR";
                    evnt.Obj = worker;
                    this.SendProcessorEvent(evnt);

                    this.Container.CloseChannel(this);

                    if (stringBuilder.Length > 0)
                    {
                        FenroDex.Log(stringBuilder, 10, null);
                    }
                }
            }
            catch (Exception ex)
            {
                object asyncToken = null;
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this;
                worker.Transferred = 0;
                worker.Token = asyncToken;

                DJEventContent evnt = new DJEventContent();
                evnt.Head.EventName = "SENDERROR";
                evnt.Obj = worker;
                this.SendProcessorEvent(evnt);
                
                this.Container.CloseChannel(this);

                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::SendAsyncComplete Error ");

                this.GenerateLogMessage(stringBuilder);
                FenroDex.LogException(stringBuilder, ex, 10, null);
            }
        }

        /// <summary>
        /// In SSL mode the read goes through the SslStream into the given buffer and completes in
        /// ReceiveAsyncComplete instead of IO_Completed.
        /// </summary>
        public override void ReceiveAsync(byte[] buffer, int offset, int count)
        {
            if (m_isSSL == 1)
            {
                try
                {
                    m_sslStream.BeginRead(buffer, offset, count, new AsyncCallback(ReceiveAsyncComplete), null);
                }
                catch (Exception ex)
                {
                    this.Container.CloseChannel(this);

                    StringBuilder stringBuilder = new StringBuilder();

                    stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::ReceiveAsync Error ");

                    this.GenerateLogMessage(stringBuilder);
                    FenroDex.LogException(stringBuilder, ex, 10, null);
                }
            }
            else
            {
                base.ReceiveAsync(buffer, offset, count);
            }
        }

        /// <summary>
        /// A disconnected socket, or an EndRead of 0 bytes, posts RECEIVEERROR with Transferred 0
        /// and closes the channel. For example, EndRead returning 300 sets ReceiveBuffer.Current to
        /// 300 and posts RECEIVECOMPLETED with Transferred 300.
        /// </summary>
        public virtual void ReceiveAsyncComplete(IAsyncResult result)
        {
            try
            {
                int bytesTransferred = 0;
                bool success = false;
                StringBuilder stringBuilder = new StringBuilder();

                if (!success)
                {
                    if (!this.SocketBase.Socket.Connected)
                    {
                        success = true;
                    }
                }

                if (!success)
                {
                    bytesTransferred = m_sslStream.EndRead(result);

                    if (bytesTransferred < 1)
                    {
                        success = true;
                        stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::ReceiveAsyncComplete Len 0 Error ");

                        this.GenerateLogMessage(stringBuilder);
                    }
                }

                if (!success)
                {
                    this.Resource.ReceiveBuffer.Current = bytesTransferred;

                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                    worker.Channel = this;
                    worker.Buffer = this.Resource.ReceiveBuffer;
                    worker.Transferred = bytesTransferred;

                    DJEventContent evnt = new DJEventContent();
                    evnt.Head.EventName = "RECEIVECOMPLETED";
                    evnt.Obj = worker;
                    this.SendProcessorEvent(evnt);
                }
                else
                {
                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                    worker.Channel = this;
                    worker.Transferred = 0;

                    DJEventContent evnt = new DJEventContent();
                    evnt.Head.EventName = "RECEIVEERROR";
                    evnt.Obj = worker;
                    this.SendProcessorEvent(evnt);

                    this.Container.CloseChannel(this);

                    if (stringBuilder.Length > 0)
                    {
                        FenroDex.Log(stringBuilder, 10, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception path attaches the receive buffer, with Current reset to 0, to the
                // RECEIVEERROR worker, then closes the channel.
                this.Resource.ReceiveBuffer.Current = 0;

                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this;
                worker.Buffer = this.Resource.ReceiveBuffer;
                worker.Transferred = 0;

                DJEventContent evnt = new DJEventContent();
                evnt.Head.EventName = "RECEIVEERROR";
                evnt.Obj = worker;
                this.SendProcessorEvent(evnt);

                this.Container.CloseChannel(this);

                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendFormat("DJSocketAsyncSecurePeer::ReceiveAsyncComplete Error ");

                this.GenerateLogMessage(stringBuilder);
                FenroDex.LogException(stringBuilder, ex, 10, null);
            }
        }

        #endregion

        /// <summary>
        /// The SSL state (-1, 0 or 1) is appended ahead of the base peer's fields.
        /// </summary>
        public override void GenerateLogMessage(StringBuilder sb)
        {
            sb.AppendFormat(",(SSL:{0})", this.IsSSL);

            base.GenerateLogMessage(sb);
        }

        /// <summary>
        /// Returns true whenever a certificate is set, whatever the kind, and returns false with
        /// IsSSL set to 0 when none is.
        /// </summary>
        public bool CheckSSL()
        {
            bool result = false;

            if (m_certificate != null)
            {
                if (m_checkSSLKind == 1)
                {
                    // IsSSL is set before Authenticate so later sends and receives use the
                    // SslStream. The return value of Authenticate is not checked, so CheckSSL
                    // still returns true if the handshake could not start.
                    m_isSSL = 1;
                    Authenticate();
                }
                else if (m_checkSSLKind == 2)
                {
                    // Kind 2 gives the receive args the Peek flag and the CHECKSSL tag, which
                    // IO_Completed clears after inspecting the first bytes. IsSSL is still -1
                    // here, so this ReceiveAsync takes the base socket path and completes in
                    // IO_Completed rather than through the SslStream.
                    SocketAsyncEventArgs argv = this.SocketResource.ReceiveAsync;
                    argv.SocketFlags = SocketFlags.Peek;

                    DJSocketAsyncPeerUserToken token = (DJSocketAsyncPeerUserToken)argv.UserToken;
                    token.EventName = "CHECKSSL";

                    DJBuffer buffer = Resource.ReceiveBuffer;

                    this.ReceiveAsync(buffer.Buffer, buffer.Offset, buffer.Size);
                }

                result = true;
            }
            else
            {
                m_isSSL = 0;
            }

            return result;
        }
    }
}

/*
 * Sends and receives datagrams to a configured remote address, or to the broadcast address, by
 * replacing the peer's socket calls with SendTo and ReceiveFrom variants. Init resolves the remote
 * address from the connection config, prepares the socket through DJSocketMulticast.SocketInit,
 * and fixes the send and receive endpoints that every later call reuses. The async paths reuse the
 * pooled SendAsync and ReceiveAsync event args that the base class binds in its Init, so Init has
 * to run before any send or receive.
 */
namespace ZentaVio
{
    using System;
    using System.Xml.Serialization;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Data.SQLite;
    using System.Security.Cryptography;

    namespace IO
    {
        public class DJSocketAsyncMulticast:DJSocketAsyncPeer
        {
            private DJSocketBase m_socketBase=new DJSocketBase();
            private IPEndPoint m_localEndPoint;
            /// <summary>
            /// Set once in Init and used by every send; it is the broadcast address or the parsed
            /// remote IP, always on the configured remote port.
            /// </summary>
            private EndPoint m_sendEndPoint;
            private EndPoint m_receiveEndPoint;

            public override int Init()
            {
                int ret=0;
                MELVINIXConnConfig connConfig=ConnConfig;
                // With no remote IP configured the broadcast address is used, so an empty config
                // still sends somewhere.
                string remoteIP=FenroDex.GetDataValue(connConfig.RemoteIP,IPAddress.Broadcast.ToString());
                int remotePort=connConfig.RemotePort;

                try
                {

                    // Socket errors are logged and not rethrown, and Init then returns 0.
                    ret=base.Init();

                    // SocketBase is given the config and initialised here right before
                    // DJSocketMulticast.SocketInit uses it, after base.Init has already done the
                    // same.
                    SocketBase.ConnConfig=ConnConfig;
                    SocketBase.Init();

                    m_localEndPoint=DJSocketMulticast.SocketInit(connConfig,SocketBase);
                    // Receives from any sender address but only on the configured remote port, so
                    // both directions share one port number.
                    m_receiveEndPoint=new IPEndPoint(IPAddress.Any,remotePort);
                    // A broadcast address is sent to as IPAddress.Broadcast; anything else is
                    // parsed by DJParseIPAddress, which may throw and is then logged by the catch
                    // blocks below.
                    if(DJSocketMulticast.IsBroadcastIP(remoteIP))
                    {
                        m_sendEndPoint=new IPEndPoint(IPAddress.Broadcast,remotePort);
                    }
                    else
                    {
                        m_sendEndPoint=new IPEndPoint(DJSocketBase.DJParseIPAddress(remoteIP),remotePort);
                    }

                    StringBuilder stringBuilder=new StringBuilder();
                    stringBuilder.AppendFormat("DJSocketAsyncMulticast::Init OK ({0}:{1})",remoteIP,remotePort.ToString());
                    FenroDex.Log(stringBuilder,10);

                }
                catch(SocketException socketException)
                {
                    StringBuilder log=new StringBuilder();
                    log.AppendFormat("DJSocketAsyncMulticast::Init Error ({0})({1})({2}:{3})",socketException.ErrorCode.ToString(),socketException.Message,remoteIP,remotePort.ToString());
                    FenroDex.LogException(log,socketException,10);
                    ret=0;
                }
                catch(Exception ex)
                {
                      StringBuilder log=new StringBuilder();
                      log.AppendFormat("DJSocketAsyncMulticast::Init Error ({0})({1}:{2})",ex.Message,remoteIP,remotePort.ToString());
                      FenroDex.LogException(log,ex,10);
                      ret=0;
                }

                return ret;
            }

            public override void StartOK(string serial, string key)
            {
                SocketBase.StartOK();
                base.StartOK(serial,key);
            }
            public override void GenerateLogMessage(StringBuilder sb)
            {
                base.GenerateLogMessage(sb);

                SocketBase.GenerateLogMessage(sb);
            }
            public override void GetMonitorInfo(StringBuilder mesg,int type)
            {
                // Adds the socket's fields with a "_multicast" suffix, so they are listed apart
                // from the base peer's fields.
                SocketBase.GetMonitorInfoSuffix(mesg,type,"_multicast");
                base.GetMonitorInfo(mesg,type);
            }

            public override void Close()
            {
                if( SocketBase!=null)
                {
                    SocketBase.Close();
                }
            
                base.Close();
            }
            
            /// <summary>
            /// A datagram larger than maxSize is logged and dropped rather than split into batches
            /// as the base peer does, and a count of 0 sends nothing.
            /// </summary>
            public override void SendAsync(byte[] buffer,int offset,int count,int maxSize)
            {
                if(count>0)
                {
                    if(maxSize>=count)
                    {
                        // The target is set on each call because the SendAsync args are shared and
                        // a previous use may have left another endpoint on them.
                        SocketResource.SendAsync.RemoteEndPoint=m_sendEndPoint;
                        SocketResource.SendAsync.SetBuffer(buffer,offset,count);
                        SocketBase.SendToAsync(SocketResource.SendAsync);
                    }
                    else
                    {
                        StringBuilder stringBuilder=new StringBuilder();
                        stringBuilder.AppendFormat("DJSocketAsyncMulticast::SendAsync Error ({0})({1})",maxSize.ToString(),count.ToString());
                        GenerateLogMessage(stringBuilder);
                        FenroDex.Log(stringBuilder,10);
                    }
                }
            }
            /// <summary>
            /// Reuses the shared receive args with the fixed receive endpoint; the sender's real
            /// address is written into the args when the receive completes.
            /// </summary>
            public override void ReceiveAsync(byte[] buffer,int offset,int count)
            {
                SocketResource.ReceiveAsync.RemoteEndPoint=m_receiveEndPoint;
                SocketResource.ReceiveAsync.SetBuffer(buffer,offset,count);
                SocketBase.ReceiveFromAsync(SocketResource.ReceiveAsync);
            }
            /// <summary>
            /// The sync variants pass the same fixed endpoints as the async ones, with the timeout
            /// handed on to SocketBase.
            /// </summary>
            public override int SendSync(byte[] buffer,int offset,int count,int timeout)
            {
                return SocketBase.SendToSync(buffer,offset,count,timeout,m_sendEndPoint);
            }

            public override int ReceiveSync(byte[] buffer,int offset,int count,int timeout)
            {
               return SocketBase.ReceiveFromSync(buffer,offset,count,timeout,m_receiveEndPoint);
            }

        }

    }
}

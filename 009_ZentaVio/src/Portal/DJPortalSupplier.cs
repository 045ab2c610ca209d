/*
 * Portal service that hosts an asynchronous connect server with one DJPortalConnect channel keyed
 * "PORTAL", next to a DJPortalSupplierProcessor that handles its events. InitializeService must
 * run first, because it creates the processor, links it back to this service and attaches it to
 * the connection. Start, suspend and finish are forwarded to both parts. SendToConnect(PortalInfo)
 * gives a blocking request and reply. It stamps a numbered token on a copy of the request and
 * opens a future for that token before sending, and waits until the processor stores the matching
 * reply through SetToken or the timeout passes.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Threading;
using System.ServiceModel;
using ZentaVio;
using ZentaVio.IO;

namespace ZentaVio.Portal
{
	public class DJPortalSupplier : DJService
	{
		/// <summary>
		/// Used as the connection limit whatever the configuration says.
		/// </summary>
		public static int MAXCONNECT = 1000;
		
		private DJPortalSupplierProcessor m_processor;
		private MELVINIXAsyncConnectServer<DJSocketAsyncResourceManager, DJPortalConnect> m_supplier;
        private int m_seq;

        /// <summary>
        /// Pending replies keyed by the request token string; filled by the processor and read by
        /// SendToConnect.
        /// </summary>
        private DJFutureManager<PortalInfo> m_futures = new DJFutureManager<PortalInfo>();

		#region Properties
		public DJPortalSupplierProcessor Processor
		{
			get{ return m_processor; }
			set{ m_processor = value;}
		}
		#endregion

		#region Service Lifecycle

		public override int InitializeService()
		{
			// <ZentaVioService initMethod="multiThread">
			//	<Processor class="DJPortalSupplier.DJPortalSupplierProcessor" />
			//	<Supplier localPort="9186" maxConnection="10" />
			// </ZentaVioService>	

			XmlNode conf = Config.ConfNode;

			// Processor
			XmlNode procNode = conf.SelectSingleNode("Processor");
			// The processor is built before the supplier because the connection created below is
			// handed this processor.
			m_processor = new DJPortalSupplierProcessor();
			m_processor.Config.SetConfig( procNode );
			m_processor.Server = this;
			m_processor.InitializeTask();
			// Comm topic
			XmlNode commNode = conf.SelectSingleNode("Supplier");
			if( commNode != null )
			{
				// Any configured sendAliveTime is overwritten with DJConstant.EVENT_ALIVE_TIMEOUT.
				FenroDex.SetAttribute( commNode, "sendAliveTime", DJConstant.EVENT_ALIVE_TIMEOUT.ToString() );
				
				MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
				connConfig.MaxConnection = MAXCONNECT;
				connConfig.SendBufferSize = FenroDex.GetDataValueInt(commNode, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString() );
				connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(commNode, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString() );
					
				m_supplier = new MELVINIXAsyncConnectServer<DJSocketAsyncResourceManager, DJPortalConnect>();
				m_supplier.ConnConfig = connConfig;
				m_supplier.Config.SetConfig( commNode );
				m_supplier.InitializeTask();
				// The channel key "PORTAL" is the same key SendToConnect uses to address this
				// connection.
				DJPortalConnect conn = DJPortalConnect.CreateConnect(commNode, "PORTAL");
				conn.Processor = m_processor;
				m_supplier.Container.AddChannel( conn );
			}
			// With no Supplier node, m_supplier stays null, and every later method checks for that
			// before using it.
			return 1;
		}
					
		/// <summary>
		/// The processor starts before the supplier, so events from the connection find it running.
		/// Suspend and finish go the other way, supplier first.
		/// </summary>
		public override int StartService()
		{
			m_processor.StartTask(1);

			if( m_supplier != null )
			{
				m_supplier.StartTask(1);
			}
				
			return 1;
		}	
		public override int SuspendService( int value )
		{
			if( m_supplier != null )
			{
				m_supplier.SuspendTask( value );
			}
			m_processor.SuspendTask( value );
			return 1;
		}
		public override int FinishService()
		{
			if( m_supplier != null )
			{
				m_supplier.FinishTask();
			}
			
			m_processor.FinishTask();
			return 1;
		}
		#endregion
		
		public override int GetCommInfo( StringBuilder mesg, int type )
		{
			mesg.AppendFormat("<DJPortalSupplier version='{0}'>", FenroDex.GetExecutingAssemblyInfo() );
			
			// Processor
			m_processor.GetMonitorInfoSafe( mesg, type );
			// Supplier
			if( m_supplier != null )
			{
				m_supplier.GetMonitorInfo(mesg, type);
			}
			
			m_processor.GetMonitorInfo( mesg, type );
			
			mesg.AppendFormat("</DJPortalSupplier>");
			return 1;
		}
				
		public void LogExceptionMessage( string mesg, Exception exception, string fileName, int type, string cate )
		{
			FenroDex.LogException( mesg, exception, type, cate, fileName );
		}
		
		public void LogEventMessage( string mesg, string fileName, int type, string cate )
		{
			FenroDex.LogToFile( mesg, cate, fileName, type );
		}
		public void LogInfoMessage( string mesg, string fileName, int type, string cate )
		{
			FenroDex.Log( mesg, type, cate, fileName );
		}
        #region 远程过程调用消息
        public void SetToken(string token, PortalInfo value)
        {
            m_futures.SetFuture(token, value);
        }
        public void ClearAllToken()
        {
            m_futures.ClearAllFuture(); ;
            FenroDex.Log("DJPortalSupplier::ClearAllToken.", 10, null);
        }
        /// <summary>
        /// Checks every channel for a DJPortalConnect with non-zero Status. When one exists, it
        /// sends once by the "PORTAL" key and returns true; otherwise it returns false and nothing
        /// is sent.
        /// </summary>
        public bool SendToConnect(DJEventContent content)
        {
            bool sended = false;
            if (m_supplier != null)
            {
                foreach (DictionaryEntry de in m_supplier.Container.ChannelSerialMap )
                {
                    DJPortalConnect portalConn = de.Value as DJPortalConnect;
                    if (portalConn != null && portalConn.Status != 0)
                    {
                        m_supplier.SendMessageByKey("PORTAL",content);
                        sended = true;
                        break;
                    }
                }
            }
            return sended;
        }
        public PortalInfo SendToConnect(PortalInfo portalInfo)
        {
            PortalInfo result = null;
            // Timeout is given in seconds and becomes milliseconds, for example 5 gives 5000. Zero
            // or negative falls back to 30000.
            int timeout = portalInfo.Timeout>0?portalInfo.Timeout*1000:30000;
            // Interlocked.Increment gives each concurrent call its own token.
            int seq = Interlocked.Increment(ref m_seq);           
            string token = seq.ToString();
            PortalInfo newPortalInfo = portalInfo.Clone();
            newPortalInfo.Token = token;
            DJEventContent content=new DJEventContent();
            content.Obj = ZentaVio.Portal.DJPortalPeer.CreateSendBuffer(Packet.PORTALINFO, newPortalInfo.GenByte().Buffer);
            // The future is opened before sending so a quick reply has a slot to land in.
            m_futures.InitFuture(token);
            if (SendToConnect(content))
            {
                result = m_futures.GetFuture(token,timeout);
            }
            // The token is cleared whether or not a reply came; result stays null when no
            // connection was available.
            m_futures.ClearFuture(token);
            return result;
        }

        #endregion
    }
}

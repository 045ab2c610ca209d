/*
 * Event processor for the portal supplier that routes events by name. A PACKET of type PORTALINFO
 * is decoded and stored through the server's SetToken, which wakes the SendToConnect call waiting
 * on that token. CONNECTRESET makes the server drop every pending token. The Server property is
 * set by DJPortalSupplier.InitializeService and must be set before events arrive.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;

using ZentaVio;
using ZentaVio.IO;

namespace ZentaVio.Portal
{
	public partial class DJPortalSupplierProcessor : DJEventProcessor
	{
		/// <summary>
		/// Reset to 1 before each event and returned after it.
		/// </summary>
		private int m_execuResult;
		
		#region properties
		public DJPortalSupplier Server
		{
			get;set;
		}
        #endregion

        public override int InitializeTask()
		{
			// <ZentaVioService initMethod="multiThread">
			//	<Processor class="DJPortalSupplier.DJPortalSupplierProcessor" />
			
			XmlNode conf = Config.ConfNode;
			
			StringBuilder user = new StringBuilder();
			user.AppendFormat("DJPortalSupplierProcessor::InitializeTask OK  ");
			
			FenroDex.Log( user.ToString(), 10, null );

			return base.InitializeTask();
		}

		public override int StartTask(int threads)
		{
			return base.StartTask( threads );
		}
		public override int SuspendTask(int value)
		{
			return base.SuspendTask( value );
		}
		public override int ExitTask()
		{
			return base.ExitTask();
		}
		
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<DJPortalSupplierProcessor ");
			
			base.GetMonitorInfo( mesg, type );
			
			mesg.AppendFormat(" >");
			mesg.AppendFormat("</DJPortalSupplierProcessor>");
			return 1;
		}
		
		// Event Handler
		
		public override int ProcessEventBefore()
		{
			m_execuResult = 1;
			return 1;
		}
		public override int ProcessEventAfter()
		{
			return m_execuResult;
		}
		/// <summary>
		/// Event names other than these three are ignored.
		/// </summary>
		public override void ProcessEvent( DJEventHead head, Hashtable itemMap )
		{
			switch( head.EventName )
			{
				case "PACKET":
					ProcessPACKET( head, itemMap );
					break;
				case "GETOBJECTINFO":
					ProcessGETOBJECTINFO( head, itemMap );
					break;
				case "CONNECTRESET":
					ProcessCONNECTRESET( head, itemMap );
					break;
			}
		}
        private void ProcessPACKET(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            Packet pk = content.Obj as Packet;
            // Only PORTALINFO packets are handled; other packet types are dropped.
            if (pk.Type == Packet.PORTALINFO)
            {
                PortalInfo portalInfo = PortalInfo.CreateObject(pk.Buffer);
                content = new DJEventContent();
                content.Head.EventName = "PORTALINFO";
                content.Obj = portalInfo;
                ProcessPORTALINFO(content);
            }

        }
        private void ProcessPORTALINFO(DJEventContent content)
        {
            PortalInfo portalInfo = content.Obj as PortalInfo;
            // The reply carries the token that SendToConnect stamped on the request, so it reaches
            // the matching waiting call.
            Server.SetToken(portalInfo.Token, portalInfo);
        }
		private void ProcessCONNECTRESET( DJEventHead head, Hashtable itemMap)
		{
			Server.ClearAllToken();
			}
	}
}

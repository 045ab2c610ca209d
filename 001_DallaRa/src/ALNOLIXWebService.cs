/*
 * Runs the program's web service. At initialization it binds to the hosting ALNOLIXServer when
 * there is one, reads the requestLog flag from configuration, and supplies ALNOLIXPoolProcessor
 * workers. PrepareQueryMap adds to the query map a module id derived from query_action and the
 * request's source id. Response and exception content are built by DJWebServiceTemplate.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;
using ZentaVio;
using ZentaVio.WebService;

namespace DallaRa
{
	public class ALNOLIXWebService : DJWebService
	{
		public ALNOLIXServer WCFServer { get; set; }
		
		//field 
		private int m_requestLog = 0;
		public int RequestLog { get { return m_requestLog; }
			set { m_requestLog = value; } }
		
		//Override base.InitializeService
		public override int InitializeService()
		{
			//bind ALNOLIXServer
			XmlNode node = Config.ConfNode;
			// WCFServer is null when the hosting server is not a ALNOLIXServer.
			WCFServer = Server as ALNOLIXServer;
			// Any value other than 1 turns off request logging in LogContent; the "1" argument is
			// used as the default when the value is missing.
			m_requestLog =
				FenroDex.GetDataValueInt(node, "requestLog", "1");

			return base.InitializeService();
		}

		//Override base.CreatePoolProcessor
		public override DJWebServicePoolProcessor CreatePoolProcessor(XmlNode node)
		{
			// Returns a new ALNOLIXPoolProcessor on each call.
			return new ALNOLIXPoolProcessor();
		}

		//Override base.PrepareExceptionContent
		public override void PrepareExceptionContent(DJWebServiceContext wsContext, Exception ex, string extraMessage)
		{
			DJWebServiceTemplate.PrepareExceptionContent(this, wsContext, ex, extraMessage);
		}
		
		//Override base.PrepareResponseContent
		public override void PrepareResponseContent(DJWebServiceContext wsContext)
		{
			DJWebServiceTemplate.PrepareResponseContent(this, wsContext);
		}

		//Override base.PrepareQueryMap
		public override void PrepareQueryMap(DJWebServiceContext wsContext)
		{
			Hashtable queryMap = wsContext.QueryMap;
			string q_action = FenroDex.GetDataValue(wsContext.QueryMap, "query_action", string.Empty);
			// Only the text before the first '.' names the module: 'user.list' gives 'user', text
			// with no dot is used whole, and a missing query_action gives an empty string.
			int dotIndex = q_action.IndexOf('.');
			dotIndex = (dotIndex > -1) ? dotIndex : q_action.Length;
			q_action = q_action.Substring(0,dotIndex);
			wsContext.QueryMap["_module"] = GetModuleId(q_action);		
			
			//_poolThreadIndex -->SourceId
			wsContext.QueryMap["_poolThreadIndex"] = wsContext.SourceId;
		}
		
		//override LogContent
		public override void LogContent(DJWebServiceContext wsContext)
		{
			if (m_requestLog == 1) {
				StringBuilder ctext = DJWebServiceTemplate.GetLogContent(wsContext);
				LogInfoMessage(ctext.ToString(),"0", 10,"request",1);
			}//if
		}
		
		//override ProcessRequest
		public override void ProcessRequest(DJWebServiceContext wsContext)
		{
			string url = FenroDex.GetDataValue(wsContext.QueryMap, "query_url", string.Empty);
			// Logs the requested URL under 'url' before the base class handles the request.
			LogInfoMessage(url,"url", 10,null);
			base.ProcessRequest(wsContext);
		}
	}//end class ALNOLIXWebService
}

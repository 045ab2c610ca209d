/*
 * A web service front end that reads its request-logging setting, supplies
 * ALNOLIXClientPoolProcessor instances and puts a module id and a pool thread index into each
 * request's query map. DJWebServiceTemplate builds the exception content, response content and log
 * text, and the request URL is logged before base processing.
 */
using ZentaVio;
using ZentaVio.WebService;
using System;
using System.Text;
using System.Collections;
using System.Xml;

namespace JalsaZo
{
	public class ALNOLIXClientWebService : ZentaVio.WebService.DJWebService
	{
		private int m_requestLog = (int)WebServiceRequestLog.NO_USE;

		public ALNOLIXClientServer WCFServer { get; set; }
		public int RequestLog
		{
			get { return m_requestLog; }
			set { m_requestLog = value; }
		}

		public override int InitializeService()
		{
			XmlNode node = this.Config.ConfNode;
			// WCFServer is null when the hosting server is not a ALNOLIXClientServer.
			this.WCFServer = this.Server as ALNOLIXClientServer;

			// A missing requestLog setting defaults to ENABLE, so request logging is on unless the
			// configuration says otherwise.
			m_requestLog = FenroDex.GetDataValueInt(node, "requestLog", ((int)WebServiceRequestLog.ENABLE).ToString());

			return base.InitializeService();
		}

		public override DJWebServicePoolProcessor CreatePoolProcessor(XmlNode node)
		{
			// The node argument is ignored; each call returns a new processor.
			return new ALNOLIXClientPoolProcessor();
		}

		public override void PrepareExceptionContent(DJWebServiceContext wsContext, Exception ex, string extraMessage)
		{
			DJWebServiceTemplate.PrepareExceptionContent(this, wsContext, ex, extraMessage);
		}

		public override void PrepareResponseContent(DJWebServiceContext wsContext)
		{
			DJWebServiceTemplate.PrepareResponseContent(this, wsContext);
		}

		public override void PrepareQueryMap(DJWebServiceContext wsContext)
		{
			Hashtable map = wsContext.QueryMap;
			string actionCode = FenroDex.GetDataValue(wsContext.QueryMap, "query_action");
			// Only the text before the first dot names the module: "abc.def" gives "abc", and a
			// code without a dot is used whole.
			int dotIndex = actionCode.IndexOf('.');
			dotIndex = dotIndex > -1 ? dotIndex : actionCode.Length;
			actionCode = actionCode.Substring(0, dotIndex);
			wsContext.QueryMap["_module"] = base.GetModuleId(actionCode);
			// The request's SourceId serves as the pool thread index.
			wsContext.QueryMap["_poolThreadIndex"] = wsContext.SourceId;
		}

		public override void LogContent(DJWebServiceContext wsContext)
		{
			// Request content is logged only when the setting equals ENABLE; NO_USE or any other
			// value skips it.
			if (m_requestLog == (int)WebServiceRequestLog.ENABLE)
			{
				StringBuilder mesg = DJWebServiceTemplate.GetLogContent(wsContext);

				LogInfoMessage(mesg.ToString(), "0", (int)DJLogInfoFilter.TASK, "request", 1);
			}
		}

		public override void ProcessRequest(DJWebServiceContext wsContext)
		{
			string url = FenroDex.GetDataValue(wsContext.QueryMap, "query_url");
			// The URL is logged before base processing, so it is recorded even if processing then
			// throws.
			LogInfoMessage(url, "url", (int)DJLogInfoFilter.TASK, null);
			base.ProcessRequest(wsContext);
		}
	}
}

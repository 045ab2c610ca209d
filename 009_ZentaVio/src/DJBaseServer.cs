/*
 * Hosts an HttpListener service configured from XML. InitializeService reads the watch flag,
 * ServicePointManager and thread-pool limits, timed finish listeners, GC settings, IP filter and
 * listen prefix, and StartService then starts listening. FinishService stops the listener and the
 * GC monitor; it is also reached from timer events and from a set command. Each request runs
 * through BeginListenerUrl, ProcessRequest (path normalisation and IP filter) and
 * ProcessRequestUrl, which tries built-in numbered commands before the subclass hooks, and the
 * reply goes out as text/xml. A config file watcher can reapply IP filter rules at runtime.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Text;
using System.Threading;
using System.Xml;
using System.Runtime;
using ZentaVio;
using ZentaVio.IO;
using ZentaVio.Business;
using ZentaVio.WebService;
// 基本http服务
namespace ZentaVio
{
	public class DJBaseServer : DJService,IDJObserver
	{
		// 共同定义的服务属性
		private String m_startTimeMesg = String.Empty;

		// 异步Future管理
		private DJFutureManager<String> m_apiFutures = new DJFutureManager<String>();
		/// <summary>
		/// Incremented atomically on each synchronous ProcessRequest call so that concurrent waits
		/// get distinct future tokens; the fifth call waits on APIWAIT_5.
		/// </summary>
		private long m_apiWaitToken = 0;

		/// <summary>
		/// Prefixes are added in InitHttpListener, Start is called in StartService and Close in
		/// FinishService. Close disposes the listener, so this instance cannot be started again
		/// afterwards.
		/// </summary>
		private HttpListener m_httpListener = new HttpListener();
		protected HttpListener HttpListener
		{
			get { return m_httpListener; }
		}

		/// <summary>
		/// Stays null unless the config has a //Config/GC node, so every use checks for null first.
		/// </summary>
		private DJMonitorGCProcessor m_monitorGCProcessor = null;

		/// <summary>
		/// When 1, InitializeService installs a watcher on the config file. The value is read from
		/// the watch attribute and raised to 1 if the IP filter asks to be watched.
		/// </summary>
		private int m_watchConfig = 0;

		private DJBaseIPFilter m_baseIPFilter = null;
		/// <summary>
		/// ProcessRequest and the IsPrivateIP, IsLocalIP and IsIPFilter helpers dereference this,
		/// so it must be set, by InitializeService or a subclass, before requests arrive.
		/// </summary>
		public DJBaseIPFilter BaseIPFilter
		{
			get
			{
				return (m_baseIPFilter);
			}
			protected set
			{
				m_baseIPFilter = value;
			}
		}

		public int WatchConfig
		{
			get { return m_watchConfig; }
			set { m_watchConfig = value; }
		}


		public String ObserverName { get; set; }

		/// <summary>
		/// Accepts every event, so Update receives everything this observer is notified of.
		/// </summary>
		public Boolean Filter(DJEventHead head, Hashtable itemMap)
		{
			return true;
		}
		/// <summary>
		/// Only kind 1 is handled, and the service shuts down when its value contains FINISH. These
		/// events come from the Finish timer listeners registered in InitializeService.
		/// </summary>
		public void Update(DJEventHead head, Hashtable itemMap)
		{
			int kind = head.Kind;

			String value = FenroDex.GetDataValue(head.Value, String.Empty);

			switch (kind)
			{
				case 1:
					if (value.Contains("FINISH"))
					{
						StringBuilder mesg = new StringBuilder();
						mesg.AppendFormat("DJBaseServer::Update FINISH OK ({0})", value);
						FenroDex.Log(mesg.ToString(), DJConstant.DEBUGLEVEL_0, "finish");
						FinishService();
					}
					break;
			}
		}

		/// <summary>
		/// Order matters here. The watch flag is read first because InitBaseIPFilter may raise it
		/// and the file watcher is installed afterwards from the final value. InitHttpListener must
		/// add the prefix before StartService starts the listener. Convert failures in
		/// InitServicePoint throw out of this method.
		/// </summary>
		public override int InitializeService()
		{
			XmlNode configNode = Config.ConfNode;

			// 这里取的开始时间不对 可以矫正
			m_startTimeMesg = String.Format("{0} {1}", FenroDex.GetCurrentDate(0), FenroDex.GetCurrentTime(0));
			
			// com config
			XmlNode nd = null;
			
			nd = configNode.SelectSingleNode("//Config");
			// The current value, 0 unless a subclass changed it, is used as the default when the
			// attribute is absent.
			m_watchConfig = FenroDex.GetDataValueInt(nd, "watch", m_watchConfig.ToString());

			// ServicePoint
			XmlNode servicePointManagerNode = configNode.SelectSingleNode("//Config/ServicePointManager");
			InitServicePoint(servicePointManagerNode);

			// add finish
			XmlNodeList nodeFinishs = configNode.SelectNodes("//Config/Server/Finishs/Finish");
			// Each Finish node is registered with the timer singleton, with this object as
			// listener; this is how the shutdown events reach Update.
			if (nodeFinishs.Count > 0)
			{
				DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
				for (Int32 k = 0; k < nodeFinishs.Count; k++)
				{
					nd = nodeFinishs[k] as XmlNode;
					timerService.AddTimeListen(nd, this);
				}
			}

			// GC config
			InitGC(configNode);

			// BaseIPFilter
			InitBaseIPFilter(configNode);

			// initHttpListener
			InitHttpListener(configNode);

			// install file moniter
			if (m_watchConfig == 1)
			{
				String fileName = Config.FileName;
				// Watches only the config file's own name in its directory, for last-write
				// changes. Each change reloads the file in ConfigFileChanged on a watcher thread.
				FileSystemWatcher folderWatcher = new FileSystemWatcher();
				folderWatcher.Path = Path.GetDirectoryName(fileName);
				folderWatcher.Filter = Path.GetFileName(fileName);
				folderWatcher.NotifyFilter = NotifyFilters.LastWrite;
				folderWatcher.IncludeSubdirectories = false;
				folderWatcher.EnableRaisingEvents = true;
				folderWatcher.Changed += new FileSystemEventHandler(ConfigFileChanged);
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0} {1} InitializeService OK ", FenroDex.GetProcessName(), this);
			sb.AppendFormat(" Version:({0}) ", FenroDex.GetExecutingAssemblyInfo());

			FenroDex.Log(sb, DJConstant.DEBUGLEVEL_0, null);

			// 添加全局异常处理事件
			AppDomain.CurrentDomain.UnhandledException += UnhandledException;

			return 1;
		}

		public override int StartService()
		{
			// listen url
			m_httpListener.Start();
			// BeginGetContext needs a started listener, so Start must come first. After this call,
			// each callback re-arms the next accept.
			BeginListenerUrl();

			if (m_monitorGCProcessor != null)
			{
				m_monitorGCProcessor.StartTask(1);
			}

			String s = String.Format("DJBaseServer::StartService OK ");
			FenroDex.Log(s, DJConstant.DEBUGLEVEL_0, null);

			return 1;
		}

		/// <summary>
		/// Only the GC monitor is suspended; the HTTP listener keeps accepting and serving
		/// requests.
		/// </summary>
		public override int SuspendService(int value)
		{
			if (m_monitorGCProcessor != null)
			{
				m_monitorGCProcessor.SuspendTask(value);
			}

			return 1;
		}

		public override int FinishService()
		{
			// Stop, Abort and Close end listening and drop queued requests. A pending
			// BeginGetContext callback then fails in its re-arm or in EndGetContext, and the catch
			// blocks only log it.
			m_httpListener.Stop();
			m_httpListener.Abort();
			m_httpListener.Close();

			if (m_monitorGCProcessor != null)
			{
				m_monitorGCProcessor.FinishTask();
			}

			return 1;
		}

		// GetCommInfo 基础部分用这个
		public override int GetCommInfo(StringBuilder mesg, int type)
		{
			// DJBaseServer
			mesg.Append("<DJBaseServer>");

			// Lists each listen prefix, XML-encoded, as a Url element, then lets the GC monitor
			// append its info inside the same DJBaseServer element.
			mesg.Append("<Urls>");

			foreach (String prefix in m_httpListener.Prefixes)
			{
				mesg.AppendFormat("<Url url='{0}'/>", FenroDex.XmlEncode(prefix));
			}
			mesg.Append("</Urls>");

			if (m_monitorGCProcessor != null)
			{
				m_monitorGCProcessor.GetMonitorInfo(mesg, type);
			}

			mesg.Append("</DJBaseServer>");

			return 1;
		}


		////////////////////////////////////////////////////////////////////////////
		// service func
		////////////////////////////////////////////////////////////////////////////
		
		// ServicePoint
		private void InitServicePoint(XmlNode servicePointManager)
		{
			// Expect100Continue
			String  sssstext = FenroDex.GetDataValue(servicePointManager,"expect100Continue","false");				
			// Convert.ToBoolean accepts only true or false text, in any case. Other text throws
			// FormatException and aborts InitializeService.
			ServicePointManager.Expect100Continue = Convert.ToBoolean(sssstext);

			// DefaultConnectionLimit
			{
				 sssstext = FenroDex.GetDataValue(servicePointManager,"defaultConnectionLimit","20000");
				// The default caps each service point at 20000 concurrent outgoing connections.
				ServicePointManager.DefaultConnectionLimit = Convert.ToInt32(sssstext);
			}

			// Default Local ConnectionLimit
			Int32 LocalConnectionLimitValue = 0;
			{
				 sssstext = FenroDex.GetDataValue(servicePointManager,"defaultLocalConnectionLimit",Int32.MaxValue.ToString());
				// servicePoint.ConnectionLimit
				Uri site = new Uri("http://127.0.0.1/");
				// Only the loopback service point gets this limit, which defaults to
				// Int32.MaxValue; the value read back is logged below.
				ServicePoint servicePoint = ServicePointManager.FindServicePoint(site);
				if (servicePoint != null)
				{
					servicePoint.ConnectionLimit = Convert.ToInt32(sssstext);
					LocalConnectionLimitValue = servicePoint.ConnectionLimit;
				}
			}

			// MaxServicePointIdleTime
			{
				 sssstext = FenroDex.GetDataValue(servicePointManager,"maxServicePointIdleTime","-1");
				// A value of -1 means idle service points are never closed.
				ServicePointManager.MaxServicePointIdleTime = Convert.ToInt32(sssstext);
			}
			
			// 证书
			{
				 sssstext = FenroDex.GetDataValue(servicePointManager,"noCheckWebSiteCert","false");
				if (Convert.ToBoolean(sssstext) == true)
				{
					ServicePointManager.ServerCertificateValidationCallback = delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return true; };
				}
			}

			// ThreadPool Info
			{
				// Records the currently available worker and completion-port counts in shared
				// DJConstant fields before the minimums are changed.
				ThreadPool.GetAvailableThreads(out DJConstant.THREADWORKCOUNT, out DJConstant.THREADCPCOUNT);
				Int32 workerThreads = 0;
				Int32 completionPortThreads = 0;
				ThreadPool.GetMaxThreads(out workerThreads, out completionPortThreads);

				Int32 myWorkerThreads = FenroDex.GetDataValueInt(servicePointManager,"threadPoolMinWork",2000.ToString());
				Int32 myCompletionPortThreads = FenroDex.GetDataValueInt(servicePointManager,"threadPoolMinCP",2000.ToString());

				// Clamps the configured minimums, 2000 each by default, to the pool maximums,
				// because SetMinThreads returns false for a minimum above the maximum. With a
				// maximum of 1000 workers, 2000 becomes 1000.
				myWorkerThreads = Math.Min(myWorkerThreads, workerThreads);
				myCompletionPortThreads = Math.Min(myCompletionPortThreads, completionPortThreads);

				// ThreadPool::SetMinThreads
				// 设置线程池的最小辅助线程数量 线程池创建时这个默认值是可用于处理系统启动进程的线程数  增大这个值有助于提高线程池处理突然高负载的能力  如果设置的这个值比默认值更小 函数会失败
				// 过大的值会增加线程上下文切换的时延 导致性能下降  过大的线程数应该用级联的线程池来处理 而不是在同一个线程池里操作
				Boolean flagWT = ThreadPool.SetMinThreads(myWorkerThreads, myCompletionPortThreads);

				// Logs whether SetMinThreads succeeded. A false result leaves the old minimums in
				// place, but startup continues.
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("DJBaseServer::InitServicePoint OK ({0}) (Set Work:{1})(Set CP:{2})(LatencyMode:{3})(LocalConnectionLimitValue:{4})", flagWT, myWorkerThreads, myCompletionPortThreads, GCSettings.LatencyMode, LocalConnectionLimitValue);
				FenroDex.GetThreadPoolInfo(sb);
				FenroDex.Log(sb.ToString(), DJConstant.DEBUGLEVEL_0, null);
			}
		}

		/// <summary>
		/// Keeps a filter already set through the protected setter and creates a default one only
		/// otherwise, then initialises it from the whole config.
		/// </summary>
		private void InitBaseIPFilter(XmlNode configNode)
		{
			// BaseIPFilter
			if (m_baseIPFilter == null)
			{
				m_baseIPFilter = new DJBaseIPFilter();
			}
			m_baseIPFilter.Init(configNode);

			// The filter can turn watching on but never off, so the watcher is installed if either
			// the Config watch attribute or the filter asks for it.
			if (m_watchConfig == 0 && m_baseIPFilter.WatchConfig == 1)
			{
				m_watchConfig = 1;
			}

			FenroDex.Log("DJBaseServer::InitBaseIPFilter OK,type:[" + m_baseIPFilter.GetType() + "],watchConfig:[" + m_watchConfig + "]", DJConstant.DEBUGLEVEL_0, null);
		}

		/// <summary>
		/// Adds at most one prefix from //Config/Server. It takes the url attribute with a trailing
		/// slash ensured, since HttpListener prefixes must end in '/', or else the WCFUrl
		/// attribute; if neither is set, no prefix is added.
		/// </summary>
		protected virtual void InitHttpListener(XmlNode configNode)
		{
			XmlNode node = configNode.SelectSingleNode("//Config/Server");
			String url = FenroDex.GetDataValue(node, "url", String.Empty);
			if (!String.IsNullOrEmpty(url))
			{
				if (!url.EndsWith("/"))
				{
					url = String.Format("{0}/", url);
				}

				// addListenerUrl
				m_httpListener.Prefixes.Add(url);
				FenroDex.Log("DJBaseServer::InitializeService listen prefix:[" + url + "]", DJConstant.DEBUGLEVEL_0, null);
			}
			else
			{
				// 兼容原来wcf的配置
				String value = FenroDex.GetDataValue(node, "WCFUrl", String.Empty);
				if (!String.IsNullOrEmpty(value))
				{
					// The host localhost becomes the wildcard +, so the listener accepts any host
					// name, and a slash is appended; a value ending in /Svc becomes one ending in
					// /Svc/.
					url = value.Replace("localhost", "+");
					url = String.Format("{0}/", url);
					m_httpListener.Prefixes.Add(url);
					FenroDex.Log("DJBaseServer::InitializeService listen prefix:[" + url + "] oriWCFUrl:[" + value + "]", DJConstant.DEBUGLEVEL_0, null);
				}
			}
		}

		/// <summary>
		/// A latencyMode that yields -1 leaves GCSettings.LatencyMode unchanged, and any other
		/// integer is cast to GCLatencyMode as it is. The GC monitor is created and initialised
		/// only when //Config/GC exists.
		/// </summary>
		private void InitGC(XmlNode configNode)
		{
			XmlNode node = configNode.SelectSingleNode("//Config/GCSettings");
			String text = FenroDex.GetDataValue(node,"latencyMode","");
			if (!String.IsNullOrEmpty(text))
			{
				Int32 value = FenroDex.GetDataValueInt(text,"-1");
				if (value != -1)
				{
					GCSettings.LatencyMode = (GCLatencyMode)value;
				}
			}

			XmlNode monitorGC = configNode.SelectSingleNode("//Config/GC");
			if (monitorGC != null)
			{
				m_monitorGCProcessor = new DJMonitorGCProcessor();
				m_monitorGCProcessor.Config.SetConfig(monitorGC);
				m_monitorGCProcessor.InitializeTask();
			}

			String mesg = String.Format("DJBaseServer::InitGC OK (ServerGC:{0})(LatencyMode:{1})", GCSettings.IsServerGC, GCSettings.LatencyMode);
			FenroDex.Log(mesg, DJConstant.DEBUGLEVEL_0, null);
		}

		/// <summary>
		/// Loads the changed file into a fresh DJXmlConfig and applies it only when that produced a
		/// ConfNode; a load without one is ignored until the next change event.
		/// </summary>
		private void ConfigFileChanged(object sender, FileSystemEventArgs e)
		{
			String fullPath = e.FullPath;
			DJXmlConfig conifg = new DJXmlConfig();
			conifg.SetConfigFile(fullPath, null);
			if (conifg.ConfNode != null)
			{
				SetConfigChange(conifg.ConfNode);
			}
		}

		// 运行时设定的规则变化
		protected virtual void SetConfigChange(XmlNode node)
		{
			// The // XPath searches the whole reloaded document. Only the IPFilters section is
			// reapplied here, and subclasses override this method to react to other sections.
			node = node.SelectSingleNode("//Config/IPFilters");
			if (node != null)
			{
				m_baseIPFilter.SetIPFilters(node);
			}
		}

		/// <summary>
		/// The handler only logs. It switches two DJConstant log flags to 1 before logging, ignores
		/// exception objects that are not Exception, and swallows any error of its own so the
		/// handler itself cannot throw.
		/// </summary>
		private void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				Exception ex = e.ExceptionObject as Exception;
				if (ex != null)
				{
					// 按说目前不会到这里来了 但万一有逃逸的异常出现在这里 写日志防止进程自动消失

					//从AppDomain.CurrentDomain.UnhandledException, 这个事件触发的时侯, 
					//无论IsTerminating是true还是false, 这个进程已经不再能承载任何任务了, 
					//当前这个处于unhandled异常状态的线程的代码栈已经不能再正常执行任何代码了, 这是这个AppDomain根本设置的错误, 
					//只能收集当时尽可能多的Log信息, 然后, 重启进程(AppDomain)
					String processName = FenroDex.GetProcessName();

					DJConstant.DJLIBRARYLOG = 1;
					DJConstant.CONNSOLLOG = 1;

					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("{0}::UnhandledException Error ", processName);
					FenroDex.LogException(sb, ex, DJConstant.DEBUGLEVEL_0, null);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The callback re-arms the next accept before handling the current request. Requests are
		/// therefore processed concurrently on pool threads, and a slow request does not block
		/// accepting the next one.
		/// </summary>
		private void BeginListenerUrl()
		{
			try
			{
				// 链街 http://msdn.microsoft.com/zh-cn/library/system.net.httplistener.begingetcontext.aspx
				m_httpListener.BeginGetContext(
							ar =>
							{
								// re-get ar 异步再加入 否则会堆积“异步请求”冲乱时序克隆多个任务导致逻辑错误
								BeginListenerUrl();

								HttpListenerContext context = null;
								try
								{
									// EndGetContext and ProcessRequest share one try block. If it
									// fails after the context was obtained, the response is closed
									// so the client is not left waiting.
									context = m_httpListener.EndGetContext(ar);
									ProcessRequest(context);
								}
								catch (Exception ex)
								{
									FenroDex.LogException("DJBaseServer::BeginGetContext Error", ex, DJConstant.DEBUGLEVEL_0, null);
									if (context != null)
									{
										context.Response.OutputStream.Close();
										context.Response.Close();
									}
								}
							}, null);
			}
			catch (Exception ex)
			{
				// Catches the throw when BeginGetContext is called on a stopped or closed
				// listener; no callback is then queued, so the accept loop ends.
				FenroDex.LogException("DJBaseServer::BeginListenerUrl Error", ex, DJConstant.DEBUGLEVEL_0, null);
			}
		}

		// 服务端
		protected void ProcessRequest(HttpListenerContext context)
		{
			//1-------------------------------------------------------------------
			// request url
			String urlPath = context.Request.RawUrl;

			// Normalises the path: the query is split off, the rest is upper-cased, and everything
			// before the second slash is dropped. /DJWebService/GetMessage?_command=100 becomes
			// /DJWEBSERVICE/GETMESSAGE and then /GETMESSAGE. A path with no slash after index 2
			// makes IndexOf return -1 and Substring throw, which the accept callback logs before
			// closing the response.
			String url = urlPath;
			String[] urls = FenroDex.GetStringSplitArray(url, '?');
			url = urls[0].ToUpper();

			// 新版统一 带目录
			url = url.Substring(url.IndexOf('/',2));

			// 2-------------------------------------------------------------------
			// get request param 注意 第一个参数不需要 ?|& 标记 容错
			Hashtable itemMap = DJHttpListenContent.GetQueryMap(context.Request);

			//3-------------------------------------------------------------------
			// ipfilter
			String ip = context.Request.RemoteEndPoint.Address.ToString();
			// Requests pass by default. The filter is consulted only when the remote IP is
			// non-empty and CheckIP returns true, and each such check is logged.
			Boolean flagIPFilter = true;
			if (!String.IsNullOrEmpty(ip) && m_baseIPFilter.CheckIP())
			{
				flagIPFilter = m_baseIPFilter.CheckIPValues(itemMap, ip);

				StringBuilder msg = new StringBuilder();
				msg.AppendFormat("DJBaseServer::ProcessRequest({0})({1})", ip, flagIPFilter);
				FenroDex.Log(msg, DJConstant.DEBUGLEVEL_0, "filter");
			}

			//4-------------------------------------------------------------------
			// process
			// 安全检查IP访问
			byte[] arrMesg = null;
			// A rejected IP gets an XML error result with code -1 and ERROR_IPFILTER_NONE instead
			// of running the command.
			if (flagIPFilter == false)
			{
				String mesgErrIP = String.Format("IP Filter({0})", ip);
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat(DJWebServiceTemplate.XML_RESULT_BEGIN, "-1", DateTime.Now);
				mesg.AppendFormat(DJWebServiceTemplate.XML_ERROR_STRING,
						DJWebService.ERROR_IPFILTER_NONE,
						mesgErrIP,
						String.Empty,
						DateTime.Now);
				mesg.Append(DJWebServiceTemplate.XML_RESULT_END);

				arrMesg = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + mesg.ToString());
			}
			else
			{
				// web url
				arrMesg = ProcessRequestUrl(context, url, itemMap);
			}
		
			//5-------------------------------------------------------------------
			// 警惕 OutputStream 有这个输出会导致客户端费解的 refused the connection 
			if (arrMesg != null)
			{
				HttpListenerResponse response = context.Response;
				
				response.ContentType = "text/xml";
				response.ContentLength64 = arrMesg.Length;
				response.OutputStream.Write(arrMesg, 0, arrMesg.Length);
				response.OutputStream.Close();

				response.Close();
			}
			else
			{
				// A null body comes from an unsupported path or from a command no handler
				// answered. The response is still closed, so the client gets an empty reply with
				// the default status.
				HttpListenerResponse response = context.Response;
				response.OutputStream.Close();
				response.Close();
			}
		}

		//  /DJWebService/GetMessage     获取消息接口
		//	/DJWebService/SetMessage     设置(更新)消息接口
		protected byte[] ProcessRequestUrl(HttpListenerContext context, String url, Hashtable itemMap)
		{
			// Paths match exactly after upper-casing. The built-in handler runs first, and the
			// subclass hook runs only when it returned null. A subclass therefore adds new command
			// numbers through the hooks, or overrides ProcessDefault*Request to change the
			// built-in ones.
			byte[] arrMesg = null;
			switch (url)
			{
			case "/GETMESSAGE":
				arrMesg = ProcessDefaultGetRequest(itemMap);
				if (arrMesg == null)
				{
					arrMesg = ProcessGetRequest(itemMap);
				}
				break;
			case "/SETMESSAGE":
				arrMesg = ProcessDefaultSetRequest(itemMap);
				if (arrMesg == null)
				{
					arrMesg = ProcessSetRequest(itemMap);
				}
				break;
			default:
				{
					FenroDex.Log("DJBaseServer::ProcessRequestUrl,not support url:[" + context.Request.RawUrl + "] Error" , DJConstant.DEBUGLEVEL_0, null);
				}
				break;
			}

			return arrMesg;
		}

		/// <summary>
		/// Reads _command and up to three _para values. Commands 99, 100, 101, 102, 800 and 900
		/// write XML into mesg. Any other command leaves mesg empty, so null is returned and
		/// ProcessRequestUrl falls through to ProcessGetRequest.
		/// </summary>
		protected virtual byte[] ProcessDefaultGetRequest(Hashtable itemMap)
		{
			byte[] arrMesg = null;

			StringBuilder mesg = new StringBuilder();
			String command = FenroDex.GetDataValue(itemMap, "_command", String.Empty);
			String value1 = FenroDex.GetDataValue(itemMap, "_para1", String.Empty);
			String value2 = FenroDex.GetDataValue(itemMap, "_para2", String.Empty);
			String value3 = FenroDex.GetDataValue(itemMap, "_para3", String.Empty);
			switch(command)
			{
				// 系统API
				case "99":  // base 信息获取
					GetHealthyInfo(mesg, 0);
					break;
				case "100":  // 基本信息
					GetCommInfo(mesg, 0);
					break;
				case "101":  // 刷新
					GetRefreshItem(mesg, value1, value2);
					break;
				case "102":  // 证券数据信息
					GetStockInfo(mesg, value1, value2, value3);
					break;
				case "800":  // 客户端信息
					GetClientInfo(mesg,0, itemMap);
					break;
				case "900":
					{
						DJLogService logService = DJSingleton<DJLogService>.Instance();
						logService.GetExceptionCountInfo(mesg);
					}
					break;
			}

			// An empty builder means nothing was handled. Otherwise the XML declaration is
			// prefixed and the text is encoded with DJConstant.ENCODING.
			if (mesg.Length > 0) {
				arrMesg = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + mesg.ToString());
			}

			return arrMesg;
		}

		protected virtual byte[] ProcessDefaultSetRequest(Hashtable itemMap)
		{
			byte[] arrMesg = null;
			
			StringBuilder mesg = new StringBuilder();
			String command = FenroDex.GetDataValue(itemMap, "_command", String.Empty);
			String value1 = FenroDex.GetDataValue(itemMap, "_para1", String.Empty);
			String value2 = FenroDex.GetDataValue(itemMap, "_para2", String.Empty);
			
			switch(command)
			{
				// 系统API
				case "100":  // 停止服务
					// Stops the service but writes nothing, so null is returned and
					// ProcessSetRequest also runs. With the default hook, the client then gets an
					// empty reply.
					FinishService();
					break;
				case "101":  // 刷新
					// With the default RefreshItem this yields <Result state='-2'/>.
					Int32 state = RefreshItem(value1, value2);
					mesg.AppendFormat("<Result state='{0}'/>", state.ToString());
					break;
			}

			if (mesg.Length > 0) {
				arrMesg = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + mesg.ToString());
			}

			return arrMesg;
		}

		// 子类特殊的自定义 协议扩展
		public virtual Byte[] ProcessGetRequest(Hashtable itemMap)
		{
			// Null means no answer, and the response is then closed empty.
			return null;
		}

		// 子类特殊的自定义 协议扩展
		public virtual Byte[] ProcessSetRequest(Hashtable itemMap)
		{
			return null;
		}

		// 调用fw的方法接口
		public void ProcessRequest(String url, DJWebService webService, DJWebService.ProcessRequestCallback callback)
		{
			// Byte[] out 这种情况不适合
			webService.ProcessRequest(url, null, callback);
		}

		/// <summary>
		/// Turns the callback-based webService.ProcessRequest into a blocking call. A unique token
		/// gets a future, the callback copies the bytes and completes it, and this thread waits up
		/// to waitTime milliseconds, with -1 meaning 120000 (two minutes). Returns the copied
		/// bytes, or null when the callback did not run in time.
		/// </summary>
		public Byte[] ProcessRequest(Int32 waitTime, String url, DJWebService webService)
		{
			Byte[] mesg = new Byte[0];

			// out mode
			Byte[] mesgOut = null;

			// token
			long apiWaitToken = Interlocked.Increment(ref m_apiWaitToken); //番号
			String token = String.Format("APIWAIT_{0}", apiWaitToken);

			// The future is created before the request starts, so a callback that completes at
			// once still finds it to set.
			m_apiFutures.InitFuture(token);

			webService.ProcessRequest(url, null, (obj, buf, offset, count) => {
																				// buf 是个引用 内容会被后续覆盖 比如http.SendBuffer操作会被覆盖掉
																				mesgOut = new Byte[count];
                                                                                // Only count bytes starting at offset are copied;
                                                                                // with offset 10 and count 5, buf[10..14] becomes
                                                                                // mesgOut[0..4].
                                                                                System.Array.Copy(buf, offset, mesgOut, 0, count);
																				// complete API coroutine
																				m_apiFutures.SetFuture(token, "1");
																			  });
			// 等待异步数据
			waitTime = waitTime == -1 ? 120000 : waitTime;
			Object result = m_apiFutures.GetFuture(token, waitTime);	// 还是小于限制时间比较好
			String text = FenroDex.GetDataValue(result as String, String.Empty);
			// The token is cleared on both success and timeout, so the manager does not keep
			// finished entries.
			m_apiFutures.ClearFuture(token);

			mesg = mesgOut;

			return mesg;
		}

		/// <summary>
		/// Answers get command 99 with a fixed empty DJService element unless this method is
		/// overridden.
		/// </summary>
		protected virtual int GetHealthyInfo(StringBuilder mesg, int type)
		{
			mesg.Append("<DJService />");

			return 1;
		}

		/// <summary>
		/// Answers get command 101; the base class always reports Code -1.
		/// </summary>
		protected virtual int GetRefreshItem(StringBuilder mesg, String type, String param)
		{
			mesg.Append("<Result Code=\"-1\"/>");
	
			return 1;
		}

		protected virtual int GetStockInfo(StringBuilder mesg, string type, string id, string exchid)
		{
			// type, id and exchid are all required. If any is missing, only a Code -1 result is
			// returned, with ServerTime formatted yyyyMMdd-HHmmss.
			if (String.IsNullOrEmpty(type) || String.IsNullOrEmpty(exchid) || String.IsNullOrEmpty(id))
			{
				mesg.AppendFormat("<Result Code='-1' ServerTime='{0}' />", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
				return 1;
			}

			mesg.AppendFormat("<Result Code='0' ServerTime='{0}'>", DateTime.Now.ToString("yyyyMMdd-HHmmss"));

			// 指数通用 证券通用 基础信息 所有格式都一样 字段不一样 根据动态决定
			mesg.Append("<DJCommToolService>");

			// The common row writes the fixed fields first and then every other entry of Datas.
			// Keys matching a fixed field, compared upper-cased, are skipped so no attribute
			// appears twice.
			DJCommToolService commToolService = DJSingleton<DJCommToolService>.Instance();
			DJCommInfo commInfo = commToolService.GetCommInfoData(exchid, id);
			if (commInfo != null)
			{
				mesg.Append("<Row ");
				mesg.AppendFormat("Id='{0}' ", FenroDex.XmlEncode(commInfo.Id));
				mesg.AppendFormat("ExchId='{0}' ", commInfo.ExchId);
				mesg.AppendFormat("SymbolType='{0}' ", commInfo.SymbolType);
				mesg.AppendFormat("SymbolSubType='{0}' ", commInfo.SymbolSubType);
				mesg.AppendFormat("DP='{0}' ", commInfo.DP);
				mesg.AppendFormat("LotSize='{0}' ", commInfo.LotSize);
				mesg.AppendFormat("Name='{0}' ", FenroDex.XmlEncode(commInfo.Name));
				foreach (DictionaryEntry de in commInfo.Datas)
				{
					switch (de.Key.ToString().ToUpper())
					{
						case "ID":
                        case "EXCHID":
                        case "SYMBOLTYPE":
                        case "SYMBOLSUBTYPE":
						case "DP":
                        case "LOTSIZE":
						case "NAME":
							break;
						default:
							mesg.AppendFormat("{0}='{1}' ", FenroDex.XmlEncode(de.Key.ToString()), FenroDex.XmlEncode(de.Value.ToString()));
							break;
					}
				}
				mesg.Append(" />");
			}

			mesg.Append("</DJCommToolService>");

			// type selects one extra section by exact, case-sensitive match: S adds the
			// DJStockToolService section, F the DJFutureToolService one and R the DJRCToolService
			// one. Any other type returns only the common section.
			if (type == "S")
			{
				mesg.Append("<DJStockToolService >");

				DJStockToolService stockToolService = DJSingleton<DJStockToolService>.Instance();
				DJStockInfo stockInfo = stockToolService.GetStockInfoByTradeId(id);
				if (stockInfo != null)
				{
					mesg.Append("<Row ");
					mesg.AppendFormat("Id='{0}' ", FenroDex.XmlEncode(stockInfo.Id));
					mesg.AppendFormat("Warning='{0}' ", stockInfo.Warning);
					foreach (DictionaryEntry de in stockInfo.Datas)
					{
						switch (de.Key.ToString().ToUpper())
						{
							case "ID":
							case "WARNING":
								break;
							default:
								mesg.AppendFormat("{0}='{1}' ", FenroDex.XmlEncode(de.Key.ToString()), FenroDex.XmlEncode(de.Value.ToString()));
								break;
						}
					}
					mesg.Append(" />");
				}

				mesg.Append("</DJStockToolService>");
			}

			if (type == "F") 
			{
				mesg.Append("<DJFutureToolService >");

				DJFutureToolService futureToolService = DJSingleton<DJFutureToolService>.Instance();
				// Looks up by trade id first, then falls back to the XQSymbol lookup with the same
				// id.
				DJFutureSymbolInfo futureSymbolInfo = futureToolService.GetSymbolInfoByTradeId(id);
				if (futureSymbolInfo == null)
				{
					futureSymbolInfo = futureToolService.GetSymbolInfoByXQSymbol(id);
				}
				if (futureSymbolInfo != null)
				{
					mesg.Append("<Row ");
					mesg.AppendFormat("ContractValue='{0}' ", futureSymbolInfo.ContractValue);
					mesg.AppendFormat("Currency='{0}' ", futureSymbolInfo.Currency);
					mesg.AppendFormat("DayTradeMargin='{0}' ", futureSymbolInfo.DayTradeMargin);
					mesg.AppendFormat("FlowGroup='{0}' ", futureSymbolInfo.FlowGroup);
					mesg.AppendFormat("FutureSymbol='{0}' ", futureSymbolInfo.FutureSymbol);
					mesg.AppendFormat("FutureType='{0}' ", futureSymbolInfo.FutureType);
					mesg.AppendFormat("InitialMargin='{0}' ", futureSymbolInfo.InitialMargin);
					mesg.AppendFormat("KeepMargin='{0}' ", futureSymbolInfo.KeepMargin);
					mesg.AppendFormat("Kind='{0}' ", futureSymbolInfo.Kind);
					mesg.AppendFormat("MaxValue='{0}' ", futureSymbolInfo.MaxValue);
					mesg.AppendFormat("Name='{0}' ", futureSymbolInfo.Name);
					mesg.AppendFormat("OptionType='{0}' ", futureSymbolInfo.OptionType);
					mesg.AppendFormat("Precision='{0}' ", futureSymbolInfo.Precision);
					mesg.AppendFormat("RiskRate='{0}' ", futureSymbolInfo.RiskRate);
					mesg.AppendFormat("RiskRateD='{0}' ", futureSymbolInfo.RiskRateD);
					mesg.AppendFormat("RiskRateM='{0}' ", futureSymbolInfo.RiskRateM);
					mesg.AppendFormat("SettleMargin='{0}' ", futureSymbolInfo.SettleMargin);
					mesg.AppendFormat("TickType='{0}' ", futureSymbolInfo.TickType);
					mesg.AppendFormat("TradeSymbol='{0}' ", futureSymbolInfo.TradeSymbol);
					mesg.AppendFormat("Type='{0}' ", futureSymbolInfo.Type);
					mesg.AppendFormat("Unit='{0}' ", futureSymbolInfo.Unit);
					mesg.AppendFormat("V21='{0}' ", futureSymbolInfo.V21);
					mesg.AppendFormat("V26='{0}' ", futureSymbolInfo.V26);
					mesg.AppendFormat("ValueA='{0}' ", futureSymbolInfo.ValueA);
					mesg.AppendFormat("ValueAM='{0}' ", futureSymbolInfo.ValueAM);
					mesg.AppendFormat("ValueB='{0}' ", futureSymbolInfo.ValueB);
					mesg.AppendFormat("ValueBM='{0}' ", futureSymbolInfo.ValueBM);
					mesg.AppendFormat("XQSymbol='{0}' ", futureSymbolInfo.XQSymbol);
					mesg.Append(" />");
				}

				mesg.Append("</DJFutureToolService>");	
			}
			if (type == "R") 
			{
				mesg.Append("<DJRCToolService >");

				DJRCToolService rcToolService = DJSingleton<DJRCToolService>.Instance();
				// Unlike the stock and future lookups, this one uses exchid as well as id.
				DJRCTool rcTool = rcToolService.GetRCTool(exchid, id);
				if (rcTool != null)
				{
					mesg.Append("<Row ");
					mesg.AppendFormat("Currency='{0}' ", rcTool.Currency);
					mesg.AppendFormat("ExchCode='{0}' ", rcTool.ExchCode);
					mesg.AppendFormat("ExchId='{0}' ", rcTool.ExchId);
					mesg.AppendFormat("LotSize='{0}' ", rcTool.LotSize);
					mesg.AppendFormat("Name='{0}' ", FenroDex.XmlEncode(rcTool.Name));
					mesg.AppendFormat("PreClose='{0}' ", rcTool.PreClose);
					mesg.AppendFormat("TradeSymbol='{0}' ", FenroDex.XmlEncode(rcTool.TradeSymbol));
					mesg.AppendFormat("XQSymbol='{0}' ", FenroDex.XmlEncode(rcTool.XQSymbol));

					foreach (DictionaryEntry de in rcTool.Datas)
					{
						switch (de.Key.ToString().ToUpper())
						{
							case "CURRENCY":
							case "EXCHCODE":
							case "EXCHID":
							case "LOTSIZE":
							case "NAME":
							case "PRECLOSE":
							case "TRADESYMBOL":
							case "XQSYMBOL":
								break;
							default:
								mesg.AppendFormat("{0}='{1}' ", FenroDex.XmlEncode(de.Key.ToString()), FenroDex.XmlEncode(de.Value.ToString()));
								break;
						}
					}
					mesg.Append(" />");
				}

				mesg.Append("</DJRCToolService>");	
			}

			// The outer Result element is closed whether or not any row was found, so a miss
			// yields Code 0 with empty sections.
			mesg.Append("</Result>");

			return 1;
		}

		protected virtual int GetClientInfo(StringBuilder mesg, int type, Hashtable itemMap)
		{
			// Echoes the query_clientIP request parameter, not the connection's remote address.
			String value = FenroDex.GetDataValue(itemMap, "query_clientIP", String.Empty);

			mesg.AppendFormat("<DJService clientIP='{0}' />", value);

			return 1;
		}

		/// <summary>
		/// Default for set command 101; -2 is returned to the client in the state attribute.
		/// </summary>
		protected virtual int RefreshItem(String type, String param)
		{
			return -2;
		}

		/// <summary>
		/// Appends bare attributes to mesg, for the caller to place inside its own element. The
		/// process is the first one found with this process name. Memory is its peak working set in
		/// whole MB, so 3,221,225,472 bytes gives 3072, and that attribute is appended last.
		/// </summary>
		public virtual void GenServerExtraCommInfo(StringBuilder mesg, int type)
		{
			String processName = FenroDex.GetProcessName();

			Process[] processes = Process.GetProcessesByName(processName);
			StringBuilder sb = new StringBuilder();
			Process pr = ((processes.Length == 0) ? null : processes[0]);
			if (pr != null)
			{
				sb.AppendFormat(" workingSetMemory='{0}' ", (pr.PeakWorkingSet64 / 1024 / 1024).ToString());  // MB
			}

			mesg.AppendFormat("version='{0}' ", FenroDex.GetExecutingAssemblyInfo());
			mesg.AppendFormat("time='{0} {1}' ", FenroDex.GetCurrentDate(0), FenroDex.GetCurrentTime(0));	// do not use millisceonds
			mesg.AppendFormat("startTime='{0}' ", m_startTimeMesg);

			// monitor gc duration 
			if (m_monitorGCProcessor != null)
			{
				mesg.AppendFormat("isNotGCDuring='{0}' ", m_monitorGCProcessor.IsNotGCDuring);
				mesg.AppendFormat("GCCancelCount='{0}' ", m_monitorGCProcessor.GCCancelCount);

				mesg.AppendFormat("GCCount='{0}' ", m_monitorGCProcessor.GCCount);
				String gcTime = "0";
				// LastGCTime is read as DateTime ticks. A value of 0 means no GC was recorded and
				// the LastGCTime attribute is left out, while LastGCTimeOffset is always written.
				if (m_monitorGCProcessor.LastGCTime != 0)
				{
					// 显示发生 GC 的时间
					DateTime dateTime = new DateTime(m_monitorGCProcessor.LastGCTime);
					gcTime = DJDateInfo.GetDateTimeInfo(dateTime, 10, 1);
					mesg.AppendFormat("LastGCTime='{0}' ", gcTime);
				}
				mesg.AppendFormat("LastGCTimeOffset='{0}' ", m_monitorGCProcessor.LastGCTimeOffset);
			}

			mesg.AppendFormat(sb.ToString());
		}

		///////////////////////////////////////////////////////////////////////////////////////////////
		// other
		///////////////////////////////////////////////////////////////////////////////////////////////

		public bool IsPrivateIP(String value)
		{
			// These helpers delegate to the filter and need BaseIPFilter to be set, as
			// InitializeService does.
			return m_baseIPFilter.IsPrivateIP(value);
		}

		public bool IsLocalIP(String value)
		{
			return m_baseIPFilter.IsLocalIP(value);
		}

		public bool IsIPFilter(String id, String value)
		{
			return m_baseIPFilter.IsIPFilter(id, value);
		}
	}
} // endnamespace

/*
 * Base class for a web service module. Init reads the module's settings from its XML config node
 * and sets up timing. ExecuteCheck chooses between running a request inline and handing it to a
 * callback that an overriding IsAsyncExecute can run later. Execute runs the template: stop check,
 * content check, then the Begin, Content and End hooks, timing the run with a
 * DJPerformanceMeasure. Timers are kept per id in a dictionary and created on first use, and all
 * timing is skipped when Single is nonzero. After execution the Server sends the response only
 * when the context is neither finished nor asynchronous.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace ZentaVio.WebService
{
    public class DJWebServiceModule:DJDisposable
    {
        string m_id = string.Empty;
        string m_assembly = string.Empty;
        string m_type = string.Empty;
        string m_memo = string.Empty;
        int m_taskTimeout = 0;
        /// <summary>
        /// -1 means not yet set: Init reads the config value only while this is still -1, so a
        /// value assigned through CanResourceInit before Init takes precedence.
        /// </summary>
        int m_canResourceInit = -1; //是否可以初始化资源
        int m_logLevel = 0;
        /// <summary>
        /// Nonzero turns off every performance measurement and the watermark part of the monitor
        /// output.
        /// </summary>
        int m_single = 0;

        DJXmlConfig m_config = new DJXmlConfig();
        /// <summary>
        /// Timers keyed by resource id; a missing or empty id falls back to the module id.
        /// </summary>
        Dictionary<string, DJPerformanceMeasure> m_performances = new Dictionary<string, DJPerformanceMeasure>();
       
        public string ID
        {
            get
            {
                return m_id;
            }
        }
               
        /// <summary>
        /// ModuleConfig
        /// </summary>
        public DJXmlConfig Config
        {
            get
            {
                return m_config;
            }
            set
            {
                m_config = value;
            }
        }

        public int TaskTimeout
        {
            get
            {
                return m_taskTimeout;
            }
        }

        public int CanResourceInit
        {
            get
            {
                return m_canResourceInit;
            }
            set
            {
                m_canResourceInit = value;
            }
        }

        //单线模式
        public int Single
        {
            get
            {
                return m_single;
            }
            set
            {
                m_single = value;
            }
        }

        public DJWebServicePoolProcessor PoolProcessor
        {
            get;
            set;
        }

        public DJWebService Server
        {
            get;
            set;
        }

        public object Token
        {
            get;
            set;
        }

        public virtual int  Init()
        {
            int result = 1;
            // Config defaults: taskTimeout 10000, logLevel 0, single 0 and, when still unset,
            // canResourceInit 1.
            m_taskTimeout = FenroDex.GetDataValueInt(Config.ConfNode, "taskTimeout","10000");
            m_logLevel = FenroDex.GetDataValueInt(Config.ConfNode, "logLevel", "0");
            m_id = FenroDex.GetDataValue(Config.ConfNode, "id");
            m_assembly = FenroDex.GetDataValue(Config.ConfNode, "assembly");
            m_type = FenroDex.GetDataValue(Config.ConfNode, "type");
            m_single = FenroDex.GetDataValueInt(Config.ConfNode, "single","0");
            m_memo = FenroDex.GetDataValue(Config.ConfNode, "memo");
            m_canResourceInit = (m_canResourceInit == -1 ? FenroDex.GetDataValueInt(m_config.ConfNode, "canResourceInit", "1") : m_canResourceInit);
            // Creates the timer for the module's own id up front, so Execute and the monitor find
            // it without creating it on demand.
            PrepareResource(new string[] { m_id });
            return result;
        }

        public int PrepareResource(string[] resources)
        {
            int result = 1;
            // Each name gets a timer through GetPerformanceMeasure, which creates it if missing;
            // the result is always 1.
            foreach (string spName in resources)
            {
                GetPerformanceMeasure(spName);
            }
            return result;
        }

        public virtual int PrepareResource(DJWebServiceContentProcessor processor)
        {
            return 1;
        }

        /// <summary>
        /// 判断是否异步执行请求
        /// 如果Module支持比较费时的操作，可以覆盖该方法
        /// 该方法运行于接受请求的协程，不能直接处理请求，请按将请求丢入处理该Module的队列，并返回true
        /// </summary>
        /// <param name="wsContent"></param>
        public virtual bool IsAsyncExecute(DJWebServiceContext wsContent, DJWebServiceContentExecuteCallback callback)
        {
            return false;
        }

        /// <summary>
        /// ExecuteCheck,异步操作会引起协程执行冲突的判断
        /// </summary>
        /// <param name="wsContent"></param>
        public virtual void ExecuteCheck(DJWebServiceContext wsContent)
        {
            // The callback repeats the inline path below, but it catches exceptions and turns them
            // into an error response, because no caller is left to handle them once the call is
            // deferred. It uses the captured wsContent rather than its ws argument.
            bool isAsync = wsContent.Module.IsAsyncExecute(wsContent,
                (DJWebServiceContext ws) =>
                {
                    try
                    {
                        wsContent.Module.Execute(wsContent);
                        if (wsContent.IsFinish == 0)
                        {
                            //异步输出
                            if (wsContent.Async == 0)
                            {
                                Server.ProcessResponse(wsContent);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        StringBuilder sbl = new StringBuilder();
                        sbl.AppendFormat("DJWebServiceModule::ExecuteCheck() Error");
                        FenroDex.LogException(sbl, e);

                        Server.PrepareExceptionContent(wsContent, e);
                        Server.ProcessResponse(wsContent);
                    }
                });
            // A false return means the overriding module did not take the request, so it runs here
            // on the calling thread; Execute catches its own exceptions.
            if (!isAsync)
            {
                wsContent.Module.Execute(wsContent);
                // A response is sent only when both IsFinish and Async are 0; for example Async 1
                // leaves sending to whichever code completes the request later.
                if (wsContent.IsFinish == 0)
                {
                    //异步输出
                    if (wsContent.Async == 0)
                    {
                        Server.ProcessResponse(wsContent);
                    }
                }
            }
        }

        /// <summary>
        /// 执行模块
        /// </summary>
        /// <param name="wsContent"></param>
        public virtual void Execute(DJWebServiceContext wsContent)
        {           
            try
            {
                // Timing starts before the checks, so rejected requests are measured too.
                PerformanceMeasureStart();
                wsContent.LogLevel = m_logLevel;
                // Both checks must return a value above 0; CheckContent is not called when the
                // stop check already failed.
                if (CheckStopOperation(wsContent) > 0 && CheckContent(wsContent) > 0)
                {
                    ProcessContentBegin(wsContent);
                    ProcessContent(wsContent);
                    ProcessContentEnd(wsContent);
                }
                PerformanceMeasureStop();
                DJPerformanceMeasure performance = GetPerformanceMeasure();
                if (performance != null)
                {
                    // Takes the timing at index 0. ModuleCost uses integer division, so for
                    // example a Last of 25000 gives 2.
                    DJPerformanceInfo info = performance.Item(0);
                    wsContent.ModuleBeginTick = info.LastBegin;
                    wsContent.ModuleCost = info.Last / 10000; //单位为毫秒
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWebServiceModule::Execute() Error");
                FenroDex.LogException(sb, e);
                // Only the error content is prepared here; sending is left to ExecuteCheck, which
                // sends when IsFinish and Async are 0.
                Server.PrepareExceptionContent(wsContent, e);
            }
        }

        /// <summary>
        /// 检查停止操作
        /// </summary>
        /// <param name="wsContent"></param>
        /// <returns></returns>
        public virtual int CheckStopOperation(DJWebServiceContext wsContent)
        {
            int result = 1;
            // A stopped module writes the stop error into the context and returns 0, which makes
            // Execute skip all three content hooks.
            if (IsStopOperation())
            {
                result = 0;
                Server.PrepareErrorMessage(wsContent, DJWebService.ERROR_OPERATION_SPOT_NONE, string.Empty);
            }
            return result;
        }

        public virtual bool IsStopOperation()
        {
            // Base modules never stop; subclasses override this to decide when to stop.
            return false;
        }

        public virtual int CheckContent(DJWebServiceContext wsContent)
        {
            return 1;
        }

        public virtual void ProcessContentBegin(DJWebServiceContext wsContent)
        { }

        public virtual void ProcessContent(DJWebServiceContext wsContent)
        { }

        public virtual void ProcessContentEnd(DJWebServiceContext wsContent)
        { }

        public virtual int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Appends the module's attributes to the caller's monitor element; the timer's
            // watermark is added only when Single is 0, since otherwise no timer exists.
            mesg.AppendFormat(" id='{0}' ", m_id);
            mesg.AppendFormat(" assembly='{0}' ", m_assembly);
            mesg.AppendFormat(" type='{0}' ", m_type);
            mesg.AppendFormat(" taskTimeout='{0}' ", m_taskTimeout.ToString());
            mesg.AppendFormat(" canResourceInit='{0}' ", m_canResourceInit.ToString());
            mesg.AppendFormat(" stopOperation='{0}' ", (IsStopOperation() ? 1 : 0));

            //水位线
            if (m_single == 0)
            {
                DJPerformanceMeasure performance = GetPerformanceMeasure();
                performance.GetMonitorInfo(mesg, type);
            }
            return 1;
        }

        /// <summary>
        /// Returns null when Single is nonzero; otherwise it creates the timer on first request, so
        /// callers still need the null check.
        /// </summary>
        public DJPerformanceMeasure GetPerformanceMeasure(string id = null)
        {
            DJPerformanceMeasure result = null;
            if (m_single == 0)
            {
                id = FenroDex.GetDataValue(id, m_id);
                if (!m_performances.ContainsKey(id))
                {
                    CreatePerformances(id);
                }

                if (m_performances.ContainsKey(id))
                {
                    result = m_performances[id];
                }
            }
            return result;
        }

        public void CreatePerformances(string spName)
        {
            if (m_single == 0)
            {
                if (!m_performances.ContainsKey(spName))
                {
                    // An existing timer is never replaced, so its counts last for the module's
                    // lifetime.
                    DJPerformanceMeasure performance = new DJPerformanceMeasure(1);
                    m_performances[spName] = performance;
                }
            }
        }

        /// <summary>
        /// Start and Stop resolve the id the same way, so calls without an id time the module's own
        /// entry.
        /// </summary>
        public void PerformanceMeasureStart(string id = null)
        {
            if (m_single == 0)
            {
                id = FenroDex.GetDataValue(id, m_id);
                DJPerformanceMeasure performance = GetPerformanceMeasure(id);
                if (performance != null)
                {
                    performance.Start();
                }
            }
        }

        public void PerformanceMeasureStop(string id = null)
        {
            if (m_single == 0)
            {
                id = FenroDex.GetDataValue(id, m_id);
                DJPerformanceMeasure performance = GetPerformanceMeasure(id);
                if (performance != null)
                {
                    performance.Stop();
                }
            }
        }
    } 
}

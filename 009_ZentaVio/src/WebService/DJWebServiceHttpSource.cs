/*
 * Accepts HTTP requests in a loop for one receive task and hands each to the listener's request
 * processing. ServiceTask keeps one BeginGetContext pending at a time and waits on its handle
 * until a request has been accepted; the callback ends the accept, builds a web-service context
 * tagged with this source's Id and passes it to Listener.ProcessRequest. The loop runs only while
 * the shared HttpListener is listening, so the listener must be started before this task, and
 * stopping it ends the loop.
 */
namespace ZentaVio.WebService{using System;using System.Xml;using System.Collections.Generic;using System.Collections;using System.Text;using System.Web;using System.Data.SqlClient;using System.Configuration;using System.Configuration.Install;using System.Management;using System.Messaging;using System.ServiceModel;using System.ServiceModel.Configuration;using System.ServiceModel.Web;using System.ServiceProcess;using System.Diagnostics;
using System.Net;

public class DJWebServiceHttpSource:DJSourceBasicTask
{
    /// <summary>
    /// Index set by the listener and copied into every context this source creates.
    /// </summary>
    public int Id
    {
        get;
        set;
    }
    public DJWebServiceHttpListener Listener
    {
        get;
        set;
    }

    /// <summary>
    /// 启动初始化处理
    /// </summary>
    /// <returns>1-成功    else-失败</returns>
    public override int InitializeTask()
    {
        return base.InitializeTask();
    }
    /// <summary>
    /// 结束处理
    /// </summary>
    /// <returns>1-成功  else-失败</returns>
    public override int FinishTask()
    {
        return base.FinishTask();
    }
    /// <summary>
    /// 获得监视信息
    /// </summary>
    /// <param name="mesg"></param>
    /// <param name="type">类型(保留)</param>
    /// <returns>1-成功 else-失败</returns>
    public override int GetMonitorInfo(StringBuilder mesg, int type)
    {
        mesg.AppendFormat("<DJWebServiceHttpSource ");
        base.GetMonitorInfo(mesg, type);
        mesg.AppendFormat(" />");
        return 1;
    }
    /// <summary>
    /// 业务处理函数，提供伪线程功能
    /// </summary>
    /// <returns>1-成功 else-失败 </returns>
    public override int ServiceTask ()
    {
        int res = 1;
        IAsyncResult asyncResult = null;
        try
        {
            // Checked once per accepted request, so after Stop the loop ends on its next pass.
            while (Listener.HttpListener.IsListening)
            {
                asyncResult = null;
                asyncResult = Listener.HttpListener.BeginGetContext(ar =>
                {
                    try
                    {
                        // Failures while ending the accept or processing one request are logged
                        // here and do not end the loop.
                        HttpListenerContext context = Listener.HttpListener.EndGetContext(ar);
                        DJWebServiceContext wsContent = Listener.Server.CreateWebServiceContext(context, Id);
                        Listener.ProcessRequest(wsContent);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder mesg2 = new StringBuilder();
                        mesg2.AppendFormat("DJWebServiceHttpSource::BeginGetContext Error");
                        Listener.Server.LogExceptionMessage(mesg2.ToString(), ex, null, 10, null);
                    }
                }, null);
                // Blocks until this accept completes, so each source has only one outstanding;
                // m_OK then counts completed accepts.
                asyncResult.AsyncWaitHandle.WaitOne();
                m_OK++;
            }
        }
        catch (Exception ex)
        {
            // Any exception leaving the loop is logged, and the task still returns 1.
            StringBuilder mesg = new StringBuilder();
            mesg.Remove(0, mesg.Length);
            mesg.AppendFormat("DJWebServiceHttpSource::ServiceTask Error");
            Listener.Server.LogExceptionMessage(mesg.ToString(), ex, null, 10, null);
        }
        return res;
    }
}
}

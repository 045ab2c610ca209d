/*
 * Hosts an HttpListener and splits the work between receiving tasks that accept requests and
 * supplying tasks that send responses, all configured from one service node. InitializeService
 * sets listener options and prefixes and creates receiveTask sources and sendTask suppliers.
 * StartService starts the listener before any task, and FinishService stops it first. Accepted
 * requests reach the server through ProcessRequest, while ProcessResponse either answers through
 * supplier 0 on the calling thread or posts a RESPONSE event to the supplier the context names.
 */
namespace ZentaVio.WebService{using System;using System.Xml;using System.Collections.Generic;using System.Collections;using System.Text;using System.Web;using System.Data.SqlClient;using System.Configuration;using System.Configuration.Install;using System.Management;using System.Messaging;using System.ServiceModel;using System.ServiceModel.Configuration;using System.ServiceModel.Web;using System.ServiceProcess;using System.Diagnostics;
using System.Net;
using System.IO.Compression;
using ZentaVio.DB;

public class DJWebServiceHttpListener:DJService
{
    private HttpListener m_httpListener = new HttpListener();
    /// <summary>
    /// Reported in monitor output and replaced by the zip setting when present; starts as "gzip".
    /// </summary>
    private string m_zip= "gzip";
    private string m_httpNoError=string.Empty;
    private List<DJWebServiceHttpSource> m_sources = new List<DJWebServiceHttpSource>();
    /// <summary>
    /// Suppliers under keys 0 to sendTask-1; ProcessResponse indexes this dictionary, so a key that
    /// is not there throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int,DJWebServiceHttpSupplier> m_suppliers=new Dictionary<int,DJWebServiceHttpSupplier>();
    private int m_supplierCount;
    /// <summary>
    /// 0 answers through supplier 0 directly; any other value posts the response to the supplier
    /// named by the context. Read from sendType, keeping 0 when absent.
    /// </summary>
    private int m_sendType;

    public HttpListener HttpListener
    {
        get
        {
            return m_httpListener;
        }
    }
    public string HttpNoError
    {
        get
        {
            return m_httpNoError;
        }
    }
    public string Zip
    {
        get
        {
            return m_zip;
        }
        set
        {
            m_zip=value;
        }
    }
    public DJWebService Server
    {
        get;
        set;
    }
    /// <summary>
    /// InitializeService
    /// </summary>
    /// <returns>1-成功  else-失败 </returns>
    public override int InitializeService()
    {
        XmlNode node=this.Config.ConfNode;
        XmlNode node0=node;
        m_httpListener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
        // Only anonymous access is accepted, and NTLM connection reuse is switched on for the
        // listener.
        m_httpListener.UnsafeConnectionNtlmAuthentication = true;
        m_zip = FenroDex.GetDataValue(node0, "zip", m_zip.ToString(), 0);
        m_sendType = FenroDex.GetDataValueInt(node0, "sendType", m_sendType.ToString());
        m_httpNoError = FenroDex.GetDataValue(node0, "httpNoError", string.Empty, 0);
        // Only the exact value "1" makes the listener ignore failures while writing responses.
        if (m_httpNoError == "1")
        {
            m_httpListener.IgnoreWriteExceptions = true;
        }
        // One source per receiveTask, default one; each gets its index as Id, which goes into
        // every context it creates.
        int m = FenroDex.GetDataValueInt(node0, "receiveTask", "1");
        for (int i = 0; i < m; i++)
        {
            DJWebServiceHttpSource source = new DJWebServiceHttpSource();
            source.Id = i;
            source.Listener = this;
            source.Config.SetConfig(node0);
            source.InitializeTask();
            m_sources.Add(source);
        }
        // One supplier per sendTask, default one, under keys 0 to n-1; with 0 configured,
        // ProcessResponse has no supplier to use.
        int n = FenroDex.GetDataValueInt(node0, "sendTask", "1");
        m_supplierCount = n;
        for (int i = 0; i < n; i++)
        {
            DJWebServiceHttpSupplier supplier = new DJWebServiceHttpSupplier();
            supplier.Listener = this;
            supplier.Config.SetConfig(node0);
            supplier.InitializeTask();
            m_suppliers[i] = supplier;
        }
        // Each Prefixes/Prefixe value is added separately; a prefix the listener rejects is logged
        // and skipped, and initialisation still returns 1.
        XmlNodeList prefixs = node.SelectNodes("Prefixes/Prefixe");
        for (int i = 0; i < prefixs.Count; i++)
        {
            string prefix = FenroDex.GetDataValue(prefixs[i], "value", string.Empty, 0);
            if (!string.IsNullOrEmpty(prefix))
            {
                try
                {
                    m_httpListener.Prefixes.Add(prefix);
                }
                catch (Exception ex)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJWebServiceHttpListener::InitializeService Add Error ({0})", prefix);
                    Server.LogExceptionMessage(mesg.ToString(), ex, null, 10, null);
                }
            }
        }
        return 1;
    }
    /// <summary>
    /// StartService
    /// </summary>
    /// <returns>1-成功  else-失败 </returns>
    public override int StartService()
    {
        // The listener must be running before the sources start, because each source loops only
        // while IsListening is true; suppliers start first so they are running before any request
        // is accepted.
        m_httpListener.Start();
        foreach (KeyValuePair<int, DJWebServiceHttpSupplier> kvp in m_suppliers)
        {
            DJWebServiceHttpSupplier supplier = kvp.Value;
            supplier.StartTask(1);
        }
        foreach (DJWebServiceHttpSource source in m_sources)
        {
            source.StartTask(1);
        }
        return 1;
    }
    /// <summary>
    /// SuspendService
    /// </summary>
    /// <param name="value"></param>
    /// <returns>1-成功  else-失败 </returns>
    public override int SuspendService(int value)
    {
        foreach (DJWebServiceHttpSource source in m_sources)
        {
            source.SuspendTask(value);
        }
        foreach (KeyValuePair<int, DJWebServiceHttpSupplier> kvp in m_suppliers)
        {
            DJWebServiceHttpSupplier supplier = kvp.Value;
            supplier.SuspendTask(value);
        }
        return 1;
    }
    /// <summary>
    /// FinishService
    /// </summary>
    /// <returns>1-成功 else-失败 </returns>
    public override int FinishService()
    {
        try
        {
            // Stopping the listener first makes IsListening false, which ends each source's loop;
            // any exception is logged and 1 is returned anyway.
            m_httpListener.Stop();
            foreach (DJWebServiceHttpSource source in m_sources)
            {
                source.FinishTask();
            }
            foreach (KeyValuePair<int, DJWebServiceHttpSupplier> kvp in m_suppliers)
            {
                DJWebServiceHttpSupplier supplier = kvp.Value;
                supplier.FinishTask();
            }
        }
        catch (Exception ex)
        {
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJWebServiceHttpListener::FinishService Error");
            Server.LogExceptionMessage(mesg.ToString(), ex, null, 10, null);
        }
        return 1;
    }
    /// <summary>
    /// GetCommInfo
    /// </summary>
    /// <param name="mesg"></param>
    /// <param name="type">类型(保留)</param>
    /// <returns>1-成功 else-失败</returns>
    public override int GetCommInfo(System.Text.StringBuilder mesg, int type)
    {
        // Writes the configured Prefixes node as it is, then each supplier's and each source's
        // monitor output.
        mesg.AppendFormat("<DJWebServiceHttpListener isListening='{0}' zip='{1}' >", m_httpListener.IsListening.ToString(),m_zip);
        XmlNode prefixs=Config.ConfNode.SelectSingleNode("Prefixes");
        if (prefixs != null)
        {
            mesg.AppendFormat(prefixs.OuterXml);
        }
        foreach (KeyValuePair<int, DJWebServiceHttpSupplier> kvp in m_suppliers)
        {
            DJWebServiceHttpSupplier supplier=kvp.Value;
            supplier.GetMonitorInfo(mesg, type);
        }
        mesg.AppendFormat("<DJWebServiceHttpSources>");
        foreach (DJWebServiceHttpSource source in m_sources)
        {
            source.GetMonitorInfo(mesg, type);
        }
        mesg.AppendFormat("</DJWebServiceHttpSources>");
        mesg.AppendFormat("</DJWebServiceHttpListener>");
        return 1;
    }

    public void ProcessRequest(DJWebServiceContext wsContext)
    {
        Server.ProcessRequest(wsContext);
    }
    public void ProcessResponse(DJWebServiceContext wsContext)
    {
        // Mode 0 calls supplier 0 on the caller's thread whatever the context's SupplierId; other
        // modes post a RESPONSE event carrying the context instead of calling the supplier
        // directly.
        if (m_sendType == 0)
        {
            int i = 0;
            DJWebServiceHttpSupplier supplier = m_suppliers[i];
            supplier.ProcessRESPONSE(wsContext);
        }
        else
        {
            // SupplierId must be a key from 0 to sendTask-1, or the lookup throws.
            DJWebServiceHttpSupplier supplier = m_suppliers[wsContext.SupplierId];
            DJEventContent content = default(DJEventContent);
            content.Head.EventName = "RESPONSE";
            content.Obj = wsContext;
            supplier.SendMessage(content);//异步消息处理
        }
    }
}
}

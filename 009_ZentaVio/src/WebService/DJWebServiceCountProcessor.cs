/*
 * Keeps a per-id table of integer counters inside an event-agenda processor that also acts as an
 * observer. Events reaching ProcessEvent are dispatched by name to the GETOBJECTINFO, TIME and
 * CHANGERUNNING handlers. Update turns an observed head into event content and posts it with the
 * base SendMessage. AddCount, RemoveCount, GetCount and the monitor output all take m_lockObj
 * before touching the table. Two timer settings are read from configuration in InitializeTask,
 * before the base task is initialised.
 */
namespace ZentaVio.WebService{using System.Xml;using System.Collections.Generic;using System.Collections;using System.Text;using System.Web;using System.Data.SqlClient;using System.Data;
public class DJWebServiceCountProcessor : DJEventAgendaProcessor,IDJObserver
{
    /// <summary>
    /// Filled from the timer_time and timer_id settings in InitializeTask; both stay empty until
    /// then.
    /// </summary>
    private string m_time=string.Empty,m_time_id=string.Empty;
    /// <summary>
    /// Counter per id; every read and write of this table happens under m_lockObj.
    /// </summary>
    private Dictionary<string, int> m_counts = new Dictionary<string, int>();
    private object m_lockObj = new object();
    public DJWebService Server
    {
        get;
        set;
    }
    public string ObserverName
    {
        get;
        set;
    }

    /// <summary>
    /// 筛选
    /// </summary>
    /// <param name="head"></param>
    /// <param name="itemMap"></param>
    /// <returns></returns>
    public bool Filter(DJEventHead head, Hashtable itemMap)
    {
        // Accepts every head and item map without looking at them.
        return true;
    }
    public void Update(DJEventHead head, Hashtable itemMap)
    {
        // Only Head is filled in; itemMap is not carried into the posted content.
        DJEventContent content = default(DJEventContent);
        content.Head = head;
        SendMessage(content);
    }

    /// <summary>
    /// 启动初始化处理
    /// </summary>
    /// <returns>1-成功    else-失败</returns>
    public override int InitializeTask()
    {
        // Read before base.InitializeTask, so both values are set by the time the base task
        // starts.
        m_time = FenroDex.GetDataValue(Config.ConfNode, "timer_time", string.Empty, 0);
        m_time_id = FenroDex.GetDataValue(Config.ConfNode, "timer_id", string.Empty, 0);
        return base.InitializeTask();
    }
    /// <summary>
    /// 开始处理任务
    /// </summary>
    /// <param name="threads">执行worker thread个数</param>
    /// <returns>1-成功  else-失败</returns>
    public override int StartTask(int threads)
    {
        return base.StartTask(threads);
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
        mesg.AppendFormat("<DJWebServiceCountProcessor ");
        base.GetMonitorInfo(mesg, type);
        mesg.AppendFormat(" >");
        GetUnFinishInfo(mesg,type);
        mesg.AppendFormat("</DJWebServiceCountProcessor>");
        return 1;
    }
    /// <summary>
    /// GetMonitorInfo
    /// </summary>
    /// <param name="mesg"></param>
    /// <param name="type"></param>
    public void GetUnFinishInfo(StringBuilder mesg, int type)
    {
        mesg.AppendFormat("<Counts>");
        // The lock covers the whole loop, so no counter can change while the table is written out;
        // each id is written as given inside single quotes.
        lock (m_lockObj)
        foreach (KeyValuePair<string, int> kvp in m_counts)
        {
            string id = kvp.Key;
            int count = kvp.Value;
            mesg.AppendFormat("<Count ");
            mesg.AppendFormat(" id='{0}'", id);
            mesg.AppendFormat(" count='{0}'", count);
            mesg.AppendFormat(" />");
        }
        mesg.AppendFormat("</Counts>");
    }
    /// <summary>
    /// ProcessEventBefore
    /// </summary>
    /// <returns>1-成功 else-失败</returns>
    public override int ProcessEventBefore()
    {
        return 1;
    }
    /// <summary>
    /// ProcessEventAfter
    /// </summary>
    /// <returns>1-成功 else-失败</returns>
    public override int ProcessEventAfter()
    {
        return 1;
    }
    /// <summary>
    /// ProcessEvent
    /// </summary>
    /// <param name="head"></param>
    /// <param name="itemMap"></param>
    public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
    {
        string eventName;
        eventName = FenroDex.GetDataValue(head.EventName, string.Empty, 0);
        // Event names other than the three below fall through and are ignored.
        switch (eventName)
        {
            case "GETOBJECTINFO":
                {
                    ProcessGETOBJECTINFO(head, itemMap);
                    break;
                }
            case "TIME":
                {
                    ProcessTIME(head, itemMap);
                    break;
                }
            case "CHANGERUNNING":
                {
                    ProcessCHANGERUNNING(head, itemMap);
                    break;
                }
        }
    }
    public void AddCount(string id)
    {
        lock (m_lockObj)
        {
            // A missing id counts as 0, so the first AddCount for it stores 1.
            int count = 0;
            if (m_counts.ContainsKey(id))
            {
                count = m_counts[id];
            }
            m_counts[id] = count + 1;
        }
    }
    public void RemoveCount(string id)
    {
        lock (m_lockObj)
        {
            // A missing id also starts at 0, so removing an id never added stores -1; nothing
            // holds the value at zero.
            int count = 0;
            if (m_counts.ContainsKey(id))
            {
                count = m_counts[id];
            }
            m_counts[id] = count-1;
        }
    }
    public int GetCount(string id)
    {
        // Returns 0 for an id never added; the value is copied under the lock and returned after
        // it is released.
        int count=0;
        lock (m_lockObj)
        {
            count = 0;
            if (m_counts.ContainsKey(id))
            {
                count = m_counts[id];
            }
        }
        return count;
    }
}
}

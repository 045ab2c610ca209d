/*
 * Holds one batch of asynchronous requests: its id, timeout settings, unfinished count, send and
 * receive tokens and cookies, a batch callback, and the member requests in two string-keyed
 * dictionaries.
 */
using System.Collections.Generic;
namespace ZentaVio
{
    /// <summary>
    /// 批量异步请求信息
    /// </summary>
    public class DJAsyncRequests
    {
        public string Id;
        public int Timeout = 0;
        public int TimeoutMode = 0;
        public int UnFinishCount = 0;
        public string EventName = string.Empty;

        public object SendToken;
        public object SendCookie;
        public object ReceiveToken;
        public object ReceiveCookie;

        public object Obj;
        public DJAsyncRequestsCallback Callback;
        public Dictionary<string, DJAsyncRequest> Requests = new Dictionary<string, DJAsyncRequest>();
        public Dictionary<string, DJAsyncRequest> RequestEvents = new Dictionary<string, DJAsyncRequest>();
    }
}

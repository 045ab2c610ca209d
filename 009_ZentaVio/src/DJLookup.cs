/*
 * Base for lookups that request a URL with a method, type and timeout and return the reply as an
 * XmlDocument or an XPathDocument. Replies come either synchronously through an out parameter or
 * asynchronously through a callback paired with a timeout callback.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Threading;

namespace ZentaVio
{
	public abstract class DJLookup
    {
        /// <summary>
        /// Bit flag with the value 1 (two to the power 0).
        /// </summary>
        public static readonly int BREAK_ASYNC = (int)Math.Pow(2, 0);

        private DJPerformanceMeasure[] m_measure = new DJPerformanceMeasure[5];

        public abstract int RequestAsync(StringBuilder url, string method, int type, int timeout, DJLookupAsyncResponseCallback<XmlDocument> callback, WaitOrTimerCallback timeoutCallback);
        public abstract int RequestAsync(StringBuilder url, string method, int type, int timeout, DJLookupAsyncResponseCallback<XPathDocument> callback, WaitOrTimerCallback timeoutCallback);
        public abstract int RequestSync(StringBuilder url, string method, int type, int timeout, out XmlDocument doc);
        public abstract int RequestSync(StringBuilder url, string method, int type, int timeout, out XPathDocument doc);

        /// <summary>
        /// Matches the WaitOrTimerCallback signature, so it can be the timeout callback passed to
        /// RequestAsync. It adds an OK message only when timedOut is true, and an error while
        /// logging is itself logged.
        /// </summary>
        public virtual void TimeoutCallback(Object state, bool timedOut)
        {
            StringBuilder logMesg = new StringBuilder();
            try
            {
                if (timedOut)
                    logMesg.Append("DJLookup::TimeoutCallback() OK ");
                FenroDex.Log(logMesg);
            }
            catch (Exception exception)
            {
                logMesg.AppendFormat("DJLookup::TimeoutCallback() Error {0} ", exception.Message);
                FenroDex.LogException(logMesg, exception);
            }
        }
    }
}

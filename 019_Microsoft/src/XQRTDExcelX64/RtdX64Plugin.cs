/*
 * Registered as a COM-creatable RTD server, it proxies requests to an inner RTD server reached
 * through RTDUpdateEvent. ServerStart stores the client callback and starts the inner server.
 * ConnectData records the topic and subscribes upstream with its first argument string. When the
 * inner server notifies, UpdateNotify copies values for known topics into myTopics and notifies
 * the client, which then calls RefreshData to receive every stored topic. ServerTerminate
 * disconnects the remaining topics, stops the inner server and clears the cache.
 */
namespace XQRTDExcelX64
{
    using Microsoft.Office.Interop.Excel;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ProgId("XQRTD.RtdServerXQLITE")]
    [Guid("43909f4f-107f-422c-babd-1b782466f85b")]
    [ComVisible(true)]
    public class RtdX64Plugin : IRtdServer
    {
        private RTDUpdateEvent rTDUpdateEvent;

        private IRTDUpdateEvent updateEvent;
        /// <summary>
        /// Maps each connected topic ID to its latest value, which stays null until the first
        /// update arrives.
        /// </summary>
        private Dictionary<int, object> myTopics;

        public RtdX64Plugin()
        {
            string rtdServerName = "XQRTD.OriginRtdServerXQLITE";
            
            this.myTopics = new Dictionary<int, object>();
            this.rTDUpdateEvent = new RTDUpdateEvent(new RTDUpdateEvent.RTDUpdateEventHandler(UpdateNotify), rtdServerName);
        }

        public void UpdateNotify(int count, object[,] r)
        {
            for (int i = 0; i < count; i++)
            {
                // Row 0 of r holds topic IDs and row 1 their values; for example, r[0,0]=5 with
                // r[1,0]=12.3 sets topic 5 to 12.3, but only if topic 5 was connected here.
                if (myTopics.ContainsKey(Convert.ToInt32(r[0, i])))
                    myTopics[Convert.ToInt32(r[0, i])] = r[1, i];
            }
            updateEvent.UpdateNotify();
        }

        public int ServerStart(IRTDUpdateEvent callbackObject)
        {
            updateEvent = callbackObject;

            return rTDUpdateEvent.ServerStart();
        }

        public object ConnectData(int topicID, ref Array strings, ref bool newValues)
        {
            // Dictionary.Add throws ArgumentException if the same topic ID is connected twice.
            myTopics.Add(topicID, null);
            string args = strings.GetValue(0).ToString();
            return rTDUpdateEvent.Subscribe(topicID, args);
        }

        public Array RefreshData(ref int topicCount)
        {
            // Every stored topic is returned, changed or not, as two rows by topic count.
            object[,] results = new object[2, myTopics.Count];
            int count = 0;

            foreach (KeyValuePair<int, object> entry in myTopics)
            {
                results[0, count] = entry.Key;
                results[1, count] = entry.Value;
                count++;
            }

            topicCount = myTopics.Count;
            return results;
        }

        public void DisconnectData(int topicID)
        {
            myTopics.Remove(topicID);
            rTDUpdateEvent.UnSubscribe(topicID);
        }

        public int Heartbeat()
        {
            return 1;
        }

        public void ServerTerminate()
        {
            rTDUpdateEvent.Disconnect();
            // Topics are disconnected before the inner server is terminated, because
            // DisconnectData still needs it.
            rTDUpdateEvent.ServerTerminate();
            myTopics.Clear();
        }
    }
}

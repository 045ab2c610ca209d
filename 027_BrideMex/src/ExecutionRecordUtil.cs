/*
 * Two static helpers build query frames and send them through the JalriLia trade proxy client. One
 * waits for the execution-log database size in megabytes, and the other sets the log keep days
 * without waiting.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Interface.Manager;
using BrideMex.Utilities.Logger;
using JalriLia.Request;
using JalriLia.XSATFrame.Client;

namespace BrideMex
{
    public static class ExecutionRecordUtil
    {
        public static int GetTotalSizeMB()
        {
            QueryLogFrame frame = FrameBuilder.Create("").GetExecutionLogDbSize();
            if (frame == null)
                return 0;
            int sizeMB = 0;
            BlockingRequest request = new BlockingRequest(
                JalriLia.JalriLia.Instance.XSTradeProxyClient);
            JToken token;
            if (request.Request(frame) == RequestStatus.OK && request.ResponseData.TryGetValue("Size", out token))
            {
                // Bytes are divided by 1048576 and rounded with Math.Round's default round-to-even
                // rule, so 2,621,440 bytes is 2.5 and gives 2. A failed request or a missing Size
                // key leaves 0.
                sizeMB = (int)Math.Round((token.Value<ulong>())/1048576.0);
            }
            return sizeMB;
        }
        public static void SetKeepDays(int days)
        {
            QueryLogFrame frame = FrameBuilder.Create("").SetExecutionLogKeepDays(days);
            if (frame == null)
                return;
            BlockingRequest request = new BlockingRequest(
                JalriLia.JalriLia.Instance.XSTradeProxyClient);
            // The request runs on the thread pool and its status is discarded.
            Task.Run(() => {
               return request.Request(frame);
            });
        }

    }
}

/*
 * Exports one strategy's execution records as CSV into a caller-supplied FileStream on a
 * background task. The execution time is either given to the constructor or, when absent, resolved
 * with a blocking server request, taking the last entry of the returned list. The header row is
 * written first, then records are fetched in ascending order in pages of _FETCH_COUNT, and each
 * page is written as one block of quoted four-column lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Enums;
using JalriLia.Properties;
using JalriLia.Request;
using JalriLia.XSATFrame.Client;
using JalriLia.XSATFrame.Server;

namespace JalriLia.ExecutionRecord
{
    public class RecordExportHelper
    {
        private string _strategyID = "";
        private System.DateTime _execDateTime = System.DateTime.MinValue;
        private bool _execTimeInitialized;
        /// <summary>
        /// Page size for FetchRange; with 2500 records the loop requests offsets 0, 1000 and 2000,
        /// three calls in all.
        /// </summary>
        private const int _FETCH_COUNT = 1000;

        /// <summary>
        /// Export today's execution record.
        /// </summary>
        /// <param name="strategyID"></param>
        public RecordExportHelper(string strategyID)
        {
            _strategyID = strategyID;
            _execTimeInitialized = false;
        }

        /// <summary>
        /// Export execution record of specific execution time.
        /// </summary>
        /// <param name="strategyID"></param>
        /// <param name="execDateTime"></param>
        public RecordExportHelper(string strategyID, System.DateTime execDateTime)
        {
            _strategyID = strategyID;
            _execDateTime = execDateTime;
            _execTimeInitialized = true;
        }

        /// <summary>
        /// Returns without writing when the strategy ID is empty or the stream is null, and writes
        /// nothing, not even the header, if the execution time cannot be resolved. The stream is
        /// neither flushed nor closed here.
        /// </summary>
        public async Task ExportAsync(FileStream fs)
        {
            if (string.IsNullOrEmpty(_strategyID) || fs == null)
            {
                return;
            }

            // The blocking exec-time request and all paging run on a thread-pool thread so the
            // caller's thread is not held.
            await Task.Run(() =>
            {
                if (!InitExecutionDateTime())
                {
                    return;
                }

                WriteCsvHeader(fs);

                var pageProvider = new PagedDataProvider(_strategyID, _execDateTime, ExecutionRecordOrdering.Ascending, null);
                var total = pageProvider.FetchCount();
                for (int i = 0; i < total; i += _FETCH_COUNT)
                {
                    var records = pageProvider.FetchRange(i, _FETCH_COUNT);
                    WriteRecordsToCsv(fs, records);
                }
            });
        }

        private bool InitExecutionDateTime()
        {
            // Only the single-argument constructor leaves this false, so only that path contacts
            // the server.
            if (!_execTimeInitialized)
            {
                var request = new BlockingRequest(JalriLia.Instance.XSTradeProxyClient);
                if (request.Request(FrameBuilder.Create(_strategyID).StrategyExecTime()) != RequestStatus.OK)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Error("InitExecutionDateTime", "request StrategyExecTime failed");
                    //取回資料失敗
                    return false;
                }

                List<System.DateTime> dateTimes;
                FrameParser.Parse(request.ResponseData).GetExecTimeList(out dateTimes);
                // An empty or null exec-time list means there is no run to export, so the caller
                // writes nothing.
                if (dateTimes == null || dateTimes.Count <= 0)
                {
                    return false;
                }
                _execDateTime = dateTimes.Last();
            }
            return true;
        }

        private void WriteRecordsToCsv(FileStream fs, IList<ExecutionRecordItem> records)
        {
            StringBuilder sb = new StringBuilder("");
            foreach (var record in records)
            {
                // Each line holds the trigger time as yyyyMMdd HH:mm:ss.fff, the stock name, the
                // type text and the message, each in double quotes and ending with a bare \n.
                sb.Append(string.Format("\"{0:yyyyMMdd HH:mm:ss.fff}\",\"{1}\",\"{2}\",\"{3}\"\n",
                    record.TriggerTime, record.StockName, record.TypeString, record.Message));
            }
            // The whole page is encoded once with Encoding.Default, so the bytes written depend on
            // the platform's default encoding; the header uses the same encoding so the file stays
            // consistent.
            var buffers = Encoding.Default.GetBytes(sb.ToString());
            fs.Write(buffers, 0, buffers.Length);
        }

        private void WriteCsvHeader(FileStream fs)
        {
            var buffers = Encoding.Default.GetBytes(Resource.ExecutionRecord_CsvHeader + "\n");
            fs.Write(buffers, 0, buffers.Length);
        }
    }
}

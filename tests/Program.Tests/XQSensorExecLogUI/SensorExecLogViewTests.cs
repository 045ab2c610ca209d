using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using SensorExecLogHost;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.RowData;
using XQSensorExecLogUI.ViewModel;
using Xunit;

namespace Program.Tests.XQSensorExecLogUI
{
    // XQSensorExecLogViewModel itself holds a WPF ScrollViewer, so Mono cannot load it; these go
    // through the parts of the viewer that touch no WPF type.
    public class SensorExecLogViewTests
    {
        [Fact]
        public void OlderPageGoesOnTopInItsOrderAndTrimRemovesTheGivenRowsWithOneResetEach()
        {
            var rows = new ObservableRangeCollection<string>(new[] { "3", "4" });
            int resets = 0;
            rows.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Reset) resets++; };

            rows.InsertTop(new[] { "1", "2" });
            Assert.Equal(new[] { "1", "2", "3", "4" }, rows);

            rows.RemoveRange(new[] { "1", "2" });
            Assert.Equal(new[] { "3", "4" }, rows);
            Assert.Equal(2, resets);
        }

        [Fact]
        public void HostServicesAnswerFromTheInputFileWithCopiesAndAddItsLaterRowsOverTime()
        {
            var sensorSvc = new SensorSvc();
            var logSvc = new SensorLogSvc();
            InputFile.Load(InputFile.DefaultPath, sensorSvc, logSvc);
            var mgr = XQSensorExecLogMgr.XQSensorExecLogMgr.Instance;
            mgr.Init(sensorSvc, logSvc, new JDMsgNotify(), 1);
            var arrived = new TaskCompletionSource<SensorLogRowData>();
            mgr.XSSensorLogSvcWrapper.LogArrivalEvent += (row, state, code, date) => arrived.TrySetResult(row);
            mgr.XSSensorLogSvcWrapper.AddEvent();

            mgr.XSSensorLogSvcWrapper.GetSensorLogDate(out var dates);
            Assert.Equal(new long[] { 20261210, 20261211 }, dates);
            Assert.Equal("S1,S3", mgr.XQSensorSvcWrapper.GetExecutingSensorID());

            // The viewer's query of a day, then its overwrite of each row's name by the sensor's
            // current one, which must leave the stored log as it was.
            mgr.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountEarlier("", "", (int)XQSENSORLOGSVC_FILTER.ALL, 20261210, int.MaxValue, 2000, false, out var rows);
            Assert.Equal(new[] { "2330.TW", "2317.TW", "2330.TW" }, rows.Select(r => r.Product));
            Assert.Equal("Volume x3", rows[1].Name);
            rows[1].Name = mgr.XQSensorSvcWrapper.GetXQSensorName(rows[1].ID);
            Assert.Equal("Volume spike", rows[1].Name);
            mgr.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountEarlier("", "", (int)XQSENSORLOGSVC_FILTER.ALL, 20261210, int.MaxValue, 2000, false, out rows);
            Assert.Equal("Volume x3", rows[1].Name);

            // A later row of the file arrives live and is then paged in after the file's last row.
            Assert.True(arrived.Task.Wait(10000));
            mgr.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountLatter("", "", (int)XQSENSORLOGSVC_FILTER.ALL, 20261211, 6, 2000, false, out var later);
            Assert.Contains(later, r => r.SeqNum == arrived.Task.Result.SeqNum && r.Product == arrived.Task.Result.Product);
        }
    }
}

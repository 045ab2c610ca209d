using System.Collections.Specialized;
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
    }
}

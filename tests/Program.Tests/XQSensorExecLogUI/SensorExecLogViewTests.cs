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
        public void DateComboItemShowsAnEightDigitDateAndNoTextForAShorterValue()
        {
            var date = new Date(20240315);
            Assert.Equal(20240315, date.FormattedDate);
            Assert.Equal("2024年03月15日", date.DisplayString);

            var shortValue = new Date(2024031);
            Assert.Equal(0, shortValue.FormattedDate);
            Assert.Null(shortValue.DisplayString);
        }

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

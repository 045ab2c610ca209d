/*
 * Checks that LogWriter writes message text containing braces exactly as given when no format
 * arguments are passed. It covers both the plain write and the timestamped write, using a uniquely
 * named temp file that is read back and then deleted.
 */
using System;
using System.IO;
using System.Text;
using BrideVo.Log;
using Xunit;

namespace Program.Tests.BrideVoTests
{
    /// <summary>
    /// LogWriter appends the log files' lines (FileLogger writes through it).
    /// </summary>
    public class LogWriterTests
    {
        [Fact]
        public void TextWithBracesIsWrittenAsItIsWhenNoArgumentsAreGiven()
        {
            string file = Path.Combine(Path.GetTempPath(), "logwriter_" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                LogWriter.Write(file, "plot1(x) {up}");
                LogWriter.WriteWithTime(file, false, "value {0} kept", false);
                // The file is read back with code page 950 so the text compares as it was written.
                string[] lines = File.ReadAllLines(file, Encoding.GetEncoding(950));
                Assert.Equal("plot1(x) {up}", lines[0]);
                // The timestamped line starts with a time that changes on every run, so only its
                // ending is compared.
                Assert.EndsWith(" value {0} kept", lines[1]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

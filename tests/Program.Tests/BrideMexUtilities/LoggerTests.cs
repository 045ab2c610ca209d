using System.IO;
using System.Linq;
using BrideMex.Utilities.Logger;
using Xunit;

namespace Program.Tests.BrideMexUtilities
{
    public class LoggerTests
    {
        [Fact]
        public void PlainLayoutWritesLevelAndMessageToTheLoggersFile()
        {
            string folder = PlainLog.Folder;
            Logger.LogManager.Info("TEST", "strategy loaded");
            Logger.LogManager.Debug("debug line");
            NLog.LogManager.Flush();

            string file = Path.Combine(folder, "BrideMexManager.log");
            Assert.True(File.Exists(file));
            string[] lines;
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                lines = reader.ReadToEnd().Split('\n');
            }
            var line = lines.Last(l => l.Contains("<TEST> strategy loaded"));
            Assert.Contains("info", line);
            Assert.Contains(lines, l => l.Contains("debug") && l.Contains("debug line"));
        }
    }
}

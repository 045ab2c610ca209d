/*
 * Tests the log, timer, config and scheduler services through their public calls. Their results
 * show up later, as files, counters or journal entries, so the checks poll with WaitFor rather
 * than asserting at once. WithPrivateRoot swaps the static DJConstant.PRIVATEROOT for a fresh temp
 * folder. It also makes sure the process's config file exists, then restores both, so tests that
 * read private data do not disturb each other. The scheduler test starts the shared DJTimerService
 * instance before building the scheduler.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using ZentaVio;
using Xunit;

namespace Program.Tests.ZentaVio
{
    public class DJLogTimerConfigTests
    {
        /// <summary>
        /// Filter accepts every event. Update keeps the token from the event head and raises Count
        /// with Interlocked, because the test thread polls Count while the service delivers
        /// updates.
        /// </summary>
        private class CountingObserver : IDJObserver
        {
            public int Count;
            public string LastToken;
            public string ObserverName { get; set; }
            public bool Filter(DJEventHead head, Hashtable itemMap) { return true; }
            public void Update(DJEventHead head, Hashtable itemMap)
            {
                LastToken = head.Value;
                Interlocked.Increment(ref Count);
            }
        }

        private static string NewTempDir()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call makes a new, empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "zv" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Polls every 50 ms until done returns true or the deadline passes. It then checks done
        /// once more, so a condition met right at the deadline still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> done, int millis)
        {
            DateTime end = DateTime.Now.AddMilliseconds(millis);
            while (!done() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            return done();
        }

        /// <summary>
        /// Runs body with the process's own config file in place and private data read from a
        /// new folder, then puts both back.
        /// </summary>
        private static void WithPrivateRoot(Action<string> body)
        {
            string dir = NewTempDir();
            string processFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FenroDex.GetProcessName() + ".xml");
            // The file is only written when it is missing, and only that case deletes it, so an
            // existing process config is left as it was.
            bool ownProcessFile = !File.Exists(processFile);
            string privateRoot = DJConstant.PRIVATEROOT;
            try
            {
                if (ownProcessFile)
                {
                    File.WriteAllText(processFile, "<Application />");
                }
                // PRIVATEROOT is static, so the old value is restored in finally for every other
                // test in the process.
                DJConstant.PRIVATEROOT = dir;
                body(dir);
            }
            finally
            {
                DJConstant.PRIVATEROOT = privateRoot;
                if (ownProcessFile)
                {
                    File.Delete(processFile);
                }
            }
        }

        [Fact]
        public void LogServiceWritesServiceLogFile()
        {
            string dir = NewTempDir();
            DJLogService log = new DJLogService();
            log.Config.SetConfigStr("<LogService logDir='" + dir + "' allLog='all,daemon' logAddress='127.0.0.1' />");
            Assert.Equal(1, log.InitializeService());
            log.StartService();
            try
            {
                DJLogInfo info = new DJLogInfo();
                info.Mesg = "order 2330 accepted";
                // The flags are OR-ed together. The test expects DATE, TIME and ADDRESS to shape
                // the line and WRITEFILE to send it to a file.
                info.Type = DJLogService.DATE | DJLogService.TIME | DJLogService.ADDRESS | DJLogService.WRITEFILE;
                info.Level = 10;
                info.Cate = "service";
                info.Log = "unit";
                log.ServiceLog(info);

                // The test expects the file at logDir/yyyyMMdd/Cate/Log, so here
                // dir/<today>/service/unit.
                string file = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd"), "service", "unit");
                // The line is written asynchronously, so the check polls for up to 5 s for the
                // file and the message.
                Assert.True(WaitFor(() => File.Exists(file) && File.ReadAllText(file).Contains("order 2330 accepted"), 5000));
                // The ADDRESS flag is expected to put the configured logAddress into the line.
                Assert.Contains("address='127.0.0.1'", File.ReadAllText(file));
            }
            finally
            {
                log.FinishService();
            }
        }

        [Fact]
        public void TimerServiceFiresAlarmAndDailyListener()
        {
            DJTimerService timer = new DJTimerService();
            timer.InitializeService();
            timer.StartService();
            try
            {
                CountingObserver alarm = new CountingObserver();
                DJXmlConfig node = new DJXmlConfig();
                // With timer_offset='1', the test expects the alarm to repeat, firing at least
                // twice within 5 s.
                node.SetConfigStr("<Timer timer_id='a1' timer_token='tick' timer_offset='1' />");
                // AddAlarmListen is expected to return the node's timer_id.
                Assert.Equal("a1", timer.AddAlarmListen(node.ConfNode, alarm));
                Assert.True(WaitFor(() => alarm.Count >= 2, 5000));
                Assert.Equal("tick", alarm.LastToken);

                // a daily listener set two seconds ahead fires once, then waits for the next day
                CountingObserver daily = new CountingObserver();
                string at = DateTime.Now.AddSeconds(2).ToString("HH:mm:ss");
                // The test expects AddTimeListen to return the id it was given ("d1") and to pass
                // "daily" to the observer as its token.
                Assert.Equal("d1", timer.AddTimeListen(DJConstant.TIME_PERI_LABEL_DAY, 1, at, "daily", "d1", daily));
                Assert.True(WaitFor(() => daily.Count == 1, 6000));
                // A further 1.5 s wait with the count still at 1 shows the daily listener does not
                // fire again soon after its time.
                Thread.Sleep(1500);
                Assert.Equal(1, daily.Count);
                Assert.Equal("daily", daily.LastToken);
            }
            finally
            {
                timer.FinishService();
            }
        }

        [Fact]
        public void EncryptedPrivateMessageIsDecryptedIntoConfig()
        {
            WithPrivateRoot(dir =>
            {
                DJCrypt crypt = new DJCrypt();
                crypt.Init("env-key");
                // The cipher text must differ from the plain text; otherwise the decryption check
                // below would prove nothing.
                string cipher = crypt.Encrypt("s3cret-pass", string.Empty);
                Assert.NotEqual("s3cret-pass", cipher);

                // The private message file sits in the private root. Its cryptKey matches the key
                // used above, and encrypt='1' marks the one value that has to be decrypted.
                File.WriteAllText(Path.Combine(dir, "DJEnv.xml"),
                    "<Messages cryptKey='env-key'>" +
                    "<Message id='dbPass' value='" + cipher + "' encrypt='1' />" +
                    "<Message id='dbUser' value='trader' encrypt='0' />" +
                    "</Messages>");
                string configFile = Path.Combine(dir, "app.xml");
                // The {%id%} placeholders are expected to be replaced, while the file loads, by
                // the values of the messages with those ids.
                File.WriteAllText(configFile, "<Config><Db user='{%dbUser%}' pass='{%dbPass%}' /></Config>");

                DJXmlConfig config = new DJXmlConfig();
                config.SetConfigFile(configFile);
                Assert.NotNull(config.ConfNode);
                // The encrypted message comes back as plain text, and the one with encrypt='0' is
                // copied as it is.
                Assert.Equal("s3cret-pass", FenroDex.GetDataValue(config.ConfNode.SelectSingleNode("//Db"), "pass"));
                Assert.Equal("trader", FenroDex.GetDataValue(config.ConfNode.SelectSingleNode("//Db"), "user"));
            });
        }

        [Fact]
        public void SaveConfigKeepsLoadedFileOncePrivateDataAreMerged()
        {
            WithPrivateRoot(dir =>
            {
                File.WriteAllText(Path.Combine(dir, "DJEnv.xml"),
                    "<Messages><Message id='dbUser' value='trader' encrypt='0' /></Messages>");
                string configFile = Path.Combine(dir, "app.xml");
                string content = "<Config><Db user='{%dbUser%}' /></Config>";
                File.WriteAllText(configFile, content);

                DJXmlConfig config = new DJXmlConfig();
                config.SetConfigFile(configFile);
                Assert.Equal("trader", FenroDex.GetDataValue(config.ConfNode.SelectSingleNode("//Db"), "user"));
                // Once private data has been merged, SaveConfig is expected to throw, and the file
                // on disk must still hold the placeholders and not the resolved values.
                Assert.Throws<InvalidOperationException>(() => config.SaveConfig(null));
                Assert.Equal(content, File.ReadAllText(configFile));
            });
        }
    
        [Fact]
        public void SchedulerRunsCommandAtItsTimeAndJournalsTheResult()
        {
            string dir = NewTempDir();
            // The shared timer instance is initialized and started before the scheduler is
            // configured and started.
            DJTimerService.Instance().InitializeService();
            DJTimerService.Instance().StartService();

            string at = DateTime.Now.AddSeconds(2).ToString("HH:mm:ss");
            DJSchedulerService scheduler = new DJSchedulerService();
            // The journal goes to a database in the temp folder. One job runs /bin/echo at the
            // time two seconds ahead, so this test needs a system that has /bin/echo.
            scheduler.Config.SetConfigStr(
                "<Scheduler>" +
                "<Processor dataSource='" + Path.Combine(dir, "journal.db") + "' dirtyCount='0' />" +
                "<Schedulers><Scheduler timer_id='zvjob1' timer_time='" + at + "' command='/bin/echo scheduled-run' /></Schedulers>" +
                "</Scheduler>");
            // The test treats any positive return from InitializeService as success.
            Assert.True(scheduler.InitializeService() > 0);
            scheduler.StartService();
            try
            {
                string today = DateTime.Now.ToString("yyyyMMdd");
                // GetLog is read for today's date and the job id, and polled for up to 8 s until
                // the command output appears.
                Assert.True(WaitFor(() => scheduler.GetLog(today, "zvjob1", null).Contains("scheduled-run"), 8000));
                string log = scheduler.GetLog(today, "zvjob1", null);
                // count='1' shows the job ran exactly once.
                Assert.Contains("<Log count='1' >", log);
                Assert.Contains("/bin/echo scheduled-run", log);
            }
            finally
            {
                scheduler.FinishService();
            }
        }
    }
}

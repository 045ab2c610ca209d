using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DAQEngineComm;

namespace Program.Tests.DAQEngineComm
{
    [Xunit.CollectionDefinition("DAQEngine")]
    public class DAQEngineCollection : Xunit.ICollectionFixture<EngineFixture> { }

    /// <summary>Stops the engine and the client when the collection's tests are done.</summary>
    public class EngineFixture : IDisposable
    {
        public void Dispose()
        {
            EngineHost.Stop();
            DAQEngineCommMgr.instance.Fini();
        }
    }

    /// <summary>
    /// Runs the data-engine stand-in (stubs/DAQEngine: daq.exe, which starts DAQEngine.exe, copied
    /// beside the tests) for the tests and connects DAQEngineCommMgr to it. Tests that use it share
    /// the "DAQEngine" collection so they run one at a time.
    /// </summary>
    public static class EngineHost
    {
        private static Process s_Daq;
        private static bool s_bConnected;

        static string FindDaqExe()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(DAQEngineCommMgr).Assembly.Location), "daq.exe");
        }

        public static void Start()
        {
            if (s_Daq != null && !s_Daq.HasExited)
                return;
            // The client starts daq.exe beside it unless one runs; daq.exe starts again under its own
            // name and starts the engine.
            DAQEngineCommMgr.instance.OpenXQAPP();
            WaitUntil(() => Ours("daq").Length > 0 && Ours("DAQEngine").Length > 0, 10000);
            s_Daq = Ours("daq").First();
            // Ready once the engine hands out its port.
            WaitUntil(() => DAQEngineCommMgr.instance.QueryServerPortFromXQ() > 0, 10000);
        }

        /// <summary>Processes of that name run from this checkout's stand-in (not another copy's).</summary>
        static Process[] Ours(string sName)
        {
            string sDir = Path.GetDirectoryName(FindDaqExe());
            return Process.GetProcessesByName(sName).Where(p =>
            {
                try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(sDir); }
                catch (Exception) { return false; }
            }).ToArray();
        }

        public static void Stop()
        {
            if (s_Daq == null)
                return;
            int[] pids = Ours("daq").Concat(Ours("DAQEngine")).Select(p => p.Id).ToArray();
            if (!s_Daq.HasExited)
                s_Daq.Kill();
            s_Daq.WaitForExit();
            s_Daq = null;
            s_bConnected = false;
            // The engine ends itself once its host is gone; both are found by name until reaped.
            WaitUntil(() => pids.All(pid => !Directory.Exists("/proc/" + pid)), 10000);
        }

        /// <summary>Starts the engine and brings up the client as the add-in does, once.</summary>
        public static void Connect()
        {
            Start();
            if (s_bConnected)
                return;
            // Init connects anew; the symbol cache outlives the old connection, so wait for the new one too.
            bool bUp = false;
            ConnectStatusDelegate onStatus = b => bUp = b;
            DAQEngineCommMgr.instance.OnConnectStatus += onStatus;
            try
            {
                if (!DAQEngineCommMgr.instance.Init(true))
                    throw new InvalidOperationException("DAQEngineCommMgr.Init failed");
                if (!WaitUntil(() => bUp && DAQEngineCommMgr.instance.GetMainGroup(1) != null && DAQEngineCommMgr.instance.GetAllExchangeIDs().Length > 0, 15000))
                    throw new TimeoutException("symbol cache not filled");
            }
            finally
            {
                DAQEngineCommMgr.instance.OnConnectStatus -= onStatus;
            }
            s_bConnected = true;
        }

        public static bool WaitUntil(Func<bool> cond, int nTimeoutMs)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!cond())
            {
                if (sw.ElapsedMilliseconds > nTimeoutMs)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}

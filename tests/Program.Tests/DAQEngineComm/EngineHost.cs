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
    /// Runs the data-engine stand-in (stubs/DAQEngine: daq.exe, which starts DAQEngine.exe) for the
    /// tests and connects DAQEngineCommMgr to it. Tests that use it share the "DAQEngine" collection
    /// so they run one at a time.
    /// </summary>
    public static class EngineHost
    {
        private static Process s_Daq;
        private static bool s_bConnected;

        static string FindDaqExe()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "DAQEngine", "bin")))
                dir = dir.Parent;
            if (dir == null)
                throw new InvalidOperationException("stubs/DAQEngine is not built");
            return Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "DAQEngine", "bin"), "daq.exe", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
        }

        public static void Start()
        {
            if (s_Daq != null && !s_Daq.HasExited)
                return;
            // daq.exe starts again under its own name and starts the engine.
            Process.Start(new ProcessStartInfo(FindDaqExe()) { UseShellExecute = false }).WaitForExit();
            WaitUntil(() => Process.GetProcessesByName("daq").Length > 0 && Process.GetProcessesByName("DAQEngine").Length > 0, 10000);
            s_Daq = Process.GetProcessesByName("daq").First();
            Thread.Sleep(1000);
        }

        public static void Stop()
        {
            if (s_Daq == null)
                return;
            if (!s_Daq.HasExited)
                s_Daq.Kill();
            s_Daq.WaitForExit();
            s_Daq = null;
            s_bConnected = false;
            // The engine ends itself once its host is gone.
            WaitUntil(() => Process.GetProcessesByName("DAQEngine").Length == 0, 10000);
        }

        /// <summary>Starts the engine and brings up the client as the add-in does, once.</summary>
        public static void Connect()
        {
            Start();
            if (s_bConnected)
                return;
            if (!DAQEngineCommMgr.instance.Init(true))
                throw new InvalidOperationException("DAQEngineCommMgr.Init failed");
            if (!WaitUntil(() => DAQEngineCommMgr.instance.GetMainGroup(1) != null && DAQEngineCommMgr.instance.GetAllExchangeIDs().Length > 0, 15000))
                throw new TimeoutException("symbol cache not filled");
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

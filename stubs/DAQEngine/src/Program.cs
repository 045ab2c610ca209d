// Stand-in for the local data engine (DAQEngine.exe) and for the desktop host process (daq.exe)
// that starts it. DAQEngineComm finds the engine by these two process names, reads its TCP port
// from the named pipe "DataPipe<AppID>_XQExtModule" and talks framed TCP on 127.0.0.1.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DAQEngineStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Started as the client starts it ("<folder>\\daq.exe") the path may hold a backslash.
            string sExe = Assembly.GetEntryAssembly().Location.Replace('\\', Path.DirectorySeparatorChar);
            string sDir = Path.GetDirectoryName(sExe);
            string sName = Path.GetFileNameWithoutExtension(sExe);

            // Under Mono the process takes the name of the runtime binary; run again from the
            // runtime copy that bears this program's name, so the client finds it by name.
            if (File.Exists(NamedRuntime(sDir, sName)) && Environment.GetEnvironmentVariable(NamedVar) != sName)
            {
                // The process that started daq.exe owns the stand-ins: they end with it.
                if (Environment.GetEnvironmentVariable(OwnerVar) == null)
                    Environment.SetEnvironmentVariable(OwnerVar, ParentPid().ToString());
                Launch(sDir, sName, string.Join(" ", args));
                return 0;
            }

            if (string.Equals(sName, "daq", StringComparison.OrdinalIgnoreCase))
            {
                return RunHost(sDir);
            }

            // Arguments as DAQEngineCommMgr.CreateDAQEngine passes them: AppID 0 0 10 PipeAppName.
            string sAppID = args.Length > 0 ? args[0] : "DAQ";
            string sDataFile = Environment.GetEnvironmentVariable("DAQENGINE_DATA");
            if (string.IsNullOrEmpty(sDataFile))
                sDataFile = Path.Combine(sDir, "EngineData.xml");

            EngineData data = EngineData.Load(sDataFile);
            EngineServer server = new EngineServer(data);
            int nPort = server.Start();
            PortPipe pipe = new PortPipe(string.Format("DataPipe{0}_XQExtModule", sAppID), nPort);
            pipe.Start();
            Console.WriteLine("DAQEngine listening on 127.0.0.1:{0}", nPort);

            // Runs until killed, or until the host process that started it ends.
            int nParent = ParentPid(args);
            while (true)
            {
                Thread.Sleep(500);
                if (nParent > 0 && !IsAlive(nParent))
                    return 0;
            }
        }

        /// <summary>
        /// The host's part: start the engine beside it with the arguments the client uses, and
        /// live as long as the engine does.
        /// </summary>
        static int RunHost(string sDir)
        {
            Process engine = Launch(sDir, "DAQEngine", "DAQ 0 0 10 CommPipeName " + Process.GetCurrentProcess().Id);
            int nOwner;
            int.TryParse(Environment.GetEnvironmentVariable(OwnerVar), out nOwner);
            while (!engine.WaitForExit(500))
            {
                if (nOwner > 0 && !IsAlive(nOwner))
                {
                    engine.Kill();
                    break;
                }
            }
            return 0;
        }

        const string OwnerVar = "DAQSTUB_OWNER";

        /// <summary>Parent process ID (Linux /proc), or -1 elsewhere.</summary>
        static int ParentPid()
        {
            try
            {
                string sStat = File.ReadAllText("/proc/self/stat");
                string[] fields = sStat.Substring(sStat.LastIndexOf(')') + 2).Split(' ');
                return int.Parse(fields[1]);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        static string NamedRuntime(string sDir, string sName)
        {
            return Type.GetType("Mono.Runtime") != null ? Path.Combine(sDir, sName) : "";
        }

        /// <summary>Starts sName.exe of sDir, under Mono from the runtime copy named sName.</summary>
        static Process Launch(string sDir, string sName, string sArgs)
        {
            string sExe = Path.Combine(sDir, sName + ".exe");
            string sRuntime = NamedRuntime(sDir, sName);
            if (File.Exists(sRuntime))
                return Start(sRuntime, "\"" + sExe + "\" " + sArgs, sDir, sName);
            return Start(sExe, sArgs, sDir, null);
        }

        const string NamedVar = "DAQSTUB_RUNTIME_NAME";

        static Process Start(string sFile, string sArgs, string sDir, string sRuntimeName)
        {
            Process p = new Process();
            if (sRuntimeName != null)
                p.StartInfo.EnvironmentVariables[NamedVar] = sRuntimeName;
            p.StartInfo.FileName = sFile;
            p.StartInfo.Arguments = sArgs;
            p.StartInfo.WorkingDirectory = sDir;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            return p;
        }

        static int ParentPid(string[] args)
        {
            int nPid;
            if (args.Length > 5 && int.TryParse(args[5], out nPid))
                return nPid;
            return -1;
        }

        static bool IsAlive(int nPid)
        {
            try
            {
                return !Process.GetProcessById(nPid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}

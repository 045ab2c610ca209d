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
            string sExe = Assembly.GetEntryAssembly().Location;
            string sDir = Path.GetDirectoryName(sExe);
            string sName = Path.GetFileNameWithoutExtension(sExe);

            // Under Mono the process takes the name of the runtime binary; run again from the
            // runtime copy that bears this program's name, so the client finds it by name.
            if (File.Exists(NamedRuntime(sDir, sName)) && Environment.GetEnvironmentVariable(NamedVar) != sName)
            {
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
            engine.WaitForExit();
            return 0;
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

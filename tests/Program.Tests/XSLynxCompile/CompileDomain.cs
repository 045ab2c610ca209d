using System;
using static Program.Tests.XQScriptStore.StoreConfig;

namespace Program.Tests.XSLynxCompile
{
    /// <summary>
    /// The compiler reads its settings through GlobalConfig from the program's config file, so the
    /// compile tests run in an application domain of their own whose config file has them: the
    /// store's schema version, a log folder, x64 output and the XS folders with this system's
    /// separator. The build lays the XS folder out beside the assemblies, as an install has it
    /// (Directory.Build.targets, UsesScriptRuntime): the field lists, the script header and library
    /// from stubs/ScriptRuntime, the MinGW toolchain's stand-in from stubs/MinGW.
    /// </summary>
    internal static class CompileDomain
    {
        private static readonly Lazy<XQScriptStore.StoreConfig.Runner> s_runner = new Lazy<XQScriptStore.StoreConfig.Runner>(CreateRunner);

        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        /// <summary>Runs a static test body in the compiler's domain; a failure there fails the test.</summary>
        public static void Run(Action test) => XQScriptStore.StoreConfig.Run(s_runner.Value, test);

        private static XQScriptStore.StoreConfig.Runner CreateRunner()
        {
            var runner = XQScriptStore.StoreConfig.CreateRunner("XSLynxCompile tests", Base, Base + "compile.config", Base + "log/",
                Setting("TargetPlatform", "x64"),
                Setting("XSFolder", "XS/"),
                Setting("SystemDir", "XS/"),
                Setting("TempDir", "Tmp/"),
                Setting("IncDir", "Inc/"),
                Setting("LibDir", "Lib/"),
                Setting("BinDir", "Bin/"),
                Setting("DataDir", "Data/"));
            // Relative paths of the program (XS\Tmp\ ...) are written here and read by g++, which
            // runs in the assemblies' folder.
            runner.WorkingDirectory = Base;
            return runner;
        }
    }
}

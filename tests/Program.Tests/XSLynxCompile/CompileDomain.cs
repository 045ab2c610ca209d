using System;
using System.Diagnostics;
using System.IO;
using static Program.Tests.XQScriptStore.StoreConfig;

namespace Program.Tests.XSLynxCompile
{
    /// <summary>
    /// The compiler reads its settings through GlobalConfig from the program's config file, so the
    /// compile tests run in an application domain of their own whose config file has them: the
    /// store's schema version, a log folder, x64 output, GccPath at the stand-in of the shipped
    /// MinGW toolchain (stubs/MinGW) and the XS folders with this system's separator. The XS folder
    /// is laid out beside the assemblies, as an install has it: XS/Inc holds the script header and
    /// XS/Lib the script library built from its sources (both from stubs/ScriptRuntime, the stand-in
    /// for the engine's script runtime), XS/Config the field lists.
    /// </summary>
    internal static class CompileDomain
    {
        private static readonly Lazy<XQScriptStore.StoreConfig.Runner> s_runner = new Lazy<XQScriptStore.StoreConfig.Runner>(CreateRunner);

        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        /// <summary>Runs a static test body in the compiler's domain; a failure there fails the test.</summary>
        public static void Run(Action test) => XQScriptStore.StoreConfig.Run(s_runner.Value, test);

        private static string RepoFile(string relative)
        {
            for (var dir = new DirectoryInfo(Base); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, relative)))
                    return Path.Combine(dir.FullName, relative);
            throw new FileNotFoundException(relative);
        }

        private static string Field(string name, string abbr, int id)
        {
            return $"<Field ELId=\"{id}\" XQField=\"{name}\" XQTAId=\"{id}\" Type=\"1\" ScriptType=\"1;2;3;4;5;6;7\" FieldType=\"3\" " +
                   $"Category=\"0\" Freq=\"8;9;10\" Unit=\"\" Group=\"0\" Realtime=\"1\" IsSupportTA=\"true\">" +
                   $"<Names codepage=\"1252\"><![CDATA[{name}]]></Names><Abbrs><![CDATA[{name}]]><![CDATA[{abbr}]]></Abbrs></Field>";
        }

        private static void Install()
        {
            string inc = Base + "XS/Inc/";
            string lib = Base + "XS/Lib/";
            Directory.CreateDirectory(inc);
            Directory.CreateDirectory(lib);
            // The field lists the parser reads from XS\Config.
            string taFields = "<FieldSec>" + Field("Close", "C", 1) + Field("Open", "O", 2) + Field("High", "H", 3) + Field("Low", "L", 4) + "</FieldSec>";
            // (The parser names them XS/Config\<file>: Mono finds that as a name in XS/ or, with
            // MONO_IOMAP, in XS/Config.)
            Directory.CreateDirectory(Base + "XS/Config");
            foreach (var file in new[] { "XSTAField.xml", "XSQuoteField.xml", "XSFilterField.xml", "XSSymbolInfoField.xml" })
                foreach (var path in new[] { "XS/Config\\", "XS/Config/" })
                    File.WriteAllText(Base + path + file, file == "XSTAField.xml" ? taFields : "<FieldSec />");

            File.Copy(RepoFile("stubs/ScriptRuntime/Inc/ScriptXS"), inc + "ScriptXS", true);
            string src = RepoFile("stubs/ScriptRuntime/Lib/XSScriptLib.cpp");
            var gcc = Process.Start(new ProcessStartInfo("g++", $"-shared -fPIC -O2 -I{inc} -include ScriptXS -o {lib}libXSScriptLib.so {src}")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            string err = gcc.StandardError.ReadToEnd();
            gcc.WaitForExit();
            if (gcc.ExitCode != 0)
                throw new InvalidOperationException(err);
        }

        private static XQScriptStore.StoreConfig.Runner CreateRunner()
        {
            Install();
            var runner = XQScriptStore.StoreConfig.CreateRunner("XSLynxCompile tests", Base, Base + "compile.config", Base + "log/",
                Setting("TargetPlatform", "x64"),
                Setting("XSFolder", "XS/"),
                Setting("SystemDir", "XS/"),
                Setting("TempDir", "Tmp/"),
                Setting("IncDir", "Inc/"),
                Setting("LibDir", "Lib/"),
                Setting("BinDir", "Bin/"),
                Setting("DataDir", "Data/"),
                Setting("GccPath", RepoFile("stubs/MinGW/g++")));
            // Relative paths of the program (XS\Tmp\ ...) are written here and read by g++, which
            // runs in the assemblies' folder.
            runner.WorkingDirectory = Base;
            return runner;
        }
    }
}

/*
 * Compiles user scripts through ScriptCompiler inside CompileDomain, whose working folder is the
 * assemblies' folder, so the relative XS paths the compiler writes are the ones g++ reads. Each
 * body asks GlobalConfig for a config with a fresh random app ID and user "U1", builds scripts
 * with NewScript, and compiles them through Compile. Outcomes are checked three ways: the
 * response, the row read back by Stored, and the library file at EvalOutputPath. One test goes
 * further, building a host with g++ and running a compiled indicator over sample bars.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Compile;
using BrideVo.Script;
using CalteTor;
using XSLynxCompile;
using Xunit;

namespace Program.Tests.XSLynxCompile
{
    // A user's script compiled as 016 and 033 have it compiled: ScriptCompiler.CompileUserScript
    // parses it, translates it to C++, runs g++ through CompileProcess/ToolsetGcc and stores the
    // outcome in the user's store.
    public class ScriptCompilerTests
    {
        /// <summary>
        /// Unlike the store tests' helper, this takes app, user and type, sets RetType and leaves
        /// CompileStatus at its default. That lets a script be tied to one test's GlobalConfig. The
        /// folder's type follows the script's type.
        /// </summary>
        internal static ScriptDoc NewScript(string app, string user, ScriptType type, string name, string xs)
        {
            return new ScriptDoc
            {
                ID = Guid.NewGuid().ToString("N"),
                Name = name,
                AppID = app,
                UserID = user,
                Scripttype = (int)type,
                RetType = ELType.Numeric,
                XS = xs,
                Folder = new FolderDoc { Name = "tests", ScriptType = type },
            };
        }

        /// <summary>
        /// The same work stage goes to the compiler and into the request, and the tracker shares
        /// the store. Whatever the compile records therefore lands in the one StorageSqlite the
        /// test reads back. A script error comes back in the response status rather than as an
        /// exception.
        /// </summary>
        private static CompileResponse Compile(GlobalConfig config, ScriptDoc script, StorageSqlite storage)
        {
            var stage = config.CreateWorkStage();
            return new ScriptCompiler(stage).CompileUserScript(new CompileRequest
            {
                WorkStage = stage,
                Lang = "TW",
                Script = script,
                Storage = storage,
                Tracker = new FunctionTracker(config) { Storage = storage },
            });
        }

        /// <summary>
        /// Blocks on the query and requires exactly one row, so it fails if the compile stored
        /// nothing or stored the script twice.
        /// </summary>
        private static ScriptDoc Stored(StorageSqlite storage, ScriptDoc script)
        {
            return storage.QueryScriptsAsync(new { AppId = script.AppID, UserId = script.UserID, Type = script.Scripttype, Id = script.ID }).Result.Single();
        }

        [Fact]
        public void UserScriptBecomesALibraryAndItsStatusAndHashAreStored() => CompileDomain.Run(UserScriptBecomesALibraryIn);

        private static void UserScriptBecomesALibraryIn()
        {
            // A fresh app ID per test, "A" plus the first 8 hex digits of a GUID, keeps config,
            // store and output paths apart from other tests and earlier runs.
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.Indicator, "Body",
                "input: Length(10);\nvariable: x(0);\nx = (Close - Open) / Length;\nif x > 0 then plot1(x, \"up\") else plot2(x, \"down\");\n");

            CompileResponse rsp = Compile(config, script, storage);

            // Assert.True with rsp.Message shows the compiler's own error text whenever the status
            // is not OK.
            Assert.True(rsp.Status == CompileStatus.OK, rsp.Message);
            // EvalOutputPath is computed from a new work stage. The test relies on it naming the
            // same file the compile wrote.
            string library = script.EvalOutputPath(config.CreateWorkStage());
            Assert.True(File.Exists(library));
            // The stored Identify must be the MD5 of the library's bytes in lowercase hex, two
            // digits per byte, so a byte of 10 gives "0a".
            string md5 = string.Concat(MD5.Create().ComputeHash(File.ReadAllBytes(library)).Select(b => b.ToString("x2")));
            ScriptDoc stored = Stored(storage, script);
            Assert.Equal(CompileStatus.OK, stored.CompileStatus);
            Assert.Equal(md5, stored.Identify);
            // The response must list exactly one resource: the library's absolute path as a file
            // URI.
            Assert.Equal(new Uri(Path.GetFullPath(library)), rsp.resources.Single());
        }

        [Fact]
        public void UserScriptCompilesWhenTheProgramFolderHasASpaceInItsName() => CompileDomain.Run(FolderWithASpaceIn);

        private static void FolderWithASpaceIn()
        {
            // The program's folder (the working folder) has a space in its name; its XS folder is the one g++ reads.
            string dir = Path.Combine(Path.GetTempPath(), "xs compile " + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            // Links the built XS folder into the spaced folder rather than copying it. dir ends in
            // a separator, so "XS" is appended directly, and both paths are quoted because of the
            // space.
            Run("ln", $"-s \"{CompileDomain.Base}XS\" \"{dir}XS\"");
            // Environment.CurrentDirectory is process-wide, so the finally block puts it back to
            // CompileDomain.Base for the tests that follow in the shared domain.
            Environment.CurrentDirectory = dir;
            try
            {
                string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
                ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.Indicator, "Range", "plot1(High - Low);\n");

                CompileResponse rsp = Compile(config, script, new StorageSqlite());

                Assert.True(rsp.Status == CompileStatus.OK, rsp.Message);
                Assert.True(File.Exists(script.EvalOutputPath(config.CreateWorkStage())));
            }
            finally
            {
                Environment.CurrentDirectory = CompileDomain.Base;
                // rm -r removes the link itself, not the XS folder it points to.
                Run("rm", $"-r \"{dir}\"");
            }
        }

        [Fact]
        public void SyntaxErrorIsStoredAsParseErrorAndNoLibraryIsLeft() => CompileDomain.Run(SyntaxErrorIsStoredIn);

        private static void SyntaxErrorIsStoredIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.Indicator, "Broken", "variable: x(0);\nx = Close - ;\nplot1(x);\n");

            CompileResponse rsp = Compile(config, script, storage);

            Assert.Equal(CompileStatus.ParseError, rsp.Status);
            // "Line:[2]" is the form in which the message is expected to name the failing line.
            Assert.Contains("Line:[2]", rsp.Message);
            ScriptDoc stored = Stored(storage, script);
            Assert.Equal(CompileStatus.ParseError, stored.CompileStatus);
            // The stored message must match the response message exactly.
            Assert.Equal(rsp.Message, stored.CompileMsg);
            // A failed parse must leave no library at the output path.
            Assert.False(File.Exists(script.EvalOutputPath(config.CreateWorkStage())));
        }

        [Fact]
        public void UnchangedCompiledScriptNeedsNoCompileAndAChangedOneDoes() => CompileDomain.Run(UnchangedScriptIn);

        private static void UnchangedScriptIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            // Compiles an AutoTrade script once, so the stored row carries the status and data
            // that IsNeedCompile compares against.
            ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.AutoTrade, "Entry", "if Close > Open and Close > High[1] then RetVal = 1;\n");
            Assert.Equal(CompileStatus.OK, Compile(config, script, storage).Status);
            ScriptDoc stored = Stored(storage, script);

            // IsNeedCompile is called on the stored row with the candidate script. The same text
            // under an OK status must need no compile.
            Assert.False(stored.IsNeedCompile(script, config, EngineMode.None, GlobalConfig.XSFolder).Result);
            ScriptDoc changed = NewScript(config.AppID, config.UserID, ScriptType.AutoTrade, "Entry", "if Close < Open then RetVal = 1;\n");
            // A script with the same name but different text must need one.
            Assert.True(stored.IsNeedCompile(changed, config, EngineMode.None, GlobalConfig.XSFolder).Result);
            // A stored compile error is rebuilt even when the text is the same.
            stored.CompileStatus = CompileStatus.CompileError;
            Assert.True(stored.IsNeedCompile(script, config, EngineMode.None, GlobalConfig.XSFolder).Result);
        }

        [Fact]
        public void ScriptsReturningAValueCompile() => CompileDomain.Run(ReturningScriptsIn);

        private static void ReturningScriptsIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            // A function returns by its own name; sensor, filter, rank and value function scripts through
            // RetVal. A loop steps through the runtime's loop service; a filter's output field goes to its result.
            var scripts = new[]
            {
                NewScript(config.AppID, config.UserID, ScriptType.Function, "Diff", "Diff = Close - Open;\n"),
                NewScript(config.AppID, config.UserID, ScriptType.Function, "Sum3",
                    "variable: i(0), s(0);\ns = 0;\nfor i = 0 to 2 begin\n  s = s + Close[i];\nend;\nSum3 = s;\n"),
                NewScript(config.AppID, config.UserID, ScriptType.Sensor, "Up", "if Close > Open then RetVal = 1;\n"),
                NewScript(config.AppID, config.UserID, ScriptType.Filter, "Pick", "RetVal = 1;\n"),
                NewScript(config.AppID, config.UserID, ScriptType.Filter, "Range", "OutputField1(High - Low, 2, \"range\", order:=1);\nRetVal = 1;\n"),
                NewScript(config.AppID, config.UserID, ScriptType.Rank, "Order", "RetVal = Close - Open;\n"),
                NewScript(config.AppID, config.UserID, ScriptType.ValueFunction, "Value", "RetVal = 2;\n"),
            };
            foreach (ScriptDoc script in scripts)
            {
                CompileResponse rsp = Compile(config, script, storage);
                // The loop stops at the first failure, and the script's name in the message tells
                // which one failed.
                Assert.True(rsp.Status == CompileStatus.OK, script.Name + ": " + rsp.Message);
            }
        }

        // The daily script log keeps each compile (CompileScriptAsync, as 010 and 033 compile).
        [Fact]
        public void EachCompileOfTheDayIsLogged() => CompileDomain.Run(EachCompileIsLoggedIn);

        private static void EachCompileIsLoggedIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.Indicator, "Logged", "plot1(Close - Open);\n");
            // Two full compiles of the same script, each on a new work stage, so the log must gain
            // one row per compile.
            for (int i = 0; i < 2; i++)
            {
                var stage = config.CreateWorkStage();
                // CompileScriptAsync is expected to return a dictionary-shaped result. A "Failed"
                // key marks failure, and the entries are joined into the assertion message.
                var result = (System.Collections.Generic.IDictionary<string, object>)new ScriptCompiler(stage).CompileScriptAsync(new CompileRequest
                {
                    WorkStage = stage,
                    Lang = "TW",
                    Script = script,
                    Storage = storage,
                    Tracker = new FunctionTracker(config) { Storage = storage },
                }).Result;
                Assert.False(result.ContainsKey("Failed"), string.Join(", ", result));
            }

            // The daily log is read by app, user, type and ID. The fresh app ID keeps other runs
            // out, so exactly the two compiles must be there.
            Assert.Equal(2, new StorageScriptLog().QueryScriptsAsync(new { AppId = config.AppID, UserId = "U1", Type = script.Scripttype, Id = script.ID }).Result.Count());
        }

        [Fact]
        public void IndicatorCallingAFunctionWithInputsRunsWithItsValues() => CompileDomain.Run(FunctionCallRunsIn);

        private static void FunctionCallRunsIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            // The indicator passes a field and its input to the function, which sums in a loop; it also keeps a value
            // once, picks one by switch and averages through a built-in.
            ScriptDoc function = NewScript(config.AppID, config.UserID, ScriptType.Function, "Mom",
                "input: Price(numericseries), Len(numericsimple);\nvariable: k(0), d(0);\nd = 0;\n" +
                "for k = 0 to Len - 1 begin d = d + Price[k] - Price[k + 1]; end;\nMom = d;\n");
            ScriptDoc indicator = NewScript(config.AppID, config.UserID, ScriptType.Indicator, "UseMom",
                "input: N(2);\nvariable: first(0), s(0);\nonce first = Close;\nswitch (CurrentBar) begin\n  case 1, 2: s = High;\n  default: s = Low;\nend;\n" +
                "plot1(Mom(Close, N));\nplot2(first + s);\nplot3(Average(Close, 2));\n");
            // The function is compiled first, ahead of the indicator that calls Mom.
            foreach (ScriptDoc script in new[] { function, indicator })
            {
                CompileResponse rsp = Compile(config, script, storage);
                Assert.True(rsp.Status == CompileStatus.OK, script.Name + ": " + rsp.Message);
            }

            // The engine's stand-in runs the indicator over four bars and prints each bar's date and plots.
            File.WriteAllText("XS/Tmp/bars.txt", "Date Time Open High Low Close\n1 0 10 12 9 11\n2 0 11 14 10 13\n3 0 13 15 12 12\n4 0 12 16 11 16\n");
            // Builds the host from the runtime sources, forcing the ScriptXS header into it. The
            // rpath points at the XS library folder, so the host finds XSScriptLib when it runs.
            Run("g++", $"-IXS/Inc -include ScriptXS -o XS/Tmp/ScriptHost {CompileDomain.Base}../../../../stubs/ScriptRuntime/Host/ScriptHost.cpp " +
                $"-LXS/Lib -lXSScriptLib -ldl -Wl,-rpath,{CompileDomain.Base}XS/Lib");
            // The host receives the library's absolute path, the indicator's class name and the
            // bars file. Its standard output is the table checked below.
            string plots = Run("XS/Tmp/ScriptHost", $"{Path.GetFullPath(indicator.EvalOutputPath(config.CreateWorkStage()))} {indicator.ClassName} XS/Tmp/bars.txt");
            // Tracing bar 3: plot1 is Close minus Close two bars back, 12 - 11 = 1. plot2 is first
            // (11, kept from bar 1) plus Low 12, since CurrentBar 3 falls to default, giving 23.
            // plot3 averages 13 and 12, giving 12.5.
            Assert.Equal("1 11 23 11\n2 13 25 12\n3 1 23 12.5\n4 3 22 14\n", plots);
        }

        /// <summary>
        /// Runs a program and waits for it to exit. A nonzero exit code fails the test with the
        /// program's standard error; otherwise its standard output is returned.
        /// </summary>
        private static string Run(string file, string args)
        {
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file, args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, file + ": " + error);
            return output;
        }

        [Fact]
        public void InitPreparsesTheFunctionLibrary() => CompileDomain.Run(InitIn);

        private static void InitIn()
        {
            // Init must report success by returning true.
            Assert.True(ScriptCompiler.Init());
        }
    }
}

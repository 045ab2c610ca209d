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

        private static ScriptDoc Stored(StorageSqlite storage, ScriptDoc script)
        {
            return storage.QueryScriptsAsync(new { AppId = script.AppID, UserId = script.UserID, Type = script.Scripttype, Id = script.ID }).Result.Single();
        }

        [Fact]
        public void UserScriptBecomesALibraryAndItsStatusAndHashAreStored() => CompileDomain.Run(UserScriptBecomesALibraryIn);

        private static void UserScriptBecomesALibraryIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.Indicator, "Body",
                "input: Length(10);\nvariable: x(0);\nx = (Close - Open) / Length;\nif x > 0 then plot1(x, \"up\") else plot2(x, \"down\");\n");

            CompileResponse rsp = Compile(config, script, storage);

            Assert.True(rsp.Status == CompileStatus.OK, rsp.Message);
            string library = script.EvalOutputPath(config.CreateWorkStage());
            Assert.True(File.Exists(library));
            string md5 = string.Concat(MD5.Create().ComputeHash(File.ReadAllBytes(library)).Select(b => b.ToString("x2")));
            ScriptDoc stored = Stored(storage, script);
            Assert.Equal(CompileStatus.OK, stored.CompileStatus);
            Assert.Equal(md5, stored.Identify);
            Assert.Equal(new Uri(Path.GetFullPath(library)), rsp.resources.Single());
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
            Assert.Contains("Line:[2]", rsp.Message);
            ScriptDoc stored = Stored(storage, script);
            Assert.Equal(CompileStatus.ParseError, stored.CompileStatus);
            Assert.Equal(rsp.Message, stored.CompileMsg);
            Assert.False(File.Exists(script.EvalOutputPath(config.CreateWorkStage())));
        }

        [Fact]
        public void UnchangedCompiledScriptNeedsNoCompileAndAChangedOneDoes() => CompileDomain.Run(UnchangedScriptIn);

        private static void UnchangedScriptIn()
        {
            string app = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            ScriptDoc script = NewScript(config.AppID, config.UserID, ScriptType.AutoTrade, "Entry", "if Close > Open and Close > High[1] then RetVal = 1;\n");
            Assert.Equal(CompileStatus.OK, Compile(config, script, storage).Status);
            ScriptDoc stored = Stored(storage, script);

            Assert.False(stored.IsNeedCompile(script, config, EngineMode.None, GlobalConfig.XSFolder).Result);
            ScriptDoc changed = NewScript(config.AppID, config.UserID, ScriptType.AutoTrade, "Entry", "if Close < Open then RetVal = 1;\n");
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
            for (int i = 0; i < 2; i++)
            {
                var stage = config.CreateWorkStage();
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

            Assert.Equal(2, new StorageScriptLog().QueryScriptsAsync(new { AppId = config.AppID, UserId = "U1", Type = script.Scripttype, Id = script.ID }).Result.Count());
        }

        [Fact]
        public void InitPreparsesTheFunctionLibrary() => CompileDomain.Run(InitIn);

        private static void InitIn()
        {
            Assert.True(ScriptCompiler.Init());
        }
    }
}

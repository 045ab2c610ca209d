using System;
using System.IO;
using System.Linq;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Script;
using CalteTor;
using Program.Tests.XSLynxCompile;
using XQLynx;
using Xunit;

namespace Program.Tests.XQLynx
{
    // 016's static entry points, as a host calls them with a command line: Parse and Compile of a
    // user's stored script; each answers its status less one (0 for success).
    public class XQLynxCompileHelperTests
    {
        [Fact]
        public void StoredScriptIsParsedAndCompiledFromACommandLine() => CompileDomain.Run(ParseAndCompileIn);

        private static void ParseAndCompileIn()
        {
            string app = "L" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var storage = new StorageSqlite();
            ScriptDoc script = ScriptCompilerTests.NewScript(app.ToUpper(), "U1", ScriptType.Indicator, "Range", "plot1(High - Low, \"range\");\n");
            storage.InsertScriptsAsync(script).Wait();
            string args = $"-appid {app} -uid U1 -scriptid {script.ID} -type 2";

            Assert.Equal(0, XQLynxCompileHelper.Parse(args));
            // Parse's result is in the store Compile reads.
            Assert.Equal(CompileStatus.OK, storage.QueryScriptsAsync(new { AppId = script.AppID, UserId = "U1", Type = script.Scripttype, Id = script.ID }).Result.Single().CompileStatus);
            Assert.Equal(0, XQLynxCompileHelper.Compile(args));

            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            Assert.True(File.Exists(script.EvalOutputPath(config.CreateWorkStage())));
        }

        [Fact]
        public void MissingScriptAndBadScriptAnswerTheirStatus() => CompileDomain.Run(MissingAndBadIn);

        private static void MissingAndBadIn()
        {
            string app = "L" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var storage = new StorageSqlite();
            ScriptDoc bad = ScriptCompilerTests.NewScript(app.ToUpper(), "U1", ScriptType.Indicator, "Bad", "plot1(High - );\n");
            storage.InsertScriptsAsync(bad).Wait();

            // Parse answers a missing script with its shifted status, Compile with a fixed 9.
            Assert.Equal((int)CompileStatus.ScriptNotExist - 1, XQLynxCompileHelper.Parse($"-appid {app} -uid U1 -scriptid nosuchid -type 2"));
            Assert.Equal(9, XQLynxCompileHelper.Compile($"-appid {app} -uid U1 -scriptid nosuchid -type 2"));
            Assert.Equal((int)CompileStatus.ParseError - 1, XQLynxCompileHelper.Compile($"-appid {app} -uid U1 -scriptid {bad.ID} -type 2"));
        }
    }
}

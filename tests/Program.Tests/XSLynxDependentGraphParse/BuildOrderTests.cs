using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Script;
using CalteTor;
using Program.Tests.XSLynxCompile;
using XSLynxCompile;
using XSLynxDependentGraphParse;
using Xunit;

namespace Program.Tests.XSLynxDependentGraphParse
{
    // The order 033 compiles a user's scripts in: DependentGraphParser.GetBuildOrder puts each
    // function after the functions it calls.
    public class BuildOrderTests
    {
        [Fact]
        public void CalledFunctionsComeBeforeTheirCallers() => CompileDomain.Run(CalledFunctionsFirstIn);

        private static void CalledFunctionsFirstIn()
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            ScriptDoc top = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Top", "RetVal = Middle + 1;\n");
            ScriptDoc middle = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Middle", "RetVal = Bottom * 2;\n");
            ScriptDoc bottom = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Bottom", "RetVal = 2;\n");
            var tracker = new FunctionTracker(config) { Storage = new StorageSqlite() };

            var order = new DependentGraphParser(config).GetBuildOrder(new[] { top, middle, bottom }, tracker, CancellationToken.None);

            Assert.Equal(new[] { "Bottom", "Middle", "Top" }, order.Select(s => s.Name));
            Assert.Equal(new[] { "Middle" }, top.UsedFunctions.Select(s => s.Name));
        }

        [Fact]
        public void FunctionsCallingEachOtherAreACycle() => CompileDomain.Run(CycleIn);

        private static void CycleIn()
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            ScriptDoc ping = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Ping", "RetVal = Pong + 1;\n");
            ScriptDoc pong = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Pong", "RetVal = Ping - 1;\n");
            var tracker = new FunctionTracker(config) { Storage = new StorageSqlite() };

            Exception ex = Record.Exception(() => new DependentGraphParser(config).GetBuildOrder(new[] { ping, pong }, tracker, CancellationToken.None));

            Assert.NotNull(ex);
            Assert.Equal("CyclicException", ex.GetType().Name);
        }
    
        // What 033's compile window does for -appid X -userid Y (TinyWindowViewModel.CompileAllAsync
        // without the window): the user's stored scripts in build order, compiled in parallel; its
        // all-users window (XSUserModel.CompileAsync) passes the build order as already ordered.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UsersScriptsAreCompiledInParallelInBuildOrder(bool skipOrdered) => CompileDomain.Run(skipOrdered ? (Action)ParallelCompileOrderedIn : ParallelCompileIn);

        private static void ParallelCompileOrderedIn() => ParallelCompile(true);

        private static void ParallelCompileIn() => ParallelCompile(false);

        private static void ParallelCompile(bool skipOrdered)
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            storage.InsertScriptsAsync(new[]
            {
                ScriptCompilerTests.NewScript(app, "U1", ScriptType.Indicator, "Range", "plot1(High - Low, \"range\");\n"),
                ScriptCompilerTests.NewScript(app, "U1", ScriptType.AutoTrade, "Breakout", "if Close > High[1] then RetVal = 1;\n"),
            }).Wait();
            var scripts = storage.QueryScriptsAsync(new[] { ScriptType.Indicator, ScriptType.AutoTrade }.Select(t => new { AppId = app, UserId = "U1", Type = t })).Result;
            var tracker = new FunctionTracker(config) { Storage = storage };
            var parser = new DependentGraphParser(config);
            WorkItem stage = config.CreateWorkStageAsync().Result;

            var ordered = parser.GetBuildOrder(scripts, tracker, CancellationToken.None).ToList();
            IDictionary<ScriptDoc, System.Threading.Tasks.Task<object>> tasks = parser.ParallelCompileAsync(config, ordered, storage, tracker, stage.WorkingDirectory, CancellationToken.None, skipOrdered);
            System.Threading.Tasks.Task.WaitAll(tasks.Values.ToArray());

            Assert.Equal(2, tasks.Count);
            foreach (var task in tasks)
            {
                var result = (IDictionary<string, object>)task.Value.Result;
                Assert.False(result.ContainsKey("Failed"), string.Join(", ", result));
                Assert.True(File.Exists(task.Key.EvalOutputPath(stage)));
            }
            Assert.All(storage.QueryScriptsAsync(new[] { ScriptType.Indicator, ScriptType.AutoTrade }.Select(t => new { AppId = app, UserId = "U1", Type = t })).Result,
                s => Assert.Equal(CompileStatus.OK, s.CompileStatus));
        }
    }
}

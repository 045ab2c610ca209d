using System;
using System.Linq;
using System.Threading;
using BrideVo.Common;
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
    }
}

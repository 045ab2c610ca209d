using System;
using System.IO;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using XSLynxCompile;
using Xunit;

namespace Program.Tests.XSLynxCompile
{
    public class Explore
    {
        [Fact]
        public void Dump() => CompileDomain.Run(DumpIn);

        private static void DumpIn()
        {
            var config = GlobalConfig.GetConfigAsync("APPX", "USERX").Result;
            var stage = config.CreateWorkStage();
            var script = new ScriptDoc { ID = "F" + Guid.NewGuid().ToString("N"), Name = "Spread", AppID = "APPX", UserID = "USERX", Scripttype = (int)ScriptType.Indicator, RetType = ELType.Numeric,
                XS = File.ReadAllText("/tmp/explore.xs") };
            var storage = new CalteTor.StorageSqlite();
            var tracker = new FunctionTracker(config) { Storage = storage };
            var compiler = new ScriptCompiler(stage);
            var rsp = compiler.CompileUserScript(new BrideVo.Compile.CompileRequest { WorkStage = stage, Lang = "TW", Script = script, Storage = storage, Tracker = tracker });
            File.WriteAllText("/tmp/explore.out", rsp.Status + " " + rsp.Message + "\n" + string.Join("\n", rsp.Exceptions.Select(e => e.ToString())) + "\n=====CPP\n" + script.CPPCode + "\n=====H\n" + script.HCode);
        }
    }
}

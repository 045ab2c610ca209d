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
            var sb = new System.Text.StringBuilder();
            foreach (var file in Directory.GetFiles("/tmp/explore", "*.xs")) {
            var stage = config.CreateWorkStage();
            var type = (ScriptType)int.Parse(Path.GetFileName(file).Substring(0, 1));
            var script = new ScriptDoc { ID = "F" + Guid.NewGuid().ToString("N"), Name = Path.GetFileNameWithoutExtension(file).Substring(2), AppID = "APPX", UserID = "USERX", Scripttype = (int)type, RetType = ELType.Numeric,
                XS = File.ReadAllText(file) };
            var storage = new CalteTor.StorageSqlite();
            var tracker = new FunctionTracker(config) { Storage = storage };
            var compiler = new ScriptCompiler(stage);
            var rsp = compiler.CompileUserScript(new BrideVo.Compile.CompileRequest { WorkStage = stage, Lang = "TW", Script = script, Storage = storage, Tracker = tracker });
            sb.Append("########## " + file + "\n" + rsp.Status + " " + rsp.Message + "\n" + string.Join("\n", rsp.Exceptions.Select(e => e.ToString())) + "\n=====CPP\n" + script.CPPCode + "\n=====H\n" + script.HCode);
            }
            File.WriteAllText("/tmp/explore.out", sb.ToString());
        }
    }
}

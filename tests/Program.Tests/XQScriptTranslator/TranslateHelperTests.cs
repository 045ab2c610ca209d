using System;
using System.IO;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using CalteTor;
using Program.Tests.XSLynxCompile;
using XQScriptTranslator;
using XSLynxCompile;
using Xunit;

namespace Program.Tests.XQScriptTranslator
{
    // A parsed script turned into C++ as the compiler has it done: TranslateHelper picks the
    // translator of the script's type and writes the class, its header and the library's entry
    // points into the work stage's folder.
    public class TranslateHelperTests
    {
        [Fact]
        public void ScriptsAreWrittenAsCppClassesWithLibraryEntryPoints() => CompileDomain.Run(TranslateIn);

        private static void TranslateIn()
        {
            // A fresh app ID for each run, so its config and store are its own.
            string app = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var tracker = new FunctionTracker(config) { Storage = new StorageSqlite() };
            var scripts = new[]
            {
                ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Indicator, "Gap", "variable: g(0);\ng = Open - Close[1];\nplot1(g, \"gap\");\n"),
                ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.AutoTrade, "Breakout", "if Close > High[1] then RetVal = 1;\n"),
                ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Filter, "Pick",
                    "SetOutputName1(\"range\");\nOutputField1(High - Low, 2);\nif Close > Open then RetVal = 1;\n"),
            };
            foreach (ScriptDoc script in scripts)
            {
                // A new work stage for each script, so each gets its own folder and resource name.
                WorkItem stage = config.CreateWorkStage();
                // global:: makes the name resolve from the root namespace rather than under
                // Program.Tests.
                IELTree tree = new global::XQScriptParser.ParseHelper(config).ParseScript(script, tracker);

                new TranslateHelper(stage).TranslateScript(script, tree, "TW", false).Wait();

                string uri = stage.TempDirectory + stage.UniformResourceIdentifier;
                // Exactly these three files, in this order: the class, its header and the entry
                // points.
                Assert.Equal(new[] { uri + ".cpp", uri + ".h", uri + "_Api.cpp" }, stage.ReferenceFiles.ToArray());
                // TranslateScript also leaves the generated source on the script, and it matches
                // the written .cpp.
                Assert.Equal(script.CPPCode, File.ReadAllText(uri + ".cpp"));
                Assert.Contains("class " + script.ClassName + " : public ScriptBase", File.ReadAllText(uri + ".h"));
                Assert.Contains("return new " + script.ClassName + "(ctx);", File.ReadAllText(uri + "_Api.cpp"));
            }
            // The declared variable becomes a member set at offset 0, and Close[1] reads the field
            // one bar back.
            Assert.Contains("_g.Set(0, (F_DBL(Open, 0)-F_DBL(Close, 1)));", scripts[0].CPPCode);
            Assert.Contains("if (Greater(F_DBL(Close, 0), F_DBL(High, 1)))", scripts[1].CPPCode);
            // The filter's output field: its value, precision and name, set on each bar.
            Assert.Contains("BIF::OnOutputFieldTotalCount(this, 1);", scripts[2].CPPCode);
            Assert.Contains("BIF::OnOutputField(this, 1, (F_DBL(High, 0)-F_DBL(Low, 0)));", scripts[2].CPPCode);
            Assert.Contains("BIF::OnOutputFieldPrecise(this, 1, 2);", scripts[2].CPPCode);
            Assert.Contains("BIF::OnOutputFieldName(this, 1, std::string(\"range\").c_str());", scripts[2].CPPCode);
        }

        [Fact]
        public void EachScriptTypeGetsItsTranslatorAndAnUnknownTypeNone() => CompileDomain.Run(CreateIn);

        private static void CreateIn()
        {
            // Empty app and user IDs are enough to pick a translator.
            var config = new GlobalConfig(string.Empty, string.Empty);
            Assert.IsType<FunctionTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.Function }, config));
            Assert.IsType<IndicatorTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.Indicator }, config));
            Assert.IsType<SensorTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.Sensor }, config));
            Assert.IsType<FilterTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.Filter }, config));
            Assert.IsType<RankTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.Rank }, config));
            Assert.IsType<ValueFunctionTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.ValueFunction }, config));
            Assert.IsType<AutoTradeTranslator>(TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.AutoTrade }, config));
            // A script of type None has no translator, and Create throws exactly Exception.
            Assert.Throws<Exception>(() => TranslateHelper.Create(new ScriptDoc { Scripttype = (int)ScriptType.None }, config));
        }
    }
}

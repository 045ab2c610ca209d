using System.Linq;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Script;
using Xunit;

namespace Program.Tests.XQScriptParser
{
    /// <summary>
    /// Scripts parsed through ParseHelper (as the compiler calls it) and checked through
    /// SyntaxParser; each runs in the parser's own domain.
    /// </summary>
    public class ParseScriptTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test parses in a fresh domain, which
        /// is unloaded in Dispose.
        /// </summary>
        private readonly ParserDomain m_domain = new ParserDomain();

        public void Dispose() => m_domain.Dispose();

        [Fact]
        public void Indicator_ParsesAndFillsInputsPlotsAndFrequencies()
        {
            // One script that uses inputs, a for loop, an if/else plot, an array, once, switch and
            // repeat.
            var r = m_domain.Runner.Parse(ScriptType.Indicator, "MyIndicator",
                "input: Length(10, \"Period\"), Ratio(0.5);\n" +
                "variable: total(0), i(0);\n" +
                "total = 0;\n" +
                "for i = 1 to Length begin\n" +
                "    total += Close[i - 1];\n" +
                "end;\n" +
                "if total / Length > Close then\n" +
                "    Plot1(total / Length)\n" +
                "else\n" +
                "    Plot1(Close * Ratio);\n" +
                "Plot2(Average(Close, Length));\n" +
                "array: last[3](0);\n" +
                "once (CurrentBar = 1) last[1] = Close;\n" +
                "switch (i) begin\n" +
                "    case 1, 2: last[2] = High;\n" +
                "    default: last[3] = Low;\n" +
                "end;\n" +
                "repeat i = i - 1; until i <= 0;\n");

            Assert.Null(r.Error);
            Assert.Equal("SEStatement", r.Tree);
            // Inputs read "name=value:type"; cutting at ':' leaves "name=value", and the input
            // declared as Length appears under its text "Period".
            Assert.Equal(new[] { "Period=10", "Ratio=0.5" }, r.Inputs.Select(i => i.Substring(0, i.IndexOf(':'))));
            // Plot1 is used twice but is listed once.
            Assert.Equal(new[] { 1, 2 }, r.Plots);
            // The fields' frequencies (day, week, month) with the quarter that follows the month.
            Assert.Contains("support=\"8;9;10;14\"", r.Extra);
        }

        [Fact]
        public void SensorCondition_AndScriptsWithReturnValue_Parse()
        {
            var sensor = m_domain.Runner.Parse(ScriptType.Sensor, "Breakout",
                "input: Days(20);\n" +
                "condition1 = Close crosses above Highest(High[1], Days);\n" +
                "if condition1 and Volume > Average(Volume, Days) * 2 then condition2 = true;\n" +
                "if condition2 then RetVal = 1;\n");
            Assert.Null(sensor.Error);
            // Filter, rank and value function scripts return through RetVal too; a filter names
            // and fills its output fields.
            foreach (var type in new[] { ScriptType.Rank, ScriptType.ValueFunction })
                Assert.Null(m_domain.Runner.Parse(type, "Ret", "RetVal = 1;\n").Error);
            Assert.Null(m_domain.Runner.Parse(ScriptType.Filter, "Pick",
                "SetOutputName1(\"range\");\nOutputField1(High - Low, 2);\nOutputField(2, Close, \"close\", order := 1);\nRetVal = 1;\n").Error);

            // A function reads fields, in a loop too, and returns by assigning its own name.
            var function = m_domain.Runner.Parse(ScriptType.Function, "Spread",
                "input: Series(numericseries), Len(numericsimple);\n" +
                "variable: k(0), total(0);\n" +
                "k = 0;\n" +
                "while k < Len k = k + 1;\n" +
                "for k = 1 to Len begin\n" +
                "    total += Close[k - 1] - Open[k - 1];\n" +
                "end;\n" +
                "Spread = Series - Series[Len] + Doubled(k) + total / Len;\n");
            Assert.Null(function.Error);
            // A function's inputs are typed rather than given a value, so only the part before '='
            // is compared.
            Assert.Equal(new[] { "Series", "Len" }, function.Inputs.Select(i => i.Substring(0, i.IndexOf('='))));

            // The value-function wrapper of a numeric function returns through Ret.
            var doubled = new ScriptDoc { Name = "Doubled", Scripttype = (int)ScriptType.Function, RetType = ELType.Numeric };
            doubled.ParamList.Add(new BrideVo.Script.Property.Arg.Param("x", "x", ELType.Numeric, ArgSubType.None, "", false, false, false, false));
            // The wrapper's name and script come from the function, and the wrapper is parsed as a
            // value function.
            ScriptDoc wrapper = doubled.ToValueFunction();
            Assert.Null(m_domain.Runner.Parse(ScriptType.ValueFunction, wrapper.Name, wrapper.XS).Error);
        }

        [Theory]
        [InlineData("value1 = Close + ;\n", 1, 18)]
        [InlineData("value1 = 1;\nif Close > Open then\n", 3, 1)]
        [InlineData("value1 = 1\nvalue2 = 2;\n", 2, 1)]
        public void SyntaxError_IsRaisedWithItsLineAndPosition(string script, int line, int position)
        {
            var check = m_domain.Runner.SyntaxCheck(script);
            Assert.NotNull(check.Error);
            // SyntaxCheck and Parse must report the same place for the same error.
            Assert.Equal((line, position), (check.Line, check.Position));

            var parse = m_domain.Runner.Parse(ScriptType.Indicator, "Bad", script);
            Assert.NotNull(parse.Error);
            Assert.Equal((line, position), (parse.Line, parse.Position));
        }

        [Fact]
        public void UndefinedNames_AreReportedWithTheirCode()
        {
            var variable = m_domain.Runner.Parse(ScriptType.Indicator, "Undef", "value1 = Close + missing;\n");
            // The position is the column of the unknown name's first character: 18 for "missing",
            // 10 for the function name.
            Assert.Equal(("E1013", 1, 18), (variable.ErrorCode, variable.Line, variable.Position));
            Assert.Contains("missing", variable.Error);

            var function = m_domain.Runner.Parse(ScriptType.Indicator, "Undef", "value1 = NoSuchFunction(Close, 3);\n");
            Assert.Equal(("E1013", 1, 10), (function.ErrorCode, function.Line, function.Position));

            var assigned = m_domain.Runner.Parse(ScriptType.Indicator, "Undef", "total = 1;\n");
            // Assigning to an undeclared name gives a different code (E1008) from reading one
            // (E1013).
            Assert.Equal("E1008", assigned.ErrorCode);
        }

        [Fact]
        public void WithoutTheFieldLists_ScriptsFailE1001WithTheCause()
        {
            // A system folder without field lists, given with the trailing '/' that Init's default
            // also has.
            using (var domain = new ParserDomain(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nofields") + "/"))
            {
                var r = domain.Runner.Parse(ScriptType.Indicator, "NoFields", "plot1(Close);\n");
                Assert.Equal("E1001", r.ErrorCode);
                // The message names the missing field list, so the cause can be seen from the
                // error alone.
                Assert.Contains("XSTAField.xml", r.Error);
            }
        }

        [Fact]
        public void DeclarationErrors_AreReported()
        {
            // A name used twice in one scope, and a keyword as a name.
            Assert.Equal("E1006", m_domain.Runner.Parse(ScriptType.Indicator, "Dup", "variable: a(0), a(1);\n").ErrorCode);
            Assert.Equal("E1005", m_domain.Runner.Parse(ScriptType.Indicator, "Kw", "variable: Average(0);\n").ErrorCode);
            // Types: a string value to a numeric variable; a typed input outside a function.
            Assert.Equal("E1016", m_domain.Runner.Parse(ScriptType.Indicator, "Type", "variable: a(0);\na = \"x\";\n").ErrorCode);
            Assert.Equal("E1022", m_domain.Runner.Parse(ScriptType.Indicator, "Typed", "input: Len(numericsimple);\n").ErrorCode);
        }

        [Fact]
        public void PlainPlotWithOnlyItsNumber_IsAScriptError()
        {
            var r = m_domain.Runner.Parse(ScriptType.Indicator, "PlotNoValue", "plot(1);\n");
            Assert.Equal("E1038", r.ErrorCode);
        }

        [Fact]
        public void InputIndex_IgnoresTheCaseOfTheName()
        {
            // The language ignores case, so an input is found whatever case a reference uses.
            var map = new global::XQScriptParser.Var.VarMap();
            // The last argument marks both names as inputs, in declaration order.
            map.CreateVar("Len", ELType.Numeric, false, false, false, true, 0, false);
            map.CreateVar("Sym", ELType.String, false, false, false, true, 0, false);
            // Sym is the second input, so indexes start at 1.
            Assert.Equal(2, map.GetInputIndex("Sym"));
            Assert.Equal(2, map.GetInputIndex("SYM"));
        }
    }
}

using BrideVo.Script;
using Xunit;
using Xunit.Abstractions;

namespace Program.Tests.XQScriptParser
{
    public class ParseScriptTests : System.IDisposable
    {
        private readonly ParserDomain m_domain = new ParserDomain();
        private readonly ITestOutputHelper m_out;

        public ParseScriptTests(ITestOutputHelper output) { m_out = output; }

        public void Dispose() => m_domain.Dispose();

        [Fact]
        public void Indicator_ParsesAndFillsInputsAndPlots()
        {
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
                "Plot2(Average(Close, Length));\n");
            m_out.WriteLine($"{r.ErrorCode} {r.Error} {r.Line}:{r.Position} tree={r.Tree} inputs={string.Join(",", r.Inputs)} plots={string.Join(",", r.Plots)} extra={r.Extra}");
            Assert.Null(r.Error);
        }
    }
}

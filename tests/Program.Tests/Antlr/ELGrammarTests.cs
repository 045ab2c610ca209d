using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Xunit;

namespace Program.Tests.Antlr
{
    public class ELGrammarTests
    {
        private class Errors : BaseErrorListener
        {
            /// <summary>
            /// Line is 1-based and column is the 0-based character offset, as ANTLR reports them.
            /// </summary>
            public readonly List<(int line, int col, string msg)> List = new List<(int, int, string)>();
            public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
                => List.Add((line, charPositionInLine, msg));
        }

        private static ELParser.ProgramContext Parse(string script, Errors errors)
        {
            var parser = new ELParser(new CommonTokenStream(new ELLexer(new AntlrInputStream(script))));
            // Drops the default console listener so every syntax error lands in the list and
            // nothing is printed.
            parser.RemoveErrorListeners();
            parser.AddErrorListener(errors);
            return parser.program();
        }

        private class Collect : ELBaseListener
        {
            public readonly List<ParserRuleContext> Rules = new List<ParserRuleContext>();
            public override void EnterEveryRule(ParserRuleContext ctx) => Rules.Add(ctx);
        }

        private const string Indicator =
            "input: Length(10, \"Period\"), Price(Close);\n" +
            "variable: sum(0), IntraBarPersist int count(0);\n" +
            "array: values[3](0);\n" +
            "{ block comment }\n" +
            "sum = 0;\n" +
            "for count = 1 to Length begin\n" +
            "    sum += Price[count - 1];\n" +
            "end;\n" +
            "if Close crosses above Average(Close, Length) and not (Volume = 0) then\n" +
            "    values[1] = 1\n" +
            "else if Close > Open then values[1] = 2\n" +
            "else\n" +
            "    values[1] = -1;\n" +
            "switch (values[1]) begin\n" +
            "    case 1, > 5: plot2(1);\n" +
            "    default: ;\n" +
            "end;\n" +
            "Plot1(sum / Length, \"Avg\", checkbox:=1); // the plot\n";

        [Fact]
        public void Indicator_ParsesIntoTheRulesTheListenersHandle()
        {
            var errors = new Errors();
            var tree = Parse(Indicator, errors);
            Assert.Empty(errors.List);

            var walker = new Collect();
            ParseTreeWalker.Default.Walk(walker, tree);
            var inputs = walker.Rules.OfType<ELParser.INPUT_ARGUMENTContext>().ToList();
            Assert.Equal(new[] { "Length", "Price" }, inputs.Select(i => i.Identifier().GetText()));
            // ELListenerImp reads the input name as token type 64.
            Assert.Equal("Length", inputs[0].GetToken(64, 0).GetText());
            // The last declaration is "IntraBarPersist int count(0)", so the modifier must be
            // attached to the second variable, not the first.
            Assert.True(walker.Rules.OfType<ELParser.VarDeclarationContext>().Last().Intrabarpersist() != null);
            Assert.Single(walker.Rules.OfType<ELParser.ForElementContext>());
            Assert.Single(walker.Rules.OfType<ELParser.COMPAREEXP_CROSSESABOVEContext>());
            // The first else belongs to the outer if; the inner if gets the last else.
            var outer = walker.Rules.OfType<ELParser.IfElseElementContext>().First();
            Assert.NotNull(outer.thenElement());
            // GetText joins the tokens in the tree without the skipped whitespace, so "values[1] =
            // 1" comes back as "values[1]=1".
            Assert.Equal("values[1]=1", outer.thenElement().GetText());
            Assert.Single(walker.Rules.OfType<ELParser.CASESTATEMENT_DEFAULT_COLONContext>());
            var plot = walker.Rules.OfType<ELParser.FUNCTION_IDENTIFIER_LPAREN_RPARENContext>().Last();
            Assert.Equal("Plot1", plot.Identifier().GetText());
            // Single also checks that checkbox:=1 is the only named argument found in the whole
            // script.
            Assert.Equal("checkbox", walker.Rules.OfType<ELParser.NamedParameterContext>().Single().name.Text);
        }

        [Fact]
        public void FunctionWithTypedInputsAndCondition_Parse()
        {
            var errors = new Errors();
            var tree = Parse(
                "input: Series(numericseries), Len[M](numericarrayref);\n" +
                "value1 = Series - Series[1];\n" +
                "repeat value1 = value1 + 1; until value1 > Len;\n" +
                "while value1 > 0 value1 -= 1;\n" +
                "once (CurrentBar = 1) begin value2 = 1; end;\n" +
                "RetVal = value1 > 0 xor Close < Open;\n", errors);
            Assert.Empty(errors.List);
            var walker = new Collect();
            ParseTreeWalker.Default.Walk(walker, tree);
            Assert.Equal(new[] { "numericseries", "numericarrayref" },
                walker.Rules.OfType<ELParser.InitTypeContext>().Select(t => t.GetText()));
            Assert.Equal("M", walker.Rules.OfType<ELParser.InputArrayRankListContext>().Single().Identifier().GetText());
            Assert.Single(walker.Rules.OfType<ELParser.RepeatElementContext>());
            Assert.Single(walker.Rules.OfType<ELParser.XOREXP_XORContext>());
        }

        [Theory]
        [InlineData("value1 = close + ;\n", 1, 17)]
        [InlineData("value1 = 1;\nif close > open then\n", 3, 0)]
        [InlineData("value1 = 1\nvalue2 = 2;\n", 2, 0)]
        public void SyntaxErrors_AreReportedAtTheirPosition(string script, int line, int col)
        {
            var errors = new Errors();
            Parse(script, errors);
            // Only the first error is checked, because recovery may report more after it.
            Assert.NotEmpty(errors.List);
            Assert.Equal((line, col), (errors.List[0].line, errors.List[0].col));
        }
    }
}

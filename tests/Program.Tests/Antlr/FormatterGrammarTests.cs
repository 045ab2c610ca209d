using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Xunit;

namespace Program.Tests.Antlr
{
    public class FormatterGrammarTests
    {
        private class Collect : FormatterBaseListener
        {
            public readonly List<ParserRuleContext> Rules = new List<ParserRuleContext>();
            public override void EnterEveryRule(ParserRuleContext ctx) => Rules.Add(ctx);
        }

        private class Errors : BaseErrorListener
        {
            public int Count;
            public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e) => Count++;
        }

        [Fact]
        public void Script_ParsesIntoTheStructuresTheBeautifierIndents()
        {
            const string script =
                "input: Length(10, 2);\n" +
                "if close > open then\n" +
                "begin\n" +
                "value1 = 1; // up\n" +
                "end\n" +
                "else if close < open then value1 = -1\n" +
                "else value1 = 0;\n" +
                "for i = 1 to Length value2 += close[i];\n" +
                "once (currentbar = 1) value3 = 1;\n" +
                "{ a\n  comment }\n" +
                "plot1(value2 / Length);\n";
            var tokens = new CommonTokenStream(new FormatterLexer(new AntlrInputStream(script)));
            var parser = new FormatterParser(tokens);
            var errors = new Errors();
            parser.RemoveErrorListeners();
            parser.AddErrorListener(errors);
            var walker = new Collect();
            ParseTreeWalker.Default.Walk(walker, parser.program());
            // The parse runs inside the Walk call, so the error count is only final after that
            // line.
            Assert.Equal(0, errors.Count);

            Assert.Single(walker.Rules.OfType<FormatterParser.IF_BLOCK_ELSEIFContext>());
            Assert.Single(walker.Rules.OfType<FormatterParser.IF_ELSEContext>());
            var forLoop = walker.Rules.OfType<FormatterParser.FORContext>().Single();
            // The for rule's expression covers the whole "i = 1 to Length" range; GetText drops
            // the whitespace.
            Assert.Equal("i=1toLength", forLoop.expression().GetText());
            Assert.Equal("currentbar=1", walker.Rules.OfType<FormatterParser.ONCEContext>().Single().expression().GetText());

            // FormatterListenerImp's tables: newlines on channel 1, comments on channel 2, and
            // the fixed token numbers.
            tokens.Fill();
            // Unlike the parse tree, the token stream also keeps the tokens on channels 1 and 2,
            // so newlines and comments can be checked here.
            var all = tokens.GetTokens();
            Assert.All(all.Where(t => t.Text == "\n"), t => Assert.Equal((46, 1), (t.Type, t.Channel)));
            Assert.Equal((48, 2), (all.Single(t => t.Text == "// up").Type, all.Single(t => t.Text == "// up").Channel));
            Assert.Equal((47, 2), (all.Single(t => t.Text.StartsWith("{")).Type, all.Single(t => t.Text.StartsWith("{")).Channel));
            // Each symbol's type is read from its first occurrence in the script.
            Assert.Equal(new[] { 9, 1, 11, 12, 13, 15, 10 },
                new[] { "(", ")", "[", "]", ",", ";", ":" }.Select(s => all.First(t => t.Text == s).Type));
            // Rule indexes, like the token types, follow the grammar, so editing the grammar can
            // shift both.
            Assert.Equal(21, forLoop.expression().RuleIndex);
        }
    }
}

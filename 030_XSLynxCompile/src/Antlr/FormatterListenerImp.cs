/*
 * Formats script source by walking the parse tree with an ANTLR parse listener and recording edits
 * in a token-stream rewriter over the same buffered tokens. Each structure's exit callback marks a
 * token range, and the hidden-channel tokens inside that range get a four-space indent. Nested
 * ranges stack because inserts at one index are concatenated. Expression exits record the token
 * indices that must or must not get a space, and ExitProgram, the last exit to fire, then applies
 * the spacing table to every adjacent token pair. GetFormatResult should be read only after
 * parsing ends, because it folds the rewritten comment text back into the main rewrite program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace Antlr
{
    public class FormatterListenerImp : FormatterBaseListener
    {
        /// <summary>
        /// Every token type defaults to a space on both sides, and these entries switch one side
        /// off: for example, no space before Comma or Semi, none just inside brackets or
        /// parentheses, and none around ColonEq or Newline.
        /// </summary>
        public FormatterListenerImp(BufferedTokenStream tokens)
        {
            m_tokens = tokens;

            //使用縮排格式 / 4個半型空白(固定)
            m_indent = "    ";
            m_is_comment_block_indent = true;

            // Edits are queued in the rewriter and applied only when its text is read, so token
            // indices stay those of the original stream throughout.
            m_rewriter = new TokenStreamRewriter(tokens);

            //是否需要空格
            m_is_blank_before[FormatterLexer.Comma] = false;
            m_is_blank_before[FormatterLexer.Semi] = false;
            m_is_blank_before[FormatterLexer.RParen] = false;
            m_is_blank_before[FormatterLexer.LBracket] = false;
            m_is_blank_after[FormatterLexer.LBracket] = false;
            m_is_blank_before[FormatterLexer.RBracket] = false;
            m_is_blank_before[FormatterLexer.LParen] = false;
            m_is_blank_after[FormatterLexer.LParen] = false;
            m_is_blank_before[FormatterLexer.Colon] = false;
            m_is_blank_before[FormatterLexer.ColonEq] = false;
            m_is_blank_after[FormatterLexer.ColonEq] = false;
            m_is_blank_before[FormatterLexer.Newline] = false;
            m_is_blank_after[FormatterLexer.Newline] = false;
            m_is_blank_before[FormatterLexer.BlockComment] = false;
            m_is_blank_after[FormatterLexer.BlockComment] = false;
            m_is_blank_after[FormatterLexer.LineComment] = false;
            m_is_blank_after[FormatterLexer.LineComment] = false;
        }

        /// <summary>
        /// Channel 2 tokens are rewritten in the separate "replace" program, where each enclosing
        /// range builds on the previous text; here each one's final text is copied into the default
        /// program before the whole text is rendered.
        /// </summary>
        public string GetFormatResult()
        {
            if (m_is_comment_block_indent)
            {
                foreach (int replaceIdx in m_replaced_indice)
                {
                    m_rewriter.Replace(replaceIdx, m_rewriter.GetText("replace", Interval.Of(replaceIdx, replaceIdx)));
                }
            }

            return m_rewriter.GetText();
        }

        private BufferedTokenStream m_tokens { get; set; }
        private TokenStreamRewriter m_rewriter { get; set; }
        private string m_indent { get; }

        private bool m_is_comment_block_indent { get; }
        /// <summary>
        /// Indices of channel 2 tokens already rewritten in the "replace" program; being a set, a
        /// token indented by several nested ranges is copied back only once.
        /// </summary>
        private HashSet<int> m_replaced_indice { get; set; } = new HashSet<int>();

        //是否前面需要加空格
        private bool[] m_is_blank_before { get; } = Enumerable.Repeat(true, 64).ToArray();

        //是否後面需要加空格
        private bool[] m_is_blank_after { get; } = Enumerable.Repeat(true, 64).ToArray();

        //運算子前要加上空格
        private HashSet<int> m_add_blank_before { get; set; } = new HashSet<int>();

        //該token前不加空格
        private HashSet<int> m_no_blank_before { get; set; } = new HashSet<int>();

        /// <summary>
        /// Visits tokens from start_idx up to but not including end_idx, so hidden tokens after the
        /// end token are not indented by this range. A line inside two nested structures gets two
        /// four-space inserts at the same index, which the rewriter concatenates into eight spaces.
        /// </summary>
        private void AddIndentation(int start_idx, int end_idx)
        {
            for (int i = start_idx; i < end_idx; i++)
            {
                var text_i = m_tokens.Get(i).Text;
                if (m_is_comment_block_indent)
                {
                    //多個Token合在一起的註解區塊 需要每行縮排
                    if (m_tokens.Get(i).Channel == 1)
                    {
                        //註解區塊結束
                        if (i == end_idx - 1)
                        {
                            // The run reaches the end of the range, so the indent lands just
                            // before the token at end_idx.
                            m_rewriter.InsertAfter(i, m_indent);
                        }
                        else if (m_tokens.Get(i + 1).Channel != 1)
                        {
                            // Only the last token of a consecutive channel 1 run gets the indent,
                            // so each range adds one indent before the next non-channel-1 token.
                            m_rewriter.InsertAfter(i, m_indent);
                        }
                    }
                    else if (m_tokens.Get(i).Channel == 2)
                    {
                        // Reading from the "replace" program returns any indentation an inner
                        // range already added, so each call adds one more level after every line
                        // break inside the token.
                        var text = m_rewriter.GetText("replace", new Interval(i, i));
                        // Example: "x\r\ny" becomes "x\r\n    y"; the capture keeps each run of
                        // CR/LF intact and appends one indent after it.
                        var text_ret = Regex.Replace(text, @"([\r\n]+)", "$1" + m_indent);
                        m_rewriter.Replace("replace", i, i, text_ret);
                        m_replaced_indice.Add(i);
                    }
                }
                else
                {
                    // With per-line comment indentation off, the indent goes after the last
                    // channel 1 hidden token to the right of i, and the loop resumes past those
                    // tokens.
                    var hiden_tokens = m_tokens.GetHiddenTokensToRight(i, 1);

                    // GetHiddenTokensToRight returns null when no such tokens follow i, and then
                    // nothing is inserted.
                    if (hiden_tokens != null)
                    {
                        m_rewriter.InsertAfter(hiden_tokens[hiden_tokens.Count - 1].TokenIndex, m_indent);
                        i = hiden_tokens[hiden_tokens.Count - 1].TokenIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Exits of the root rule fire after every nested exit, so the forced-space and no-space
        /// index sets are complete here.
        /// </summary>
        public override void ExitProgram([NotNull] FormatterParser.ProgramContext context)
        {
            //逐行檢測有無需要插入空格
            var tokens = m_tokens.GetTokens();
            // Starts at 1 because each check looks at the previous token, and stops before the
            // final token, which is EOF after a full parse.
            for (int index = 1; index < tokens.Count - 1; index++)
            {
                var pre_token = tokens[index - 1];
                var token = tokens[index];

                // A token at the start of a line never gets a leading space, and an index marked
                // as a unary operand is skipped even when it is also marked for a forced space.
                if (pre_token.Type != FormatterLexer.Newline && !m_no_blank_before.Contains(index))
                {
                    // Both flag arrays are indexed by token type, so every type must be below 64.
                    // Example: for "f(a,b)" no space goes before "(", after "(", before "," or
                    // before ")", but "b" gets one, giving "f(a, b)".
                    if (m_add_blank_before.Contains(index) ||
                        (m_is_blank_after[pre_token.Type] && m_is_blank_before[token.Type]))
                    {
                        m_rewriter.InsertBefore(index, " ");
                    }
                }
            }
        }

        /// <summary>
        /// 縮排/多視窗多組結構(包括單行、多行程式)
        /// 各種結構開始相(ONCE、SWITCH、CASE、WHILE、REPEAT、FOR、IF******、BEGIN）必須有從"開始結構"到"結束結構"4 個半型空白的縮排( U+0020)。
        /// </summary>
        public override void ExitONCE([NotNull] FormatterParser.ONCEContext context)
        {
            // Indentation starts after the Once keyword, or after the expression that follows it
            // when one is present, so that expression's own hidden tokens keep the outer level.
            int start_tok_idx;
            if (context.expression() == null)
            {
                start_tok_idx = context.Once().Symbol.TokenIndex;
            }
            else
            {
                start_tok_idx = context.expression().Stop.TokenIndex;
            }

            AddIndentation(start_tok_idx, context.Stop.TokenIndex);
        }

        public override void ExitONCE_EXPRESSION_SPECIAL_CASE([NotNull] FormatterParser.ONCE_EXPRESSION_SPECIAL_CASEContext context)
        {
            int start_tok_idx;
            // The start moves past the first child only when the element has several children and
            // that first child is a rule context with rule index 21; otherwise it starts at the
            // Once keyword.
            if (context.generalElement().ChildCount > 1)
            {
                //第一個是靜態變數
                if (context.generalElement().GetChild(0) is ParserRuleContext c && c.RuleIndex == 21)
                {
                    start_tok_idx = c.Stop.TokenIndex;
                }
                else
                {
                    start_tok_idx = context.Once().Symbol.TokenIndex;
                }
            }
            else
            {
                start_tok_idx = context.Once().Symbol.TokenIndex;
            }

            AddIndentation(start_tok_idx, context.Stop.TokenIndex);
        }

        public override void ExitSwitchElement([NotNull] FormatterParser.SwitchElementContext context)
        {
            // The range ends at the stop token of the case statements, so whatever follows them
            // keeps the outer level.
            AddIndentation(context.Begin().Symbol.TokenIndex, context.caseStatements().Stop.TokenIndex);
        }

        public override void ExitCaseStatement([NotNull] FormatterParser.CaseStatementContext context)
        {
            // Case bodies indent from the colon; where the switch range also covers this range,
            // the body ends up one level deeper than its label.
            AddIndentation(context.Colon().Symbol.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitWHILE([NotNull] FormatterParser.WHILEContext context)
        {
            // Starts after the expression, so an expression split over several lines is not
            // indented.
            AddIndentation(context.expression().Stop.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitREPEAT([NotNull] FormatterParser.REPEATContext context)
        {
            // Ends at the body element's stop token, so tokens after the body within REPEAT keep
            // the outer level.
            AddIndentation(context.Repeat().Symbol.TokenIndex, context.elementWithoutBlockStatement().Stop.TokenIndex);
        }

        public override void ExitFOR([NotNull] FormatterParser.FORContext context)
        {
            AddIndentation(context.expression().Stop.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitIF([NotNull] FormatterParser.IFContext context)
        {
            AddIndentation(context.If().Symbol.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitIF_ELSE([NotNull] FormatterParser.IF_ELSEContext context)
        {
            // The then-part range stops before the hidden tokens that precede Else, so the Else
            // line stays at the If's own level, and the else-part is then indented from Else to
            // the end.
            AddIndentation(context.If().Symbol.TokenIndex, context.thenElement().Stop.TokenIndex);
            AddIndentation(context.Else().Symbol.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitIF_ELSEIF([NotNull] FormatterParser.IF_ELSEIFContext context)
        {
            // Only the then-part is indented by this callback.
            AddIndentation(context.If().Symbol.TokenIndex, context.thenElement().Stop.TokenIndex);
        }

        public override void ExitIF_ELSE_BLOCK([NotNull] FormatterParser.IF_ELSE_BLOCKContext context)
        {
            AddIndentation(context.If().Symbol.TokenIndex, context.thenElement().Stop.TokenIndex);
        }

        public override void ExitIF_BLOCK_ELSE([NotNull] FormatterParser.IF_BLOCK_ELSEContext context)
        {
            AddIndentation(context.Else().Symbol.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitTHEN_IF_ELSE([NotNull] FormatterParser.THEN_IF_ELSEContext context)
        {
            AddIndentation(context.If().Symbol.TokenIndex, context.thenElement().Stop.TokenIndex);
            AddIndentation(context.Else().Symbol.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitTHEN_IF_ELSEIF([NotNull] FormatterParser.THEN_IF_ELSEIFContext context)
        {
            AddIndentation(context.If().Symbol.TokenIndex, context.thenElement().Stop.TokenIndex);
        }
        public override void ExitTHEN_IF_ELSE_BLOCK([NotNull] FormatterParser.THEN_IF_ELSE_BLOCKContext context)
        {
            AddIndentation(context.If().Symbol.TokenIndex, context.thenElement().Stop.TokenIndex);
        }

        public override void ExitTHEN_IF_BLOCK_ELSE([NotNull] FormatterParser.THEN_IF_BLOCK_ELSEContext context)
        {
            AddIndentation(context.Else().Symbol.TokenIndex, context.Stop.TokenIndex);
        }

        public override void ExitBlockElement([NotNull] FormatterParser.BlockElementContext context)
        {
            // Last() needs at least one statement; ending at the last statement's stop keeps the
            // closing line at the outer level.
            AddIndentation(context.Begin().Symbol.TokenIndex, context.statement().Last().Stop.TokenIndex);
        }

        public override void ExitEXP_OP([NotNull] FormatterParser.EXP_OPContext context)
        {
            // Forces a space before the operator and before its right operand regardless of the
            // per-type table, e.g. "a+b" becomes "a + b".
            m_add_blank_before.Add(context.@operator().Start.TokenIndex);
            m_add_blank_before.Add(context.unaryExp().Start.TokenIndex);
        }

        public override void ExitUNARYEXP_UNARY([NotNull] FormatterParser.UNARYEXP_UNARYContext context)
        {
            // A no-space mark wins over a forced space in ExitProgram, so the operand is written
            // right after its unary operator, as in "-x".
            m_no_blank_before.Add(context.value().Start.TokenIndex);
        }
        
        public override void ExitUNAMBIGUOUSEXP_OP([NotNull] FormatterParser.UNAMBIGUOUSEXP_OPContext context)
        {
            // Same forced spacing as ExitEXP_OP for this expression form.
            m_add_blank_before.Add(context.@operator().Start.TokenIndex);
            m_add_blank_before.Add(context.unaryExp().Start.TokenIndex);
        }
    }
}

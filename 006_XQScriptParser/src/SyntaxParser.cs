/*
 * Checks a script's syntax without building a result. The source is first passed by reference to
 * UnityWord.Global.transfer, so the parser reads whatever text that call leaves behind. A
 * GoldParser parser then runs step by step over the grammar from GrammarFactory until it accepts
 * the input. Each error message from the parser becomes an ELException carrying an error code and
 * a line and column, so success is simply returning without an exception.
 */
namespace XQScriptParser
{
    public static class SyntaxParser
    {
        /// <summary>
        /// 语法检查入口程序，解析传入的脚本，出现错误时抛出异常
        /// </summary>
        /// <param name="source_code">脚本源代码</param>
        public static void SyntaxCheck(string source_code)
        {
            // 1. 初始化源代码
            UnityWord.Global.transfer(ref source_code);
            // 2. 初始化文法表
            GoldParser.Parser parser = new GoldParser.Parser(new System.IO.StringReader(source_code), GrammarFactory.Grammar);
            // 3. 设置解析属性
            parser.TrimReductions = true;
            // 4. 循环分析解析
            bool isContinue = true;
            // Each Parse call returns one message. Every error case throws and Accept clears the
            // flag, so those are the only ways out of this loop.
            while (isContinue)
            {
                // 进行语法解析
                var response = parser.Parse();
                // 获取语法状态
                switch (response)
                {
                    // 文法表未加载
                    case GoldParser.ParseMessage.NotLoadedError:
                        // The load and internal error codes carry only a position; the lexical
                        // error code at 35 also carries the offending token text.
                        throw new ELException("E0001", parser.TokenLineNumber, parser.TokenLinePosition);
                    // 分析过程中出现内部错误
                    case GoldParser.ParseMessage.InternalError:
                        throw new ELException("E0002", parser.TokenLineNumber, parser.TokenLinePosition);
                    // 词法错误
                    case GoldParser.ParseMessage.LexicalError:
                        throw new ELException("E0003", parser.TokenLineNumber, parser.TokenLinePosition, parser.TokenText);
                    // 语法错误
                    case GoldParser.ParseMessage.SyntaxError:
                        // The names of the tokens the grammar would have accepted are upper-cased
                        // and gathered here, so ELException can show them as alternatives.
                        var exepts = parser.GetExpectedTokens();
                        var expect_list = new System.Collections.Generic.List<string>();
                        foreach (var item in exepts)
                        {
                            expect_list.Add(item.Name.ToUpper());
                        }
                        // If DOWNTO is expected, the list also gets logical, comparison, crossing
                        // and arithmetic operators, so the message offers these too.
                        if (expect_list.Contains("DOWNTO"))
                        {
                            expect_list.Add("OR");
                            expect_list.Add("XOR");
                            expect_list.Add("AND");
                            expect_list.Add("=");
                            expect_list.Add("<>");
                            expect_list.Add("<");
                            expect_list.Add(">");
                            expect_list.Add("<=");
                            expect_list.Add(">=");
                            expect_list.Add("Crosses Above");
                            expect_list.Add("Crosses Over");
                            expect_list.Add("Crosses Below");
                            expect_list.Add("Crosses Under");
                            expect_list.Add("+");
                            expect_list.Add("-");
                            expect_list.Add("*");
                            expect_list.Add("/");
                        }
                        if(expect_list.Contains("THEN"))
                        {
                            expect_list.Add("THEN");
                        }
                        // At end of input the error uses code E1041, and its column is CharIndex
                        // plus one rather than the token's line position.
                        if(parser.TokenString == "(EOF)")
                        {
                            throw new ELException("E1041", parser.TokenString, expect_list.ToArray(), parser.TokenLineNumber, parser.CharIndex + 1);
                        }
                        else
                        {
                            throw new ELException("E0004", parser.TokenString, expect_list.ToArray(), parser.TokenLineNumber, parser.TokenLinePosition);
                        }
                    // 注释未结束
                    case GoldParser.ParseMessage.CommentError:
                        // An unterminated comment is also located with CharIndex plus one.
                        throw new ELException("E0005", parser.TokenLineNumber, parser.CharIndex + 1);
                    // 解析完成
                    case GoldParser.ParseMessage.Accept:
                        // The break only leaves the switch; clearing the flag is what ends the
                        // while loop.
                        isContinue = false;
                        break;
                    // 读取到符号
                    case GoldParser.ParseMessage.TokenRead:
                        // Token reads, reductions and comment reads need no action; the next Parse
                        // call moves on.
                        break;
                    // 规约
                    case GoldParser.ParseMessage.Reduction:
                        break;
                    // 读取到注释块
                    case GoldParser.ParseMessage.CommentBlockRead:
                        break;
                    // 读取到注释行
                    case GoldParser.ParseMessage.CommentLineRead:
                        break;
                }
            }
        }
    }
}

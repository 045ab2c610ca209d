/*
 * Wraps a builtin string-function call. After the shared InitFunction checks, a third argument, if
 * there are exactly three, must be Boolean. Translation emits a STRING_BUILTIN_FUNC_NAME call that
 * always has three arguments, filling in true when only two were written.
 */
using System;
using BrideVo.Script;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    class SEStrEndWith : SEBuiltinFunctionBase
    {
        public SEStrEndWith(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // 마지막 인자 오류 검증
            if (Arguments.Count == 3 && Arguments[2].Type != ELType.Boolean)
            {
                // This error is reported at the call's own position, not at the third argument's
                // position.
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 3, ELType.Boolean);
            }
        }
        public SEStrEndWith(SEStrEndWith node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (Arguments.Count == 2)
            {
                // A two-argument call therefore translates the same as one that passes true
                // explicitly as its third argument.
                return string.Format("{0}::{1}({2}, {3}, true)", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, Arguments[0].NodeTranslate(translator, bBreak, nTab), Arguments[1].NodeTranslate(translator, bBreak, nTab));
            }
            else
            {
                return string.Format("{0}::{1}({2}, {3}, {4})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, Arguments[0].NodeTranslate(translator, bBreak, nTab), Arguments[1].NodeTranslate(translator, bBreak, nTab), Arguments[2].NodeTranslate(translator, bBreak, nTab));
            }
        }

        /// <summary>
        /// Node의 소스 획득 메서드.
        /// </summary>
        /// <returns></returns>
        public override string GetELCode()
        {
            // The source text is just the function name and empty parentheses; the arguments are
            // left out.
            return FunctionLiteral + "()";
        }
        public override SENode Clone()
        {
            return new SEStrEndWith(this);
        }
    }
}

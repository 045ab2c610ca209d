using System;
using BrideVo.Script;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    /// <summary>
    /// Strtrim Proxy 클래스.
    /// </summary>
    class SEStrTrim : SEBuiltinFunctionBase
    {
        /// <summary>
        /// 생성자.
        /// </summary>
        /// <param name="Parser"></param>
        /// <param name="strFuncName"></param>
        /// <param name="args"></param>
        public SEStrTrim(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // 마지막 인자 오류 검증
            if (Arguments.Count > 1)
            {
                if (Arguments[1].Type != ELType.Number)
                {
                    throw new ELException("E1037", Arguments[1].LineNumber, Arguments[1].LinePosition, NodeName, 2, ELType.Number);
                }
                // The value is checked only when the second argument is an SENumber literal.
                // Only the values 0, 1 and 2 are accepted.
                if (Arguments[1] is SENumber && ((SENumber)Arguments[1]).Value != 0 && ((SENumber)Arguments[1]).Value != 1 && ((SENumber)Arguments[1]).Value != 2)
                {
                    throw new ELException("E1037", Arguments[1].LineNumber, Arguments[1].LinePosition, NodeName, 2, "0, 1, 2");
                }
            }
        }
        public SEStrTrim(SEStrTrim node)
            : base(node)
        {
        }

        /// <summary>
        /// 소스 번역
        /// </summary>
        /// <param name="translator"></param>
        /// <param name="bBreak"></param>
        /// <param name="nTab"></param>
        /// <returns></returns>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // With one argument, the mode defaults to 0, so the runtime call always gets two
            // arguments.
            if (Arguments.Count == 1)
            {
                return string.Format("{0}::{1}({2}, 0)", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, Arguments[0].NodeTranslate(translator, bBreak, nTab));
            }
            else
            {
                return string.Format("{0}::{1}({2}, {3})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, Arguments[0].NodeTranslate(translator, bBreak, nTab), Arguments[1].NodeTranslate(translator, bBreak, nTab));
            }
        }

        /// <summary>
        /// Node의 소스 획득 메서드
        /// </summary>
        /// <returns></returns>
        public override string GetELCode()
        {
            return FunctionLiteral + "()";
        }
        public override SENode Clone()
        {
            return new SEStrTrim(this);
        }
    }
}

/*
 * Builtin function node whose translation ignores its arguments and emits BIF::<function
 * literal>(this), passing only the running script object. Construction still runs the shared
 * InitFunction argument checks.
 */
using BrideVo.Script;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    class SEIsListedSymbol : SEBuiltinFunctionBase
    {
        public SEIsListedSymbol(ELParserImp Parser, string strFuncName, SENodeList args)
           : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
        }
        public SEIsListedSymbol(SEIsListedSymbol node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The namespace here is the fixed "BIF", not the STRING_BUILTIN_FUNC_NAME used by the
            // string builtin nodes.
            return string.Format("{0}::{1}(this)", "BIF", FunctionLiteral);
        }

        /// <summary>
        /// Node의 소스 획득 메서드.
        /// </summary>
        /// <returns></returns>
        public override string GetELCode()
        {
            return FunctionLiteral + "()";
        }
        public override SENode Clone()
        {
            return new SEIsListedSymbol(this);
        }
    }
}

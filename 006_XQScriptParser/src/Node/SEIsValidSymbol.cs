/*
 * Node for the IsValidSymbol built-in. It translates to an inline C++ expression that calls
 * BIF::IsValidSymbol with this and the translated first argument. Its EL code shows that
 * argument's source text.
 */
using XQScriptParser.Object;
using BrideVo.Script;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    internal class SEIsValidSymbol : SEBuiltinFunctionBase
    {
        public SEIsValidSymbol(ELNodeInfo info, ScriptType Scripttype, SENodeList args)
            : base(info, "IsValidSymbol", args)
        {
            InitFunction(Scripttype);
        }

        public SEIsValidSymbol(SEIsValidSymbol node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return "BIF::" + FunctionLiteral + "(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ")";
        }

        public override string GetELCode()
        {
            // Uses TokenText instead of GetELCode, so the argument appears exactly as written.
            return FunctionLiteral + "(" + Arguments[0].TokenText + ")";
        }
    }
}

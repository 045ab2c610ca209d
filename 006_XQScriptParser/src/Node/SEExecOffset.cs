/*
 * Builds the node for the ExecOffset built-in. Construction adds warning W0003 to the script's
 * parse warnings and sets up the function for the script's type. Translation ignores any arguments
 * and always emits BIF::ExecOffset(this).
 */
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using XQScriptParser.Node;

namespace XQScriptParser.Node
{
    class SEExecOffset : SEBuiltinFunctionBase
    {
        public SEExecOffset(ELNodeInfo info, ScriptDoc script, SENodeList args)
            : base(info, "ExecOffset", args)
        {
            script.ParseWarnings.Add(new ELWarning(
                "W0003", NodeInfo, FunctionLiteral));
            InitFunction((ScriptType)script.Scripttype);
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            return "BIF::ExecOffset(this)";
        }
    }
}

/*
 * Parse node for CurrentTime(), built the same way as CurrentDate. InitFunction receives the name,
 * the arguments and the script type, and the translated call passes this as its sole argument.
 */
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
namespace XQScriptParser.Node
{
    internal class SECurrentTime : SEBuiltinFunctionBase
    {
        public SECurrentTime(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            this.InitFunction(strFuncName,(ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
        }

        public SECurrentTime(SECurrentTime node)
            : base(node)
        {
        }


        // NODE-TRANSLATING METHOD
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The emitted function name comes from FunctionLiteral, whereas GetELCode always
            // writes CurrentTime() as a constant.
            return string.Format("{0}::{1}(this)",
               Category.BIF, // Class Name
               FunctionLiteral // Function Name
               );
        }
        public override string GetELCode()
        {
            return "CurrentTime()";
        }

        public override SENode Clone() { return new SECurrentTime(this); }
    }
}

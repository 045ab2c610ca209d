/*
 * Builds a trade-result node. Construction sets up the function for the given script type under
 * the given name. Translation ignores the arguments and emits TradeBIF::<FunctionLiteral>(this).
 */
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using XQScriptParser.Node;
using BrideVo.Common;

using Antlr;
using System.Runtime.CompilerServices;


using XQScriptParser.Object;

namespace XQScriptParser
{
    class SEGainLoss : SETradeBase
    {
        #region Private Fields
        private ELNodeInfo info;
        private ELParserImp parser;
        private SENodeList args;
        private bool isStrategy;
        #endregion

        public SEGainLoss(ELNodeInfo info, ScriptType Scripttype, string FunctionName, SENodeList args)
            : base(info, FunctionName, args)
        {
            InitFunction(Scripttype);
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return "TradeBIF::" + FunctionLiteral + "(this)";
        }
    }
}

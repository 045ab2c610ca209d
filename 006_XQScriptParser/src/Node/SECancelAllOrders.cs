/*
 * Represents a script call that cancels all orders. The constructor binds the function name and
 * arguments to the current script's type. Translation emits a TradeBIF call carrying the source
 * line and the optional message, and any use as a back reference is rejected.
 */
using BrideVo.Common;

#pragma warning disable CS1591

namespace XQScriptParser.Node
{
    internal class SECancelAllOrders : SETradeBase
    {
        public SECancelAllOrders(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, (SENodeList)null)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            CheckNameParam(0);
        }

        /// <summary>
        /// Produces TradeBIF::&lt;FunctionLiteral&gt;(this, &lt;line&gt;, "&lt;message&gt;"); when
        /// msgNode is null the message slot is an empty string.
        /// </summary>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Format("TradeBIF::{0}(this, {1}, \"{2}\")", FunctionLiteral, Arguments.LineNumber, msgNode?.GetELCode() ?? string.Empty);
        }

        /// <summary>
        /// Always throws E1024 at nodeBB's position, so this call can never stand as a back
        /// reference.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
        }

        public SECancelAllOrders(SECancelAllOrders node)
            : base(node)
        {

        }

        public override SENode Clone()
        {
            return new SECancelAllOrders(this);
        }
    }
}

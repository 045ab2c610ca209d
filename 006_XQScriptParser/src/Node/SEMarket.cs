/*
 * Parses a market-price or market-size style call that cannot be translated on its own. The
 * constructor only binds the name and arguments through InitFunction. A direct NodeTranslate
 * raises E1040. NodeToBackRef returns the node unchanged, and GetELCode yields the bare function
 * name.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    /// <summary>
    /// BWRef 없는 GetMarketPrice(), GetMarketSize()
    /// BWRef 있는 GetLimitPrice는 해당 함수의 Back Reference로 처리됨.
    /// 외부에서는 다른 함수와 동일하게 GetMarketPrice(0)으로 호출할 수 있다.
    /// </summary>
    internal class SEMarket : SETradeBase
    {
        public SEMarket(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // Translation always fails here with E1040, naming the function.
            throw new ELException("E1040", LineNumber, LinePosition, FunctionLiteral);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // A back reference leaves the node unchanged.
            return this;
        }

        public SEMarket(SEMarket node)
            : base(node)
        {
        }

        public override SENode Clone()
        {
            return new SEMarket(this);
        }

        public override String GetELCode()
        {
            // Only the function name is returned, with no arguments.
            return FunctionLiteral;
        }
    }
}

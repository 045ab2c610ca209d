/*
 * Represents a no-argument trade price function that translates to
 * TradeBIF::FunctionLiteral(this). NodeToBackRef discards the offset it receives and returns the
 * node unchanged, so a bracketed back reference leaves the output the same.
 */
using BrideVo.Script;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEDefaultBuyPrice : SETradeBase
    {
        public SEDefaultBuyPrice(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // DefaultdBuyPrice
            return "TradeBIF::" + FunctionLiteral + "(this)";
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public SEDefaultBuyPrice(SEDefaultBuyPrice node)
            : base(node)
        {
        }
        public override SENode Clone()
        {
            return new SEDefaultBuyPrice(this);
        }
    }
}

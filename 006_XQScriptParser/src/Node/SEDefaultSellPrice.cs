/*
 * Represents a no-argument trade price function that emits TradeBIF::FunctionLiteral(this) when
 * translated. Back references are ignored: NodeToBackRef returns the node without storing the
 * offset, so the call text never carries one.
 */
using BrideVo.Script;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEDefaultSellPrice : SETradeBase
    {
        public SEDefaultSellPrice(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // DefaultdSellPrice
            return "TradeBIF::" + FunctionLiteral + "(this)";
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public SEDefaultSellPrice(SEDefaultSellPrice node)
            : base(node)
        {
        }
        public override SENode Clone()
        {
            return new SEDefaultSellPrice(this);
        }
    }
}

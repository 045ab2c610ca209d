/*
 * Node for a trade function that takes only the context. InitFunction checks the call against the
 * table, translation emits TradeBIF::<name>(this), and NodeToBackRef returns the node unchanged,
 * so no back-reference offset is recorded.
 */
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEFilledAvgPrice : SETradeBase
  {
    public SEFilledAvgPrice(ELParserImp Parser , string strFuncName ,
                          SENodeList args) : base(Parser , null)
    {
      InitFunction( strFuncName, (ScriptType) Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );
    }

    public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
    {
        return "TradeBIF::" + FunctionLiteral + "(this)";
    }

    public override SENode NodeToBackRef( ELParserImp Parser , SENode nodeBB )
    {
      return this;
    }

    public SEFilledAvgPrice( SEFilledAvgPrice node ) : base( node )
    {
    }

    public override SENode Clone()
    {
      return new SEFilledAvgPrice( this );
    }
  }
}

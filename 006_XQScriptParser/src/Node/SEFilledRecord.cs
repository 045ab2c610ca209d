/*
 * Builds the node for a trade record call with an optional index argument and translates it into a
 * TradeBIF call on this, adding the translated index when one was given. The constructor keeps the
 * first argument, the copy constructor shares it, and back references leave the node unchanged.
 */
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEFilledRecord : SETradeBase
  {
    private SENode idxNode;

    public SEFilledRecord(ELParserImp Parser, string strFuncName,
                          SENodeList args) : base(Parser, null)
    {
      InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

      // case : 키워드 사용"
      if (args?.Count > 0)
      {
        // The optional argument is read from the original args, not from the cloned Arguments. It
        // is emitted as the record index.
        idxNode = args[0];
      }
    }

    public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
    {
        if (idxNode != null)
        {
            return "TradeBIF::" + FunctionLiteral + "(this, " + idxNode.NodeTranslate(translator, bBreak, nTab) + ")";
        }

        return "TradeBIF::" + FunctionLiteral + "(this)";
    }

    public override SENode NodeToBackRef( ELParserImp Parser , SENode nodeBB )
    {
      // A back reference offset is not applied here, so the emitted call never carries one.
      return this;
    }

    public SEFilledRecord( SEFilledRecord node ) : base( node )
    {
      // The copy holds the same index node object instead of cloning it.
      idxNode = node.idxNode;
    }

    public override SENode Clone()
    {
      return new SEFilledRecord( this );
    }
  }
}

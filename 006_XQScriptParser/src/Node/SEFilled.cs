/*
 * Node for the Filled trade function. It validates through InitFunction, then rejects any
 * argument, and emits TradeBIF::<name>(this,offset). The offset is the summed back-reference, or 0
 * when none was given. NodeToBackRef accumulates offsets on this node alone, because there are no
 * arguments to pass them to.
 */
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEFilled : SETradeBase
  {
    public SEFilled(ELParserImp Parser , string strFuncName ,
                          SENodeList args) : base(Parser , null)
    {
      InitFunction( strFuncName, (ScriptType) Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );

      // case : 키워드 사용"
      if ( Arguments.Count != 0 )
      {
        // "Filled 함수는 인자가 필요하지 않습니다."
        throw new ELException( "E1036", LineNumber, LinePosition, new object[] { "Filled", 0 } );
      }
    }

    public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
    {
        // Example: offsets 1 and 2 as SENumber are summed to 3, and the call is emitted as
        // TradeBIF::<name>(this,3).
        string value = (BackReference == null) ? "0" :
                            BackReference.NodeTranslate(translator, bBreak, nTab);

        return "TradeBIF::" + FunctionLiteral + "(this," + value + ")";
    }

    public override SENode NodeToBackRef( ELParserImp Parser , SENode nodeBB )
    {
      if ( BackReference == null )
      {
        // 첫 방해시세 값 저장
        BackReference = nodeBB;
      }
      else
      {
        if ( BackReference is SENumber && nodeBB is SENumber )
        {
          var sNum1 = BackReference as SENumber;

          var sNum2 = nodeBB as SENumber;

          BackReference = new SENumber( Parser, ( ( sNum1.Value + sNum2.Value ) ).ToString() );
        }
        else
        {
          BackReference = new SEBinaryExpression( Parser,
                                                  BackReference,
                                                  "+",
                                                  nodeBB );
        }
      }

      return this;
    }


    public SEFilled( SEFilled node ) : base( node )
    {
    }

    public override SENode Clone()
    {
      return new SEFilled( this );
    }
  }
}

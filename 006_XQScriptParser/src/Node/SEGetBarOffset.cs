/*
 * Node for a built-in that takes a date and an optional time. After InitFunction, a number literal
 * as first argument must read as a date, and a number literal as second argument must read as a
 * time. Time text shorter than six characters is padded with a leading zero. Translation picks the
 * plain name for one argument and the name with SupportTime appended otherwise, passing the
 * accumulated back-reference offset, or 0, last. NodeToBackRef works as in the base class.
 */
using BrideVo;
using BrideVo.Common;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEGetBarOffset : SEBuiltinFunctionBase
  {
    public SEGetBarOffset(ELParserImp Parser, string strFuncName,
    SENodeList args) : base(Parser, null)
    {
      InitFunction( strFuncName, (BrideVo.Script.ScriptType) Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );

			// Only number literals are checked here; variables and expressions pass this
			// constructor unchecked.
			if( Arguments[ 0 ] is SENumber && !Arguments[ 0 ].GetELCode( ).IsDate( ) )
      {
        throw new ELException( "E1052", Arguments[ 0 ].LineNumber, Arguments[ 0 ].LinePosition,
                               new object[] { FunctionLiteral, 1, Arguments[ 0 ].TokenText } );
      }
      if ( 1 < Arguments.Count && Arguments[ 1 ] is SENumber )
      {
		        // Example: the five-character token 93000 is tested as 093000, while 153000 is
		        // tested as it is.
		        if( Arguments[1].TokenText.Length<6)
		{
        if ( !( "0" + Arguments[ 1 ].TokenText ).IsTime( ) )
        {
          throw new ELException( "E1052", Arguments[ 1 ].LineNumber, Arguments[ 1 ].LinePosition,
                                 new object[] { FunctionLiteral, 2, Arguments[ 1 ].TokenText } );
        }
        }
        else
        {
        if ( ! Arguments[ 1 ].TokenText.IsTime( ) )
        {
          throw new ELException( "E1052", Arguments[ 1 ].LineNumber, Arguments[ 1 ].LinePosition,
                                 new object[] { FunctionLiteral, 2, Arguments[ 1 ].TokenText } );
        } 
        }
      }
    }

    public SEGetBarOffset(SEGetBarOffset node) : base(node)
    {
    }

    public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
    {
			var args = "0";
			if ( null != BackReference )
			{
				args = BackReference.NodeTranslate( translator, bBreak, nTab );
			}

			// One argument emits BIF::<name>(this, date, offset). Otherwise
			// BIF::<name>SupportTime(this, date, time, offset) is emitted, reading only the first
			// two arguments.
			if ( 1 == Arguments.Count )
			{
				return string.Format( "{0}::{1}(this, {2}, {3})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral,
															Arguments[0].NodeTranslate(translator, bBreak, nTab), args);
			}
			else
			{
				return string.Format( "{0}::{1}{2}(this, {3}, {4}, {5})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, "SupportTime",
															Arguments[0].NodeTranslate(translator, bBreak, nTab),
															Arguments[1].NodeTranslate(translator, bBreak, nTab),
															args);
			}
    }

    /// <summary>
    /// Example: an offset of 1 followed by a variable offset n leaves BackReference as the binary
    /// expression 1 + n, while every argument also receives each offset.
    /// </summary>
    public override SENode NodeToBackRef( ELParserImp Parser , SENode nodeBB )
    {
			for ( int i = 0; i < Arguments.Count; i++ )
			{
				Arguments[i] = Arguments[i].NodeToBackRef( Parser, nodeBB );
			}

			// (자기자신 node에 바로 백방해를 붙이는 과정에서 백방해 값을 전달받아 누적)
			// 자기자신 node에 바로 backReference를 붙이는 이유는,
			// f(SMA(Close,5)) 식에서 최종적으로 SMA()가 this가 되고 그대로 실행식에 반영된다. 즉 배열끼리도 곱하기 되므로
			// f(array)의 방식으로 사용할 수 없으며 f내부에서 처리해서 내보내야함
			// BIF SMA()의 BackReference 값에 리턴된 값(백방해+1)을 집어넣는다.
			if ( this.BackReference == null )		// 첫 방해시세 저장
      {
        this.BackReference = nodeBB;
      }
      else {
				if ( BackReference is SENumber && nodeBB is SENumber )
				{
					SENumber pLeft  = BackReference as SENumber;

					SENumber pRight = nodeBB as SENumber;

					BackReference = new SENumber( Parser, ( pLeft.Value + pRight.Value ).ToString(  ) );
				}
				else
				{
					BackReference = new SEBinaryExpression( Parser, BackReference, "+", nodeBB );
				}
			}

			return this;
		}

    public override SENode Clone()
    {
      return new SEGetBarOffset(this);
    }
  }
}

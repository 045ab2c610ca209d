/*
 * Reads an optional exchange name for an exchange range. With no arguments sExch stays empty.
 * Otherwise the first argument must be a string literal, and its text without the surrounding
 * quote characters is stored; further arguments are not examined. getExchId returns the stored
 * name in upper case.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrideVo.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEExchangeRangeNode : SENode
  {
    private SENodeList m_List;
    public string      sExch = string.Empty;

    public SEExchangeRangeNode( ELParserImp Parser, SENodeList nodelist ) : base( Parser )
    {
      m_List = nodelist;
      var sFunc   = "ExchabgeRange";
      var nLine   = m_List.LineNumber;
      var nLinePos = m_List.LinePosition;

      // 인자가 없으면 전체 거래소가 선택된다.
      if ( m_List.Arguments.Count != 0 )
      {
        if ( !( m_List.Arguments[ 0 ] is SEString ) )
        {
          throw new ELException( "E1037", nLine, nLinePos,
                                 new object[] { sFunc, 1, ELType.String } );
        }

        // Substring(1, Length - 2) drops the first and last characters. Example: the token "ab"
        // with its quotes gives ab.
        sExch = m_List.Arguments[ 0 ].TokenText.Substring( 1, m_List.Arguments[ 0 ].TokenText.Length - 2 ); // 양쪽의 " 를 제거한다.
      }
    }

    
    public string getExchId()
    {
      return sExch.ToUpper();
    }
    public SENodeList getList()
    {
      return m_List;
    }
  } // class
} // namespace

/*
 * Validates a DateRange argument list at parse time and keeps the list, its two bounds and the
 * frequency position. The first two arguments must be number literals whose source text reads as a
 * date, with min strictly below max. A third argument, when present and not named, must be a
 * string literal whose text IsDefined accepts. Named arguments are located first, because they
 * shorten the positional count that decides whether a frequency slot exists.
 */
using BrideVo;
using System;
using System.Diagnostics.CodeAnalysis;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEDateRangeNode : SENode
  {
    /// <summary>
    /// Token text of the two bounds, later compared as integers.
    /// </summary>
    public string m_sMin { get; protected set; }
    public string m_sMax { get; protected set; }

    private SENodeList  m_List;

    /// <summary>
    /// Set to 2 when at least three positional arguments come before any named one, and -1
    /// otherwise. Example: three plain arguments give 2, but if the third is named the positional
    /// count is 2 and the frequency check is skipped.
    /// </summary>
    public int   nFreqIdx { get; protected set; } = -1;

    public SEDateRangeNode( ELParserImp Parser , SENodeList nodelist) : base(Parser)
    {

      m_List = nodelist;

      // This also throws E1061 when a plain argument follows a named one, before any count check.
      var nIdx = GetNamedParamStartIndex( nodelist );

      var nIdx2 = nIdx != -1 ? nIdx : m_List.Count;

      nFreqIdx = nIdx2 >= 3 ? 2 : -1;


      var sFunc    = "DateRange";
      var nLine  = m_List.LineNumber;
      var nLinePos = m_List.LinePosition;

      // Named arguments are included in this count, so at most three arguments are allowed in
      // total.
      if ( m_List.Count < 2 || m_List.Count > 3 )
      {
        throw new ELException( "E1035", nLine, nLinePos,
                               new object[] { sFunc, "2~3" } );
      }

      if ( !( m_List.Arguments[ 0 ] is SENumber ) )
      {
        throw new ELException( "E1037", nLine, nLinePos,
                               new object[] { sFunc, 1, ELType.Integer } );
      }

      if ( !( m_List.Arguments[ 1 ] is SENumber ) )
      {
        throw new ELException( "E1037", nLine, nLinePos,
                               new object[] { sFunc, 2, ELType.Integer } );
      }

      if ( !m_List.Arguments[ 0 ].GetELCode().IsDate() )
      {
        throw new ELException( "E1052", nLine, nLinePos,
                               new object[] { sFunc, 1, m_List.Arguments[ 0 ].GetELCode() } );
      }

      if ( !m_List.Arguments[ 1 ].GetELCode().IsDate() )
      {
        throw new ELException( "E1052", nLine, nLinePos,
                               new object[] { sFunc, 2, m_List.Arguments[ 1 ].GetELCode() } );
      }

      m_sMin = m_List.Arguments[ 0 ].TokenText;
      m_sMax = m_List.Arguments[ 1 ].TokenText;

      // Uses int.Parse on the token text, and rejects equal bounds as well as a min above the max.
      if ( int.Parse( m_sMin ) >= int.Parse( m_sMax ) ) //min,max가 같거나 min이 더 클수는 없다.
        {
        throw new ELException( "E1076", nLine, nLinePos,
          new object[] { sFunc, 2, 1 } );
      }

      if ( -1 != nFreqIdx )
      {
        if ( !( m_List[ nFreqIdx ] is SEString ) )
        {
          throw new ELException( "E1037", m_List[ nFreqIdx ].LineNumber, m_List[ nFreqIdx ].LinePosition,
                                 new object[] { NodeName, nFreqIdx + 1, ELType.String } );
        }

        if ( !m_List[ nFreqIdx ].TokenText.IsDefined() )
        {
          throw new ELException( "E0003", m_List[ nFreqIdx ].LineNumber, m_List[ nFreqIdx ].LinePosition,
                                 new object[] { m_List[ nFreqIdx ].TokenText.Trim( '"' ) } );
        }
      }
    }

    public SENodeList getList()
    {
      return m_List;
    }


    /// <summary>
    /// Returns the index of the first SENamedParam, or -1 when there is none. A plain argument
    /// after a named one throws E1061.
    /// </summary>
    public int GetNamedParamStartIndex( SENodeList args )
    {
      var nNamedParamStartIndex = -1;
      var isStartedNamedParam   = false;

      for ( var i = 0; i < args.Count; i++ )
      {
        if ( args[ i ] is SENamedParam )
        {
          if ( !isStartedNamedParam )
          {
            nNamedParamStartIndex = i;
            isStartedNamedParam   = true;
          }
        }
        else
        {
          if ( isStartedNamedParam )
          {
            throw new ELException( "E1061", LineNumber, LinePosition );
          }
        }
      }

      return nNamedParamStartIndex;
    }
  } // class
}

/*
 * Wraps the single string-typed argument of a File call as a node of type OFile. For a string
 * literal, the path is checked and rewritten at parse time into a directory ending in a backslash
 * followed by the file name. Any failure there, including an invalid character in a path segment,
 * becomes E1057. Other string expressions are kept as they are. Translation doubles every
 * backslash and appends .c_str() only for non-literals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XQScriptParser.Node
{
  internal class SEFile : SENode
  {
    private SENode Arg;

    public SEFile( ELParserImp Parser , SENodeList args ) : base( Parser)
    {
      if ( args.Count != 1 )
      {
        throw new ELException( "E1035", LineNumber, LinePosition, new object[] { "File", 1 } );
      }

      if ( args[ 0 ].Type != ELType.String )
      {
        throw new ELException( "E1037", LineNumber, LinePosition,
                               new object[] { NodeName, 1, ELType.String } );
      }

      if ( args[ 0 ] is SEString ) //file name 의 인자가 string 형태일때만 맞춰준다.
      {
        try
        {
          var sElem     = args[ 0 ] as SEString;
          var sPathPref = Path.GetDirectoryName( sElem.Value );
          // 디렉토리명(Path Name)이 \ (Root Dir UNC 표기일 때), C:\(Root Dir 일 때) 를 확인하고 없으면 \로 끝나게 해줌

          if ( !sPathPref.EndsWith( @"\", StringComparison.OrdinalIgnoreCase ) )
          {
            sPathPref += @"\";
          }

          // sPathPref : Path.PathName + (‘\’)
          var cPath = new List< string >( from p in sElem.GetELCode().Split(
                                                    new[]
                                                    {
                                                      '\\'
                                                    } ) where !p.Equals( Path.GetPathRoot( sPathPref ).Replace( @"\", "" ) ) select p );
          // 역슬래쉬 ( \ ) 로 나눈 후, (ex. C:, Users, Desktop, Test) 가 드라이버명(Path.GetPathRoot(“C:\”)) 과 
          // 다른건 리스트에 넣어준다.
          var InvalidFileNameChars = Path.GetInvalidFileNameChars();

          // Checks every character of every kept segment. The plain Exception sends this case into
          // the catch below, so every path problem reports the same E1057.
          if ( ( from x in cPath from p in x where InvalidFileNameChars.Contains( p ) select p ).Any() )
          {
            throw new Exception();
          }

          // Example: C:\a\b.txt stays C:\a\b.txt, while a bare b.txt has an empty directory part
          // and becomes \b.txt.
          sElem.Value = $@"{sPathPref}{Path.GetFileName( sElem.Value )}";
        }
        catch ( Exception )
        {
          throw new ELException( "E1057", LineNumber, LinePosition, new object[] { NodeName } );
        }
      }

      Type = ELType.OFile;
      Arg  = args[ 0 ];
    }

    public SEFile(SEFile node) : base(node)
    {
      Arg = node.Arg;
    }

    /// <summary>
    /// A literal is emitted as the translator renders it. Any other expression gets .c_str()
    /// appended. In both cases each backslash is doubled in the emitted text.
    /// </summary>
    public override string NodeTranslate( IELTranslator translator, bool bBreak, int nTab )
    {
      if ( Arg is SEString )
      {
        return Arg.NodeTranslate( translator, bBreak, nTab ).Replace( @"\", @"\\" );
      }

      return Arg.NodeTranslate( translator, bBreak, nTab ).Replace( @"\", @"\\" ) + ".c_str()";
    }

    /// <summary>
    /// A File argument takes no back-reference offset, so the node is returned unchanged.
    /// </summary>
    public override SENode NodeToBackRef( ELParserImp Parser, SENode nodeBB )
    {
      return this;
    }

    public override string GetELCode()
    {
      return Arg.GetELCode();
    }

    public override SENode Clone()
    {
      return new SEFile( this );
    }

  } // class
}

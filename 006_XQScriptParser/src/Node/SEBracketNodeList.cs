/*
 * Node list for a bracketed group of arguments, with no behaviour of its own beyond three
 * constructors: an empty list, a list filled from the given nodes in order, or a new ListTemp
 * built over another list's Arguments.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
  internal class SEBracketNodeList : SENodeList 
  {

    public SEBracketNodeList( ELParserImp parser ) : base( parser ){}

    public SEBracketNodeList( ELParserImp parser , params SENode[] nodes ) : base( parser )
    {
      foreach ( var node in nodes )
        Add( node );
    }

    public SEBracketNodeList( SENodeList arg ) : base( arg )
    {
      Arguments = new ListTemp< SENode >( arg.Arguments );
    }

  }
}

/*
 * Parse-tree node with nothing beyond its parser-taking base constructor.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEIntrabarpersist : SENode
    {
        public SEIntrabarpersist(ELParserImp Parser) : base(Parser)
        {}        
    }    
}

/*
 * A statement holding declaration nodes, translated as its children in order; Clone keeps this
 * subclass type.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SEVarStatement : SEStatement
    {
        public SEVarStatement(ELParserImp Parser, params SENode[] nodelist)
            : base(Parser, nodelist)
        {
        }

        public SEVarStatement(SEVarStatement node) : base(node) { }

        public override SENode Clone()
        {
            return new SEVarStatement(this);
        }
    }
}

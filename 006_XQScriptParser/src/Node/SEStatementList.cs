/*
 * A statement list built from a left and a right statement, whose Add flattens nested lists.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SEStatementList:SEStatement
    {
        public SEStatementList(ELParserImp Parser, SEStatement stmtLeft, SEStatement stmtRight)
            :base(Parser, new SENode[2] { stmtLeft, stmtRight })
        {
            
        }

        public SEStatementList(SEStatementList node) : base(node) { }

        public override void Add(SENode node)
        {
            // Recursive: adding list (a, list (b, c)) appends a, b and c as separate elements, so
            // nesting never builds up.
            if (node is SEStatementList)
            {
                foreach (SENode stmtSub in (node as SEStatementList))
                {
                    Add(stmtSub);
                }
            }
            else
            {
                base.Add(node);
            }
            
        }

        /// <summary>
        /// Keeps the subclass type in copies.
        /// </summary>
        public override SENode Clone()
        {
            return new SEStatementList(this);
        }
    }
}

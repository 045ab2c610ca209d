/*
 * Share-data-table write node whose count check, type check and translation all come from
 * SEShareDataTableSet. It adds only a copy constructor and routes NodeToBackRef to
 * NodeToBackRef_SetBackReference.
 */
using Antlr;
using BrideVo.Common;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SESDT_SetString : SEShareDataTableSet
    {
        #region PUBLIC - [CONSTRUCTOR]
        public SESDT_SetString(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {

        }
        public SESDT_SetString(SESDT_SetString node) : base(node)
        {

        }
        #endregion
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    }
}

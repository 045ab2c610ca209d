/*
 * Share-data-table write node that inherits its argument checks and BIF translation from
 * SEShareDataTableSet. It adds only a copy constructor and sends NodeToBackRef to
 * NodeToBackRef_SetBackReference.
 */
using Antlr;
using BrideVo.Common;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SESDT_SetValue : SEShareDataTableSet
    {
        #region PUBLIC - [CONSTRUCTOR]
        public SESDT_SetValue(ELNodeInfo info, ELParserImp parser, 
            VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {

        }
        public SESDT_SetValue(SESDT_SetValue node) : base(node)
        {

        }
        #endregion
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    }
}

/*
 * Node built on SEShareDataTableStatBase, which strips an _L or _G suffix from the function name
 * and handles an optional trailing output key. This class adds a copy constructor and routes
 * NodeToBackRef to NodeToBackRef_SetBackReference.
 */
using Antlr;
using BrideVo.Common;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SESDT_Stat : SEShareDataTableStatBase
    {
        #region PUBLIC - [CONSTRUCTOR]
        public SESDT_Stat(ELNodeInfo info, ELParserImp parser,
            VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {
        }
        public SESDT_Stat(SESDT_Stat node) : base(node)
        {
        }
        #endregion

        #region PUBLIC - [OVERRIDE][CONVERT]
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
        #endregion
    }
}

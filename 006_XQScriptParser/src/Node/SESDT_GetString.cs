/*
 * Builds the shared-data-table string read node. Its count and type checks, the named default and
 * the translation all come from SEShareDataTableGet. This class only routes back-reference
 * wrapping through the shared base helper.
 */
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using System.Runtime.CompilerServices;

using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SESDT_GetString : SEShareDataTableGet
    {

        public SESDT_GetString(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope)
            : base(info, parser, varMap, functionName, args, scope)
        {
        }
        public SESDT_GetString(SESDT_GetString node)
            : base(node)
        {
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    };
}

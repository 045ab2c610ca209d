/*
 * Builds the shared-data-table node that checks whether a key exists. Construction and translation
 * are inherited from SEShareDataTableQuery. This class adds only back-reference wrapping through
 * the shared base helper.
 */
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using System.Runtime.CompilerServices;

using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SESDT_HasKey : SEShareDataTableQuery
    {
        public SESDT_HasKey(ELNodeInfo info, ELParserImp parser, VarMap varMap,  string functionName, SENodeList args, ShareDataTableScope scope)
        : base(info, parser, varMap, functionName, args, scope)
        {
        }
        public SESDT_HasKey(SESDT_HasKey node)
            : base(node)
        {
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    };
}

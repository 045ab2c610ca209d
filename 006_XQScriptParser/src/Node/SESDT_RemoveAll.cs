/*
 * Builds the shared-data-table node that clears a table. Its argument checks come from
 * SEShareDataTableManageBase, which requires exactly the built-in table's count. It replaces that
 * base's translation so the call drops the key. The call carries only the scope as an integer and
 * the table number, read from the arguments for the global scope and from DefaultTableNumber
 * otherwise.
 */
using System;
using Antlr;
using BrideVo.Script;
using System.Runtime.CompilerServices;

using BrideVo.Common;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    class SESDT_RemoveAll : SEShareDataTableManageBase
    {
        public SESDT_RemoveAll(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope)
            : base(info, parser, varMap, functionName, args, scope)
        {
        }
        public SESDT_RemoveAll(SESDT_RemoveAll node)
            : base(node)
        {
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if( Scope == ShareDataTableScope.GlobalTable )
            {
                return String.Format("BIF::{0}(this, {1}, {2})", this.NodeName, (Int32)Scope, Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab) );
            }
      
            return String.Format("BIF::{0}(this, {1}, {2})", this.NodeName, (Int32)Scope, DefaultTableNumber );
        }
    };
}

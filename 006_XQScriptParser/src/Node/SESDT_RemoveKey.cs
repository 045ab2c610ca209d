/*
 * Builds the shared-data-table node that removes one key, using the argument checks of
 * SEShareDataTableManageBase. Its translation has the same shape as that base's: the scope as an
 * integer, then the table number, then the key argument. The table number comes from the arguments
 * for the global scope and from DefaultTableNumber otherwise.
 */
using System;
using Antlr;
using BrideVo.Script;
using System.Runtime.CompilerServices;

using BrideVo.Common;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    class SESDT_RemoveKey : SEShareDataTableManageBase
    {
        public SESDT_RemoveKey(ELNodeInfo info, ELParserImp parser, VarMap varMap,  string functionName, SENodeList args, ShareDataTableScope scope)
        : base(info, parser, varMap, functionName, args, scope)
        {
        }
        public SESDT_RemoveKey(SESDT_RemoveKey node)
            : base(node)
        {
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (Scope == ShareDataTableScope.GlobalTable)
            {
                return String.Format("BIF::{0}(this, {1}, {2}, {3})", this.NodeName, (Int32)Scope, Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab), Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab));
            }

            // For example, a non-global scope gives BIF::<NodeName>(this, <scope>,
            // <DefaultTableNumber>, <key>).
            return String.Format("BIF::{0}(this, {1}, {2}, {3})", this.NodeName, (Int32)Scope, DefaultTableNumber, Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab));
        }
    };
}

/*
 * Share-data-table write node that keeps SEShareDataTableSet's constructor-time validation. It
 * overrides translation to pass one more value, the argument at OldValueIdx, after the new value.
 * The copy constructor accepts an SESDT_SetValueIf, and NodeToBackRef delegates to
 * NodeToBackRef_SetBackReference.
 */
using Antlr;
using BrideVo.Common;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SESDT_SetStringIf : SEShareDataTableSet
    {
        #region PUBLIC - [CONSTRUCTOR]
        public SESDT_SetStringIf(ELNodeInfo info, ELParserImp parser,
            VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {

        }
        public SESDT_SetStringIf(SESDT_SetValueIf node) : base(node)
        {

        }
        #endregion
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }

        /// <summary>
        /// 공유데이터테이블 : 기록 
        /// </summary>
        /// <param name="translator"></param>
        /// <param name="bBreak"></param>
        /// <param name="nTab"></param>
        /// <returns></returns>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // In SCRIPT scope, table number, key, column, new and old values come from arguments 0
            // to 4. Any other scope has no table-number argument, so the rest shift to 0 to 3 and
            // the literal DefaultTableNumber 1 fills the table slot. The result is BIF::name(this,
            // scope, 1, key, column, new, old). The base accepts exactly the registered count, so
            // that count must reach OldValueIdx + 1 for the last index to exist.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2}, {3}, {4}, {5}, {6})",
                    NodeName,
                    (int)Scope,
                    Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[NewValueIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[OldValueIdx].NodeTranslate(translator, bBreak, nTab)) :
                 string.Format("BIF::{0}(this, {1}, {2}, {3}, {4}, {5}, {6})",
                     NodeName,
                     (int)Scope,
                     DefaultTableNumber,
                     Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab),
                     Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                     Arguments[NewValueIdx].NodeTranslate(translator, bBreak, nTab),
                     Arguments[OldValueIdx].NodeTranslate(translator, bBreak, nTab));
        }
    }
}

/*
 * Share-data-table write node that keeps the validation run by SEShareDataTableSet's constructor.
 * It overrides translation so the argument at OldValueIdx follows the new value in the emitted
 * call. NodeToBackRef delegates to NodeToBackRef_SetBackReference.
 */
using Antlr;
using BrideVo.Common;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SESDT_SetValueIf : SEShareDataTableSet
    {
        #region PUBLIC - [CONSTRUCTOR]
        public SESDT_SetValueIf(ELNodeInfo info, ELParserImp parser,
            VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {

        }
        public SESDT_SetValueIf(SESDT_SetValueIf node) : base(node)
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
            // Both branches emit seven arguments. In SCRIPT scope the table number is argument 0
            // and key, column, new and old follow at 1 to 4. In other scopes TableNumberIdx is -1,
            // so those four sit at 0 to 3 and DefaultTableNumber (1) takes the table slot.
            // Example: BIF::name(this, scope, 1, key, column, new, old).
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

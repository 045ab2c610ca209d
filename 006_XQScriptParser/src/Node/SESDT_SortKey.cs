/*
 * Sort node variant that emits no column argument. It redefines SortedKeyIdx one position earlier
 * than the base and translates to table number, an order flag and the argument at that index.
 * Validation, including the optional order named parameter, still runs in
 * SEShareDataTableSortBase's constructor.
 */
using Antlr;
using BrideVo.Common;
using System;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SESDT_SortKey : SEShareDataTableSortBase
    {
        #region PROTECTED - MEMBER
        /// <summary>
        /// 정렬 타입 Index
        /// </summary>
        protected int SortedKeyIdx
        {
            get
            {
                // This is 1 in SCRIPT scope, right after the table number, and 0 otherwise.
                // Members of the base class still use their own 2 + TableNumberIdx.
                return 1 + TableNumberIdx;
            }
        }
        #endregion
        #region PUBLIC - [CONSTRUCTOR]
        public SESDT_SortKey(ELNodeInfo info, ELParserImp parser,
            VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {

        }
        public SESDT_SortKey(SESDT_SortKey node) : base(node)
        {

        }
        #endregion
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string orderV = GetOrderValue(translator, bBreak, nTab);
            // The order flag is emitted as (value < 0), so the default "-1" yields true. Outside
            // SCRIPT scope the table argument is the literal 0, not DefaultTableNumber.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2}, ({3} < 0), {4})",
                    NodeName,
                    (int)Scope,
                    Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab),
                    orderV,
                    Arguments[SortedKeyIdx].NodeTranslate(translator, bBreak, nTab)) :
                 string.Format("BIF::{0}(this, {1}, {2}, ({3} < 0), {4})",
                    NodeName,
                    (int)Scope,
                    0,
                    orderV,
                    Arguments[SortedKeyIdx].NodeTranslate(translator, bBreak, nTab));
        }
    }
}

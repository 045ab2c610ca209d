/*
 * Write node for share-data-table calls whose arguments are table number (SCRIPT scope only), key,
 * column and new value; OldValueIdx names one further position for subclasses. The constructor
 * validates at once: it enforces an exact argument count from the registry, checks the type of
 * each position, and range-checks a literal table number against 1 to 100. No named parameters are
 * scanned. NodeTranslate emits the values after the function name and scope.
 */
using Antlr;
using BrideVo.Common;
using System;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    /// <summary>
    /// 공유데이터테이블 : Share Data Table 
    /// </summary>
    internal class SEShareDataTableSet : SEShareDataTable
    {
        #region PROTECTED - MEMBER
        /// <summary>
        /// 기록할 열 Index
        /// </summary>
        protected int TableColumnIdx
        {
            get
            {
                // The column comes after table number and key: 2 in SCRIPT scope, 1 otherwise.
                return 2 + TableNumberIdx;
            }
        }
        /// <summary>
        /// 기록할 신규 데이터 Index
        /// </summary>
        protected int NewValueIdx
        {
            get
            {
                return 3 + TableNumberIdx;
            }
        }
        /// <summary>
        /// 기록할 구데이터 Index
        /// </summary>
        protected int OldValueIdx
        {
            get
            {
                // Not read by this class's translation. It is 4 in SCRIPT scope and 3 otherwise.
                return 4 + TableNumberIdx;
            }
        }
        #endregion
        #region PUBLIC - [CONSTRUCTOR]
        public SEShareDataTableSet(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {
            initSDT();
        }
        #endregion

        #region PROTECTED - [METHOD]
        /// <summary>
        /// 인터페이스 초기화 메서드 : 초기화 순서 중요
        /// </summary>
        protected override void initSDT()
        {
            // Named parameters are not scanned, so the list must hold exactly the positional
            // arguments before types are checked.
            CheckArgumentsCount();
            CheckArgumentsType();
            initializeFields();
        }
        protected override void CheckArgumentsCount()
        {
            // The registered count is both minimum and maximum. With a registered count of 5, only
            // calls with 5 arguments pass, and anything else raises E1035.
            int nMaxArgCount = BIFNameParser.Global.GetArgCount(FunctionName); // 최대 인자 수

            //최대 파라미터 개수
            if (Arguments.Count != nMaxArgCount)
            {
                throw new ELException("E1035", NodeInfo, FunctionName, nMaxArgCount);
            }
        }

        protected override void CheckArgumentsType()
        {
            // 인자 타입 검사
            for (int i = 0; i < MaxNonNamedParamCount; i++)
            {
                // MaxNonNamedParamCount comes from the same registry count that
                // CheckArgumentsCount enforced, so every argument is type-checked. A null slot
                // gives E1037 with ELType.NONE.
                if (Arguments[i] == null)
                {
                    throw new ELException("E1037", NodeInfo, FunctionName, i + 1, ELType.NONE);
                }
                else
                {
                    if (!BIFNameParser.Global.IsArgTypeCorrect(FunctionName, i, Arguments))
                    {
                        throw new ELException("E1037", NodeInfo, FunctionName, i + 1, BIFNameParser.Global.GetSupportArgType(FunctionName, i));
                    }
                }
            }
        }

        protected override void initializeFields()
        {
            initializeTableIndex();
        }
        #endregion
        #region PUBLIC - [CONSTRUCTOR]
        public SEShareDataTableSet(SEShareDataTableSet node) : base(node)
        {
            // Copies scope, parser and a new argument list without running validation again.
            this.Scope = node.Scope;
            this.Parser = node.Parser;
            this.Arguments = new SENodeList(node.Arguments); ;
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
            // SCRIPT scope emits BIF::name(this, scope, table, key, column, new) from arguments 0
            // to 3. Otherwise key, column and new come from 0 to 2, and the table is the literal
            // 1.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2}, {3}, {4}, {5})", 
                    NodeName,
                    (int)Scope,
                    Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[NewValueIdx].NodeTranslate(translator, bBreak, nTab)) :
                 string.Format("BIF::{0}(this, {1}, {2}, {3}, {4}, {5})", 
                    NodeName, 
                    (int)Scope, 
                    DefaultTableNumber, 
                    Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab), 
                    Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab), 
                    Arguments[NewValueIdx].NodeTranslate(translator, bBreak, nTab));
        }
        #endregion


    }
}

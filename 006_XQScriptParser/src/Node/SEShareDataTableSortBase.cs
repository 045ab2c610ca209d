/*
 * Sort node base for share-data-tables. Its arguments are table number (SCRIPT scope only), a
 * column, a sort key and an optional trailing named parameter, order. The constructor allows one
 * argument beyond the registered count, type-checks the positional arguments, then unwraps order
 * and range-checks a literal table number. GetOrderValue turns order into code text, defaulting to
 * -1, and NodeTranslate emits it as a boolean flag between the column and the sort key.
 */
using Antlr;
using BrideVo.Common;
using System;
using System.Linq;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    /// <summary>
    /// 공유데이터테이블 : Share Data Table 
    /// </summary>
    internal class SEShareDataTableSortBase : SEShareDataTable
    {
        #region PROTECTED - [MEMBER]

        /// <summary>
        /// 비교 열 Index
        /// </summary>
        protected new int TableKeyIdx
        {
            get
            {
                // There is no key argument here. Because this is declared with new, only code
                // using this class's static type sees -1, while SEShareDataTable members keep 1 +
                // TableNumberIdx.
                return -1;
            }
        }

        /// <summary>
        /// 비교 열 Index
        /// </summary>
        protected int TableColumnIdx
        {
            get
            {
                // Returns 1 in SCRIPT scope and 0 otherwise, and SortedKeyIdx follows at 2 or 1.
                return 1 + TableNumberIdx;
            }
        }

        /// <summary>
        /// 정렬 타입 Index
        /// </summary>
        protected int SortedKeyIdx
        {
            get
            {
                return 2 + TableNumberIdx;
            }
        }
        #endregion
        #region PUBLIC - [CONSTRUCTOR]
        public SEShareDataTableSortBase(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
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
            CheckArgumentsCount();
            // Types are checked before the named parameter is unwrapped. The loop stops at
            // MaxNonNamedParamCount, so the optional order slot is not reached there.
            CheckArgumentsType();

            // Named Parameter 검사
            CalcNameParamIdx();

            initializeFields();
        }
        protected override void CheckArgumentsCount()
        {
            // One argument beyond the registered count is allowed for order. With a registered
            // count of 3, calls with 3 or 4 arguments pass, and E1035 reports "3 ~ 4".
            int nMaxArgCount = BIFNameParser.Global.GetArgCount(FunctionName) + 1; // 최대 인자 수
            int nMinArgCount = BIFNameParser.Global.GetArgCount(FunctionName);
            if (Arguments.Count > nMaxArgCount || Arguments.Count < nMinArgCount)
            {
                //파라미터 개수 
                throw new ELException("E1035", NodeInfo, FunctionName, string.Format("{0} ~ {1}", nMinArgCount, nMaxArgCount));
            }
        }

        protected override void CheckArgumentsType()
        {
            // 인자 타입 검사
            for (int i = 0; i < MaxNonNamedParamCount; i++)
            {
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

        protected override void CalcNameParamIdx()
        {

            /**
                * @ORDER (NAMED)
                */
            // NamedParameterStartIdx
            int nNIdx = GetNamedParamStartIndex(Arguments, FunctionName, MaxNonNamedParamCount); // 인자 개수 4개 이상이어야 존재함.
            // An index of -1 means no named parameters. Only order is accepted, matched
            // case-insensitively. Its position goes into NamedParameter.OrderIdx and the slot is
            // replaced by its value; any other name raises E1059.
            if (nNIdx != -1)
            {
                for (int i = nNIdx; i < Arguments.Count; ++i)
                {
                    SENamedParam pParam = Arguments[i] as SENamedParam;
                    if (pParam.Name.ToLower() == "order")
                    {
                        NamedParameter.OrderIdx = i;
                    }
                    else
                    {
                        throw new ELException("E1059", pParam.NodeInfo, FunctionName, i + 1, pParam.Name);
                    }
                    Arguments[i] = pParam.Value;
                }
            }
        }

        protected string GetOrderValue(IELTranslator translator, bool bBreak, int nTab)
        {
            if (NamedParameter.OrderIdx != -1)
            {
                // An order value must have type INT; otherwise E1037 names its 1-based position.
                if (Arguments[NamedParameter.OrderIdx].Type != ELType.INT)
                {
                    throw new ELException("E1037", NodeInfo, FunctionName, NamedParameter.OrderIdx + 1, ELType.INT);
                }
                else
                {
                    return Arguments[NamedParameter.OrderIdx].NodeTranslate(translator, bBreak, nTab);
                }
            }
            // Without order, the text "-1" is returned, which makes the emitted (-1 < 0) true.
            return "-1";
        }
        #endregion
        #region PUBLIC - [CONSTRUCTOR]
        public SEShareDataTableSortBase(SEShareDataTableSortBase node) : base(node)
        {
            // Copies scope, parser and a new argument list without repeating validation.
            this.Scope = node.Scope;
            this.Parser = node.Parser;
            this.Arguments = new SENodeList(node.Arguments); ;
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string orderV = GetOrderValue(translator, bBreak, nTab);
            // Emits BIF::name(this, scope, table, column, (order < 0), sortKey). With order = 1
            // the flag is (1 < 0), which is false. Outside SCRIPT scope the table is the literal
            // 1.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2}, {3}, ({4} < 0), {5})",
                    NodeName,
                    (int)Scope,
                    Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                    orderV,
                    Arguments[SortedKeyIdx].NodeTranslate(translator, bBreak, nTab)) :
                 string.Format("BIF::{0}(this, {1}, {2}, {3}, ({4} < 0), {5})",
                     NodeName,
                     (int)Scope,
                     DefaultTableNumber,
                     Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                     orderV,
                     Arguments[SortedKeyIdx].NodeTranslate(translator, bBreak, nTab));
        }
        #endregion


    }
}

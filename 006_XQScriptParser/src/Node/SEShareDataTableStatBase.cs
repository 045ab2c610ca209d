/*
 * Share-data-table node whose call takes a table number (SCRIPT scope only), a column and, for
 * some functions, a trailing output-key variable. The constructor first derives NodeName by
 * dropping an _L or _G suffix from the function name. It then checks the count against a registry
 * maximum and an optional minimum, type-checks every argument, scans named parameters and
 * range-checks a literal table number. The two counts saved during validation later decide whether
 * the last argument is an output key. NodeTranslate appends that key only when it is a variable
 * reference.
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
    internal class SEShareDataTableStatBase : SEShareDataTable
    {
        #region PROTECTED - [MEMBER]

        /// <summary>
        /// 비교 열 Index
        /// </summary>
        protected new int TableKeyIdx
        {
            get
            {
                // There is no key argument here. Because this is declared with new,
                // SEShareDataTable members still see 1 + TableNumberIdx.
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
                return 1 + TableNumberIdx;
            }
        }

        /// <summary>
        /// 최대 파라미터 개수
        /// </summary>
        private int m_MaxCount { get; set; }
        /// <summary>
        /// 최소 파라미터 개수
        /// </summary>
        private int m_MinCount { get; set; }

        /// <summary>
        /// 출력키 생략 여부 
        /// </summary>
        private bool HasOutputKey
        {
            get
            {
                // True only when the call uses the maximum count and that count differs from the
                // minimum. When no minimum was registered, CheckArgumentsCount sets it equal to
                // the maximum, so this stays false.
                return (Arguments.Count == m_MaxCount) && !(m_MaxCount == m_MinCount);
            }
        }

        /// <summary>
        /// 출력키 Index
        /// </summary>
        private int OutputKeyIdx
        {
            get
            {
                // With a maximum of 4 and a minimum of 3, four arguments put the output key at
                // index 3, while three arguments give -1.
                if(HasOutputKey){
                    return m_MaxCount - 1;
                }
                else
                {
                    return -1;
                }               
            }
        }

        /// <summary>
        /// 노드 명(정규함수명)
        /// </summary>
        protected string NodeName { get; set; }
        #endregion
        #region PUBLIC - [CONSTRUCTOR]
        public SEShareDataTableStatBase(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {
            // Runs after the base constructor has set FunctionName. For example, "Sum_L" becomes
            // "Sum", and a null name stays null.
            if (this.FunctionName != null && (this.FunctionName.EndsWith("_L") || this.FunctionName.EndsWith("_G")))
            {
                this.NodeName = this.FunctionName.Substring(0, this.FunctionName.Length - 2);
            }
            else
            {
                this.NodeName = this.FunctionName;
            }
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
            CheckArgumentsType();

            // Named Parameter 검사
            CalcNameParamIdx();

            initializeFields();
        }
        protected override void CheckArgumentsCount()
        {
            m_MaxCount = BIFNameParser.Global.GetArgCount(FunctionName); 
            // A result of -1 is treated as no lower bound and leads to an exact count check.
            // Otherwise the count must lie between the two bounds inclusive, and E1035 reports the
            // range.
            m_MinCount = BIFNameParser.Global.GetArgCountBiggerThan(FunctionName);

            if(m_MinCount != -1)
            {
                if (Arguments.Count > m_MaxCount || Arguments.Count < m_MinCount)
                {
                    //파라미터 개수 
                    throw new ELException("E1035", NodeInfo, FunctionName, string.Format("{0} ~ {1}", m_MinCount, m_MaxCount));
                }
            }
            else
            {
                // Storing the maximum as the minimum keeps HasOutputKey false for exact-count
                // functions.
                m_MinCount = m_MaxCount;
                if (Arguments.Count != m_MaxCount)
                {
                    //파라미터 개수 
                    throw new ELException("E1035", NodeInfo, FunctionName, m_MaxCount);
                }
            }            
        }

        protected override void CheckArgumentsType()
        {
            // 인자 타입 검사
            for (int i = 0; i < Arguments.Count ; i++)
            {
                // Unlike the other bases, this loop covers every argument, including an output
                // key.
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
        public SEShareDataTableStatBase(SEShareDataTableStatBase node) : base(node)
        {
            this.Scope = node.Scope;
            this.Parser = node.Parser;
            this.Arguments = new SENodeList(node.Arguments); ;
            // NodeName and both counts are copied because HasOutputKey and OutputKeyIdx read them,
            // and initSDT is not run again.
            this.NodeName = node.NodeName;
            this.m_MaxCount = node.m_MaxCount;
            this.m_MinCount = node.m_MinCount;
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string outputKeyV = string.Empty;
            // The suffix is ", " plus the cppName text of the referenced variable. An output key
            // that is not a variable reference leaves the suffix empty.
            if(HasOutputKey && Arguments[OutputKeyIdx] is SEVarRefNode)
            {
                outputKeyV = ", " + UtilityTranslate.cppName((Arguments[OutputKeyIdx] as SEVarRefNode).GetVar);
            }

            // Emits BIF::name(this, scope, table, column) followed by the suffix, using the
            // stripped NodeName and the literal 1 as the table outside SCRIPT scope.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2}, {3}{4})",
                    NodeName,
                    (int)Scope,
                    Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab),
                    Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                    outputKeyV
                    ) :
                 string.Format("BIF::{0}(this, {1}, {2}, {3}{4})",
                     NodeName,
                     (int)Scope,
                     DefaultTableNumber,
                     Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                     outputKeyV
                     );
        }
        #endregion


    }
}

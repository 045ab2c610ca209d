/*
 * Base and query nodes for share-data-table built-in calls. SEShareDataTable stores the parser,
 * function name, arguments and scope, and reads the maximum argument count and return type from
 * BIFNameParser.Global. Its index properties are offsets from TableNumberIdx, so only SCRIPT scope
 * takes a table-number argument and other scopes emit DefaultTableNumber. initSDT is a fixed
 * sequence of count check, named-parameter scan, type check and field setup, and derived
 * constructors call it once the base constructor has filled the shared fields.
 * SEShareDataTableQuery uses that sequence for a table-number-plus-key lookup.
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
    internal class SEShareDataTableQuery : SEShareDataTable
    {
        #region PUBLIC - [CONSTRUCTOR]
        /// <summary>
        /// Validation runs immediately, after the base constructor has set the Arguments and
        /// MaxNonNamedParamCount that the checks read.
        /// </summary>
        public SEShareDataTableQuery(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info, parser, varMap, functionName, args, scope)
        {
            initSDT();
        }
        /// <summary>
        /// 공유데이터테이블 : 단건 조회 
        /// </summary>
        /// <param name="translator"></param>
        /// <param name="bBreak"></param>
        /// <param name="nTab"></param>
        /// <returns></returns>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // SCRIPT scope emits BIF::name(this, scope, table, key) from arguments 0 and 1. Other
            // scopes have only the key at 0 and emit the literal 1 as the table number.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2}, {3})", NodeName, (int)Scope, Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab), Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab)) : string.Format("BIF::{0}(this, {1}, {2}, {3})", NodeName, (int)Scope, DefaultTableNumber, Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab));
        }
        #endregion

        #region PROTECTED - [METHOD]
        /// <summary>
        /// 인터페이스 초기화 메서드 : 초기화 순서 중요
        /// </summary>
        protected override void initSDT()
        {
            // The count is checked before any later step reads Arguments by position.
            CheckArgumentsCount();
            CalcNameParamIdx();
            CheckArgumentsType();
            initializeFields();
        }
        protected override void CheckArgumentsCount()
        {
            // 인자 개수 검사
            int nArgCount = 2 + TableNumberIdx;
            // SCRIPT scope requires exactly 2 arguments (table number and key), and other scopes
            // require exactly 1 (key). Any other count raises E1035.
            if (Arguments.Count != nArgCount)
            {
                throw new ELException("E1035", NodeInfo, FunctionName, nArgCount);
            }
        }

        protected override void CheckArgumentsType()
        {
            // 인자 타입 검사
            for (int i = 0; i < MaxNonNamedParamCount; i++)
            {
                // Positions 0 to MaxNonNamedParamCount - 1 are checked. A null slot is reported as
                // E1037 with ELType.NONE; otherwise the registry decides whether the type fits.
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
        public SEShareDataTableQuery(SEShareDataTableQuery node) : base(node)
        {
            // The copy gets the source's scope, parser and a new SENodeList built from its
            // arguments, and initSDT is not run again.
            this.Scope = node.Scope;
            this.Parser = node.Parser;
            this.Arguments = new SENodeList(node.Arguments); ;
        }

        #endregion
    }
    /// <summary>
    /// 공유데이터테이블 : Share Data Table 부모 클래스
    /// </summary>
    public class SEShareDataTable : SENode
    {
        #region PROTECTED - [HEAD] 
        /// <summary>
        /// Set in the constructor from the registered argument count. It bounds the type-check
        /// loops and the named-parameter scan.
        /// </summary>
        protected int MaxNonNamedParamCount = 0;
        #endregion
        #region PROTECTED - [FIELD] 
        /// <summary>
        /// Table number emitted in place of an argument when the scope is not SCRIPT.
        /// </summary>
        protected readonly int DefaultTableNumber = 1;
        #endregion
        #region PROTECTED - [STRUCT]  
        protected struct NamedParameterInfo
        {
            public int DefaultIdx { get; set; }
            public int HeaderIdx { get; set; }
            public int OrderIdx { get; set; }
        }
        /// <summary>
        /// A value of -1 marks a named parameter as not supplied. SEShareDataTableSortBase stores
        /// the position of order in OrderIdx.
        /// </summary>
        protected NamedParameterInfo NamedParameter = new NamedParameterInfo()
        {
            DefaultIdx = -1,
            HeaderIdx = -1,
            OrderIdx = -1
        };
        #endregion
        #region PUBLIC - [ENUM - SCOPE] 
        public ShareDataTableScope Scope { get; set; }
        #endregion
        #region PROTECTED - [MEMBER]  
        
        protected int TableNumberIdx
        {
            get
            {
                // Returns 0 in SCRIPT scope and -1 otherwise. Every other index is an offset from
                // it, so omitting the table number shifts every argument left by one. For example,
                // TableKeyIdx is 1 in SCRIPT scope and 0 elsewhere.
                return Scope == ShareDataTableScope.SCRIPT ? 0 : -1;
            }
        }
        protected int TableKeyIdx
        {
            get
            {
                return 1 + TableNumberIdx;
            }
        }
        protected ELParserImp Parser { get; set; }
        protected SENodeList Arguments { get; set; }
        protected string FunctionName { get; set; }

        #endregion

        #region PUBLIC - [CONSTRUCTOR] 
        public SEShareDataTable(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope) : base(info)
        {
            this.Parser = parser;
            this.FunctionName = functionName;
            // A null list becomes empty, so the count checks report E1035 instead of failing on
            // null.
            this.Arguments = args ?? new SENodeList(info);
            this.Scope = scope;
            
            this.MaxNonNamedParamCount = BIFNameParser.Global.GetArgCount(FunctionName); // 최대 인자 수
            this.Type = BIFNameParser.Global.GetRetType(functionName);

        }

        public SEShareDataTable(SEShareDataTable node) : base(node)
        {
            this.Scope = node.Scope;
            this.Parser = node.Parser;
            this.Arguments = new SENodeList(node.Arguments); ;
        }
        #endregion

        #region PUBLIC - [TRANSLATE] 
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // Emits BIF::name(this, scope, table), with the literal 1 as the table outside SCRIPT
            // scope.
            return Scope == ShareDataTableScope.SCRIPT ? string.Format("BIF::{0}(this, {1}, {2})", 
                NodeName, 
                (int)Scope, 
                Arguments[TableNumberIdx]) :
                string.Format("BIF::{0}(this, {1}, {2})", 
                NodeName, (int)Scope, DefaultTableNumber);
        }
        #endregion

        #region VIRTUAL PROTECTED - [METHOD]
        /// <summary>
        /// 인터페이스 초기화 메서드 : 초기화 순서 중요
        /// </summary>
        protected virtual void initSDT()
        {
            // 파라미터 개수 검사
            CheckArgumentsCount();

            // Named Parameter 검사
            CalcNameParamIdx();

            // 인자 타입 검사
            CheckArgumentsType();

            // 필드 초기화
            initializeFields();
        }

        protected virtual void CheckArgumentsCount()
        {
            // The count, type and field steps throw unless overridden, so a subclass that calls
            // initSDT must supply all three.
            throw new Exception("Derived class should implement.");
        }

        protected virtual void CheckArgumentsType()
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// 인터페이스 초기화 메서드에서 인터페이스별 필드 초기화
        /// </summary>
        protected virtual void initializeFields()
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Named Parameter 검사
        /// </summary>
        protected virtual void CalcNameParamIdx()
        {
            GetNamedParamStartIndex(Arguments, FunctionName, MaxNonNamedParamCount);
        }

        protected void initializeTableIndex()
        {
            // Only SCRIPT scope has a table-number argument, and only a numeric literal is
            // range-checked. Values outside 1 to 100 inclusive, such as 0 or 101, raise E1074.
            // Variables and other expressions pass unchecked here.
            if (TableNumberIdx >= 0)
            {
                if (Arguments[TableNumberIdx] is SENumber)
                {
                    int nTableNumber = int.Parse(Arguments[TableNumberIdx].GetELCode());
                    if (nTableNumber < 1 || nTableNumber > 100)
                    {
                        throw new ELException("E1074", NodeInfo, FunctionName, TableNumberIdx + 1, 1, 100);
                    }
                }
            }
        }
        #endregion
    }
}

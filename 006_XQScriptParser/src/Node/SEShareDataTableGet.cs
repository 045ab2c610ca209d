/*
 * Base for shared-data-table reads that take a key, a column and an optional named default.
 * initSDT first runs the count check, which allows the built-in table's count or one more. It then
 * type-checks the positional arguments, resolves the named default and sets the table indexes.
 * Translation checks the default's type against the function's return type. It then emits a
 * seven-part BIF call with the scope, table number, key, column, a default flag and the default
 * value.
 */
using System;
using System.Linq;
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using System.Runtime.CompilerServices;

using BrideVo.Common;

namespace XQScriptParser.Node 
{
    class SEShareDataTableGet : SEShareDataTable
    {
        /// <summary>
        /// These indexes are offsets from TableNumberIdx. For example, a table number at index 0
        /// puts the column at 2 and the target value at 3.
        /// </summary>
        protected int TableColumnIdx 
        {
            get 
            {
                return 2 + TableNumberIdx;
            }
        }
        protected int TargetValueIdx 
        {
            get 
            {
                return 3 + TableNumberIdx;
            }
        }
         #region Constructors

        public SEShareDataTableGet(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args,  ShareDataTableScope scope)
        : base(info, parser, varMap, functionName, args, scope)
        {
            initSDT();
        }

        protected override void initSDT()
        {
            CheckArgumentsCount();
            CheckArgumentsType();
            CalcNameParamIdx();
            initializeFields();
        }

        protected override void CheckArgumentsCount()
        {
            var minCount = BIFNameParser.Global.GetArgCount(FunctionName);
            // One extra slot is allowed for the named default, so a count of 3 accepts 3 or 4
            // arguments.
            var maxCount = minCount + 1;
            if (Arguments.Count > maxCount || Arguments.Count < minCount)
            {
                throw new ELException("E1035", NodeInfo, FunctionName, string.Format("{0} ~ {1}", minCount, maxCount));
            }
        }

        protected override void CheckArgumentsType()
        {
            // Only positional arguments are checked here. The default's type is checked later,
            // during translation.
            for (int i = 0; i < MaxNonNamedParamCount; i++)
            {
                if (Arguments[i] == null)
                {
                    throw new ELException("E1037", NodeInfo, FunctionName, i + 1, ELType.None);
                }

                if (!BIFNameParser.Global.IsArgTypeCorrect(FunctionName, i, Arguments))
                {
                    throw new ELException("E1037", NodeInfo, FunctionName, i + 1, BIFNameParser.Global.GetSupportArgType(FunctionName, i));
                }
            }
        }

        protected override void initializeFields()
        {
            initializeTableIndex();
        }

        ///<summary>
        ///复制Node节点。主要是于传入不同的Arguments
        ///</summary>
        public SEShareDataTableGet(SEShareDataTableGet node)
            : base(node)
        {
            Scope = node.Scope;
            Parser = node.Parser;
            Arguments = new SENodeList(node.Arguments);
        }
        #endregion
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            bool useDefault = (NamedParameter.DefaultIdx != -1);
            string defaultValue = GetDefaultValue(translator, bBreak, nTab, useDefault);

            return BuildBifCall(translator, bBreak, nTab, useDefault, defaultValue);
        }

        private string GetDefaultValue(IELTranslator translator, bool bBreak, int nTab, bool useDefault)
        {
            if (useDefault)
            {
                CheckDefaultValueType();
                return Arguments[NamedParameter.DefaultIdx].NodeTranslate(translator, bBreak, nTab);
            }
            // With no default, a String-typed node falls back to an empty string literal, and any
            // other type falls back to 0.0.
            return Type == ELType.String ? "\"\"" : "0.0";
        }

        private void CheckDefaultValueType()
        {
            var funcReturnType = BIFNameParser.Global.GetRetType(FunctionName);
            // A mismatch, such as a numeric default on a String-returning function, raises E1037
            // with the default's 1-based position.
            if (Arguments[NamedParameter.DefaultIdx].Type != funcReturnType)
            {
                throw new ELException("E1037", NodeInfo, FunctionName, NamedParameter.DefaultIdx + 1, funcReturnType);
            }
        }

        private string BuildBifCall(IELTranslator translator, bool bBreak, int nTab, bool useDefault, string defaultValue)
        {
            if (Scope == ShareDataTableScope.GlobalTable)
            {
                // For example, a global scope with no default gives BIF::<NodeName>(this, <scope>,
                // <table>, <key>, <column>, <flag>, 0.0) for a non-String node. The flag is
                // useDefault passed through ToLowerString.
                return string.Format("BIF::{0}(this, {1}, {2}, {3}, {4}, {5}, {6})",
                      NodeName,
                      (int)Scope,
                      Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab),
                      Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab),
                      Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                      useDefault.ToLowerString(),
                      defaultValue);
            }
            else
            {
                return string.Format("BIF::{0}(this, {1}, {2}, {3}, {4}, {5}, {6})",
                      NodeName,
                      (int)Scope,
                      DefaultTableNumber,
                      Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab),
                      Arguments[TableColumnIdx].NodeTranslate(translator, bBreak, nTab),
                      useDefault.ToLowerString(),
                      defaultValue);
            }
        }

        protected override void CalcNameParamIdx()
        {
            int realIdx = GetNamedParamStartIndex(Arguments, FunctionName, MaxNonNamedParamCount);
            if (realIdx != -1) // found a named param
            {
                // Every argument from the first named one to the end must be named default,
                // ignoring case. Any other name raises E1059.
                for (int i = realIdx; i < Arguments.Count; ++i)
                {
                    SENamedParam param = Arguments[i] as SENamedParam;
                    if (param.Name.ToLower() == "default")
                    {
                        // The recorded index stays valid because the named node is replaced in
                        // place by its plain value, so translation reads Arguments[DefaultIdx]
                        // directly.
                        NamedParameter.DefaultIdx = i;
                    }
                    else
                    {
                        throw new ELException("E1059", param.NodeInfo, FunctionName, i + 1, param.Name);
                    }
                    //根据命名参数节点构建出新的参数节点
                    Arguments[i] = param.Value;
                }
            }
        }
    }
}

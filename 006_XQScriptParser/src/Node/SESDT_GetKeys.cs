/*
 * Builds the shared-data-table node that lists keys. Construction runs initSDT, which requires
 * exactly the built-in table's argument count, type-checks each positional argument and sets the
 * table indexes. Translation passes the scope as an integer, then the table number, then the key
 * argument. The table number comes from the arguments for the global scope and from
 * DefaultTableNumber otherwise.
 */
using System;
using Antlr;
using BrideVo.Script;
using System.Runtime.CompilerServices;
using BrideVo.Common;

using XQScriptParser.Var;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    class SESDT_GetKeys : SEShareDataTable
    {
        public SESDT_GetKeys(ELNodeInfo info, ELParserImp parser, VarMap varMap, string functionName, SENodeList args, ShareDataTableScope scope)
        : base(info, parser, varMap,  functionName, args, scope)
        {
            initSDT();
        }
        public SESDT_GetKeys(SESDT_GetKeys node)
            : base(node)
        {
        }
        /// <summary>
        /// Unlike SEShareDataTableGet, no named-parameter step runs here, and the argument count
        /// must match exactly.
        /// </summary>
        protected override void initSDT()
        {
            CheckArgumentsCount();
            CheckArgumentsType();
            initializeFields();
        }

        protected override void CheckArgumentsCount()
        {
            var minCount = BIFNameParser.Global.GetArgCount(FunctionName);
            if (Arguments.Count != minCount)
            {
                throw new ELException("E1035", NodeInfo, FunctionName, minCount);
            }
        }
        protected override void CheckArgumentsType()
        {
            // Each positional argument must be present and of a type the built-in table accepts.
            // Errors report the argument's 1-based position.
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

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (Scope == ShareDataTableScope.GlobalTable)
            {
                return String.Format("BIF::{0}(this, {1}, {2}, {3})", this.NodeName, (Int32)Scope, Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab), Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab));
            }

            // For example, a non-global scope emits BIF::<NodeName>(this, <scope>,
            // <DefaultTableNumber>, <key>) and reads no table-number argument.
            return String.Format("BIF::{0}(this, {1}, {2}, {3})", this.NodeName, (Int32)Scope, DefaultTableNumber, Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab));
        }

        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    };
}

/*
 * Base for shared-data-table management nodes such as key removal. Construction runs initSDT. The
 * argument count must equal the built-in table's count exactly, and each positional argument must
 * be present and of an accepted type; then the table indexes are set. Translation emits a
 * four-part BIF call with the scope as an integer, the table number and the key. The table number
 * comes from the arguments only for the global scope.
 */
using System;
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using System.Runtime.CompilerServices;

using BrideVo.Common;

namespace XQScriptParser.Node 
{
    class SEShareDataTableManageBase : SEShareDataTable
    {
         #region Constructors

        public SEShareDataTableManageBase(ELNodeInfo info, ELParserImp parser, VarMap varMap,  string functionName, SENodeList args, ShareDataTableScope scope)
            : base(info, parser, varMap, functionName, args,  scope)
        {
            initSDT();
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (Scope == ShareDataTableScope.GlobalTable)
            {
               return String.Format("BIF::{0}(this, {1}, {2}, {3})", this.NodeName, (Int32)Scope, Arguments[TableNumberIdx].NodeTranslate(translator, bBreak, nTab), Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab) );
            }

            // For any other scope, DefaultTableNumber replaces the table argument, giving
            // BIF::<NodeName>(this, <scope>, <DefaultTableNumber>, <key>).
            return String.Format("BIF::{0}(this, {1}, {2}, {3})", this.NodeName, (Int32)Scope, DefaultTableNumber, Arguments[TableKeyIdx].NodeTranslate(translator, bBreak, nTab) );
        }

        #endregion

        protected override void initSDT()
        {
            CheckArgumentsCount();
            CheckArgumentsType();
            initializeFields();
        }

        protected override void CheckArgumentsCount()
        {
            var minCount = BIFNameParser.Global.GetArgCount(FunctionName);
            // No optional or named arguments are allowed, unlike SEShareDataTableGet, which
            // accepts one extra.
            if (Arguments.Count != minCount)
            {
                throw new ELException("E1035", NodeInfo, FunctionName, minCount);
            }
        }

        protected override void CheckArgumentsType()
        {
            for (int i = 0; i < MaxNonNamedParamCount; i++)
            {
                // Errors report the 1-based position, and a missing argument reports type None.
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
        public SEShareDataTableManageBase(SEShareDataTableManageBase node)
            : base(node)
        {
            Scope = node.Scope;
            Parser = node.Parser;
            Arguments = new SENodeList(node.Arguments);
        }

    }
}

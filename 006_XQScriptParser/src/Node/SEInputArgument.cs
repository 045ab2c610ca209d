/*
 * Represents one script input declaration and turns it into C++ for the generated class. The
 * constructor keeps the variable, its initial-value node and its input index. It takes the node's
 * type from the variable and marks the node as an input. NodeTranslate adds a typed member
 * declaration to the header. It then adds a constructor statement that initializes that member
 * from the initial value and registers it with the context.
 */
using BrideVo.Script;
using BrideVo.Common;
using System;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    internal class SEInputArgument : SENode
    {
        IVarBase m_var;
        SENode m_initValue;
        int m_nIndex;

        public SEInputArgument(ELParserImp Parser,  IVarBase var, SENode initValue, int index)
            : base(Parser)
        {
            m_var = var;
            m_nIndex = index;
            m_initValue = initValue;

            Type = var.BaseType;

            IsInput = true;
        }

        /// <summary>The input's index is its place among the inputs of the variable table.</summary>
        public SEInputArgument(ELParserImp Parser, ScriptType scriptType, IVarBase var, SENode initValue, VarMap varMap)
            : this(Parser, var, initValue, varMap.GetInputIndex(var.Name))
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strVarName = UtilityTranslate.cppName(m_var);

            string strClassName = null;

            // The wrapper class follows the initial value's type, not the variable's; any type
            // other than DBL, STR or BOOL throws.
            switch (m_initValue.Type)
            {
                case ELType.DBL:
                    strClassName = "DBL";
                    break;
                case ELType.STR:
                    strClassName = "STR";
                    break;
                case ELType.BOOL:
                    strClassName = "BOOL";
                    break;
                default:
                    throw new Exception("No ELType");
            }

            string strMemberStm = string.Format("ScriptArg_{0} {1};", strClassName, strVarName);

            translator.AddHMemberStatement(strMemberStm);

            string strInit = string.Empty;

            // String and constant nodes are emitted as C++ text; any other node passes its script
            // source, lowercased, for the generated code to evaluate.
            if (m_initValue is SEString || m_initValue is SEConstant)
            {
                strInit = m_initValue.NodeTranslate(translator, bBreak, nTab);
            }
            else
            {
                strInit = m_initValue.GetELCode().ToLower();
            }

            // Evaluation kind is 1 for a field, 2 for a binary expression and otherwise 0, which
            // picks Init_Literal below.
            int nEvaluatedType = 0;

            if (m_initValue is SEField)
            {
                nEvaluatedType = 1;
            }
            else if (m_initValue is SEBinaryExpression)
            {
                nEvaluatedType = 2;
            }

            string strContructorStm = string.Empty;

            if (nEvaluatedType == 0)
            {
                strContructorStm = string.Format("{0}.Init_Literal(this, \"{1}\", {2});\r\n", strVarName, m_var.Name, strInit);
            }
            else
            {
                strContructorStm = string.Format("{0}.Init(this, \"{1}\", \"{2}\", {3});\r\n", strVarName, m_var.Name, strInit, nEvaluatedType);
            }

            // Registration follows initialization in the same emitted statement, on a tab-indented
            // second line.
            strContructorStm += string.Format("	GetCtx()->AddInputArgument(&{0});", strVarName);

            translator.AddCPPConstructorStatement(strContructorStm);

            return null;
        }
    }
}

/*
 * Provides statement-level nodes whose NodeTranslate methods emit C++ through the translator's
 * statement lists and return null rather than returning the code. SEAssignmentStatement checks the
 * target and the value type at construction, and at translation expands compound operators into a
 * Get read followed by a Set call. SEFunctionInput declares a member for a function parameter and
 * its initialisation from the argument list, and SEReturnStatement emits a braced return.
 * SEBBOffset is a double-typed node whose translation is the fixed text " bb "; the argument
 * wrappers use it as the offset for back-referenced expressions.
 */
using Antlr;
using System;

using BrideVo.Common;
using BrideVo.Script;

using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
    /// <summary>
    /// SEBBOffset
    /// </summary>
    class SEBBOffset : SENode
    {
        #region Member variables

        /// <summary>
        /// This is the fixed text returned both by GetBB and by every translation of this node.
        /// </summary>
        private static string m_strBB = " bb ";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SEBBOffset(ELParserImp Parser)
            : base(Parser)
        {
            Type = ELType.ELDouble;
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// returns BB offset
        /// </summary>
        public static string GetBB
        {
            get { return m_strBB; }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Node translation
        /// </summary>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
            return m_strBB;
        }

        #endregion
    }

	/// <summary>
	/// SEAssignmentStatement
	/// </summary>
	class SEAssignmentStatement : SEStatement
	{
		#region Member variables

		/// <summary>
		/// Holds the target variable, its operator node and the value expression. The operator node
		/// is null if assignMethod is not an SEAssignMethod.
		/// </summary>
		private IVarBase m_var;
		private SEAssignMethod m_nodeAssign;
		private SENode m_nodeExpr;

		#endregion

		#region Constructor

		/// <summary>
		/// var op expr; for an array element, arguments holds the indices. The value must have
		/// the variable's type (E1016), and an input that is not passed by reference takes no
		/// assignment (E1094).
		/// </summary>
		public SEAssignmentStatement(ELParserImp Parser, IVarBase var, SENode assignMethod, SENode expr, SENodeList arguments, ScriptType scriptType, ELTreeImp tree)
			: base(Parser)
		{
			// Array indices, when given, are added as child nodes before validation.
			if (arguments != null)
				Add(arguments);
			if (var.IsInput && !var.IsRef)
				throw new ELException("E1094", NodeInfo, var.Name);
			// A missing expression also raises E1016, which then reports a null value type through
			// expr?.Type.
			if (expr == null || var.BaseType != expr.Type)
				throw new ELException("E1016", NodeInfo, var.Name, var.BaseType, expr?.Type);

			m_var = var;
			m_nodeAssign = assignMethod as SEAssignMethod;
			m_nodeExpr = expr;
			Type = var.BaseType;
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public SEAssignmentStatement(SEAssignmentStatement node)
			: base(node)
		{
			// The copy shares the variable, operator and expression objects with the original.
			m_var = node.m_var;
			m_nodeAssign = node.m_nodeAssign;
			m_nodeExpr = node.m_nodeExpr;
		}

		#endregion

		#region Override methods

		/// <summary>
		/// Clone SENode
		/// </summary>
		/// <returns>cloned node</returns>
		public override SENode Clone()
		{
			return new SEAssignmentStatement(this);
		}

		/// <summary>
		/// Translate to CPP code
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			if (translator.IsDebugMode)
				translator.SetTryBreak(m_nodeAssign.LineNumber, m_nodeAssign.LinePosition);

			string strGet = string.Empty;
			// Compound operators need the current value first; a plain "=" leaves strGet empty.
			if (m_nodeAssign.Assign != "=")
			{
				if (m_var.IsArray)
				{
					if (Arguments == null)
						throw new System.Exception(
							"SEAssignmentStatement.NodeTranslate: array has no indices");

					// Inputs are accessed through a pointer, hence "->" instead of ".". The read
					// is Get(0, dim, indices...), where constant indices are written as their
					// rounded values, other indices are wrapped in INT(...), and null entries are
					// skipped.
					if (m_var.IsInput)
						strGet = UtilityTranslate.cppName(m_var) + "->Get(0," + m_var.ArrayDim + ",";
					else
						strGet = UtilityTranslate.cppName(m_var) + ".Get(0," + m_var.ArrayDim + ",";

					bool bFirst = true;
					foreach (SENode node in Arguments)
					{
						if (node != null)
						{
							if (bFirst)
								bFirst = false;
							else
								strGet += ", ";

							if (node is SENumber)
							{
								SENumber number = node as SENumber;
								strGet += number.GetValRoundOff;
							}
							else
								strGet += "INT(" + node.NodeTranslate(translator, bBreak, nTab) + ")";
						}
					}
					strGet += ")";
				}
				else
				{
					if (m_var.IsInput)
						strGet = UtilityTranslate.cppName(m_var) + "->Get(0)";
					else
						strGet = UtilityTranslate.cppName(m_var) + ".Get(0)";
				}			
			}

			string strExpr = string.Empty;
			// Example: "+=" on a scalar non-input v with value text 1 gives strExpr "v.Get(0)+1".
			// Any operator other than the five listed raises E1001.
			switch (m_nodeAssign.Assign)
			{
				case "=":
					strExpr = m_nodeExpr.NodeTranslate(translator, bBreak, nTab);
					break;
				case "+=":
					strExpr = strGet + "+" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab);
					break;
				case "-=":
					strExpr = strGet + "-" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab);
					break;
				case "*=":
					strExpr = strGet + "*" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab);
					break;
				case "/=":
					strExpr = strGet + "/" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab);
					break;
				default:
					throw new ELException("E1001");
			}

			// strSet starts null; the RetVal branch appends to it with +=, and C# treats the null
			// string as empty there.
			string strSet = null;
			string strIdx = string.Empty;
			if (m_var.IsArray)
			{
				if (Arguments == null)
					throw new System.Exception(
						"SEAssignmentStatement.NodeTranslate: array has no indices");

				if (m_var.IsInput)
					strSet = UtilityTranslate.cppName(m_var) + "->Set(0," + strExpr + "," + m_var.ArrayDim + ",";
				else
					strSet = UtilityTranslate.cppName(m_var) + ".Set(0," + strExpr + "," + m_var.ArrayDim + ",";

				bool bFirst = true;
				// The index list is built the same way as for the read above and kept in strIdx so
				// the debug dump can reuse it. For example, indices 2 and an expression
				// translating to i give "2, INT(i)".
				foreach (SENode node in Arguments)
				{
					if (node != null)
					{
						if (bFirst)
							bFirst = false;
						else
							strIdx += ", ";

						if (node is SENumber)
						{
							SENumber number = node as SENumber;
							strIdx += number.GetValRoundOff;
						}
						else
							strIdx += "INT(" + node.NodeTranslate(translator, bBreak, nTab) + ")";
					}
				}
				strSet += strIdx + ");";
			}
			else
			{
				if (m_var.IsInput)
					strSet = UtilityTranslate.cppName(m_var) + "->Set(0, " + strExpr + ");";
				else
				{
					// In Indicator scripts, an assignment to RetVal also emits a call to
					// SetEvalBarReturnWithSettingValue(true), with [BASENAME] left as a token in
					// the output.
					if ((translator.Type == ScriptType.Indicator ||
						translator.Type == ScriptType.Indicator) &&
						m_var.Name.CompareTo("RetVal") == 0)
					{
						strSet += UtilityTranslate.cppName(m_var) + ".Set(0, " + strExpr +
							");\n\t\t[BASENAME]::SetEvalBarReturnWithSettingValue(true);";
					}
					else
						strSet = UtilityTranslate.cppName(m_var) + ".Set(0, " + strExpr + ");";
				}				
			}

			// The indentation is nTab tab characters.
			string strTab = string.Empty;
			for (int i = 0; i < nTab; i++)
				strTab += "\t";

			translator.AddCPPEvalBarStatement(strTab + strSet);

			//Debug dump
			if (translator.IsDebugMode && m_var.BaseType == ELType.ELDouble)
			{
				translator.AddCPPEvalBarStatement(
					UtilityTranslate.cppDebugDumpVar(m_var.Name, m_var.IsSerial.ToString().ToLower(),
					"(double)" + UtilityTranslate.cppName(m_var) + (m_var.IsInput ? "->" : ".") + "Get(0" +
					(m_var.IsArray ? "," + m_var.ArrayDim + "," + strIdx : "") + ")", ELType.ELDouble));
				translator.AddCPPEvalBarStatement("\r\n");
			}

			return null;
		}		

		#endregion
	}

	/// <summary>
	/// SEFunctionInput
	/// </summary>
	class SEFunctionInput : SENode
	{
		#region Member variables
		
		/// <summary>
		/// Holds the declared parameter and the index passed to the generated Get...Argument call.
		/// </summary>
		private FunctionParameter m_functionParameter;
		private int m_nIndex;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public SEFunctionInput(ELParserImp Parser, FunctionParameter functionParameter, int index)
			: base(Parser)
		{
			m_functionParameter = functionParameter;
			m_nIndex = index;
			Type = m_functionParameter.Type;
		}

		#endregion

		#region Override methods

		/// <summary>
		/// Translate to CPP code
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			string strVars = null;
			string strFncArg = null;

			string ParaType = UtilityTranslate.ELTypeToCSType(m_functionParameter.Type);
			string ParaTypeStr = "_" + UtilityTranslate.ELTypeToString(m_functionParameter.Type);
			string ParaArray = null;

			// Arrays use IVarArray and GetArrayArgument_, and also translate the parameter node
			// itself. Scalars use IVarPrimitive and GetArgument_: for example, a scalar named len
			// at index 2 gives the member "IVarPrimitive<T>* _len;" and the initializer "_len =
			// GetArgument_X(2);".
			if (m_functionParameter.IsArray)
			{
				ParaArray = "Array";

				strVars = "IVarArray<" + ParaType + ">* _" + m_functionParameter.Name + ";";

				m_functionParameter.NodeTranslate(translator, bBreak, nTab);
			}
            else
            {
			    strVars = "IVarPrimitive<" + ParaType + ">* _" + m_functionParameter.Name + ";";
            }

			strFncArg = "_" + m_functionParameter.Name + " = Get" + ParaArray + "Argument" 
                + ParaTypeStr + "(" + m_nIndex + ");";
			
			translator.AddHMemberStatement(strVars);
			translator.AddCPPArgInitStatement(strFncArg);
			
			return null;
		}

		#endregion
	}

    /// <summary>
    /// SEReturnStatement
    /// </summary>
    class SEReturnStatement : SEStatement
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SEReturnStatement(ELParserImp Parser) : base(Parser) { }
       
        #endregion

        #region Override methods

        /// <summary>
        /// Translate to CPP code
        /// </summary>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        { 
			string strTab = string.Empty;
			for (int i = 0; i < nTab; i++)
				strTab += "\t";

			// The return is emitted inside its own braces at the current indentation, as three
			// separate statements.
			translator.AddCPPEvalBarStatement(strTab + "{");
			translator.AddCPPEvalBarStatement(strTab + "return;");
            translator.AddCPPEvalBarStatement(strTab + "}");
            
            return null;
        }
        #endregion
    }	
}

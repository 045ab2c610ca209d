/*
 * Turns each actual argument of a user-function call into the text of a C++ "new
 * ...Argument_...(this, ...)" expression. It picks a wrapper class from the kind of argument node
 * and from how the matching parameter is declared. The static CreateInstance factories look at the
 * argument's back reference: with none, the plain form is used; a numeric constant is baked in as
 * an offset; any other node falls back to HandleExprArg, which passes a pointer to a generated
 * expr_ member. Literal, expression, field and quote arguments reject array and reference
 * parameters with E1037, while variable arguments may bind by reference and set serial or
 * reference flags on the variable. Several constructors leave {0} and {1} placeholders in
 * m_sNewExpr, which NodeTranslate fills later with the translator's class name, a dereference
 * marker or an expression list.
 */
using System;
using System.Collections.Generic;

using BrideVo.Common;
using BrideVo.Script;

using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser.Node
{
	#region Handle Literal Argument

	/// <summary>
	/// Handle literal argument for bool 
	/// </summary>
	class HandleLiteralArg_BOOL : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleLiteralArg_BOOL(ELParserImp Parser, SEBoolean arg, IVarBase para, int nIdx)
			: base(Parser, arg)
		{
			// The parameter checks run first, so a mismatch raises E1037 with nIdx + 1 as the
			// one-based argument number. The literal is then spliced into the constructor text as
			// its own translation, which needs no translator.
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			m_sNewExpr = 
				String.Format("new LiteralArgument_BOOL(this, {0})", 
				arg.NodeTranslate(null, false, 0));
		}

		#endregion
	}

	/// <summary>
	/// Handle literal argument for string
	/// </summary>
	class HandleLiteralArg_STR : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleLiteralArg_STR(ELParserImp Parser, SEString arg, IVarBase para, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			// The string literal is inserted as translated, and the resulting text holds no
			// placeholders.
			m_sNewExpr = 
				String.Format("new LiteralArgument_STR(this, {0})", 
				arg.NodeTranslate(null, false, 0));
		}

		#endregion
	}

	/// <summary>
	/// Handle constant argument for double
	/// </summary>
	class HandleConstantArg_DBL : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleConstantArg_DBL(ELParserImp Parser, SEConstant arg, IVarBase para, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			// A numeric constant is passed the same way as the literals above, only wrapped as
			// LiteralArgument_DBL.
			m_sNewExpr =
				String.Format("new LiteralArgument_DBL(this, {0})",
				arg.NodeTranslate(null, false, 0));
		}

		#endregion
	}

	#endregion

	/// <summary>
	/// Handle expression argument
	/// </summary>
	class HandleExprArg : SEUserFuncArg
	{
		#region Member Variables

		/// <summary>
		/// This is the node whose generated expression the argument points to. It is the argument
		/// itself, or, for a serial parameter, the node rebuilt through NodeToBackRef.
		/// </summary>
		private SENode m_ExprNode;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleExprArg(ELParserImp Parser, SENode arg, IVarBase para, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			// The literal strings "{0}", "{1}" and "{2}" are substituted into the template, so the
			// result still holds three placeholders for NodeTranslate to fill; only the type
			// suffix is fixed here.
			m_sNewExpr =
				String.Format("new ExprArgument_{0}<{1}>(this, &{2}::expr_{3})",
				UtilityTranslate.ELTypeToString(arg.Type), "{0}", "{1}", "{2}");

			// A serial parameter gets its node rebuilt through NodeToBackRef, with an SEBBOffset
			// passed as the offset node; that node translates to the text " bb ".
			if (para.IsSerial)
				m_ExprNode = arg.NodeToBackRef(Parser, new SEBBOffset(Parser));
			else
				m_ExprNode = arg;
		}
		#endregion

		#region Override methods

		/// <summary>
		/// Node translation
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
            // Fills the placeholders: {0} and {1} take the class name and {2} takes whatever
            // ExprDefine returns for the stored node. For example, class Calc and result 4 give
            // "new ExprArgument_T<Calc>(this, &Calc::expr_4)". The translator must not be null
            // here.
            return String.Format(m_sNewExpr, translator.ClassName, translator.ClassName,
				UtilityTranslate.ExprDefine(translator, m_ExprNode));
		}

		#endregion
	}

	/// <summary>
	/// Handle field as argument
	/// </summary>
	class HandleFieldArg : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleFieldArg(ELParserImp Parser, SEField arg, IVarBase para, string sNewExpr, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			m_sNewExpr = sNewExpr;
		}

		/// <summary>
		/// Create instance
		/// </summary>		
		public static SEUserFuncArg CreateInstance(ELParserImp Parser, SEField arg, IVarBase para, int nIdx)
		{
			// The checks are repeated here because no wrapper instance exists yet, so the parser's
			// current line and position are reported instead of the node's.
			if (para.IsArray)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, m_fncName, nIdx + 1, "Ref");

			// The back reference decides the form. None gives the plain field constructor, an
			// SENumber bakes its rounded value in as an offset, and any other node turns the whole
			// field argument into an expression through HandleExprArg.
			SENode BB = arg.BackReference;
			string sNewExpr;

			if (BB != null)
			{
				if (BB is SENumber)
				{
					// Example: a back reference whose rounded value is 3 yields "new
					// FieldArgument_T(this, \"\", F, K, 0, 3)", where F is the field id and K its
					// numeric field type.
					sNewExpr = String.Format(
						"new FieldArgument_{0}(this, \"\", {1}, {2}, 0, {3})",
						UtilityTranslate.ELTypeToString(arg.Type),
						arg.FieldID.XQField,
						(int)arg.FieldID.FieldType,
						(BB as SENumber).GetValRoundOff);
				
					return new HandleFieldArg(Parser, arg, para, sNewExpr, nIdx);
				}
				else
					return new HandleExprArg(Parser, arg, para, nIdx);
			}
			else
			{
				// Without a back reference the two offset arguments are left out entirely.
				string sNewExprNoBackRef = String.Format(
					"new FieldArgument_{0}(this, \"\", {1}, {2})",
					UtilityTranslate.ELTypeToString(arg.Type),
					arg.FieldID.XQField,
					(int)arg.FieldID.FieldType);

				return new HandleFieldArg(Parser, arg, para, sNewExprNoBackRef, nIdx);
			}
		}

		#endregion
	}

	/// <summary>
	/// Handle Get Field as argument
	/// </summary>
	class HandleGetFieldArg : SEUserFuncArg
	{
		#region Member Variables

		/// <summary>
		/// Copied from the node's nFreq at construction and exposed through Freq.
		/// </summary>
		private int m_nFreq;
		/// <summary>
		/// This is either null or an SENumber, because CreateInstance sends any other back
		/// reference to HandleExprArg; NodeTranslate relies on this when it casts to SENumber.
		/// </summary>
		private SENode m_BB;

		#endregion

		#region Properties

		/// <summary>
		/// Returns frequency
		/// </summary>
		public int Freq
		{
			get { return m_nFreq; }
			set { m_nFreq = value; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleGetFieldArg(ELParserImp Parser, SEGetField arg, IVarBase para, string sNewExpr, int nIdx,
			SENode bb)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			m_nFreq = arg.nFreq;
			m_sNewExpr = sNewExpr;
			m_BB = bb;
		}

		/// <summary>
		/// Create instance
		/// </summary>		
		public static SEUserFuncArg CreateInstance(ELParserImp Parser, SEGetField arg, IVarBase para, int nIdx)
		{
			if (para.IsArray)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, 
					m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition,
					m_fncName, nIdx + 1, "Ref");

			// Both wrapper paths pass an empty template, because this class builds its text only
			// in NodeTranslate; a non-numeric back reference again falls back to HandleExprArg.
			SENode BB = arg.BackReference;

			if (BB != null)
			{
				if (BB is SENumber)
					return new HandleGetFieldArg(Parser, arg, para, "", nIdx, BB);
				else
					return new HandleExprArg(Parser, arg, para, nIdx);
			}
			else
				return new HandleGetFieldArg(Parser, arg, para, "", nIdx, BB);
		}

		#endregion

		#region Override methods

		/// <summary>
		/// Node translation
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			base.NodeTranslate(translator, bBreak, nTab);

			SEGetField arg = (SEGetField)m_arg;

			int nOffset = 0;

			// A null back reference means offset 0.
			if (m_BB != null)
				nOffset = (m_BB as SENumber).GetValRoundOff;

			string Params = string.Empty;

			// An optional parameter is appended together with its numeric ELType. A double is cast
			// to int and wrapped in ToString, a string is wrapped in ToString, and a date passes
			// through as translated; any other type adds nothing.
			if (arg.Param != null)
			{
				if (arg.Param.Type == ELType.ELDouble)
				{
					Params = String.Format(", ToString((int){0}), {1}", 
						arg.Param.NodeTranslate(translator, bBreak, nTab), (int)arg.Param.Type);
				}
				else if (arg.Param.Type == ELType.ELDate)
				{
					Params = String.Format(", {0}, {1}", 
						arg.Param.NodeTranslate(translator, bBreak, nTab), (int)arg.Param.Type);
				}
				else if (arg.Param.Type == ELType.ELString)
				{
					Params = String.Format(", ToString({0}), {1}", 
						arg.Param.NodeTranslate(translator, bBreak, nTab), (int)arg.Param.Type);
				}
				else
					Params = string.Empty;
			}

			// m_sNewExpr is rebuilt on every call. For example, frequency text S, offset 0 and no
			// parameter give "new FieldArgument_T(this, \"\", F, K, S, 0)".
			m_sNewExpr = String.Format(
				"new FieldArgument_{0}(this, \"\", {1}, {2}, {3}, {4}{5})",
				UtilityTranslate.ELTypeToString(arg.Type),
				arg.FieldID.XQField,
				(int)arg.FieldID.FieldType, arg.sFreq, nOffset, Params);

			return m_sNewExpr;
		}

		#endregion
	}

	/// <summary>
	/// Handle Get Quote as argument
	/// </summary>
	class HandleGetQuoteArg : SEUserFuncArg
	{		
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleGetQuoteArg(ELParserImp Parser, SEGetQuote arg, IVarBase para, string sNewExpr, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			m_sNewExpr = sNewExpr;
		}

		/// <summary>
		/// Create instance
		/// </summary>		
		public static SEUserFuncArg CreateInstance(ELParserImp Parser, SEGetQuote arg, IVarBase para, int nIdx)
		{
			if (para.IsArray)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition,
					m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition,
					m_fncName, nIdx + 1, "Ref");

			// The back reference is not consulted here, so a quote argument uses the
			// three-argument form with an empty name.
			string sNewExpr = String.Format(
					"new FieldArgument_{0}(this, \"\", {1}, {2})",
					UtilityTranslate.ELTypeToString(arg.Type),
					arg.FieldID.XQField,
					(int)arg.FieldID.FieldType);

			return new HandleGetQuoteArg(Parser, arg, para, sNewExpr, nIdx);
		}

		#endregion
	}

	/// <summary>
	/// Handle Get Symbol Quote as argument
	/// </summary>
	class HandleGetSymbolQuoteArg : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleGetSymbolQuoteArg(ELParserImp Parser,
			SEGetSymbolQuote arg, IVarBase para, string sNewExpr, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsArray)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", this.LineNumber, this.LinePosition, m_fncName, nIdx + 1, "Ref");

			m_sNewExpr = sNewExpr;
		}

		/// <summary>
		/// Create instance
		/// </summary>		
		public static SEUserFuncArg CreateInstance(ELParserImp Parser, SEGetSymbolQuote arg, IVarBase para, int nIdx)
		{
			if (para.IsArray)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, m_fncName, nIdx + 1, "Ref");

			// The translated symbol node takes the place of the empty name string used by the
			// other field forms.
			string sNewExpr = String.Format(
				"new FieldArgument_{0}(this, {1}, {2}, {3})",
				UtilityTranslate.ELTypeToString(arg.Type),
				arg.SESymbolNode.NodeTranslate(null, false, 0),
				arg.FieldID.XQField,
				(int)arg.FieldID.FieldType);

			return new HandleGetSymbolQuoteArg(Parser, arg, para, sNewExpr, nIdx);
		}

		#endregion		
	}

	/// <summary>
	/// Handle variable as argument
	/// </summary>
	class HandleVarArg : SEUserFuncArg
	{
		#region Member Variables

		/// <summary>
		/// The input and by-reference flags are captured at construction for the checks in
		/// NodeTranslate; nLine and nPos keep the variable's source position for the E1004 error
		/// raised there.
		/// </summary>
		private bool m_isInput;
		private bool m_bParaRef;
		private int nLine;
		private int nPos;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleVarArg(ELParserImp Parser, SEVarRefNode arg, string sNewExpr, 
			IVarBase para, bool isInput, int nIdx)
			: base(Parser, arg)
		{
			nLine = arg.LineNumber;
			nPos = arg.LinePosition;
			m_sNewExpr = sNewExpr;
			m_isInput = isInput;
			m_bParaRef = para.IsRef;
		}

		/// <summary>
		/// Create instance
		/// </summary>		
		public static SEUserFuncArg CreateInstance(ELParserImp Parser, SEVarRefNode arg, IVarBase para, int nIdx)
		{
			// Array parameters are rejected but reference parameters are allowed; the serial and
			// reference flags are then set on the variable returned by GetVar.
			if (para.IsArray)
				throw new ELException("E1037", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, 
					m_fncName, nIdx + 1, "Array");

			if (para.IsSerial)
				arg.GetVar.IsSerial = true;

			if (para.IsRef)
				arg.GetVar.IsRef = true;
			
			SENode BB = arg.BB;

			if (BB == null)
			{
				// The template keeps {0} for the dereference marker and {1} for the class name,
				// both filled in by NodeTranslate.
				string sNewExpr =
					String.Format("new VarArgument_{0}(this, {1}{2}::{3})",
					UtilityTranslate.ELTypeToString(arg.Type), "{0}", "{1}",
					UtilityTranslate.cppName(arg.GetVar));

				return new HandleVarArg(Parser, arg, sNewExpr, para, arg.GetVar.IsInput, nIdx);
			}
			else if (BB is SENumber)
			{
				// A reference parameter accepts only offset 0; any other constant offset raises
				// E1037 at the variable's position.
				if ((BB as SENumber).GetValRoundOff != 0  && para.IsRef)
					throw new ELException("E1037", arg.LineNumber, arg.LinePosition, m_fncName, nIdx + 1, "Ref");

				string sNewExpr =
					String.Format("new VarArgument_{0}(this, {1}{2}::{3}, {4})",
					UtilityTranslate.ELTypeToString(arg.Type), "{0}", "{1}",
					UtilityTranslate.cppName(arg.GetVar), (BB as SENumber).GetValRoundOff);

				return new HandleVarArg(Parser, arg, sNewExpr, para, arg.GetVar.IsInput, nIdx);
			}
			else
				return new HandleExprArg(Parser, arg, para, nIdx);
		}
		#endregion

		#region Override methods

		/// <summary>
		/// Node translation
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			string deref = string.Empty;

			// Input variables get a leading "*" only in Indicator scripts. For example, class Ind
			// and cpp name v give "new VarArgument_T(this, *Ind::v)". An input passed by reference
			// inside a Function script raises E1004 instead.
			if (m_isInput && translator.Type == ScriptType.Indicator)
				deref = "*";

			if (m_isInput && m_bParaRef)
			{
				if (translator.Type == ScriptType.Function)
					throw new ELException("E1004", nLine, nPos, m_fncName, m_arg.TokenText);
			}

            return String.Format(m_sNewExpr, deref, translator.ClassName);
		}		

		#endregion
	}

	/// <summary>
	/// Handle variable as argument
	/// </summary>
	class HandleVarArrayArg : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleVarArrayArg(ELParserImp Parser, SEVarRefNode arg, string sNewExpr, int nIdx)
			: base(Parser, arg)
		{
			m_sNewExpr = sNewExpr;
		}

		/// <summary>
		/// Create instance
		/// </summary>		
		public static SEUserFuncArg CreateInstance(ELParserImp Parser, SEVarRefNode arg, 
			IVarBase para, int nIdx)
		{
			// The serial and reference flags are propagated to the variable before any of the
			// checks below can throw.
			if (para.IsSerial)
				arg.GetVar.IsSerial = true;

			if (para.IsRef)
				arg.GetVar.IsRef = true;

			// The "*" marker is used only in the whole-array form below.
			string deref = string.Empty;
			if (arg.GetVar.IsInput)
				deref = "*";

			// An array parameter needs the whole array, so neither a back reference nor indices
			// may be given; otherwise E1037 is raised.
			if (para.IsArray)
			{
				if (arg.BB == null && arg.GetListIndices == null)
				{
					string sNewExpr =
						String.Format("new VarArrayArgument_{0}(this, {1}{2})",
						UtilityTranslate.ELTypeToString(arg.Type), deref,
						UtilityTranslate.cppName(arg.GetVar));

					return new HandleVarArrayArg(Parser, arg, sNewExpr, nIdx);
				}
				else				
					throw new ELException("E1037", arg.LineNumber, arg.LinePosition, m_fncName, nIdx + 1, "Array");
			}
			else
			{
				// A scalar parameter given an array variable must name an element; without
				// indices, E1004 is raised.
				if (arg.GetListIndices == null)
					throw new ELException("E1004", arg.LineNumber, arg.LinePosition, m_fncName, arg.TokenText);

				if (para.IsRef)
				{
					// For a reference, the back reference must be absent or a constant that rounds
					// to 0; anything else raises E1037.
					if (arg.BB != null)
					{
						if (arg.BB is SENumber)
						{
							if ((arg.BB as SENumber).GetValRoundOff != 0)
								throw new ELException("E1037", arg.LineNumber, arg.LinePosition,
									m_fncName, nIdx + 1, "Ref");
						}
						else
							throw new ELException("E1037", arg.LineNumber, arg.LinePosition, 
								m_fncName, nIdx + 1, "Ref");
					}

					SENodeList listIndices = arg.GetListIndices;
					bool bConstant = true;
					List<int> listConstants = new List<int>();

					// Scans the indices; a single non-numeric index switches to the
					// expression-based element form.
					foreach (SENode node in listIndices)
					{
						if (!(node is SENumber))
						{
							bConstant = false;
							break;
						}
						else
						{
							SENumber number = node as SENumber;
							listConstants.Add(number.GetValRoundOff);
						}
					}

					if (bConstant)
					{
						// Example: constant indices 1 and 4 give count 2 and the suffix ", 1, 4",
						// producing "new VarArrayElementArgument_T<{0}>(this, v, 2, 1, 4)" with
						// {0} left for the class name.
						string strConstants = string.Empty;
						foreach (int val in listConstants)
							strConstants += ", " + val.ToString();
						
						string sNewExpr = String.Format("new VarArrayElementArgument_{0}<{1}>(this, {2}, {3}{4})",
							UtilityTranslate.ELTypeToString(arg.Type), "{0}",
							UtilityTranslate.cppName(arg.GetVar), listConstants.Count, strConstants);
						return new HandleVarArrayElementConstant(Parser, arg, sNewExpr, nIdx);
					}
					else
					{
						return new HandleVarArrayElement(Parser, arg, para, nIdx);
					}
				}
				else
				{
					// An element passed by value is handled as an ordinary expression argument.
					return new HandleExprArg(Parser, arg, para, nIdx);
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Handle array element variable as argument
	/// </summary>
	class HandleVarArrayElementConstant : SEUserFuncArg
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
        public HandleVarArrayElementConstant(ELParserImp Parser,
            SEVarRefNode arg, string sNewExpr, int nIdx)
			: base(Parser, arg)
		{
			m_sNewExpr = sNewExpr;
		}

		#endregion

		#region Override methods

		/// <summary>
		/// Node translation
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, 
			bool bBreak, int nTab)
		{
            // Only the class name is left to fill in.
            return String.Format(m_sNewExpr, translator.ClassName);
		}		

		#endregion
	}

	/// <summary>
	/// Handle array element variable as argument
	/// </summary>
	class HandleVarArrayElement : SEUserFuncArg
	{
		#region Member Variables

		/// <summary>
		/// Holds the index expressions, each rebuilt through NodeToBackRef with an SEBBOffset for a
		/// serial parameter and otherwise taken directly from the argument node.
		/// </summary>
		private SENodeList m_listExpr;
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>		
		public HandleVarArrayElement(ELParserImp Parser, SEVarRefNode arg, IVarBase para, int nIdx)
			: base(Parser, arg)
		{
			if (para.IsSerial)
			{
				m_listExpr = new SENodeList(Parser);
				foreach (SENode expr in arg.GetListIndices)
					m_listExpr.Add(expr.NodeToBackRef(Parser, new SEBBOffset(Parser)));
			}
			else
				m_listExpr = arg.GetListIndices;

			// The index count is fixed here from m_listExpr; {0} is left for the class name and
			// {1} for the pointer list built in NodeTranslate.
			m_sNewExpr = String.Format("new VarArrayElementArgument_{0}<{1}>(this, {2}, {3}{4})",
				UtilityTranslate.ELTypeToString(arg.Type), "{0}",
				UtilityTranslate.cppName(arg.GetVar), m_listExpr.Count, "{1}");
		}

		#endregion

		#region Override methods

		/// <summary>
		/// Node translation
		/// </summary>
		public override string NodeTranslate(IELTranslator translator, 
			bool bBreak, int nTab)
		{
			// Each index becomes ", &Class::expr_N" from ExprDefine. For example, class Calc with
			// results 5 and 6 appends ", &Calc::expr_5, &Calc::expr_6".
			string listExpressions = string.Empty;
			foreach (SENode expr in m_listExpr)
				listExpressions += String.Format(", &{0}::expr_{1}", 
                    translator.ClassName,
					UtilityTranslate.ExprDefine(translator, expr));

            return String.Format(m_sNewExpr, translator.ClassName, listExpressions);
		}		

		#endregion
	}
}

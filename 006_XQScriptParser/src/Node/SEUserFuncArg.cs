/*
 * Base node for an argument passed to a user function. CreateUserFncArgNode picks a handler
 * subclass from the argument node's runtime class name, and each handler precomputes m_sNewExpr in
 * its constructor. At translation the base registers the used field for field and GetField
 * handlers before returning that text. GetELCode gives the wrapped argument's source form.
 */
#nullable disable warnings
using XQScriptParser.Object;
using BrideVo.Common;
using XQScriptParser.Var;
using System;

namespace XQScriptParser.Node
{
	internal class SEUserFuncArg : SENode
	{
		protected string m_sNewExpr;
		protected SENode m_arg;
		/// <summary>
		/// Static, so it holds the function name from the latest CreateUserFncArgNode call and is
		/// shared by every instance; handler constructors read it in their errors.
		/// </summary>
		protected static string m_fncName;

		//////////////////////////////////////////////////////////////////////////////////////
		public SEUserFuncArg(ELParserImp Parser, SENode arg) : base(Parser) 
		{
			// The wrapper takes on the wrapped argument's type.
			Type = arg.Type;	
			m_arg = arg;
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab) 
		{
			if(this is HandleGetFieldArg)
			{
				HandleGetFieldArg handleGetFieldArg = this as HandleGetFieldArg;
				
				SEGetField getfield = m_arg as SEGetField;
				
				// GetField arguments register their field with the handler's frequency and the
				// node's parameter.
				getfield.AddTranslatorField(translator, handleGetFieldArg.Freq, getfield.Param);
			}
			
			if(this is HandleFieldArg)
			{
				SEField field = m_arg as SEField;
				
				// Plain field arguments register with frequency 0 and no parameter.
				field.AddTranslatorField(translator, 0, null);
			}

			return m_sNewExpr;
		}
		
		//////////////////////////////////////////////////////////////////////////////////////
		public override string GetELCode()
		{
			return m_arg.GetELCode();
		}
		
		//////////////////////////////////////////////////////////////////////////////////////
		public static SEUserFuncArg CreateUserFncArgNode(ELParserImp Parser, SENode arg, IVarBase para, int nIdx, string strFncName)
		{
			// Must be set before the handler is built so its errors name the right function.
			m_fncName = strFncName;

			// Matching uses the exact class name, so a subclass of a listed node falls through to
			// the expression handler.
			switch (arg.GetType().Name)
			{
				case "SENumber": return new HandleLiteralArg_DBL(Parser, arg as SENumber, para, nIdx);
				case "SEBoolean": return new HandleLiteralArg_BOOL(Parser, arg as SEBoolean, para, nIdx);
				case "SEString": return new HandleLiteralArg_STR(Parser, arg as SEString, para, nIdx);
				case "SEConstant" : return new HandleConstantArg_DBL(Parser, arg as SEConstant, para, nIdx);
				case "SEField": return HandleFieldArg.CreateInstance(Parser, arg as SEField, para, nIdx);
				case "SEGetField": return HandleGetFieldArg.CreateInstance(Parser, arg as SEGetField, para, nIdx);
				case "SEGetQuote": return HandleGetQuoteArg.CreateInstance(Parser, arg as SEGetQuote, para, nIdx);
				case "SEGetSymbolQuote": return HandleGetSymbolQuoteArg.CreateInstance(Parser, arg as SEGetSymbolQuote, para, nIdx);
				case "SEVarRefNode":
					{
						// Array variables and scalar variables get different handlers.
						if ((arg as SEVarRefNode).GetVar.IsArray)
							return HandleVarArrayArg.CreateInstance(Parser, arg as SEVarRefNode, para, nIdx);
						else
							return HandleVarArg.CreateInstance(Parser, arg as SEVarRefNode, para, nIdx);
					}
				default: return new HandleExprArg(Parser, arg, para, nIdx);
			}
		}
	}
}

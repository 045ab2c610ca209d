/*
 * Wraps a numeric literal passed to a user function. It rejects array and by-reference parameters
 * and prebuilds the expression text that the base class returns at translation.
 */
#nullable disable warnings
using System;
using XQScriptParser.Var;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
	internal class HandleLiteralArg_DBL : SEUserFuncArg
	{
		public HandleLiteralArg_DBL(ELParserImp Parser, SENumber arg, IVarBase para, int nIdx) : base(Parser, arg) 
		{
			// nIdx is zero-based, so errors report it one-based.
			if (para.IsArray)
				throw new ELException("E1037", LineNumber, LinePosition, m_fncName, nIdx + 1, "Array");

			if (para.IsRef)
				throw new ELException("E1037", LineNumber, LinePosition, m_fncName, nIdx + 1, "Ref");

			m_sNewExpr = string.Format("new LiteralArgument_DBL(this, {0})", arg.NodeTranslate(null, false, 0));
		}
	}
}

/*
 * Parse-tree node for a named constant. It is typed as a number and marked as input, and it keeps
 * the constant's source text. Translation turns that text into a value through ConstantNameParser,
 * while GetELCode returns the text unchanged so the source form can be rebuilt.
 */
#nullable disable warnings
using XQScriptParser.Object;
using XQScriptParser.Var;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo;
using System;

namespace XQScriptParser.Node
{
	internal class SEConstant : SENode
	{
		private string Constant;

		//////////////////////////////////////////////////////////////////////////////////////
		public SEConstant(ELParserImp Parser, string strConstant)
			: base(Parser)
		{
			Type = ELType.Number;
			Constant = strConstant;

			IsInput = true;
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public SEConstant(SEConstant node)
			: base(node)
		{
			// Copy constructor used by Clone. The base copy carries the shared node state, so only
			// the constant text is copied here.
			Constant = node.Constant;
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public override SENode Clone()
		{
			return new SEConstant(this);
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			return ConstantNameParser.ParseToValue(Constant);
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public override string GetELCode()
		{
			return Constant;
		}
	}
}

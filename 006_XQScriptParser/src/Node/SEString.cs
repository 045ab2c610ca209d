/*
 * A string literal node typed Str: surrounding double quotes are stripped on construction and put
 * back, with backslashes doubled, when translated to C++.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEString : SENode
	{
		public string Value;
		public SEString(ELParserImp Parser, string strValue) : base(Parser)
		{
			Type = ELType.Str;
			// Trim removes all leading and trailing quote characters, not just one pair.
			Value = strValue.Trim(new char[] { '\"' });
		}

		public SEString(SEString node) : base(node)
		{
			Value = node.Value;
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			return "\"" + Value.Replace(@"\",@"\\") + "\"";
		}

		public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
		{
			return this;
		}

		public override string GetELCode()
		{
			return Value;
		}

		public override SENode Clone()
		{
			return new SEString(this);
		}
	}
}

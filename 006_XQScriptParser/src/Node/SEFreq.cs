/*
 * Numeric node holding a frequency text. Translation emits the text verbatim, with no validation
 * or conversion.
 */
#nullable disable warnings
using BrideVo.Common;
using System;

namespace XQScriptParser.Node
{
	internal class SEFreq : SENode
	{
		private string m_strFreq;

		public SEFreq(ELParserImp Parser, string strFreq)
			: base(Parser)
		{
			Type = ELType.Number;
			m_strFreq = strFreq;
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			return m_strFreq;
		}
	}
}

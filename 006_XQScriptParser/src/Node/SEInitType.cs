/*
 * Node holding an init-type text. It captures the parser's current position at creation, so
 * translating it always raises E1040 at that spot, while GetELCode returns the text unchanged.
 */
#nullable disable warnings

namespace XQScriptParser.Node
{
	internal class SEInitType : SENode
	{
		private string m_strInitType;
		private int nLine, nPos;

		public SEInitType(ELParserImp Parser, string strInitType) : base(Parser)
		{
			m_strInitType = strInitType;
			nLine = Parser.m_parser.LineNumber;
			nPos = Parser.m_parser.LinePosition;
		}

		public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
		{
			throw new ELException("E1040", nLine, nPos, m_strInitType);
		}

		public override string GetELCode()
		{
			return m_strInitType;
		}
	}
}

/*
 * Syntax node that only stores an assignment text given at construction and exposes it read-only
 * through Assign.
 */
#nullable disable warnings

namespace XQScriptParser.Node
{
	internal class SEAssignMethod : SENode
	{
		private string m_strAssign;

		public SEAssignMethod(ELParserImp Parser, string strAssign) : base(Parser)
		{
			m_strAssign = strAssign;
		}

		public string Assign
		{ get { return m_strAssign; } }
	}
}

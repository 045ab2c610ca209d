/*
 * A list of statements whose translation emits each child in order through the translator and
 * yields no expression text.
 */
using System.Collections.Generic;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	public class SEStatement : SENodeList
	{
		public SEStatement(ELParserImp parser,params SENode[] nodes) : base(parser, nodes) { }

		public SEStatement(ELParserImp Parser) : base(Parser) { }

		/// <summary>A statement list with no parser position (built after parsing).</summary>
		public SEStatement() : base((ELParserImp)null) { }

		public SEStatement(SEStatement node) : base(node) { }

		public override void Add(SENode node)
		{
			// A nested statement is stored as one element rather than being passed to
			// SENodeList.Add.
			if (node is SEStatement)
			{
				Arguments.Add(node);
				return;
			}
			base.Add(node);
		}

		public override void AddRange(IEnumerable<SENode> list)
		{
			// Routes every element through Add so the overrides in subclasses apply.
			foreach (SENode node in list)
				Add(node);
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			foreach (SENode node in Arguments)
			{
				if (node != null)
					node.NodeTranslate(translator, bBreak, nTab);
			}

			return null;
		}
	}
}

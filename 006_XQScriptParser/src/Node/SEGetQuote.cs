/*
 * Parse-tree node for GetQuote, which reads a quote field by name. The constructor requires
 * exactly one string argument and resolves it as a Quote field with no frequency index.
 * Translation subscribes the quote symbol when the resolved field is a quote field. It then emits
 * FQ_DBL, FQ_STR or FQ_BOOL, chosen by the node's type. Indexing with a bars-back offset is
 * rejected.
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
	internal class SEGetQuote : SEGetFieldBase
	{
		public SEGetQuote(ELParserImp Parser, SENodeList args)
			: base(Parser, args)
		{

			// Any other argument count, including none, fails before Arguments[0] is read.
			if (Arguments.Count != 1)
				throw new ELException("E1035", LineNumber, LinePosition, "GetQuote", 1);


			// Only the type is checked, so any string-typed argument passes; its token text
			// becomes the field name.
			if (!Arguments[0].Type.Is(ELType.String))
			{
				throw new ELException("E1037", Arguments[0].LineNumber, Arguments[0].LinePosition, NodeName, 1, ELType.String);
			}

			InitField(Arguments[0].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, -1, FieldType.Quote);
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public SEGetQuote(SEGetQuote node)
			: base(node)
		{
		}
		
		//////////////////////////////////////////////////////////////////////////////////////
		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			if (FieldID.FieldType == FieldType.Quote)
			{
				// Subscription happens during translation, each time such a node is translated.
				translator.AddSubcribeQuoteSymbol(FieldID.XQTAId);
			}

			if (Type == ELType.Number)
			{
				return "FQ_DBL(" + FieldID.XQField + ")";
			}
			else if (Type == ELType.String)
			{
				return "FQ_STR(" + FieldID.XQField + ")";
			}
			else if (Type == ELType.Bool)
			{
				return "FQ_BOOL(" + FieldID.XQField + ")";
			}

			// Other types return null.
			return null;
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
		{
			// Quotes have no history, so any offset is an error.
			throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
		}

		//////////////////////////////////////////////////////////////////////////////////////
		public override string GetELCode()
		{
			return "GetQuote(" + Arguments[0].TokenText + ")";
		}
	}
}

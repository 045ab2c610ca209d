/*
 * Parse-tree node for GetFieldDate, which reads the date tied to a field value. Argument checks,
 * field resolution, frequency and parameter handling match GetField, but this node adds no score
 * and records no used field. The node itself is always numeric. Translation picks FieldDate or
 * StringFieldDate from the resolved field's own type and throws for any other type. Offsets from
 * indexing are folded as in GetField, and GetElCode rebuilds the GetFieldDate source form.
 */
#nullable disable warnings
using XQScriptParser.Object;
using XQScriptParser.Var;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo;
using System;
using System.Linq;

namespace XQScriptParser.Node
{
	internal class SEGetFieldDate : SEGetFieldBase
	{
		public SEGetFieldDate(ELParserImp Parser, SENodeList args)
			: base(Parser, args)
		{
			// Stores the parser's variable map in the inherited field before validation runs.
			varmap = Parser.m_varmap;

			CheckPraramCount();
			CalcNameParamIdx();

			if (FieldIdx != -1)
			{
				// Only a string literal names the field; the error position is one-based.
				if (!(Arguments[FieldIdx] is SEString))
					throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition, NodeName, FieldIdx + 1, ELType.String);

				InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
			}
			else
			{
				throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Field");
			}

			CheckFreq();

			XSFieldParam param = FieldID.Param;
			if (ParamIdx != -1 && param == null)
				throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);

			Param = InitParam(param, ParamIdx, FieldIdx);


			// The order_qty_order_price case forces the "O" frequency, as in GetField.
			if (FieldID.Freqs?.Contains(XSFreq.order_qty_order_price) == true)
			{
				sFreq = ConstantNameParser.ParseToValue("\"O\"");
				nFreq = (int)XSFreq.order_qty_order_price;
			}

			// The node is numeric whatever the field's type; that type only chooses the emitted
			// function.
			Type = ELType.Number;
		}

		public SEGetFieldDate(SEGetFieldDate node)
			: base(node)
		{
			sFreq = node.sFreq;
		}

		public override SENode Clone()
		{
			return new SEGetFieldDate(this);
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			AddTranslatorField(translator, nFreq, Param);

			string strBackRef = (BackReference == null) ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);
			string strParam = SetParam(Param, translator, bBreak, nTab);

			// Branches on FieldID.Type, not the node's Type, which the constructor set to Number.
			if (FieldID.Type == ELType.Number)
			{
				// The first argument of the emitted call is always an empty quoted string.
				return String.Format("FieldDate(\"{0}\", {1}, {2}, {3}{4})", "", FieldID.XQField, strBackRef, sFreq, strParam);
			}
			else if (FieldID.Type == ELType.String)
			{
				return String.Format("StringFieldDate(\"{0}\", {1}, {2}, {3}{4})", "", FieldID.XQField, strBackRef, sFreq, strParam);
			}

			// Fields that are neither number nor string abort translation.
			throw new Exception("");
		}

		public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
		{
			if (BackReference == null)
			{
				BackReference = nodeBB;
			}
			else if (BackReference is SENumber && nodeBB is SENumber)
			{
				SENumber BBRef = BackReference as SENumber;
				SENumber nodeBackN = nodeBB as SENumber;

				// Literal offsets add up at parse time: [2] then [3] becomes 5.
				BackReference = new SENumber(Parser, (BBRef.Value + nodeBackN.Value).ToString());
			}
			else
			{
				// Non-literal offsets become a runtime addition.
				BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
			}

			return this;
		}

		public override string GetELCode()
		{
			if (FreqIdx != -1)
			{
				if (BackReference == null)
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
				else
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
			}
			else
			{
				if (BackReference == null)
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + ")";
				else
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
			}
		}
	}
}

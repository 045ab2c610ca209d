/*
 * Parse-tree node for a GetField call, which reads a data field, optionally at a chosen frequency
 * and with a bars-back offset. The constructor validates the arguments through base-class helpers,
 * resolves the field, and checks the frequency and parameter. It then adds the function's score to
 * the script and records the field as used. NodeToBackRef folds successive index offsets into one
 * expression. NodeTranslate emits an F_DBL or F_STR call chosen by the node's type, and GetELCode
 * rebuilds the source form.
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
	internal class SEGetField : SEGetFieldBase
	{
		public SEGetField(ELParserImp Parser, SENodeList args)
			: base(Parser, args)
		{
			CheckPraramCount();
			CalcNameParamIdx();

			if (FieldIdx != -1)
			{
				// The field name must be a string literal; the error reports its position
				// one-based.
				if (!(Arguments[FieldIdx] is SEString))
					throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition, NodeName, FieldIdx + 1, ELType.String);

				// Field lookup depends on the script type and the parser's field priority, and
				// FreqIdx is passed along with the name.
				InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
			}
			else
			{
				throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Field");
			}

			CheckFreq();

			XSFieldParam param = FieldID.Param;
			// A parameter argument is an error when the resolved field defines no parameter.
			if (ParamIdx != -1 && param == null)
				throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
            
			Param = InitParam(param, ParamIdx, FieldIdx);


			// When a field's frequencies include order_qty_order_price, the frequency is
			// overridden with the constant for "O" and the matching numeric frequency.
			if (FieldID.Freqs?.Contains(XSFreq.order_qty_order_price) == true)
			{
				sFreq = ConstantNameParser.ParseToValue("\"O\"");
				nFreq = (int)XSFreq.order_qty_order_price;
			}

			Parser.CurrentScript.ScriptScore += BIFNameParser.Global.GetScore("GetField");

			HandleUsedField("", Param);
		}

		public SEGetField(SEGetField node)
			: base(node)
		{
			sFreq = node.sFreq;
		}

		public override SENode Clone()
		{
			return new SEGetField(this);
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			AddTranslatorField(translator, nFreq, Param);

			// With no back reference the offset is emitted as 0.
			string strBackRef = (BackReference == null) ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);
			string strParam = SetParam(Param, translator, bBreak, nTab);

			if (Type == ELType.Number)
			{
				return String.Format("F_DBL({0}, {1}, {2}{3})", FieldID.XQField, strBackRef, sFreq, strParam);
			}
			else if (Type == ELType.String)
			{
				return String.Format("F_STR({0}, {1}, {2}{3})", FieldID.XQField, strBackRef, sFreq, strParam);
			}
			else if (Type == ELType.Bool)
			{
				// Bool results reuse the numeric read and cast it.
				return String.Format("(bool)F_DBL({0}, {1}, {2}{3})", FieldID.XQField, strBackRef, sFreq, strParam);
			}

			// Types other than number, string and bool produce null.
			return null;
		}

		public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
		{
			if (BackReference == null)
			{
				// The first offset is taken as given.
				BackReference = nodeBB;
			}
			else if (BackReference is SENumber && nodeBB is SENumber)
			{
				SENumber BBRef = BackReference as SENumber;
				SENumber nodeBackN = nodeBB as SENumber;

				// Two literal offsets are summed at parse time, so GetField(...)[1] followed by
				// [2] becomes a single SENumber 3.
				BackReference = new SENumber(Parser, (BBRef.Value + nodeBackN.Value).ToString());
			}
			else
			{
				// Otherwise the offsets are joined into an addition expression that is evaluated
				// at run time.
				BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
			}

			return this;
		}

		public override string GetELCode()
		{
			if (FreqIdx != -1)
			{
				if (BackReference == null)
					return "GetField(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
				else
					return "GetField(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
			}
			else
			{
				if (BackReference == null)
					return "GetField(" + Arguments[FieldIdx].TokenText + ")";
				else
					return "GetField(" + Arguments[FieldIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
			}
		}

	}
}

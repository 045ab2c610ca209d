/*
 * Compiles a field-time lookup that yields a float or string. The constructor validates the
 * argument count and requires a string-literal field name, then resolves the field, checks the
 * frequency and builds the optional parameter. The index fields are read only after
 * CalcNameParamIdx runs. NodeToBackRef sums bar offsets, and both NodeTranslate and GetELCode
 * append them.
 */
using BrideVo.Script;
using System;
using System.Linq;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEGetFieldTime : SEGetFieldBase
	{
		public SEGetFieldTime(ELParserImp Parser, SENodeList args) : base(Parser, args)
		{
			CheckPraramCount();

			CalcNameParamIdx();

			// A missing field raises E1062, and a non-string field raises E1037 with its 1-based
			// position.
			if (FieldIdx != -1)
			{
				if (!(Arguments[FieldIdx] is SEString))
				{
					throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition, NodeName, FieldIdx + 1, ELType.ELT_STRING);
				}

				InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
			}
			else
			{
				throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Field");
			}

			CheckFreq();

			XSFieldParam xsFieldParam = FieldID.Param;
			// Naming a parameter for a field without one raises E1071.
			if (ParamIdx != -1 && xsFieldParam == null)
			{
				throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
			}

			Param = InitParam(xsFieldParam, ParamIdx, FieldIdx);

			// A frequency list containing 999 forces sFreq to the "O" constant and nFreq to 999.
			if (FieldID.Freqs?.Contains((XSFreq)999) ?? false)
			{
				sFreq = ConstantNameParser.ParseToValue("\"O\"");
				nFreq = 999;
			}
		}

		public SEGetFieldTime(SEGetFieldTime node) : base(node)
		{
			sFreq = node.sFreq;
		}

		public override SENode Clone()
		{
			return new SEGetFieldTime(this);
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			AddTranslatorField(translator, nFreq, Param);

			// The offset argument defaults to 0 when no back reference was given.
			string sBackRefs = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);
			string sParam = SetParam(Param, translator, bBreak, nTab);

			if (Type == ELType.ELT_FLOAT)
			{
				// The leading quoted slot is always an empty string; SEGetSymbolFieldTime puts its
				// symbol tag in the same slot.
				return string.Format("FieldTime(\"{0}\", {1}, {2}, {3}{4})", "", FieldID.XQField, sBackRefs, sFreq, sParam);
			}
            else if (Type == ELType.ELT_STRING)
			{
				return string.Format("StringFieldTime(\"{0}\", {1}, {2}, {3}{4})", "", FieldID.XQField, sBackRefs, sFreq, sParam);
			}

			// Any other result type throws instead of returning null.
			throw new Exception("");
		}

		/// <summary>
		/// Numeric offsets are summed into one SENumber, so [2] then [3] gives 5. Anything else is
		/// chained as a "+" expression.
		/// </summary>
		public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
		{
			if (BackReference == null)
			{
				BackReference = nodeBB;
			}
			else
			{
				if (BackReference is SENumber && nodeBB is SENumber)
				{
					SENumber sENumber = (BackReference as SENumber);
					SENumber sENumberArgs = (nodeBB as SENumber);
					BackReference = new SENumber(Parser, (sENumber.Value + sENumberArgs.Value).ToString());
				}
				else
				{
					BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
				}
			}

			return this;
		}

		/// <summary>
		/// The EL text always uses the fixed name GetFieldTime, with the frequency token only if
		/// present and the back reference in brackets.
		/// </summary>
		public override string GetELCode()
		{
			if (FreqIdx != -1)
			{
				if (BackReference == null)
				{
					return "GetFieldTime(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
				}
				else
				{
					return "GetFieldTime(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
			else
			{
				if (BackReference == null)
				{
					return "GetFieldTime(" + Arguments[FieldIdx].TokenText + ")";
				}
				else
				{
					return "GetFieldTime(" + Arguments[FieldIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
		}
	}
}

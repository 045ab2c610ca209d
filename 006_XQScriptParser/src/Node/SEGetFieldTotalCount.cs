/*
 * Compiles a field total-count lookup. The constructor validates the argument count, requires a
 * string-literal field, resolves it for the current script type, checks the frequency and builds
 * the optional parameter. NodeToBackRef accumulates offsets that NodeTranslate passes into a
 * FieldTotalCount call after registering the field with the translator.
 */
using BrideVo.Script;
using System;
using System.Linq;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEGetFieldTotalCount : SEGetFieldBase
    {
		public SEGetFieldTotalCount(ELParserImp Parser, SENodeList args) : base(Parser, args)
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
			// A parameter argument is only allowed when the field defines a parameter; otherwise
			// E1071 is raised.
			if (ParamIdx != -1 && xsFieldParam == null)
			{
				throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
			}

			Param = InitParam(xsFieldParam, ParamIdx, FieldIdx);

			// Fields listing frequency 999 use the "O" constant with nFreq 999.
			if (FieldID.Freqs?.Contains((XSFreq)999) ?? false)
			{
				sFreq = ConstantNameParser.ParseToValue("\"O\"");
				nFreq = 999;
			}
		}

		public SEGetFieldTotalCount(SEGetFieldTotalCount node) : base(node)
		{
			sFreq = node.sFreq;
		}

		public override SENode Clone()
		{
			return new SEGetFieldTotalCount(this);
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			AddTranslatorField(translator, nFreq, Param);

			string sBackRefs = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);
			string sParam = SetParam(Param, translator, bBreak, nTab);

			// Only a float result is emitted; any other type returns null.
			if (Type == ELType.ELT_FLOAT)
			{
				return string.Format("FieldTotalCount({0}, {1}, {2}{3})", FieldID.XQField, sBackRefs, sFreq, sParam);
			}

			return null;
		}

		/// <summary>
		/// Two numeric offsets are added into one SENumber, so [1] then [4] gives 5. Other
		/// combinations build a "+" expression.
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
		/// The EL text uses the fixed name GetFieldTotalCount, adding the frequency token when
		/// present and the bracketed back reference when set.
		/// </summary>
		public override string GetELCode()
		{
			if (FreqIdx != -1)
			{
				if (BackReference == null)
				{
					return "GetFieldTotalCount(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
				}
				else
				{
					return "GetFieldTotalCount(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
			else
			{
				if (BackReference == null)
				{
					return "GetFieldTotalCount(" + Arguments[FieldIdx].TokenText + ")";
				}
				else
				{
					return "GetFieldTotalCount(" + Arguments[FieldIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
		}
    }
}

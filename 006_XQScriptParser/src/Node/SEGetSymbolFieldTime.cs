/*
 * Compiles a field-time lookup for a given symbol. The StartWithSymbol variants of the count and
 * index helpers handle the extra leading argument. The constructor validates the symbol, field,
 * frequency and parameter, then sets the result type to float, which selects the SymbolFieldTime
 * branch. At translation the symbol becomes an input-index tag or upper-cased EL text. That tag is
 * passed to the field registration and placed as the first quoted call argument.
 */
using BrideVo.Script;
using System;
using System.Linq;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEGetSymbolFieldTime : SEGetFieldBase
	{
		public SEGetSymbolFieldTime(ELParserImp Parser, SENodeList args) : base(Parser, args)
		{
			varmap = Parser.m_varmap;
			CheckPraramCountStartWithSymbol();

			CalcNameParamIdxStartWithSymbol();

			CheckSymbol();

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
			// A parameter argument for a field without parameters raises E1071.
			if (ParamIdx != -1 && xsFieldParam == null)
			{
				throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
			}

			Param = InitParam(xsFieldParam, ParamIdx, FieldIdx);

			// A frequency list containing 999 switches to the "O" constant with nFreq 999.
			if (FieldID.Freqs?.Contains((XSFreq)999) ?? false)
			{
				sFreq = ConstantNameParser.ParseToValue("\"O\"");
				nFreq = 999;
			}

			// The result type is set to float after all checks, whatever the field is.
			Type = ELType.ELT_FLOAT;
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			string sTR_SYMBOL = string.Empty;

			// An input variable becomes "_" plus its input index, looked up with the quotes
			// stripped from its name, so an input at index 2 gives _2. Any other symbol uses its
			// EL text upper-cased.
			if (Arguments[SymbolIdx] is SEVarRefNode)
			{
				sTR_SYMBOL = "_" + (varmap.GetInputIndex((Arguments[SymbolIdx].TokenText.Replace("\"", "")))).ToString();
			}
			else
			{
				sTR_SYMBOL = Arguments[SymbolIdx].GetELCode().ToUpper();
			}

			// The field registration also receives the symbol tag.
			AddTranslatorField(translator, nFreq, Param, sTR_SYMBOL);

			string sBackRefs = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);
			string sParam = SetParam(Param, translator, bBreak, nTab);

			if (Type == ELType.ELT_FLOAT)
			{
				return string.Format("SymbolFieldTime(\"{0}\", {1}, {2}, {3}{4})", sTR_SYMBOL, FieldID.XQField, sBackRefs, sFreq, sParam);
			}
            else if (Type == ELType.ELT_STRING)
			{
				return string.Format("StringSymbolFieldTime(\"{0}\", {1}, {2}, {3}{4})", sTR_SYMBOL, FieldID.XQField, sBackRefs, sFreq, sParam);
			}

			// Result types other than float and string throw.
			throw new Exception("");
		}

		/// <summary>
		/// Numeric offsets are summed into one SENumber, so [2] then [1] gives 3. Other offsets
		/// build a "+" expression.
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
		/// The EL text uses the name GetFieldDate and leaves out the symbol argument. It holds only
		/// the field, the optional frequency and the bracketed back reference.
		/// </summary>
		public override string GetELCode()
		{
			if (FreqIdx != -1)
			{
				if (BackReference == null)
				{
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
				}
				else
				{
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
			else
			{
				if (BackReference == null)
				{
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + ")";
				}
				else
				{
					return "GetFieldDate(" + Arguments[FieldIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
		}
	}
}

/*
 * Compiles a field start-offset lookup. The constructor validates the argument count, requires a
 * string-literal field name, resolves the field for the current script type and checks the
 * frequency. It also builds the optional field parameter. FieldIdx, FreqIdx and ParamIdx are read
 * only after CalcNameParamIdx has run. NodeToBackRef folds bar offsets into BackReference, and
 * NodeTranslate registers the field with the translator before emitting a float or string call
 * that carries that offset.
 */
using BrideVo.Script;
using System;
using System.Linq;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEGetFieldStartOffset : SEGetFieldBase
    {
		public SEGetFieldStartOffset(ELParserImp Parser, SENodeList args) : base(Parser, args)
		{
			varmap = Parser.m_varmap;
			CheckPraramCount();

			CalcNameParamIdx();

			// A missing field argument raises E1062. A field given as anything but a string
			// literal raises E1037, reporting its 1-based position.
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
			// A parameter argument passed for a field that defines no parameter is rejected with
			// E1071.
			if (ParamIdx != -1 && xsFieldParam == null)
			{
				throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
			}

			Param = InitParam(xsFieldParam, ParamIdx, FieldIdx);

			// When the field's frequency list contains 999, sFreq and nFreq are replaced by the
			// "O" constant and 999. A null list leaves them as they are.
			if (FieldID.Freqs?.Contains((XSFreq)999) ?? false)
			{
				sFreq = ConstantNameParser.ParseToValue("\"O\"");
				nFreq = 999;
			}
		}

		public SEGetFieldStartOffset(SEGetFieldStartOffset node) : base(node)
		{
			sFreq = node.sFreq;
		}

		public override SENode Clone()
		{
			return new SEGetFieldStartOffset(this);
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			AddTranslatorField(translator, nFreq, Param);

			// Without a back reference the offset argument is 0. sParam is appended straight after
			// sFreq, with no separator added here.
			string sBackRefs = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);
			string sParam = SetParam(Param, translator, bBreak, nTab);

			if (Type == ELType.ELT_FLOAT)
			{
				return string.Format("FieldStartOffset({0}, {1}, {2}{3})", FieldID.XQField, sBackRefs, sFreq, sParam);
			}
			else if (Type == ELType.ELT_STRING)
			{
				return string.Format("StringFieldStartOffset({0}, {1}, {2}{3})", FieldID.XQField, sBackRefs, sFreq, sParam);
			}

			// Result types other than float and string yield null.
			return null;
		}

		/// <summary>
		/// Repeated back references add up. Two numeric offsets fold into one SENumber, so [1] then
		/// [2] gives 3. Any other pair becomes a "+" expression node. Returns this node so it stays
		/// in place in the tree.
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
		/// Rebuilds script text from the raw argument tokens. The frequency appears only when one
		/// was given, and the summed back reference follows in brackets.
		/// </summary>
		public override string GetELCode()
		{
			if (FreqIdx != -1)
			{
				if (BackReference == null)
				{
					// The EL text uses the script function name.
					return NodeName + "(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
				}
				else
				{
					return NodeName + "(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
			else
			{
				if (BackReference == null)
				{
					return NodeName + "(" + Arguments[FieldIdx].TokenText + ")";
				}
				else
				{
					return NodeName + "(" + Arguments[FieldIdx].TokenText + ")[" + BackReference.GetELCode() + "]";
				}
			}
		}
	}
}

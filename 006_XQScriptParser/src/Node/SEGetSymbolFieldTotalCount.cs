/*
 * Parses a call that reads a total count for a symbol's field and turns it into a
 * Symbol_FieldTotalCount call. The constructor runs the shared symbol-field sequence: count check,
 * position calculation, symbol check, field resolution from a string literal, frequency check,
 * then parameter validation. The constructor does not set Type. NodeTranslate emits text only when
 * Type is Double and returns null for any other type. Back references are merged into one offset
 * expression, and GetELCode yields null.
 */
using BrideVo.Script;
using System;
using System.Linq;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEGetSymbolFieldTotalCount : SEGetFieldBase
    {
        public SEGetSymbolFieldTotalCount(ELParserImp Parser, SENodeList args)
            : base(Parser, args)
        {
            CheckPraramCountStartWithSymbol();
            CalcNameParamIdxStartWithSymbol();
            CheckSymbol();

            // A missing field argument raises E1062; a field argument that is not a string literal
            // raises E1037 with its 1-based position.
            if (FieldIdx != -1)
            {
                if (!(Arguments[FieldIdx] is SEString))
                {
                    throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition,
                        NodeName, FieldIdx + 1, ELType.String);
                }

                InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
            }
            else
            {
                throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Field");
            }

            CheckFreq();
            var p = FieldID.Param;

            // E1071 is raised when a parameter argument is given but the resolved field defines no
            // Param.
            if (ParamIdx != -1 && p == null)
            {
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(p, ParamIdx, FieldIdx);

            // Fields listing the O frequency override the frequency with O in both its text and
            // numeric forms.
            if (FieldID.Freqs?.Contains(XSFreq.O) == true)
            {
                sFreq = ConstantNameParser.ParseToValue("\"O\"");
                nFreq = (int)XSFreq.O;
            }
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string sSymbol = string.Empty;
            // A variable symbol is emitted as "_" plus its input index, e.g. "_0" for index 0,
            // while a literal symbol is upper-cased.
            if (Arguments[SymbolIdx] is SEVarRefNode)
            {
                sSymbol = "_" + varmap.GetInputIndex(Arguments[SymbolIdx].TokenText.Replace("\"", ""));
            }
            else
            {
                sSymbol = Arguments[SymbolIdx].GetELCode().ToUpper();
            }

            // The field is registered with the translator before the call text is returned.
            AddTranslatorField(translator, nFreq, Param, sSymbol);

            string sBR = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            string sParam = SetParam(Param, translator, bBreak, nTab);

            if (Type == ELType.Double)
            {
                return $"Symbol_FieldTotalCount(\"{sSymbol}\", {FieldID.XQField}, {sBR}, {sFreq}{sParam})";
            }

            return null;
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The first back reference is stored as is. Numeric pairs are summed, e.g. 2 and 5
            // give 7, and other pairs are joined with "+".
            if (BackReference == null)
            {
                BackReference = nodeBB as SENode;
            }
            else if ((BackReference is SENumber) && (nodeBB is SENumber))
            {
                SENumber src1 = BackReference as SENumber;
                SENumber src2 = nodeBB as SENumber;

                BackReference = new SENumber(Parser, (src1.Value + src2.Value).ToString()) as SENode;
            }
            else
            {
                BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB) as SENode;
            }

            return this;
        }

        public override string GetELCode()
        {
            return null;
        }
    }
}

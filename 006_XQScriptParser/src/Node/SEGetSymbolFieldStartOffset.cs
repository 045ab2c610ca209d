/*
 * Parses a call that reads a start offset of a symbol's field and turns it into a
 * Symbol_FieldStartOffset call, or its string variant. Construction follows the same sequence as
 * the other symbol-field nodes: count check, position calculation, symbol check, field resolution
 * from a string literal, frequency check, then parameter validation. Unlike the date node, the
 * constructor does not set Type, so NodeTranslate picks the call name from the Type the node
 * already has. Back references are merged the same way as for the other symbol-field nodes.
 */
using BrideVo.Script;
using System;
using System.Linq;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEGetSymbolFieldStartOffset : SEGetFieldBase
    {
        public SEGetSymbolFieldStartOffset(ELParserImp Parser, SENodeList args)
            : base(Parser, args)
        {
            CheckPraramCountStartWithSymbol();
            CalcNameParamIdxStartWithSymbol();
            CheckSymbol();

            // The field argument is required (E1062 when absent) and must be a string literal
            // (E1037 with its 1-based position).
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

            // A parameter argument is only allowed when the resolved field defines a Param;
            // otherwise E1071 names the field.
            if (ParamIdx != -1 && p == null)
            {
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(p, ParamIdx, FieldIdx);

            // A field whose frequency list contains O forces both sFreq and nFreq to O.
            if (FieldID.Freqs?.Contains(XSFreq.O) == true)
            {
                sFreq = ConstantNameParser.ParseToValue("\"O\"");
                nFreq = (int)XSFreq.O;
            }
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string sSymbol = string.Empty;
            // A variable symbol becomes "_" plus its input index with quotes removed, and a
            // literal symbol is upper-cased.
            if (Arguments[SymbolIdx] is SEVarRefNode)
            {
                sSymbol = "_" + varmap.GetInputIndex(Arguments[SymbolIdx].TokenText.Replace("\"", ""));
            }
            else
            {
                sSymbol = Arguments[SymbolIdx].GetELCode().ToUpper();
            }

            // The field is registered with the translator before the call text that refers to it
            // is built.
            AddTranslatorField(translator, nFreq, Param, sSymbol);

            string sBR = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            string sParam = SetParam(Param, translator, bBreak, nTab);

            // Double selects Symbol_FieldStartOffset and String selects
            // Symbol_StringFieldStartOffset; for any other type null is returned.
            if (Type == ELType.Double)
            {
                return $"Symbol_FieldStartOffset(\"{sSymbol}\", {FieldID.XQField}, {sBR}, {sFreq}{sParam})";
            }
            else if (Type == ELType.String)
            {
                return $"Symbol_StringFieldStartOffset(\"{sSymbol}\", {FieldID.XQField}, {sBR}, {sFreq}{sParam})";
            }

            return null;
        }

    
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Repeated back references accumulate: two numbers are summed into one SENumber, e.g.
            // 1 and 3 give 4, and any other pair becomes a "+" expression.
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
            // This node produces no script text and returns null.
            return null;
        }
    }
}

/*
 * Parses a call that reads a date value of a field for a given symbol, and turns it into a
 * SymbolFieldDate call for the translator. The constructor validates the argument count, locates
 * the symbol, field, frequency and parameter positions through the base helpers, requires the
 * field name as a string literal, and resolves it with InitField. After that it checks the
 * frequency and parameter arguments against the resolved field. NodeTranslate registers the field
 * with the translator before emitting the call. NodeToBackRef merges repeated back references into
 * one offset, and GetELCode rebuilds script text.
 */
using BrideVo.Script;
using System;
using System.Linq;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEGetSymbolFieldDate : SEGetFieldBase
    {
        public SEGetSymbolFieldDate(ELParserImp Parser, SENodeList args)
            : base(Parser, args)
        {
            // The count check and the index calculation must run first, because every later step
            // reads SymbolIdx, FieldIdx, FreqIdx and ParamIdx.
            CheckPraramCountStartWithSymbol();
            CalcNameParamIdxStartWithSymbol();
            CheckSymbol();

            // The field argument is required; without it E1062 is raised. When present it must be
            // a string literal, otherwise E1037 names its 1-based position.
            if (FieldIdx != -1)
            {
                if (!(Arguments[FieldIdx] is SEString))
                {
                    throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition,
                        NodeName, FieldIdx + 1, ELType.String);
                }

                // FreqIdx and the parser's field priority go along so that the field lookup can
                // take the frequency argument into account.
                InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
            }
            else
            {
                throw new ELException("E1062", LineNumber, LinePosition, NodeName, "Field");
            }

            CheckFreq();
            var p = FieldID.Param;

            // A parameter argument given for a field that defines no Param is rejected with E1071,
            // which names the field text.
            if (ParamIdx != -1 && p == null)
            {
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition, Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(p, ParamIdx, FieldIdx);

            // When the resolved field lists the O frequency, both the emitted frequency text and
            // its numeric form are switched to O, whatever frequency was given.
            if (FieldID.Freqs?.Contains(XSFreq.O) == true)
            {
                sFreq = ConstantNameParser.ParseToValue("\"O\"");
                nFreq = (int)XSFreq.O;
            }

            // The result type is fixed to Double here, so NodeTranslate takes the SymbolFieldDate
            // branch.
            Type = ELType.Double;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string sSymbol = string.Empty;
            // A symbol held in a variable becomes "_" plus that variable's input index, with
            // quotes stripped from its name, e.g. index 2 gives "_2". A literal symbol is
            // upper-cased instead.
            if (Arguments[SymbolIdx] is SEVarRefNode)
            {
                sSymbol = "_" + varmap.GetInputIndex(Arguments[SymbolIdx].TokenText.Replace("\"",""));
            }
            else
            {
                sSymbol = Arguments[SymbolIdx].GetELCode().ToUpper();
            }

            // The field must be registered with the translator under this symbol and frequency
            // before the call text that uses it is returned.
            AddTranslatorField(translator, nFreq, Param, sSymbol);

            // With no back reference the offset argument is "0".
            string sBR = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            string sParam = SetParam(Param, translator, bBreak, nTab);

            if (Type == ELType.Double)
            {
                return $"SymbolFieldDate(\"{sSymbol}\", {FieldID.XQField}, {sBR}, {sFreq}{sParam})";
            }
            else if (Type == ELType.String)
            {
                return $"StringSymbolFieldDate(\"{sSymbol}\", {FieldID.XQField}, {sBR}, {sFreq}{sParam})";
            }

            throw new Exception("");
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The first back reference is stored as is. Two numeric ones are folded into one
            // number, e.g. an existing 1 and a new 2 become 3. Any other pair becomes a "+"
            // expression.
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
            // The rebuilt text includes the frequency only when it was given, and appends [offset]
            // only when there is a back reference.
            if (FreqIdx != -1)
            {
                if (BackReference == null)
                {
                    return "GetFieldDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
                }
                else
                {
                    return "GetFieldDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")[" + BackReference.GetELCode()+ "]";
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

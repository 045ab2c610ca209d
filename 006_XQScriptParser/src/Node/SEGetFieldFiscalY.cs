/*
 * Resolves a fiscal-year lookup on a named field. The constructor requires the field as a string
 * literal, rejects a frequency argument, and validates the optional parameter. It then replaces
 * the field with a special year field chosen by the field's group, and fixes the frequency to the
 * constant "O" with nFreq 999. NodeTranslate registers the field and emits an F_DBL call, and
 * NodeToBackRef accumulates the bar offset used in that call. The node's type is numeric.
 */
using System;
using BrideVo.Script;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEGetFieldFiscalY : SEGetFieldBase
    {
        public SEGetFieldFiscalY(ELParserImp Parser, String FunctionName, SENodeList args) 
            : base(Parser, args)
        {
            varmap = Parser.m_varmap;
            FunctionLiteral = FunctionName;

            // CalcNameParamIdx sets FieldIdx, FreqIdx and ParamIdx, each -1 when that argument is
            // absent. The field argument must be an SEString, otherwise E1037 names its one-based
            // position.
            CheckPraramCount();

            CalcNameParamIdx();
            if (FieldIdx != -1)
            {
                if (typeof(SEString) != Arguments[FieldIdx].GetType())
                {                    
                    throw new ELException("E1037", Arguments[FieldIdx].LineNumber,Arguments[FieldIdx].LinePosition
                        , FunctionLiteral, FieldIdx + 1, ELType.StringType);
                }
                InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
            }
            else
            {
                throw new ELException("E1062", LineNumber, LinePosition, FunctionLiteral, "Field");
            }

            // A frequency argument is refused because the constructor fixes the frequency itself
            // at the end.
            if (FreqIdx != -1)
            {
                throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, 1);
            }
            
            XSFieldParam tempParam = FieldID.Param;
            // A parameter argument is accepted only when the resolved field defines a parameter.
            if (ParamIdx != -1 && tempParam == null)
            {                
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber,Arguments[ParamIdx].LinePosition,Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(tempParam, ParamIdx, FieldIdx);

            Type = ELType.NumberType;

            // An unresolved field or a field in the price group is rejected before any group
            // mapping.
            if ((FieldID == null ? true : FieldID.Group == (int)GroupEnum.PRICE))
            {
                throw new ELException("E1088" ,Arguments[FieldIdx].LineNumber,Arguments[FieldIdx].LinePosition
                    , FunctionLiteral,FieldID.Names[GroupEnum.PRICE.ToInt() + 1]);
            }

            // The EPS, OTHERS and EPSREPORTED groups are each swapped for a special year field
            // built from the original field. The catch turns any exception raised here, including
            // the explicit throw for other groups, into the same E1088 error at the field
            // argument.
            try
            {
                if (FieldID.Group == (int)GroupEnum.EPS)
                {
                    FieldID = new XQScriptParser.Object.XSField(SpecialField["EPSEstimatedFiscalYear"], FieldID);
                }
                else if (FieldID.Group == (int)GroupEnum.OTHERS)
                {
                    FieldID = new XQScriptParser.Object.XSField(SpecialField["FiscalYear"], FieldID);
                }
                else if (FieldID.Group == (int)GroupEnum.EPSREPORTED)
                {
                    FieldID = new XQScriptParser.Object.XSField(SpecialField["EPSReportedYear"], FieldID);
                } else
                {
                    throw new ELException("E1088" , Arguments[FieldIdx].LineNumber,Arguments[FieldIdx].LinePosition
                        ,FunctionLiteral,FieldID.Names[GroupEnum.PRICE.ToInt() + 1]);
                }
            }
            catch (Exception)
            {
                throw new ELException("E1088" ,Arguments[FieldIdx].LineNumber,Arguments[FieldIdx].LinePosition
                    ,FunctionLiteral, FieldID.Names[GroupEnum.PRICE.ToInt() + 1]);
            }

            // sFreq holds the parsed value of the constant "O", and nFreq 999 is what
            // NodeTranslate hands to AddTranslatorField.
            sFreq = ConstantNameParser.ParseToValue("\"O\"");
            nFreq = 999;
        }

        public SEGetFieldFiscalY(SEGetFieldFiscalY node)
            : base(node)
        {
            sFreq = node.sFreq;
        }
        public override SENode Clone()
        {
            return new SEGetFieldFiscalY(this);
        }
        /// <summary>
        /// The field is registered with the translator before the call text is built. The output is
        /// F_DBL(field, offset, frequency followed by the parameter text), with offset "0" when
        /// there is no back reference. Only number-typed fields translate; any other type throws.
        /// </summary>
        public override String NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            AddTranslatorField(translator, nFreq, Param, null);

            String strBackRef = (BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab));
            string strParam = SetParam(Param, translator, bBreak, nTab);

            if (FieldID.Type == ELType.NumberType)
            {
                return "F_DBL(" + FieldID.XQField + ", " + strBackRef + ", " + sFreq + strParam + ")";
            }
            else
                throw new Exception("");
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Offsets accumulate. Two numeric literals such as 1 and 2 become one SENumber "3",
            // and anything else is chained into a "+" expression.
            if (BackReference == null)
                BackReference = nodeBB;
            else if (BackReference is SENumber && nodeBB is SENumber)
            {
                SENumber value1 = BackReference as SENumber;
                SENumber value2 = nodeBB as SENumber;
                BackReference = new SENumber(Parser, (value1.Value + value2.Value).ToString());
            }
            else BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
            return this;
        }

        public override string GetELCode()
        {
            if (FreqIdx != -1)
            {
                if (BackReference == null)
                    return "GetFieldFiscalY(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
                else
                    return "GetFieldFiscalY(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")" + "[" + BackReference.GetELCode() + "]";
            }
            else
            {
                if (BackReference == null)
                    return "GetFieldFiscalY(" + Arguments[FieldIdx].TokenText + ")";
                else
                    return "GetFieldFiscalY(" + Arguments[FieldIdx].TokenText + ")" + "[" + BackReference.GetELCode() + "]";
            }
        }
    }
}

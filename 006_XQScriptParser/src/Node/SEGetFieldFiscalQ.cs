/*
 * Node for GetFieldFiscalQ, which replaces a data field with a special quarter field chosen by the
 * field's group. The constructor checks arguments in a fixed order: the field must be a string
 * literal, no frequency may be given, and an extra parameter needs the field's support. It then
 * swaps FieldID for the special field and pins the frequency. NodeTranslate registers the field
 * with the translator and emits an F_DBL call carrying any accumulated back reference, and
 * GetELCode rebuilds the script text.
 */
using System;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;


namespace XQScriptParser.Node
{
    internal class SEGetFieldFiscalQ : SEGetFieldBase
    {
        // INSTANCE CONSTRUCTOR
        public SEGetFieldFiscalQ(ELParserImp Parser, string FunctionName, SENodeList args)
            : base(Parser, args)
        {
            // Some initial job
            varmap = Parser.m_varmap;
            FunctionLiteral = FunctionName;

            // Check paramter count
            CheckPraramCount();

            // Calc the index of special paramter
            CalcNameParamIdx();


            // CalcNameParamIdx, run just above, fills FieldIdx, FreqIdx and ParamIdx, and each is
            // compared with -1 to mean an argument was not given. A missing field raises E1062.
            if (FieldIdx != -1)
            {
                // The field name must be written as a string literal. The error reports a 1-based
                // position, so index 0 is reported as 1.
                if (Arguments[FieldIdx] is SEString == false)
                {
                    throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition, new object[] { FunctionLiteral, (FieldIdx + 1), ELType.EL_STRING });
                }
                InitField(Arguments[FieldIdx].TokenText, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
            }
            else
            {
                throw new ELException("E1062", LineNumber, LinePosition, new object[] { FunctionLiteral, "Field" });
            }




            // Confirm the Frequency

            if (FreqIdx != -1)
            { // We don't allow you specify any frequency
                throw new ELException("E1035", LineNumber, LinePosition
                    , new object[] { FunctionLiteral, 1 });
            }



            // Confirm Special Parameter

            XSFieldParam SpecialParam = FieldID.Param;
            // An extra parameter is rejected when the resolved field defines no Param. Otherwise
            // InitParam builds Param from the field's definition and the argument positions.
            if (ParamIdx != -1 && SpecialParam == null)
            { // Invalid paramter
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition
                    , Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(SpecialParam, ParamIdx, FieldIdx);

            Type = ELType.EL_DOUBLE;

            // Check whether the field exists
            if (FieldID == null)
            {
                throw new ELException("E1088", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition,
                    new object[] { FunctionLiteral, FieldID.Names[950] });
            }

            // [EPS] Group => [EPSEstimatedFiscalQuarter] Group
            try
            {

                // Each accepted group value replaces FieldID with a new XSField built from a
                // SpecialField entry and the original field. Any other group raises E1088.
                if (FieldID.Group == 10)
                {
                    FieldID = new XSField(SpecialField["EPSEstimatedFiscalQuarter"], FieldID);
                }
                else if (FieldID.Group == 2)
                {
                    FieldID = new XSField(SpecialField["FiscalQuarter"], FieldID);
                }
                else if (FieldID.Group == 13)
                {
                    FieldID = new XSField(SpecialField["EPSReportedQuarter"], FieldID);
                }
                else
                {
                    throw new ELException("E1088", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition,
                        new object[] { FunctionLiteral, FieldID.Names[950] });
                }
            }
            catch(Exception)
            {
                // Any failure in the lookup is rethrown as the same E1088 at the field argument's
                // position. This includes a key absent from SpecialField as well as the E1088
                // raised above.
                throw new ELException("E1088", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition,
                        new object[] { FunctionLiteral, FieldID.Names[950] });
            }
            

            // The frequency is fixed here whatever the script wrote. sFreq goes into the
            // translated text and nFreq is passed to AddTranslatorField.
            sFreq = ConstantNameParser.ParseToValue("\"O\"");
            nFreq = 999;
        }


        // COPY CONSTRUCTOR
        public SEGetFieldFiscalQ(SEGetFieldFiscalQ node): base(node)
        {
            sFreq = node.sFreq;
        }


        // DEEP-COPY METHOD
        public override SENode Clone() { return new SEGetFieldFiscalQ(this); }


        // NODE-TRANSLATING METHOD
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            AddTranslatorField(translator, nFreq, Param);

            // Without a back reference the offset is the literal 0. For example,
            // GetFieldFiscalQ("X") becomes F_DBL(<XQField>, 0, <sFreq>) followed directly by the
            // parameter text.
            string bb = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            string parameters = this.SetParam(Param, translator, bBreak, nTab);


            // Only double-typed fields produce output, and any other field type throws.
            if (FieldID.Type == ELType.EL_DOUBLE)
            {
                return String.Format("F_DBL({0}, {1}, {2}{3})", FieldID.XQField, bb, sFreq, parameters);
            }

            throw new Exception("");
        }



        // BACK-REFERENCE METHOD
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Offsets accumulate. For example, [1] followed by [2] is folded into the single
            // number 3, while a non-numeric offset is joined with a '+' expression.
            if (BackReference == null)
            {
                BackReference = nodeBB;
            }
            else
            {
                if ((BackReference is SENumber) && (nodeBB is SENumber))
                {
                    SENumber num1 = BackReference as SENumber;
                    SENumber num2 = nodeBB as SENumber;

                    BackReference = new SENumber(Parser, (num1.Value + num2.Value).ToString());
                }
                else
                    BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
            }
            return this;
        }


        // EL-CODE-GENERATING METHOD
        public override string GetELCode()
        {
            // Rebuilds the script call from the argument texts as written and appends any back
            // reference in brackets, e.g. GetFieldFiscalQ("X")[2].
            if (FreqIdx != -1)
            {
                
                if (BackReference == null)
                {
                    return "GetFieldFiscalQ(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
                }
                else
                {
                    return "GetFieldFiscalQ(" + Arguments[FieldIdx].TokenText + "," +Arguments[FreqIdx].TokenText + ")" + "[" + BackReference.GetELCode() + "]";
                }
            }
            else
            {
                if (BackReference == null)
                {
                    return "GetFieldFiscalQ(" + Arguments[FieldIdx].TokenText + ")";
                }
                else
                {
                    return "GetFieldFiscalQ(" + Arguments[FieldIdx].TokenText + ")" + "[" + BackReference.GetELCode() + "]";
                }
            }
        }
    }
}

/*
 * Node for GetFieldPublishDate, which replaces a data field with the Publish special field. The
 * constructor requires the field argument as a string literal and lets CheckFreq validate any
 * frequency, which is allowed here unlike in GetFieldFiscalQ. It then builds the optional
 * parameter and accepts only fields of group 2 or 10. NodeTranslate registers the wrapped field
 * and emits a GetField call with offset, frequency and parameters, and GetELCode reproduces the
 * script form.
 */
using System;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;


namespace XQScriptParser.Node
{
    internal class SEGetFieldPublishDate : SEGetFieldBase
    {
        #region Constructor

        // INSTANCE CONSTRUCTOR
        public SEGetFieldPublishDate(ELParserImp Parser, string FunctionName, SENodeList args)
            : base(Parser, args)
        {
            // Some initial job
            varmap = Parser.m_varmap;
            FunctionLiteral = FunctionName;

            // Check paramter count
            CheckPraramCount();

            // Calc the index of special paramter
            CalcNameParamIdx();


            if (FieldIdx != -1)
            {
                // Any field argument other than a string literal raises E1037 with its 1-based
                // position.
                if (Arguments[FieldIdx] is SEString == false)
                {
                    throw new ELException("E1037", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition, new object[] { FunctionLiteral, FieldIdx + 1, ELType.EL_STRING });
                }
                InitField(Arguments[FieldIdx].TokenText,  (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);
            }
            else
            {
                throw new ELException("E1062", LineNumber, LinePosition, new object[] { FunctionLiteral, "Field" });
            }


            // Confirm the Frequency
            CheckFreq();

            
            // Confirm Param

            XSFieldParam SpecialParam = FieldID.Param;
            // A parameter argument needs a Param on the resolved field, or E1071 is raised at the
            // parameter's position.
            if (ParamIdx != -1 && SpecialParam == null)
            { // Invalid paramter
                throw new ELException("E1071", Arguments[ParamIdx].LineNumber, Arguments[ParamIdx].LinePosition
                    , Arguments[FieldIdx].TokenText);
            }

            Param = InitParam(SpecialParam, ParamIdx, FieldIdx);

            Type = ELType.EL_DOUBLE;


            // Check whether it's a fundamental field or not
            if (FieldID.Group != 2 && FieldID.Group != 10)
            {
                // Any group other than 2 or 10 raises this error, which carries the original
                // field's Names because FieldID is replaced only afterwards.
                throw new ELException("E1088", Arguments[FieldIdx].LineNumber, Arguments[FieldIdx].LinePosition,
                    new object[] { FunctionLiteral, FieldID.Names });
            }

            // The new XSField joins the Publish special field with the original field, and
            // translation reads this combined field.
            FieldID = new XSField(SpecialField["Publish"], FieldID);

        }


        // COPY CONSTRUCTOR
        public SEGetFieldPublishDate(SEGetFieldPublishDate node): base(node)
        {
            sFreq = node.sFreq;
        }

        #endregion Constructor



        // DEEP-COPY METHOD
        public override SENode Clone() { return new SEGetFieldPublishDate(this); }


        // NODE-TRANSLATING METHOD
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            AddTranslatorField(translator, nFreq, Param);

            // Without a back reference the offset is the literal 0. The call is emitted with the
            // field, the offset, sFreq and the parameter text joined directly after the first
            // argument.
            string bb = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            string parameters = this.SetParam(Param, translator, bBreak, nTab);


            // Only double-typed fields are translated, and other types throw.
            if (FieldID.Type == ELType.EL_DOUBLE)
            {
                return String.Format("GetField(\"{0}\", {1}, {2}, {3}{4})",
                    "", FieldID.XQField, bb, sFreq, parameters);
            }

            throw new Exception("");
        }



        // BACK-REFERENCE METHOD
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Offsets accumulate. Two numbers are summed into one SENumber, so [1] then [3] gives
            // 4, and anything else is joined with '+'.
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
            // The field and frequency texts are reproduced as written, and a back reference adds a
            // bracketed suffix.
            if (FreqIdx != -1)
            {
                if (BackReference == null)
                {
                    return "GetFieldPublishDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
                }
                else
                {
                    return "GetFieldPublishDate(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")" + "[" + BackReference.GetELCode() + "]";
                }
            }
            else
            {
                if (BackReference == null)
                {
                    return "GetFieldPublishDate(" + Arguments[FieldIdx].TokenText + ")";
                }
                else
                {
                    return "GetFieldPublishDate(" + Arguments[FieldIdx].TokenText + ")" + "[" + BackReference.GetELCode() + "]";
                }
            }
        }
    }
}

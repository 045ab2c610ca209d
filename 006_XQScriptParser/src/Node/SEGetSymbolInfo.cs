/*
 * Parses GetSymbolInfo with a single field-name string and picks one of two translation paths.
 * InitField looks the name up among symbol fields only. Fields flagged IsSupportTA are set up like
 * a regular field read on a fixed daily frequency and emitted as F_DBL calls. All other fields
 * keep the field's own type and are emitted as a typed BIF::GetSymbolInfo_* call carrying the
 * upper-cased default name. Back references are not allowed, and Clone copies FieldName and the
 * IsSupportTA flag.
 */
using System;
using System.Linq;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SEGetSymbolInfo : SEGetFieldBase
    {
        /// <summary>
        /// Upper-cased default name of the resolved field, used both in the generated call and in
        /// GetELCode.
        /// </summary>
        public string FieldName { get; protected set; }
        /// <summary>
        /// Chosen from the resolved field in InitField, and decides which translation path
        /// NodeTranslate takes.
        /// </summary>
        bool IsSupportTA { get; set; }

        public SEGetSymbolInfo(ELParserImp Parser, SENodeList args)
            : base(Parser, args)
        {
            // Exactly one argument is accepted (E1035), and it must be a string literal (E1037).
            if (Arguments.Count != 1)
            {
                throw new ELException("E1035",
                        LineNumber, LinePosition, NodeName, 1);
            }

            if (!(Arguments[0] is SEString))
            {
                throw new ELException("E1037",
                        LineNumber, LinePosition, NodeName, 1, ELType.String);
            }

            FieldLiteral = Arguments[0].TokenText;

            InitField();

            FieldName = FieldID.Names.DefaultName.ToUpper();
        }

        protected void InitField()
        {
            // The lookup is exact and limited to Symbol-type fields for the current script type;
            // no match raises E1030 with the script type's culture name.
            FieldID = XSFieldManager.QueryExact(FieldLiteral, (ScriptType)Parser.CurrentScript.Scripttype, new[] { FieldType.Symbol });

            // FieldLiteral로 XSField 찾음
            if (FieldID == null)
            {
                throw new ELException("E1030",
                    LineNumber, LinePosition, FieldLiteral, Parser.CurrentScript.Scripttype.ToCultureName());
            }

            IsSupportTA = FieldID.IsSupportTA;

            if (IsSupportTA == true)
            {
                // 가격, 거래량 필드의 경우 Freq::$Day 만 가능하다.
                sFreq = "FREQ::$Day";
                nFreq = (int)XSFreq._1Day;

                // This path uses no Param, and the base InitField re-resolves the field with the
                // frequency argument position and the parser's field priority.
                Param = null;

                InitField(FieldLiteral, (ScriptType)Parser.CurrentScript.Scripttype, FreqIdx, Parser.FieldPriority);

                // If the field lists the O frequency, it overrides the daily frequency set above.
                if (FieldID.Freqs?.Contains(XSFreq.O) == true)
                {
                    sFreq = ConstantNameParser.ParseToValue("\"O\"");
                    nFreq = (int)XSFreq.O;
                }

                // The script's score grows by the GetField score, and the field is recorded as
                // used with an empty symbol, as for a plain field read.
                Parser.CurrentScript.ScriptScore += BIFNameParser.Global.GetScore("GetField");

                HandleUsedField("", Param);

                // The early return skips the assignment below, so on this path Type stays at
                // whatever the base InitField left.
                return;
            }

            // Only fields without IsSupportTA reach here, and they take the result type straight
            // from the field definition.
            Type = FieldID.Type;
        }

        public SEGetSymbolInfo(SEGetSymbolInfo node)
            : base(node)
        {
            FieldName = node.FieldName;
            IsSupportTA = node.IsSupportTA;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (IsSupportTA == true)
            {
                // The field is registered without a symbol, and the F_DBL call always uses offset
                // 0 with sFreq.
                AddTranslatorField(translator, nFreq, Param, null);

                switch (Type)
                {
                    case ELType.Double:
                        return string.Format("F_DBL({0}, {1}, {2})", FieldID.XQField, 0, sFreq);
                    case ELType.Bool:
                        // 0이 아닌값은 모두 true
                        return string.Format("(bool)F_DBL({0}, {1}, {2})", FieldID.XQField, 0, sFreq);
                    case ELType.String:
                        // A string result cannot be produced on this path, so translation fails
                        // with E1082.
                        throw new ELException("E1082", LineNumber, LinePosition, "GetSymbolInfo", FieldLiteral);
                }

                // Types other than Double, Bool and String give an empty string.
                return string.Empty;
            }

            switch (Type)
            {
                case ELType.Double:
                    // The call name carries the result type, e.g. a Double field named PER becomes
                    // BIF::GetSymbolInfo_Double(this, "PER").
                    return "BIF::GetSymbolInfo_Double(this, \"" + FieldName + "\")";
                case ELType.Bool:
                    return "BIF::GetSymbolInfo_Bool(this, \"" + FieldName + "\")";
                case ELType.String:
                    return "BIF::GetSymbolInfo_String(this, \"" + FieldName + "\")";
            }

            return string.Empty;
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Indexing this call with a back reference is rejected with E1024 at the index node's
            // position.
            throw new ELException("E1024",
                nodeBB.LineNumber, nodeBB.LinePosition);
        }

        public override string GetELCode()
        {
            return "GetSymbolInfo(" + FieldName + ")";
        }

        public override SENode Clone()
        {
            return new SEGetSymbolInfo(this);
        }
    }
}

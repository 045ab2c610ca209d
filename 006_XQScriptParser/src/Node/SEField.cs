/*
 * Represents a reference to a data field, optionally shifted by a back-reference offset. The
 * constructor picks which field kinds a name may resolve to, based on the script type.
 * NodeToBackRef accumulates the offset expression. NodeTranslate registers the field with the
 * translator and emits an F_* macro for bar, define and brick fields or an FQ_* macro for quote
 * fields.
 */
using XQScriptParser.Var;
using Antlr;
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SEField : SEGetFieldBase
    {
        public SEField(ELParserImp Parser, string abbr, ScriptType stype) : base(Parser, null)
        {

            // Each listed script type passes its own set of field kinds to InitField. A script
            // type with no case here calls no InitField at all.
            switch (stype)
            {
                case ScriptType.Indicator:
                    InitField(abbr, stype, -1, FieldType.FIELD, FieldType.DEFINE, FieldType.QUOTE, FieldType.BRICK);
                    break;

                case ScriptType.Filter:
                    InitField(abbr, stype, -1, FieldType.FIELD, FieldType.DEFINE);
                    break;

                case ScriptType.Sensor:
                case ScriptType.AutoTrade:
                    InitField(abbr, stype, -1, FieldType.FIELD, FieldType.DEFINE, FieldType.QUOTE);
                    break;

                case ScriptType.Rank:
                case ScriptType.LocalRank:
                    InitField(abbr, stype, -1, FieldType.BRICK, FieldType.DEFINE);
                    break;

                // Functions read fields in their script type's own priority.
                case ScriptType.Function:
                case ScriptType.ValueFunction:
                    InitField(abbr, stype, -1);
                    break;
            }
        }

        /// <summary>
        /// Forwards to the first constructor, passing info as the parser; the parser and varMap
        /// arguments are not read.
        /// </summary>
        public SEField(ELNodeInfo info, ELParserImp parser, VarMap varMap, string abbr, ScriptType stype) : this((ELParserImp)info, abbr, stype)
        {
        }

        public SEField(SEField node)
            : base(node)
        {
            this.FieldLiteral = node.FieldLiteral;
            this.FieldID = node.FieldID;
            this.BackReference = node.BackReference;
        }
        public override SENode Clone()
        {
            return new SEField(this);
        }

        #region Format...
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // With no back-reference the index is "0"; otherwise it is the translated offset
            // expression.
            string strIndex = (BackReference == null) ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            if (FieldID.FieldType.Is(FieldType.FIELD, FieldType.DEFINE, FieldType.BRICK))
            {
                // The field is registered with the translator before its macro is returned. For
                // example, a double field whose offset translates to 2 gives "F_DBL(<field>, 2)".
                this.AddTranslatorField(translator, 0, null, null);

                if (Type == ELType.eDouble)
                    return "F_DBL(" + FieldID.XQField + ", " + strIndex + ")";

                if (Type == ELType.eString)
                    return "F_STR(" + FieldID.XQField + ", " + strIndex + ")";

                if (Type == ELType.eBool)
                    return "F_BOOL(" + FieldID.XQField + ", " + strIndex + ")";

                return null;
            }
            else if (FieldID.FieldType.Is(FieldType.QUOTE))
            {
                // Quote fields subscribe their symbol and take no index, since NodeToBackRef
                // refuses them an offset.
                translator.AddSubcribeQuoteSymbol(FieldID.XQTAId);

                if (Type == ELType.eDouble)
                    return "FQ_DBL(" + FieldID.XQField + ")";

                if (Type == ELType.eString)
                    return "FQ_STR(" + FieldID.XQField + ")";

                if (Type == ELType.eBool)
                    return "FQ_BOOL(" + FieldID.XQField + ")";

                return null;
            }

            throw new Exception("no field type");
        }
        #endregion

        #region read script...
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Quote fields reject any back-reference with E1024, reported at the offset
            // expression's position.
            if (FieldID.FieldType.Is(FieldType.QUOTE))
                throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);

            if (BackReference == null)
            {
                BackReference = nodeBB;
            }
            else if ((BackReference is SENumber) && (nodeBB is SENumber))
            {
                // Two numeric offsets are folded into one number, so an existing 1 and a new 2
                // give 3.
                SENumber nodeOld = BackReference as SENumber;
                SENumber nodeNew = nodeBB as SENumber;
                BackReference = new SENumber(Parser, (nodeOld.Value + nodeNew.Value).ToString());
            }
            else
            {
                // Any other mix is joined as a "+" SEBinaryExpression, whose constructor throws
                // E1042 unless both offsets have the same type.
                BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
            }

            return this;
        }

        #endregion
        public override string GetELCode()
        {
            if (BackReference != null)
            {
                // When an offset exists, the script text is rebuilt as literal[offset].
                return string.Format("{0}[{1}]", FieldLiteral, BackReference.GetELCode());
            }
            return FieldLiteral;
        }
    }
}

/*
 * Builds a Bool-typed symbol-field query, set up through the symbol-field setup, that produces no
 * code. Adding translator fields does nothing, and each translate path returns an empty string.
 * GetELCode rebuilds the source call text from the field token and, when one is given, the
 * frequency token.
 */
using System;
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using System.Runtime.CompilerServices;

using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SEIsSupportSymbolField : SEGetFieldBase
    {
        public SEIsSupportSymbolField(ELNodeInfo info, ELParserImp Parser, VarMap varMap, SENodeList args)
            : base(info, Parser, varMap, args)
        {
            Type = ELType.Bool;
            InitGetSymbolField();
        }

        /// <summary>
        /// Copy constructor; it also carries sFreq over from the source node.
        /// </summary>
        public SEIsSupportSymbolField(SEIsSupportSymbolField node)
            : base(node)
        {
            sFreq = node.sFreq;
        }

        public override string GetELCode()
        {
            // With FreqIdx at -1 the frequency is left out. For example, field Volume with
            // frequency W gives NodeName(Volume,W), and without a frequency it gives
            // NodeName(Volume).
            if (FreqIdx != -1)
            {
                return NodeName + "(" + Arguments[FieldIdx].TokenText + "," + Arguments[FreqIdx].TokenText + ")";
            }
            else
            {
                return NodeName + "(" + Arguments[FieldIdx].TokenText + ")";
            }
        }

        public override void AddTranslatorField(IELTranslator translator, int freq, SENode param_node = null, SENode symbol = null)
        {
        }

        protected override string BackReferenceTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Empty;
        }

        protected override string DefaultTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Empty;
        }

        protected override string IsStringFieldTranslate()
        {
            return string.Empty;
        }
    }
}

/*
 * Builds a Bool-typed field query that is checked like a field read but produces no code. Adding
 * translator fields does nothing, and each translate path returns an empty string. GetELCode
 * rebuilds the source call text from the field token and, when one is given, the frequency token.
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
    class SEIsSupportField : SEGetFieldBase
    {
        public SEIsSupportField(ELNodeInfo info, ELParserImp Parser, VarMap varMap, SENodeList args)
            : base(info, Parser, varMap, args)
        {
            Type = ELType.Bool;
            InitGetField();
        }
        /// <summary>
        /// Copy constructor; it also carries sFreq over from the source node.
        /// </summary>
        public SEIsSupportField(SEIsSupportField node)
            : base(node)
        {
            sFreq = node.sFreq;
        }
        public override string GetELCode()
        {
            // A FreqIdx of -1 leaves the frequency out. For example, field token Close with
            // frequency token D gives NodeName(Close,D), and without a frequency it gives
            // NodeName(Close).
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

/*
 * Defines two Bool-typed field-check nodes. Both return an empty default translation and route
 * back-reference wrapping through the shared base helper. SECheckField sets up as a plain field
 * read and marks the field as used. SECheckSymbolField sets up as a symbol-field read, adds the
 * built-in table's GetSymbolField score to the script's score, and marks the field as used for the
 * translated symbol argument. The copy constructors also carry sFreq over.
 */
using System;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using XQScriptParser.Node;
using BrideVo.Common;

using Antlr;
using System.Runtime.CompilerServices;


using XQScriptParser.Object;

namespace XQScriptParser
{
    class SECheckField : SEGetFieldBase
    {
        #region Private Fields
        private ELNodeInfo info;
        private VarMap varMap;
        private SENodeList args;
        #endregion

        public SECheckField(ELNodeInfo info, ELParserImp Parser, VarMap varMap, SENodeList args)
            : base(info, Parser, varMap, args)
        {
            Type = ELType.Bool;
            InitGetField();
            HandleUsedField();
        }
        public SECheckField(SECheckField node)
            : base(node)
        {
            sFreq = node.sFreq;
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
        protected override string DefaultTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Empty;
        }
    }
    class SECheckSymbolField : SEGetFieldBase
    {
        #region Private Fields
        private ELNodeInfo info;
        private VarMap varMap;
        private SENodeList args;
        #endregion
        public SECheckSymbolField(ELNodeInfo info, ELParserImp Parser, VarMap varMap, SENodeList args)
            : base(info, Parser, varMap, args)
        {
            Type = ELType.Bool;
            InitGetSymbolField();
            // The check is scored as GetSymbolField, so it costs the script as much as a
            // symbol-field read.
            Parser.CurrentScript.ScriptScore += BIFNameParser.Global.GetScore("GetSymbolField");
            // The symbol argument at SymbolIdx is translated for subscription using the base's
            // m_varMap, then passed to HandleUsedFieldWithSymbol.
            HandleUsedFieldWithSymbol(TranslateSymbolForSubscribe(m_varMap, Arguments[SymbolIdx]));
        }
        public SECheckSymbolField(SECheckSymbolField node)
            : base(node)
        {
            sFreq = node.sFreq;
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
        protected override string DefaultTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Empty;
        }
    }
}

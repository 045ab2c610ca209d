/*
 * Node for the DataAlign built-in. Building it adds a W0002 parse warning to the current script
 * that suggests SetAlign("ALL", 0) as a replacement. Translation emits a C++ call to
 * BIF::DataAlign as an argument-init statement and returns no expression text.
 */
using XQScriptParser.Object;
using System;
using BrideVo.Script;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    internal class SEDataAlign : SEBuiltinFunctionBase
    {
        public SEDataAlign(ELNodeInfo info, ELParserImp parser, SENodeList args)
            : base(info, "DataAlign", args)
        {
            InitFunction((ScriptType)parser.CurrentScript.Scripttype);

            parser.CurrentScript.ParseWarnings.Add(
                new ELWarning("W0002", NodeInfo, "DataAlign(0)", "SetAlign(\"ALL\", 0)"));
        }

        public SEDataAlign(SEDataAlign node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // Only the first argument is translated; the call is added as its own statement, so
            // the empty return leaves nothing inline.
            translator.AddCPPArgInitStatement("BIF::" + FunctionLiteral + "(this, " +
                Arguments[0].NodeTranslate(translator, bBreak, nTab) + ");");
            return String.Empty;
        }
    }
}

/*
 * Node for a built-in sound call. It translates its first argument and passes it after this to the
 * built-in function class, and it rejects any back reference.
 */
using BrideVo.Script;
using BrideVo.Common;
using System;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEPlaySound : SEBuiltinFunctionBase
    {
        public SEPlaySound(ELParserImp Parser, string strFuncName, SENodeList args) : base((ELParserImp)Parser, args)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
        }

        // NODE-TRANSLATING METHOD
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string soundname = Arguments[0].NodeTranslate(translator, bBreak, nTab);
            // One specific quoted literal is rewritten to "DefaultSound". The comparison is on the
            // translated text, quotes included, so every other text passes through unchanged.
            if (soundname.Equals("\"預設音效\""))
                soundname = "\"DefaultSound\"";

            return string.Format("{0}::{1}(this, {2})",
                       Category.BIF, // Class Name
                       FunctionLiteral, // Function Name
                       soundname);
        }

        // BACK-REFERENCE METHOD
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Indexing this call with a back reference is always an error, E1024 at the index's
            // position.
            throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
        }


        // COPY CONSTRUCTOR
        public SEPlaySound(SEPlaySound node)
            : base(node)
        { }

        // DEEP-COPY METHOD
        public override SENode Clone() { return new SEPlaySound(this); }
    }
}

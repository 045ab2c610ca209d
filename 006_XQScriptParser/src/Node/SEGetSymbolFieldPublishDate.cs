/*
 * Builds a symbol-field read node typed Float. The base constructor takes the arguments, and the
 * symbol-field setup runs after the type is set. Back-reference wrapping goes to the shared base
 * helper.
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
    class SEGetSymbolFieldPublishDate : SEGetFieldBase
    {

        public SEGetSymbolFieldPublishDate(ELNodeInfo info, ELParserImp Parser, VarMap varMap, SENodeList args)
            : base(info, Parser, varMap, args)
        {
            Type = ELType.Float;
            InitGetSymbolField();
        }
        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    }

}

/*
 * Base for built-in function nodes that keep a reference to the script document for later use. The
 * copy constructor shares the same ScriptDoc instead of copying it.
 */
using XQScriptParser.Object;
using BrideVo.Script;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    /// <summary>
    /// BIF function base class that keeps the script document
    /// </summary>
    internal class SESetScriptFunctionBase : SEBuiltinFunctionBase
    {
        protected ScriptDoc Script { get; set; }

        /// <summary>
        /// The arguments default to null and are passed to the base constructor unchanged.
        /// </summary>
        public SESetScriptFunctionBase(ELNodeInfo info, string strFuncName, ScriptDoc scriptDoc,
            SENodeList args = null)
                : base(info, strFuncName, args)
        {
            Script = scriptDoc;
        }

        protected SESetScriptFunctionBase(SESetScriptFunctionBase node)
            : base(node)
        {
            Script = node.Script;
        }
    }
}

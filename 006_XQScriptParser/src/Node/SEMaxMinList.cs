/*
 * Parses a built-in max or min over a list of values and emits a call on STRING_BUILTIN_FUNC_NAME
 * whose first argument is the number of values. The constructor only binds the name and arguments;
 * NodeTranslate then translates each argument in order and separates them with commas.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SEMaxMinList : SEBuiltinFunctionBase
    {
        public SEMaxMinList(ELParserImp parser, string name, SENodeList args)
            : base(parser, null)
        {
            InitFunction(name, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
        }

        public SEMaxMinList(SEMaxMinList node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The argument count goes first in the call, e.g. "3," for three values.
            string sParams = string.Format("{0},", Arguments.Count);
            string sArguments = null;
            if (Arguments != null && Arguments.Count > 0)
            {
                for (int i = 0; i < Arguments.Count; i++)
                {
                    // Double arguments are cast to double, except variables that are arrays, which
                    // are passed without a cast. For example, scalars a and b give
                    // <builtin>::<name>(2,(double)a,(double)b).
                    if (Arguments[i].Type == ELType.Double)
                    {
                        if (Arguments[i] is SEVarRefNode)
                        {
                            if (((SEVarRefNode)Arguments[i]).GetVar.IsArray == false)
                                sArguments += "(double)";
                        }
                        else
                        {
                            sArguments += "(double)";
                        }
                    }
                    sArguments += Arguments[i].NodeTranslate(translator, bBreak, nTab) + ',';
                }
            }

            // The trailing comma left by the loop is trimmed before the closing parenthesis.
            return string.Format("{0}::{1}({2}{3})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, sParams, sArguments.TrimEnd(','));
        }

        public override SENode Clone()
        {
            return new SEMaxMinList(this);
        }
    }
}

/*
 * SetInputName acts during parsing rather than at run time. It renames the input parameter at a
 * 1-based position in the script document's ParamList. Translation therefore emits nothing, and
 * GetELCode returns only the function name with empty parentheses.
 */
using XQScriptParser.Object;
using System;
using BrideVo.Script;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    internal class SESetInputName : SEBuiltinFunctionBase
    {
        public SESetInputName(ELNodeInfo info, ScriptDoc scriptDoc, SENodeList args)
            : base(info, "SetInputName", args)
        {
            InitFunction((ScriptType)scriptDoc.Scripttype);

            // Both arguments must be literals; the type checks come before the casts below.
            if (!(Arguments[0] is SENumber))
            {
                throw new ELException("E1037", info, FunctionLiteral, 1, "number");
            }
            if (!(Arguments[1] is SEString))
            {
                throw new ELException("E1037", info, FunctionLiteral, 2, "string");
            }

            SENumber sENum = Arguments[0] as SENumber;
            SEString sEString = Arguments[1] as SEString;
            // The position is 1-based: SetInputName(1, "x") targets ParamList[0]. With 3
            // parameters, any position outside 1 to 3 raises E1035 with the range "1 ~ 3".
            int index = sENum.GetValRoundOff - 1;
            string sValue = sEString.GetELCode();
            if (index < 0 || index >= scriptDoc.ParamList.Count)
            {
                throw new ELException("E1035", info, FunctionLiteral, string.Format("{0} ~ {1}", 1, scriptDoc.ParamList.Count));
            }
            BrideVo.Script.Property.Arg.Param param = scriptDoc.ParamList[index] as BrideVo.Script.Property.Arg.Param;
            // The name is assigned only when it differs other than by letter case, so a case-only
            // difference keeps the existing name.
            if (!(param.name.Equals(sValue, StringComparison.OrdinalIgnoreCase)))
            {
                param.name = sValue;
            }
        }

        public SESetInputName(SESetInputName node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return "";
        }
        
        public override string GetELCode()
        {
            return FunctionLiteral + "()";
        }
    }
}

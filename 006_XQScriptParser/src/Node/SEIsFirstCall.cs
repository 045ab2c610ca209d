/*
 * Node for a built-in function whose first argument must be a defined named constant. The
 * constant's integer value is captured at parse time and emitted after this in the translated
 * call.
 */
using BrideVo.Script;
using BrideVo.Common;
using System;
using XQScriptParser.Object;
namespace XQScriptParser.Node
{
    internal class SEIsFirstCall : SEBuiltinFunctionBase
    {
        /// <summary>
        /// Integer value of the constant argument, copied by the copy constructor so that clones
        /// translate the same way.
        /// </summary>
        public int firstcallType { get; set; }

        public SEIsFirstCall(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // An undefined name raises E0003 with its text stripped of surrounding double quotes.
            if (!ConstantNameParser.IsDefined(Arguments[0].TokenText))
            {
                throw new ELException("E0003", Arguments[0].LineNumber, Arguments[0].LinePosition, new object[] { Arguments[0].TokenText.Trim('"') });
            }

            firstcallType = ConstantNameParser.ParseToObject<int>(Arguments[0].TokenText);
        }


        public SEIsFirstCall(SEIsFirstCall node)
            : base(node)
        {
            firstcallType = node.firstcallType;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // For example, a constant worth 2 yields the BIF class name, then ::, the function
            // name and (this, 2).
            return string.Format("{0}::{1}(this, {2})",
               XQScriptParser.Object.Category.BIF, // Class Name
               FunctionLiteral, // Function Name
               firstcallType);
        }

        public override string GetELCode()
        {
            return FunctionLiteral + "()";
        }

        public override SENode Clone()
        {
            return new SEIsFirstCall(this);
        }
    }
}

/*
 * Compiles an alert statement into C++ text. The constructor checks the arguments. NodeTranslate
 * declares a string stream member for this alert and emits per-bar code that writes each argument
 * into it. It then returns a TradeBIF call carrying the argument line number and the built text.
 * Back references on an alert are rejected.
 */
using BrideVo.Script;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEAlert : SETradeBase
    {
        private SENode ValueNode;

        public SEAlert(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // Both checks return the index of the first bad argument, or -1 if none is bad. The
            // error reports that index one-based, together with the type supported for the first
            // argument.
            int nErrIndex = IsArrayWithNoIndice();
            if (nErrIndex != -1)
            {                
                throw new ELException("E1037", LineNumber, LinePosition
                      , FunctionLiteral, (nErrIndex + 1), BIFNameParser.Global.GetSupportArgType(strFuncName, 0));
            }

            nErrIndex = CheckArgTypeIsFile();
            if (nErrIndex != -1)
            {                
                throw new ELException("E1037", LineNumber, LinePosition
                      , FunctionLiteral, (nErrIndex + 1), BIFNameParser.Global.GetSupportArgType(strFuncName, 0));
            }

            ValueNode = args[0];	
        }

        public SEAlert(SEAlert node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strValueContents = string.Empty;
            string strTab = string.Empty;

            for (int i = 0; i < nTab; i++)
               strTab = strTab + "\t";

            int nTextIndex = 0;

             // The returned index names this alert's stream member, ossText followed by the index,
             // for example ossText2.
             nTextIndex = translator.GetCurrentTextIndex(true);

            translator.AddHMemberStatement(string.Format("std::ostringstream ossText{0};", nTextIndex));
            translator.AddCPPEvalInitStatement(string.Format(strTab + "ossText{0}.precision(15);", nTextIndex));
           
            // The stream is a class member, so it keeps its contents across bars. clear() resets
            // its state flags and str("") drops the previous bar's text before new arguments are
            // appended.
            translator.AddCPPEvalBarStatement(string.Format("{0}ossText{1}.clear();", strTab, nTextIndex));
            translator.AddCPPEvalBarStatement(string.Format("{0}ossText{1}.str(\"\");", strTab, nTextIndex));

            // Each argument is followed by a space. Numbers go through BIF::NumToStr with 6 as
            // second argument, booleans go through BoolToString, and arguments of any other type
            // write nothing. For index 2 and a string argument s, the emitted line is ossText2 <<
            // s << " ";.
            for (int i = 0; i < Arguments.Count; i++)
            {
                if (Arguments[i].Type == ELType.NumberType)
                    translator.AddCPPEvalBarStatement(string.Format(strTab + "ossText{0} << BIF::NumToStr({1}, 6) << \" \";", nTextIndex, Arguments[i].NodeTranslate(translator, bBreak, nTab)));
                else if (Arguments[i].Type == ELType.StringType)
                    translator.AddCPPEvalBarStatement(string.Format(strTab + "ossText{0} << {1} << \" \";", nTextIndex, Arguments[i].NodeTranslate(translator, bBreak, nTab)));
                else if (Arguments[i].Type == ELType.BooleanType)
                    translator.AddCPPEvalBarStatement(string.Format(strTab + "ossText{0} << BoolToString({1}) << \" \";", nTextIndex, Arguments[i].NodeTranslate(translator, bBreak, nTab)));
            }

            strValueContents = string.Format("BIF::Text(ossText{0}.str())", nTextIndex); ;


            return string.Format("TradeBIF::{0}(this, {1},std::string({2}))"
                    , FunctionLiteral, Arguments.LineNumber, strValueContents);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
        }

        public override string GetELCode()
        {
            return "Alert = " + ValueNode.TokenText + ")";
        }
    }
}

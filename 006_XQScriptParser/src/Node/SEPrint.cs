/*
 * Parses a Print call and writes the code that builds and prints its output as statements in the
 * translator's evaluation block. The constructor rejects an array argument given without an index.
 * NodeTranslate builds a per-call string buffer inside an IsAbleToPrint guard, appends each
 * argument followed by a space, and ends with a BIF::Print call. It returns an empty string,
 * because all of its output goes through AddCPPEvalBarStatement.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SEPrint : SEBuiltinFunctionBase
    {
        public SEPrint(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // An array passed without an index fails with E1037, which reports its 1-based
            // position and the type supported for the first argument.
            int nArrayWithNoIndice = IsArrayWithNoIndice();

            if (nArrayWithNoIndice != -1)
            {
                throw new ELException("E1037", LineNumber, LinePosition,
                    FunctionLiteral,
                    nArrayWithNoIndice + 1,
                    BIFNameParser.Global.GetSupportArgType(strFuncName, 0));
            }
        }

        public SEPrint(SEPrint node)
            : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string sRetVal = string.Empty;
            string sTabs = string.Empty;
            int nBarCount = 0;

            // One tab per nesting level is added before each statement written inside the guard.
            for (int i = 0; i < nTab; i++)
            {
                sTabs += "\t";
            }

            // 나머지 인자 Gather
            nBarCount = translator.GetCurrentPrintIndex(true);
            translator.AddCPPEvalBarStatement("if(BIF::IsAbleToPrint(this)){");
            translator.AddCPPEvalBarStatement(sTabs + "std::string sPrint" + nBarCount.ToString() + ";");
            for (int i = 0; i < Arguments.Count; i++)
            {
                // Each value is followed by a space. Doubles go through NumToStr with 6 as its
                // second argument, and bools go through BoolToString. Arguments of other types are
                // not appended.
                if (Arguments[i].Type == ELType.Double)
                { 
                    translator.AddCPPEvalBarStatement(sTabs + "sPrint" + nBarCount.ToString() + ".append(BIF::NumToStr(" + Arguments[i].NodeTranslate(translator, bBreak, nTab) + ", 6) + \" \");");
                }
                else if(Arguments[i].Type == ELType.String)
                {
                    translator.AddCPPEvalBarStatement(sTabs + "sPrint" + nBarCount.ToString() + ".append(" + Arguments[i].NodeTranslate(translator, bBreak, nTab) + ");");
                    translator.AddCPPEvalBarStatement(sTabs + "sPrint" + nBarCount.ToString() + ".append(\" \");");
                }
                else if(Arguments[i].Type == ELType.Bool)
                {
                    translator.AddCPPEvalBarStatement(sTabs + "sPrint" + nBarCount.ToString() + ".append(BoolToString(" + Arguments[i].NodeTranslate(translator, bBreak, nTab) + ") + \" \");");
                }
            }

            // When the first argument is a string array, it is also passed as the second argument
            // to BIF::Print; otherwise NULL takes its place.
            if (Arguments[0].Type.Is(ELType.String_Array))
            {
                sRetVal = "BIF::Print(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ", sPrint" + nBarCount.ToString() + ".c_str())";
            }
            else
            {
                sRetVal = "BIF::Print(this, NULL, sPrint" + nBarCount.ToString() + ".c_str())";
            }

            // For a string result the Print call is wrapped in std::string(...).
            if(Type == ELType.String)
            {
                sRetVal = "std::string(" + sRetVal + ");";
            }
            else
            {
                sRetVal += ";";
            }
            translator.AddCPPEvalBarStatement(sRetVal);

            // This closes the IsAbleToPrint block opened above, so the buffer and the Print call
            // run only when printing is allowed.
            translator.AddCPPEvalBarStatement("}");

            return string.Empty;
        }

        public override SENode Clone()
        {
            return new SEPrint(this);
        }
    }
}

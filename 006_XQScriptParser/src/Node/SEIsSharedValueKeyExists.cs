/*
 * Builds the parse node for a shared-value key check and renders it as a BIF:: call string. The
 * constructor validates in a fixed order: argument count for the global or local form, then where
 * the space and frequency arguments sit, as found by CalcNameParamIdx, then the key text, and
 * finally CheckFreq. NodeTranslate emits the local form with only the key. It emits the global
 * form with the space text and sFreq appended. Copies made through Clone keep IsSeries and
 * IsGlobal.
 */
using BrideVo.Common;
using BrideVo.Script;
using System;
using System.Linq;

namespace XQScriptParser.Node
{ 
    /// <summary>
    /// Compiles the shared-value key-exists check. The global form takes 1 to 3 arguments and the
    /// local form exactly one.
    /// </summary>
    class SEIsSharedValueKeyExists : SESharedValueBase
    {
        public SEIsSharedValueKeyExists(ELParserImp Parser, string FuncName, SENodeList args, bool IsSeries, bool IsGlobal) : base(Parser, null)
        {
            this.IsSeries = IsSeries;
            this.IsGlobal = IsGlobal;
            // InitFunction runs first because the checks below read this.Arguments and
            // FunctionLiteral rather than the args parameter.
            this.InitFunction(FuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            if (IsGlobal)
            {
                // E1035 reports the function text and the allowed count. For example, two
                // arguments pass in the global form, while the local form fails on anything but
                // exactly one.
                if (this.Arguments.Count < 1 || this.Arguments.Count > 3)
                {
                    throw new ELException("E1035", this.LineNumber, this.LinePosition, new object[]
                    {
                        this.FunctionLiteral,
                        "1 ~ 3"
                    });
                }
            }
            else if (this.Arguments.Count != 1)
            {
                throw new ELException("E1035", this.LineNumber, this.LinePosition, new object[]
                {
                    this.FunctionLiteral,
                    1
                });
            }
            // CalcNameParamIdx has to run before the index tests below, which treat -1 as meaning
            // that argument is absent.
            this.CalcNameParamIdx();
            if (!IsGlobal)
            {
                // The local form takes only the key, so a space or frequency argument raises E1071
                // at that argument's own position, quoting its token text.
                if (this.SpaceIdx != -1)
                {
                    throw new ELException("E1071", base.Arguments[this.SpaceIdx].LineNumber, base.Arguments[this.SpaceIdx].LinePosition, new object[]
                    {
                        base.Arguments[this.SpaceIdx].TokenText
                    });
                }
                if (FreqIdx != -1)
                {
                    throw new ELException("E1071", base.Arguments[FreqIdx].LineNumber, base.Arguments[FreqIdx].LinePosition, new object[]
                    {
                        base.Arguments[FreqIdx].TokenText
                    });
                }
            }
            // args[0] is read directly; the count checks above already reject an empty argument
            // list with a coded error.
            if(IsOnlyWhiteSpace(args[0].GetELCode()))
            {
                throw new ELException("E1084", args.LineNumber, args[0].LinePosition, new object[]
                    {
                        this.FunctionLiteral, 1
                    });
            }
            this.CheckFreq();
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (this.BackReference != null)
            {
                // The back reference is translated before E1085 is raised, so any error from its
                // own translation surfaces first. Otherwise, any back reference on this call ends
                // in E1085.
                this.BackReference.NodeTranslate(translator, bBreak, nTab);
            }

            if (BackReference != null)
            {
                throw new ELException("E1085", this.BackReference.LineNumber, this.BackReference.LinePosition, new object[]
                {
                    FunctionLiteral,
                });
            }

            if (!IsGlobal)
            {
                // A literal key goes in as translated. Any other key is wrapped in double quotes,
                // so a key that translates to k gives BIF::Name(this, "k").
                if (Arguments[0].Type == ELType.ELT_Literal)
                {
                    return "BIF::" + FunctionLiteral + "(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ")";
                }
                else
                {
                    return "BIF::" + FunctionLiteral + "(this, \"" + Arguments[0].NodeTranslate(translator, bBreak, nTab) + "\")";
                }
            }

            // The space argument contributes its source text through GetELCode, not its
            // translation. With no space argument it is an empty quoted string, so for space code
            // S and sFreq F the call ends with , "S", F).
            string space = string.Empty;
            if (SpaceIdx != -1)
            {
                space = this.Arguments[SpaceIdx].GetELCode();
            }
            string postfix = ", \"" + space + "\", " + this.sFreq;
            if (Arguments[0].Type == ELType.ELT_Literal)
            {
                return "BIF::" + FunctionLiteral + "(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + postfix + ")";
            }
            else
            {
                return "BIF::" + FunctionLiteral + "(this, \"" + Arguments[0].NodeTranslate(translator, bBreak, nTab) + "\"" + postfix + ")";
            }
        }
        /// <summary>
        /// Only IsSeries and IsGlobal are set here; everything else comes from the base copy
        /// constructor.
        /// </summary>
        public SEIsSharedValueKeyExists(SEIsSharedValueKeyExists node):base(node)
        {
            this.IsSeries = node.IsSeries;
            this.IsGlobal = node.IsGlobal;
        }
        public override SENode Clone()
        {
            return new SEIsSharedValueKeyExists(this);
        }
    }

}

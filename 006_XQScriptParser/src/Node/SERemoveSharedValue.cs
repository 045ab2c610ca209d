/*
 * Builds the parse node that removes a shared value and renders it as a BIF:: call string. The
 * global form accepts one to three arguments. The local form accepts only the key and rejects
 * space or frequency arguments. After the count checks, CalcNameParamIdx locates those optional
 * arguments. The key's source text must then contain more than whitespace, and CheckFreq runs
 * last. NodeTranslate appends the space text and sFreq only in the global form.
 */
using System;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    class SERemoveSharedValue : SESharedValueBase
    {
        public SERemoveSharedValue(ELParserImp Parser, string FuncName, SENodeList args, bool IsSeries, bool IsGlobal) : base(Parser, null)
        {
            this.IsSeries = IsSeries;
            this.IsGlobal = IsGlobal;
            // The count and index checks depend on this.Arguments and FunctionLiteral, so
            // InitFunction must come before them.
            this.InitFunction(FuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            if (IsGlobal)
            {
                // For instance, four arguments in the global form, or two in the local form, raise
                // E1035 with the allowed range.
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
            // Sets SpaceIdx and FreqIdx; the checks below read -1 as no such argument.
            this.CalcNameParamIdx();
            
            if (!IsGlobal)
            {
                if (this.SpaceIdx != -1)
                {
                    // The error points at the offending argument's own line and column rather than
                    // at the call.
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
            if (IsOnlyWhiteSpace(args[0].GetELCode()))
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
                // The back reference's translation runs before E1085 is thrown, so its own errors
                // are reported first.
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
                // Literal keys are emitted as translated. Any other key is wrapped in quotes, so
                // one translating to k becomes BIF::Name(this, "k").
                if (Arguments[0].Type == ELType.ELT_Literal)
                {
                    return "BIF::" + FunctionLiteral + "(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ")";
                }
                else
                {
                    return "BIF::" + FunctionLiteral + "(this, \"" + Arguments[0].NodeTranslate(translator, bBreak, nTab) + "\")";
                }
            }

            string space = string.Empty;
            if (SpaceIdx != -1)
            {
                // Uses the argument's source code, not its translation, and leaves an empty string
                // when no space argument was given.
                space = this.Arguments[SpaceIdx].GetELCode();
            }
            // With space S and sFreq F the postfix is , "S", F, placed after the key and before
            // the closing parenthesis.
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
        /// Copies the two form flags; other state is left to the base copy constructor.
        /// </summary>
        public SERemoveSharedValue(SERemoveSharedValue node):base(node)
        {
            this.IsSeries = node.IsSeries;
            this.IsGlobal = node.IsGlobal;
        }
        public override SENode Clone()
        {
            return new SERemoveSharedValue(this);
        }

    }
}

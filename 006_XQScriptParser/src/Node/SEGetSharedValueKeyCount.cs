/*
 * Turns a shared-value key-count call into a BIF:: call string, in a global form or a local form.
 * The constructor stores the form flags, binds the name and arguments through InitFunction, checks
 * the argument count for that form, then finds the space and frequency arguments with
 * CalcNameParamIdx before CheckFreq runs. The local form takes no arguments, so a space or
 * frequency argument is rejected. NodeTranslate refuses back references and builds the call from
 * FunctionLiteral, SpaceIdx and sFreq, all set during construction.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SEGetSharedValueKeyCount : SESharedValueBase
    {
        public SEGetSharedValueKeyCount(ELParserImp Parser, string FuncName, SENodeList args, bool IsSeries, bool IsGlobal)
            : base(Parser, args)
        {
            this.IsSeries = IsSeries;
            this.IsGlobal = IsGlobal;

            // Arguments is only filled by InitFunction, so the count checks below must come after
            // it.
            InitFunction(FuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // The global form accepts up to two arguments and the local form none; either breach
            // raises E1035 with the allowed count.
            if (IsGlobal)
            {
                if(Arguments.Count < 0 || Arguments.Count > 2)
                    throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, "0 ~ 2");
            }
            else
            {
                if (Arguments.Count > 0)
                {
                    throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, 0);
                }
            }
            

            // Sets SpaceIdx and FreqIdx, which the checks below and NodeTranslate read; -1 means
            // the argument is absent.
            CalcNameParamIdx();

            if (IsGlobal == false)
            {
                if (SpaceIdx != -1)
                {
                    throw new ELException("E1071", Arguments[SpaceIdx].LineNumber, Arguments[SpaceIdx].LinePosition,
                        Arguments[SpaceIdx].TokenText);
                }

                if (FreqIdx != -1)
                {
                    throw new ELException("E1071", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition,
                        Arguments[FreqIdx].TokenText);
                }
            }

            CheckFreq();
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // A back reference is not accepted for this function, and E1085 reports the position
            // of the back-reference node.
            if (BackReference != null)
            {
                BackReference.NodeTranslate(translator, bBreak, nTab);
            }

            if (BackReference != null)
            {
                throw new ELException("E1085",
                    BackReference.LineNumber, BackReference.LinePosition, FunctionLiteral);
            }

            if (IsGlobal == false)
            {
                return "BIF::" + FunctionLiteral + "(this)";
            }

            // When no space argument is given, an empty quoted string still fills the space slot,
            // so the global call always has the shape BIF::<name>(this, "<space>", <sFreq>).
            string sSpace = string.Empty;
            
            if (SpaceIdx != -1)
            {
                sSpace = Arguments[SpaceIdx].GetELCode();
            }

            string sSpaceFreqParam = ", \"" + sSpace + "\", " + sFreq;

            return "BIF::" + FunctionLiteral + "(this" + sSpaceFreqParam + ")";
        }

        /// <summary>
        /// Copy constructor used by Clone; only the two form flags are copied here, on top of the
        /// base copy.
        /// </summary>
        public SEGetSharedValueKeyCount(SEGetSharedValueKeyCount node)
            : base(node)
        {
            this.IsSeries = node.IsSeries;
            this.IsGlobal = node.IsGlobal;
        }
        #region Clone
        public override SENode Clone()
        {
            return new SEGetSharedValueKeyCount(this);
        }
        #endregion
    }
}

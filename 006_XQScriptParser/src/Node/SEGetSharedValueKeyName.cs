/*
 * Turns a shared-value key-name call into a BIF:: call string, passing the index expression
 * through to the generated call. The base is given no argument list; InitFunction binds the
 * arguments, after which the count check, the space and frequency lookup and CheckFreq run in the
 * same order as for the key-count node. NodeTranslate refuses back references, then emits either
 * the local call with the index alone or the global call with the index, the quoted space text and
 * sFreq.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    /// <summary>
    /// Key name by index: the global form takes the index plus an optional space and frequency, and
    /// the local form takes exactly the index.
    /// </summary>
    internal class SEGetSharedValueKeyName : SESharedValueBase
    {

        /// <summary>
        /// Null is passed to the base here, and the real arguments arrive through InitFunction
        /// below.
        /// </summary>
        public SEGetSharedValueKeyName(ELParserImp Parser, string FuncName, SENodeList args, bool IsSeries, bool IsGlobal)
            : base(Parser, null)
        {
            this.IsSeries = IsSeries;
            this.IsGlobal = IsGlobal;

            InitFunction(FuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);


            if (IsGlobal)
            {
                // The global form takes one to three arguments: the index, then an optional space
                // and an optional frequency.
                if (Arguments.Count < 1 || Arguments.Count > 3)
                    throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, "1 ~ 3");
            }
            else
            {
                // The local form needs exactly one argument, since translation reads Arguments[0].
                if (Arguments.Count != 1)
                {
                    throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, 1);
                }
            }

            // Fills SpaceIdx and FreqIdx; the local form may carry neither, so finding one raises
            // E1071 at that argument's position.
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
            if (BackReference != null)
            {
                BackReference.NodeTranslate(translator, bBreak, nTab);
            }

            // Any back reference is rejected with E1085 at the back-reference node's position.
            if (BackReference != null)
            {
                throw new ELException("E1085", BackReference.LineNumber, BackReference.LinePosition, FunctionLiteral);
            }
            if (IsGlobal == false)
            {
                // The local call carries only the translated index expression, e.g. an index
                // argument i gives BIF::<name>(this, i).
                return "BIF::" + FunctionLiteral + "(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ")";
            }

            // With no space argument the slot holds an empty quoted string, so the global call
            // always has the index, the space and the frequency in that order.
            string sSpace = string.Empty;

            if (SpaceIdx != -1)
            {
                sSpace = Arguments[SpaceIdx].GetELCode();
            }
            
            string sSpaceFreqParam = ", \"" + sSpace + "\", " + sFreq;

            return "BIF::" + FunctionLiteral + "(this, " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + sSpaceFreqParam + ")";
        }

        /// <summary>
        /// Copy constructor used by Clone; it copies the two form flags on top of the base copy.
        /// </summary>
        public SEGetSharedValueKeyName(SEGetSharedValueKeyName node)
            : base(node)
        {
            this.IsSeries = node.IsSeries;
            this.IsGlobal = node.IsGlobal;
        }
        public override SENode Clone()
        {
            return new SEGetSharedValueKeyName(this);
        }
  
    }
}

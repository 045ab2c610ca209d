/*
 * Compiles a read of a shared value, global or local and series or single. The constructor checks
 * argument counts and placement. NodeToBackRef sums bar offsets into BackReference. NodeTranslate
 * rejects a back reference on a non-series read, then emits a builtin call on this with the key
 * and the offset. Global reads also pass a space string and the frequency.
 */
using System;
using System.Linq;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
	/// <summary>
	/// Compiles a shared-value read. Global form takes one to three arguments and may name a space
	/// and a frequency; local form takes exactly one argument.
	/// </summary>
	class SEGetSharedValue : SESharedValueBase
	{
		/// <summary>
		/// IsSeries and IsGlobal are set before InitFunction, and the count checks below depend on
		/// IsGlobal.
		/// </summary>
		public SEGetSharedValue(ELParserImp Parser, string FuncName, SENodeList args, bool IsSeries, bool IsGlobal) : base(Parser)
		{
			this.IsSeries = IsSeries;
			this.IsGlobal = IsGlobal;
			InitFunction(FuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

			if (IsGlobal)
			{
				if (Arguments.Count < 1 || Arguments.Count > 3)
				{
					throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, "1 ~ 3");
				}
			}
			else if (Arguments.Count != 1)
			{
				throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, 1);
			}

			CalcNameParamIdx();

			// A local read may name neither a space nor a frequency; either one raises E1071.
			if (!IsGlobal)
			{
				if (SpaceIdx != -1)
				{
					throw new ELException("E1071", Arguments[SpaceIdx].LineNumber, Arguments[SpaceIdx].LinePosition, Arguments[SpaceIdx].TokenText);
				}
				if (FreqIdx != -1)
				{
                    throw new ELException("E1071", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition, Arguments[FreqIdx].TokenText);
				}
			}


			// The whitespace check reads the raw args list rather than Arguments, and raises E1084
			// for an effectively empty first argument.
			if (IsOnlyWhiteSpace(args[0].GetELCode()))
			{
				throw new ELException("E1084", args.LineNumber, args[0].LinePosition, FunctionLiteral, 1);
			}

			CheckFreq();
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			string sBackRef = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

			// This check runs at translation, not parse time, and only after the offset has been
			// translated.
			if (BackReference != null && !IsSeries)
			{
				throw new ELException("E1085", BackReference.LineNumber, BackReference.LinePosition, FunctionLiteral);
			}

			if (IsGlobal == false)
			{
				// String-typed keys are emitted as translated. Any other key is wrapped in quotes,
				// so a bare name becomes a string literal.
				if (Arguments[0].Type == ELType.ELT_STRING)
				{
					return STRING_BUILTIN_FUNC_NAME + "::" + FunctionLiteral + "(" + "this" + ", " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ", " + sBackRef + ")";
				}
				else
				{
					return STRING_BUILTIN_FUNC_NAME + "::" + FunctionLiteral + "(" + "this" + ", " + "\"" + Arguments[0].NodeTranslate(translator, bBreak, nTab) + "\"" + ", " + sBackRef + ")";
				}
			}
			else
			{
				// The space is the raw EL text of its argument, quoted, or an empty quoted string
				// when absent. With no space the tail is , "", followed by sFreq.
				string sSpace = string.Empty;
				if (SpaceIdx != -1)
				{
					sSpace = Arguments[SpaceIdx].GetELCode();
				}

				string sExtra = ", " + "\"" + sSpace + "\"" + ", " + sFreq;

				if (Arguments[0].Type == ELType.ELT_STRING)
				{
					return STRING_BUILTIN_FUNC_NAME + "::" + FunctionLiteral + "(" + "this" + ", " + Arguments[0].NodeTranslate(translator, bBreak, nTab) + ", " + sBackRef + sExtra + ")";
				}
				else
				{
					return STRING_BUILTIN_FUNC_NAME + "::" + FunctionLiteral + "(" + "this" + ", " + "\"" + Arguments[0].NodeTranslate(translator, bBreak, nTab) + "\"" + ", " + sBackRef + sExtra + ")";
				}
			}
		}

		/// <summary>
		/// Copies the read kind and the chosen frequency string.
		/// </summary>
		public SEGetSharedValue(SEGetSharedValue node) : base(node)
		{
			IsSeries = node.IsSeries;
			IsGlobal = node.IsGlobal;
			sFreq = node.sFreq;
		}

		public override SENode Clone()
		{
			return new SEGetSharedValue(this);
		}

		/// <summary>
		/// Numeric offsets fold into one SENumber, so [1] then [1] gives 2. Other offsets are
		/// chained with "+".
		/// </summary>
		public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
		{
			if (BackReference == null)
			{
				BackReference = nodeBB;
			}
			else
			{
				if (BackReference is SENumber && nodeBB is SENumber)
				{
					SENumber sENumber = (BackReference as SENumber);
					SENumber sENumberArgs = (nodeBB as SENumber);
					BackReference = new SENumber(Parser, (sENumber.Value + sENumberArgs.Value).ToString());
				}
				else
				{
					BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
				}
			}

			return this;
		}
	}
}

/*
 * Compiles a timer-mode call that may appear only once per script. The constructor counts calls on
 * the parser and rejects a second one. It then validates the mode and, for mode 1 or an
 * input-driven mode, the two time arguments and the count. NodeTranslate records the literal
 * arguments in the script's extra properties and adds a SetAutoCalc call to the evaluation init
 * statements. It returns an empty string, so no code is left at the call's position.
 */
using BrideVo.Script;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script.Property.Extra;

namespace XQScriptParser.Node
{
	class SESetTimerMode : SEBuiltinFunctionBase
	{
        public SESetTimerMode(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
		{
			// The counter lives on the parser, so it spans every call in the script, and the
			// second call raises E1087.
			Parser.SetTimerModeTimes++;

			if (Parser.SetTimerModeTimes > 1)
			{
				throw new ELException("E1087", LineNumber, LinePosition, FunctionLiteral, 1);
			}

			InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

			// Mode 0 accepts one or four arguments and skips the remaining checks. Mode 1 or an
			// input variable requires exactly four. Any other literal or non-input expression
			// raises E1037.
			if (Arguments[0] is SENumber)
			{
				SENumber sENumber = (Arguments[0] as SENumber);
				if (sENumber.Value == 0)
				{
					if (Arguments.Count != 1 && Arguments.Count != 4)
					{
						throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, "1, 4");
					}
					return;
				}
				else if (sENumber.Value != 1)
				{
					throw new ELException("E1037", Arguments[0].LineNumber, Arguments[0].LinePosition, FunctionLiteral, 1, "0, 1");
				}
			}
			else if (!Arguments[0].IsInput || !(Arguments[0] is SEVarRefNode))
			{
				throw new ELException("E1037", Arguments[0].LineNumber, Arguments[0].LinePosition, FunctionLiteral, 1, "0, 1");
			}

			if (Arguments.Count != 4)
			{
				throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, "4");
			}

			// A literal time shorter than six characters gets a leading zero before IsTime, so
			// 93000 is checked as 093000. Longer literals are checked as written. A non-literal
			// must be an input variable.
			if (Arguments[1] is SENumber)
			{
				if (Arguments[1].TokenText.Length < 6)
				{
					if (!UtilityTranslate.IsTime("0" + Arguments[1].TokenText))
					{
						throw new ELException("E1052", Arguments[1].LineNumber, Arguments[1].LinePosition, FunctionLiteral, 2, Arguments[1].GetELCode());
					}
				}
				else
				{                     
					if (!UtilityTranslate.IsTime(Arguments[1].TokenText))
					{
                        throw new ELException("E1052", Arguments[1].LineNumber, Arguments[1].LinePosition, FunctionLiteral, 2, Arguments[1].GetELCode());
					}
				}
			}
			else if (!Arguments[1].IsInput || !(Arguments[1] is SEVarRefNode))
			{
				throw new ELException("E1052", Arguments[1].LineNumber, Arguments[1].LinePosition, FunctionLiteral, 2, Arguments[1].GetELCode());
			}

            // The third argument follows the same time rule as the second.
            if (Arguments[2] is SENumber)
			{
				if (Arguments[2].TokenText.Length < 6)
				{
					if (!UtilityTranslate.IsTime("0" + Arguments[2].TokenText))
					{
						throw new ELException("E1052", Arguments[2].LineNumber, Arguments[2].LinePosition, FunctionLiteral, 3, Arguments[2].GetELCode());
					}
				}
				else
				{                     
					if (!UtilityTranslate.IsTime(Arguments[2].TokenText))
					{
						throw new ELException("E1052", Arguments[2].LineNumber, Arguments[2].LinePosition, FunctionLiteral, 3, Arguments[2].GetELCode());
					}
				}
			}
			else if (!Arguments[2].IsInput || !(Arguments[2] is SEVarRefNode))
			{
				throw new ELException("E1052", Arguments[2].LineNumber, Arguments[2].LinePosition, FunctionLiteral, 3, Arguments[2].GetELCode());
			}

            // A literal count must be at least 1; otherwise the argument must be an input
            // variable.
            if (Arguments[3] is SENumber)
			{
				if ((Arguments[3] as SENumber).Value < 1)
				{
                    throw new ELException("E1052", Arguments[3].LineNumber, Arguments[3].LinePosition, FunctionLiteral, 4, "< 1");
				}
			}
			else if (!Arguments[3].IsInput || !(Arguments[3] is SEVarRefNode))
			{
				throw new ELException("E1052", Arguments[3].LineNumber, Arguments[3].LinePosition, FunctionLiteral, 4, Arguments[3].GetELCode());
			}
		}

		public SESetTimerMode(SESetTimerMode node) : base(node)
		{
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			// Marks the script as one that sets the timer mode.
			IsScriptSetTM isTM = new IsScriptSetTM() { val = "1" };
			Script.Extra.Set(isTM);

			// Builds four comma-terminated entries: literal tokens as written, and -1 for inputs
			// or missing arguments. Mode 0 alone gives 0,-1,-1,-1, while 1 with input times and 5
			// gives 1,-1,-1,5,.
			TimerMode timerMode = new TimerMode() { val = string.Empty };
			for (int idx = 0; idx < 4; idx++)
			{
                if (idx < Arguments.Count && Arguments[idx] is SENumber)
				{
                    timerMode.val += string.Format("{0},", Arguments[idx].TokenText);
				}
				else
				{
					timerMode.val += "-1,";
				}
			}
            Script.Extra.Set(timerMode);


			string init_code;
			// A single argument pads the remaining three SetAutoCalc values with 0.
			if (Arguments.Count == 1)
			{
				init_code = string.Format("{0}::SetAutoCalc(this, {1}, 0, 0, 0)", STRING_BUILTIN_FUNC_NAME, Arguments[0].NodeTranslate(translator, bBreak, nTab));
			}
			else
			{
				init_code = string.Format("{0}::SetAutoCalc(this, {1}, {2}, {3}, {4})", 
                    STRING_BUILTIN_FUNC_NAME, 
                    Arguments[0].NodeTranslate(translator, bBreak, nTab),
					Arguments[1].NodeTranslate(translator, bBreak, nTab),
					Arguments[2].NodeTranslate(translator, bBreak, nTab),
					Arguments[3].NodeTranslate(translator, bBreak, nTab));
			}
			translator.AddCPPEvalInitStatement(init_code + ";");

			// The call's effect lives only in the init statement and the script extras.
			return "";
		}

		/// <summary>
		/// The EL text drops all arguments.
		/// </summary>
		public override string GetELCode()
		{
			return FunctionLiteral + "()";
		}

		public override SENode Clone()
		{
			return new SESetTimerMode(this);
		}
	}
}

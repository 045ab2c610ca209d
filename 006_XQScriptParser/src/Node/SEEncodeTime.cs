/*
 * Compiles a time-encoding builtin call: the constructor registers the function through
 * InitFunction, and NodeTranslate emits a call on the builtin function class with each argument
 * translated in order. Literal or arithmetic float arguments get a (double) cast.
 */
using BrideVo.Script;
using System;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEEncodeTime : SEBuiltinFunctionBase
	{
		public SEEncodeTime(ELParserImp parser, string strFuncName, SENodeList args) : base(parser)
		{
			InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
		}

		public SEEncodeTime(SEEncodeTime node) : base(node)
		{
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			string sArg = string.Empty;

			foreach (SENode node in Arguments)
			{
				if (node.Type == ELType.ELT_FLOAT)
				{
					if (node is SENumber || node is SEUnaryExpression || node is SEBinaryExpression)
					{
						sArg += "(double)";
					}
				}

				sArg += node.NodeTranslate(translator, bBreak, nTab) + ", ";
			}

			// With exactly three arguments a fourth (double)0 is appended, and the trailing ", "
			// is trimmed afterwards. For example, arguments a, b, c give (a, b, c, (double)0).
			if (Arguments.Count == 3)
			{
				sArg += "(double)0";
			}

			return STRING_BUILTIN_FUNC_NAME + "::" + FunctionLiteral + "(" + sArg.TrimEnd(' ').TrimEnd(',') + ")";
		}

		public override SENode Clone()
		{
			return new SEEncodeTime(this);
		}
	}
}

/*
 * Compiles an info query that takes a single string constant. The constructor checks the count and
 * type, looks the name up with ConstantNameParser, and stores its integer code and return type.
 * NodeTranslate emits a call passing this and that code.
 */
using BrideVo.Script;
using System;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
	class SEGetInfo : SEBuiltinFunctionBase
	{
		/// <summary>
		/// Integer code of the named constant, emitted as the last call argument.
		/// </summary>
		public int infoType {
			get; set;
		}

		public SEGetInfo(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
		{
			InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

			if (Arguments.Count != 1)
			{
				throw new ELException("E1035", LineNumber, LinePosition, "GetInfo", 1);
			}

			if (!(Arguments[0] is SEString))
			{
				throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "string");
			}

			// Unknown names raise E0003, with the surrounding quotes stripped from the reported
			// name.
			if (!ConstantNameParser.IsDefined(Arguments[0].TokenText))
			{
				throw new ELException("E0003", Arguments[0].LineNumber, Arguments[0].LinePosition, Arguments[0].TokenText.Trim('\"'));
			}

			infoType = ConstantNameParser.ParseToObject<int>(Arguments[0].TokenText);
			Type = (ELType)(ConstantNameParser.GetReturnType(Arguments[0].TokenText));
		}

		public SEGetInfo(SEGetInfo node) : base(node)
		{
			infoType = node.infoType;
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
            // String results call the _String variant of the function.
            if (Type == ELType.ELT_STRING)
			{
				return string.Format("{0}::{1}_String(this, {2})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, infoType);
			}
			else
			{
				return string.Format("{0}::{1}(this, {2})", STRING_BUILTIN_FUNC_NAME, FunctionLiteral, infoType);
			}
        }

		public override SENode Clone()
		{
			return new SEGetInfo(this);
		}
	};
}

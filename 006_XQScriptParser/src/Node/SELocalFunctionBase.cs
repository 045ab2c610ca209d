/*
 * A named local function node in the script tree, typed as Function by both constructors; equality
 * depends only on its name.
 */
using System;
using Antlr;
using BrideVo.Common;
using JValueType = BrideVo.Common.ELType;

namespace XQScriptParser.Node
{
	public class SELocalFunctionBase : SENode
	{
		/// <summary>
		/// 取得或設定 Function 名稱。
		/// </summary>
		public string LocalFunctionName { get; protected set; }

		/// <summary>
		/// 取得或設定樹狀結構中的順序索引值。
		/// </summary>
		public int RankIndex { get; protected set; }

		public SELocalFunctionBase(ELNodeInfo info, string Name, int _RankIndex)
			:base(info)
		{
			LocalFunctionName = Name;
			this.Type = JValueType.Function;
			this.RankIndex = _RankIndex;
		}

		/// <summary>
		/// Used without node info, so RankIndex is -1 rather than a tree position.
		/// </summary>
		public SELocalFunctionBase(string Name)
		{
			LocalFunctionName = Name;
			this.Type = JValueType.Function;
			this.RankIndex = -1;
		}

		public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
		{
			// This node adds no text to translated output.
			return "";
		}

		public override bool Equals(object obj)
		{
			SELocalFunctionBase other = obj as SELocalFunctionBase;
			if (other == null)
				return false;
			// Comparison ignores case and RankIndex, so "Sum" equals "SUM" at any position.
			return LocalFunctionName.Equals(other.LocalFunctionName, StringComparison.OrdinalIgnoreCase);
		}
	}
}

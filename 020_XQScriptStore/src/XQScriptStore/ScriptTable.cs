/*
 * Holds row types that SQLite tables are built from through their public properties: a list of
 * script rows, a single version string, and a folder path paired with a script type stored as an
 * integer.
 */
using BrideVo.Common;
using BrideVo.Script;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace XQScriptStore
{
	/// <summary>
	/// 公式檔案資料
	/// </summary>
	internal class ScriptTable : ListTemp<ScriptRow>
	{
		public ScriptTable()
		{}

		public ScriptTable(IEnumerable<ScriptRow> list):base(list)
		{}
    }

	/// <summary>
	/// SQLite資料庫版本資料
	/// </summary>
	internal class VersionRow
	{
		public string Version
		{ get; set; }

		public VersionRow()
		{ }

		public VersionRow(VersionDoc doc)
		{
			Version = doc.Version;
		}
	}

	/// <summary>
	/// folder.xml 資料格式
	/// </summary>
	internal class FolderRow
	{
		public string Folder
		{ get; set; }

		public int ScriptType
		{ get; set; }

		public override string ToString()
		{
			// ScriptType is stored as an int and is cast back to the enum only for display, giving
			// "{type name},{folder}".
			return string.Format("{0},{1}",((ScriptType) this.ScriptType).ToString(), this.Folder);
		}

		/// <summary>
		/// A default row points at the root folder "/" with script type 0.
		/// </summary>
		public FolderRow()
		{
			this.Folder = "/";
			this.ScriptType = 0;
		}

		public FolderRow(FolderDoc doc)
		{
			this.Folder = doc.Name;
			this.ScriptType = (int) doc.ScriptType;
		}
    }
}

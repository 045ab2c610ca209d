/*
 * Holds the in-memory description of a user script and the base classes for stores that load and
 * save scripts and folders. ScriptDoc can be filled from file content whose first line is a
 * {key:value|...} header followed by the script body, copied with its parameter, plot and extra
 * sections duplicated, and compared by AppID, UserID and ID alone, which its HashSet and
 * Dictionary members rely on. FolderDocHelperBase and ScriptDocHelperBase give each store
 * operation a default that throws, while the Sync methods default to null or 0, so a derived store
 * overrides what it supports. CompileException ties a failure to its ScriptDoc and, for parser
 * errors, to a source line and position.
 */
using BrideVo.Common;
using static BrideVo.Xml.XmlHelper;
using System;
using System.Collections.Generic;

using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using BrideVo.Script.Property.Plot;
using System.Threading.Tasks;
using System.Diagnostics;
using static BrideVo.Data.DbHelper;

using XQScriptParser;

namespace BrideVo.Script
{
	/// <summary>
	/// Each finder and update method throws NotImplementedException until a derived class overrides
	/// it.
	/// </summary>
	public class FolderDocHelperBase : IFolderDocHelper, IDisposable
	{
		public bool IsDisposed { get; protected set; }
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Sets IsDisposed on the first call and returns early on later ones; it releases nothing
		/// itself and does not read the disposing flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (IsDisposed)
				return;

			IsDisposed = true;
		}
		// find
		public virtual IEnumerable<FolderDoc> FindAllFolderDoc(string sAppID, string sUserID, string sGroup)
		{
			throw new NotImplementedException("IFolderDocHelper::FindAllFolderDoc is not impelmented");
		}
		public virtual IEnumerable<FolderDoc> FindAllFolderDocByType(string sAppID, string sUserID, string sGroup, ScriptType nScriptType)
		{
			throw new NotImplementedException("IFolderDocHelper::FindAllFolderDocByType is not impelmented");
		}
		public virtual FolderDoc FindFolderDoc(string sAppID, string sUserID, string sGroup, string sName, ScriptType nScriptType)
		{
			throw new NotImplementedException("IFolderDocHelper::FindFolderDoc is not impelmented");
		}
		// update
		public virtual int InsertFolder(string sAppID, string sUserID, string sGroup, FolderDoc folder)
		{
			throw new NotImplementedException("IFolderDocHelper::InsertFolder is not impelmented");
		}
		public virtual int UpdateFolder(string sAppID, string sUserID, string sGroup, FolderDoc newFolderDoc, FolderDoc oldFolderDoc)
		{
			throw new NotImplementedException("IFolderDocHelper::UpdateFolder is not impelmented");
		}
		public virtual int RemoveFolder(string sAppID, string sUserID, string sGroup, FolderDoc folder)
		{
			throw new NotImplementedException("IFolderDocHelper::RemoveFolder is not impelmented");
		}
		public virtual int RemoveFolderByType(string sAppID, string sUserID, string sGroup, ScriptType nScriptType)
		{
			throw new NotImplementedException("IFolderDocHelper::RemoveFolderByType is not impelmented");
		}
	}

	// 描述一个脚本的属性
	public class ScriptDoc : IEquatable<ScriptDoc>
	{
		public string ID;									// ID -脚本唯一标识
		public string Name;									// Name -脚本名称（唯一）
		public FolderDoc Folder;							// 文件夹-脚本所属文件夹路径 [ User1/Test03]
		public string StatusMask;
		public CompileStatus CompileStatus;
		public string CompileMsg;

		public DateTime CreateTime;							// 脚本创建时间
		public DateTime UpdateTime;							// 脚本修改时间
		public DateTime LastCompileTime;
		public DateTime LastCompileOKTime;					// 脚本最近一致编译通过的时间
		public DateTime DueDate;
		public ELExecType ExecType { get; set; } = ELExecType.Auto;						// 脚本的执行方式

		public string XS;									// 脚本文件

		public ELType RetType;								// 返回类型
		public Arg ParamList;
		public Plots PlotList;
		public string Description;
		public int Scripttype;
		public string UserID;
		public string AppID;

		/// <summary>
		/// Duplicates are merged by PresetFunction.Equals and its Namespace.Name hash.
		/// </summary>
		public HashSet<PresetFunction> PresetFunctionList { get; set; } = new HashSet<PresetFunction>();		// 内置函数
		/// <summary>
		/// Both sets merge documents by ScriptDoc identity (AppID, UserID and ID, ignoring case),
		/// so two loaded copies of one script count once.
		/// </summary>
		public HashSet<ScriptDoc> UsedFunctions { get; set; } = new HashSet<ScriptDoc>();						// 脚本调用的脚本
		public HashSet<ScriptDoc> ReferencedScripts { get; set; } = new HashSet<ScriptDoc>();
		public HashSet<string> UserFunctionList { get; set; } = new HashSet<string>();							// 用户函数

		public Extra Extra;									// 附加
		public string Identify;

		public DispatchAnalysisField AnalysisField { get; set; } = new DispatchAnalysisField();				// 稀疏主循环中的请求类别

		public string CPPCode;
		public string HCode;

		public Dictionary<ScriptDoc, OrderBy> LocalRanks { get; set; } = new Dictionary<ScriptDoc, OrderBy>();
		public bool IsBackRefRetVal;
		public List<Exception> ParseWarnings { get; set; } = new List<Exception>();
		public int RefCount;
		/// <summary>
		/// Compiled and Succeeded compare LastCompileTime and LastCompileOKTime against UpdateTime,
		/// so their state starts from the times set here.
		/// </summary>
		public ScriptDoc()
		{
			CreateTime = SQLite.Now;
			UpdateTime = SQLite.Now;
			LastCompileTime = SQLite.DateTimeDefault;
			LastCompileOKTime = SQLite.DateTimeDefault;

			Folder = new FolderDoc();
			ParamList = new Arg();
			PlotList = new Plots();
			Extra = new Extra();
			DueDate = SQLite.DateTimeDefault;
			Version = 3;
			ScriptScore = 1;
		}

		/// <summary>
		/// ParamList, PlotList and Extra are rebuilt through their copy constructors and the sets
		/// and warning list are new collections, but Folder and AnalysisField stay shared with the
		/// source, and the ScriptDoc items inside the sets are the same objects.
		/// </summary>
		public ScriptDoc(ScriptDoc doc)
		{
			ID = doc.ID;
			Name = doc.Name;
			Folder = doc.Folder;
			StatusMask = doc.StatusMask;
			CompileStatus = doc.CompileStatus;
			CompileMsg = doc.CompileMsg;
			CreateTime = doc.CreateTime;
			UpdateTime = doc.UpdateTime;
			LastCompileTime = doc.LastCompileTime;
			LastCompileOKTime = doc.LastCompileOKTime;
			XS = doc.XS;
			ExecType = doc.ExecType;
			RetType = doc.RetType;
			ParamList = new Arg(doc.ParamList);
			UsedFunctions = new HashSet<ScriptDoc>(doc.UsedFunctions);
			ReferencedScripts = new HashSet<ScriptDoc>(doc.ReferencedScripts);
			PresetFunctionList = new HashSet<PresetFunction>(doc.PresetFunctionList);
			UserFunctionList = new HashSet<string>(doc.UserFunctionList);
			PlotList = new Plots(doc.PlotList);
			Description = doc.Description;
			Scripttype = doc.Scripttype;
			UserID = doc.UserID;
			AppID = doc.AppID;
			Extra = new Extra(doc.Extra);
			CPPCode = doc.CPPCode;
			HCode = doc.HCode;
			IsBackRefRetVal = doc.IsBackRefRetVal;
			Identify = doc.Identify;
			DueDate = doc.DueDate;
			Version = doc.Version;
			ScriptScore = doc.ScriptScore;
			AnalysisField = doc.AnalysisField;
			ParseWarnings = new List<Exception>(doc.ParseWarnings);
		}

		public ScriptDoc(string appid, string userid, string script_name, string file_content)
		{
			AppID = appid;
			UserID = userid;

			var list = GetAnnotation(file_content);
			ID = GetAnnonationValue(list, "@guid");
			Scripttype = ConvertScriptTypeString(GetAnnonationValue(list, "@type"));
			if (Scripttype == (int)ScriptType.Function)
				RetType = (ELType)GetFunctionRetType(GetAnnonationValue(list, "@type"));
			Name = script_name;
			XS = GetXSCode(file_content);

			CreateTime = SQLite.Now;
			UpdateTime = SQLite.Now;
			LastCompileTime = SQLite.DateTimeDefault;
			LastCompileOKTime = SQLite.DateTimeDefault;
			Folder = new FolderDoc();
			ParamList = new Arg();
			PlotList = new Plots();
			Extra = new Extra();
			DueDate = SQLite.DateTimeDefault;
			Version = 3;
		}

		private IEnumerable<string> GetAnnotation(string xs)
		{
			// Braces are trimmed only from the line's ends, so "{a:1|b:2}" yields "a:1" and "b:2";
			// empty segments such as those from "||" are dropped.
			var annotationDoc = xs.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0];
			return annotationDoc.TrimStart('{').TrimEnd('}').Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private string GetAnnonationValue(IEnumerable<string> annotationList, string annotation)
		{
			string value = string.Empty;
			foreach (string keyvalue in annotationList)
			{
				// Keys match exactly and case-sensitively and the first match wins. A value keeps
				// only the text up to the next colon, so "@guid:a:b" gives "a", and a matching
				// entry with no value, like "@guid:", throws IndexOutOfRangeException.
				var list = keyvalue.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
				if (list[0].Equals(annotation))
				{
					value = list[1];
					break;
				}
			}
			return value;
		}

		private string GetXSCode(string xs)
		{
			// Leading blank lines are skipped; the body starts after the header's line break,
			// whichever of "\r\n", "\n" or "\r" it is. Content with no line break has no body.
			var text = xs.TrimStart('\r', '\n');
			int nl = text.IndexOfAny(new[] { '\r', '\n' });
			if (nl < 0)
				return string.Empty;
			// Example: "\n{h}\r\nA\nB" trims to "{h}\r\nA\nB"; nl is 3 at '\r', moves to 4 for the
			// following '\n', and the body returned is "A\nB".
			if (text[nl] == '\r' && nl + 1 < text.Length && text[nl + 1] == '\n')
				nl++;
			return text.Substring(nl + 1);
		}

		private int ConvertScriptTypeString(string type)
		{
			// function, function_string and function_bool all map to Function and
			// GetFunctionRetType tells them apart; anything else, including the empty string from
			// a missing @type, throws a plain Exception.
			switch (type)
			{
				case "function": return (int)ScriptType.Function;
				case "function_string": return (int)ScriptType.Function;
				case "function_bool": return (int)ScriptType.Function;
				case "indicator": return (int)ScriptType.Indicator;
				case "sensor": return (int)ScriptType.Sensor;
				case "filter": return (int)ScriptType.Filter;
				case "autotrade": return (int)ScriptType.AutoTrade;
			}
			throw new Exception("ScriptType not found");
		}

		private int GetFunctionRetType(string type)
		{
			switch (type)
			{
				// A plain function gets eInvalid; only the bool and string variants name a return
				// type.
				case "function": return (int)ELType.eInvalid;
				case "function_bool": return (int)ELType.eBool;
				case "function_string": return (int)ELType.eString;
			}
			throw new Exception("ScriptType not found");
		}
		public bool IsSeries
		{
			get { return ExecType == ELExecType.Series; }
		}

		// 构建C#需要的类名
		// 生成的DLL的名
		public string ClassName
		{
			// Built from ID alone, e.g. ID "ab12" gives "Cab12"; DLLName adds the type's
			// abbreviation, so both names change whenever ID or Scripttype changes.
			get { return "C" + ID; }
		}


		public string DLLName
		{
			get { return ((ScriptType)Scripttype).ToAbbr() + "_" + ID + ".dll"; }
		}

		public int Version { get; set; }
		public Task<IELTree> ParsingTree { get; set; }
		public BrideVo.Common.User.CompileStatus CompileStatusSource { get; set; }
		/// <summary>
		/// True when CompileStatusSource.Script is this document, compared with == rather than
		/// Equals; reading it while CompileStatusSource is null throws NullReferenceException.
		/// </summary>
		public bool Pioneer { get { return this == CompileStatusSource.Script; } }
		public int ScriptScore { get; set; }

		/// <summary>
		/// Empties the derived collections and sections but keeps identity, XS and timestamps;
		/// PlotList.Clear leaves its Axises node in place.
		/// </summary>
		public void Clear()
		{
			PresetFunctionList.Clear();
			UserFunctionList.Clear();
			Extra.Clear();
			ParamList.Clear();
			PlotList.Clear();
			LocalRanks.Clear();
			ParseWarnings.Clear();
		}

		public bool IsPreset { get; set; }
		/// <summary>
		/// Moving UpdateTime past LastCompileTime makes Compiled false, and past LastCompileOKTime
		/// makes Succeeded false, until a later compile time is stored; equal times count as
		/// compiled.
		/// </summary>
		public bool Compiled { get { return LastCompileTime >= UpdateTime; } }
		public bool Succeeded { get { return LastCompileOKTime >= UpdateTime; } }

		public override bool Equals(object obj) { return Equals(obj as ScriptDoc); }
		/// <summary>
		/// Two documents are equal when the hash codes of their upper-cased AppID+UserID+ID strings
		/// match, so Name, XS and other fields are ignored and case does not matter; null fields
		/// count as empty. Changing AppID, UserID or ID of a document already held in a HashSet or
		/// as a LocalRanks key hides it from lookups.
		/// </summary>
		public bool Equals(ScriptDoc script)
		{
			if (script as ScriptDoc == null) return false;
			return GetHashCode() == script.GetHashCode();
		}
		public override int GetHashCode() { return (AppID + UserID + ID).ToUpper().GetHashCode(); }
		public override string ToString()
		{
			return String.Format("{0} {1} {2} {3} {4}", (ScriptType)Scripttype, AppID, UserID, Name, ID);
		}
	}
	//-----------------------------------------------------------------------
	// 函数类型
	// 由编译器解析
	public class PresetFunction : IEquatable<PresetFunction>
	{
		/// <summary>
		/// Equals(PresetFunction) compares Namespace and Name case-sensitively while NameEquals
		/// ignores case; the hash is of ToString, e.g. Namespace "Math" and Name "Abs" give
		/// "Math.Abs".
		/// </summary>
		static readonly char sep = '.';
		public string Namespace { get; set; }
		public string Name { get; set; }

		public bool NameEquals(string name) { return Name.Equals(name, StringComparison.OrdinalIgnoreCase); }
		public bool Equals(PresetFunction func) { return Namespace.Equals(func.Namespace) && Name.Equals(func.Name); }
		public override string ToString() { return string.Format("{0}{1}{2}", Namespace, sep, Name); }
		/// <summary>
		/// Calls the typed Equals on the other object with this as argument; null or a
		/// non-PresetFunction gives false.
		/// </summary>
		public override bool Equals(object obj) { return (obj as PresetFunction)?.Equals(this) ?? false; }
		public override int GetHashCode() { return ToString().GetHashCode(); }
	}
	// 脚本异常
	public class CompileException : Exception
	{
		public ScriptDoc Script { get; set; }
		/// <summary>
		/// Name, Id and Type read Script on each access and throw if Script is null.
		/// </summary>
		public string Name { get { return Script.Name; } }
		public string Id { get { return Script.ID; } }
		public int Type { get { return Script.Scripttype; } }
		/// <summary>
		/// Line and Pos stay -1 unless the ELException constructor supplied them; the constructor
		/// is chosen by the argument's compile-time type, so an ELException passed as Exception
		/// keeps -1.
		/// </summary>
		public int Line { get; set; } = -1;
		public int Pos { get; set; } = -1;
		public CompileException(ScriptDoc script, Exception ex) : base(ex.Message, ex)
		{
			Script = script;
		}
		public CompileException(ScriptDoc script, ELException ex) : base(ex.Message, ex)
		{
			Script = script;
			Line = ex.SrcLineNumber;
			Pos = ex.SrcPosition;
		}
	}

	public class ScriptDocHelperBase : IScriptDocHelper, IDisposable
	{
		#region IDisposable
		public bool IsDisposed { get; protected set; }
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Same one-shot flag as FolderDocHelperBase; nothing is released here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (IsDisposed)
				return;

			IsDisposed = true;
		}
		#endregion
		protected Stopwatch m_stopwatch = new Stopwatch();

		// find
		public virtual ScriptDoc FindScriptDocByName(string sAppID, string sUserID, string sGroup, string sScriptName, int nScriptType)
		{
			// Depending on the method, the defaults throw either a plain Exception or
			// NotImplementedException, so catching only NotImplementedException does not cover all
			// of them.
			throw new Exception("IScriptDocHelper::FindScriptDocByName is not impelmented");
		}
		public virtual ScriptDoc FindScriptDocByGUID(string sAppID, string sUserID, string sGroup, string sGUID, int nScriptType)
		{
			throw new Exception("IScriptDocHelper::FindScriptDocByGUID is not impelmented");
		}
		public virtual IEnumerable<ScriptDoc> FindAllScriptDoc(string sAppID, string sUserID, string sGroup, int nScriptType)
		{
			throw new NotImplementedException("IScriptDocHelper::FindAllScriptDoc is not impelmented");
		}
		public virtual IEnumerable<ScriptDoc> FindAllScriptDocByFolder(string sAppID, string sUserID, string sGroup, string sFolder, int nScriptType)
		{
			throw new NotImplementedException("IScriptDocHelper::FindAllScriptDocByFolder is not impelmented");
		}
		public virtual ScriptDoc FindScriptDocByNameAndFolder(string sAppID, string sUserID, string sGroup, string sScriptName, string sFolder, int nScriptType)
		{
			throw new Exception("IScriptDocHelper::FindScriptDocByNameAndFolder is not impelmented");
		}
		public virtual IEnumerable<ScriptCompileInfo> FindScriptCompileInfo(int nType, string sAppID, string sUserID, string sScriptID, string sScriptName, string sFolder)
		{
			throw new NotImplementedException("IScriptDocHelper::FindScriptCompileInfo is not impelmented");
		}

		// update
		public virtual int InsertScript(string sAppID, string sUserID, string sGroup, ScriptDoc script)
		{
			throw new Exception("IScriptDocHelper::InsertScript is not impelmented");
		}

		public virtual int InsertScript(string sAppID, string sUserID, string sGroup, IEnumerable<ScriptDoc> scripts)
		{
			throw new NotImplementedException("IScriptDocHelper::InsertScript is not impelmented");
		}

		public virtual int UpdateScript(string sAppID, string sUserID, string sGroup, ScriptDoc script)
		{
			throw new Exception("IScriptDocHelper::UpdateScript is not impelmented");
		}

		public virtual int UpdateScript(string sAppID, string sUserID, string sGroup, IEnumerable<ScriptDoc> scripts)
		{
			throw new NotImplementedException("IScriptDocHelper::UpdateScript is not impelmented");
		}

		public virtual int RemoveScriptByGUID(string sAppID, string sUserID, string sGroup, string sGUID, int nScriptType)
		{
			throw new Exception("IScriptDocHelper::RemoveScriptByGUID is not impelmented");
		}
		public virtual int RemoveScriptByGUID(string sAppID, string sUserID, string sGroup, List<string> sGUIDs, int nScriptType)
		{
			throw new Exception("IScriptDocHelper::RemoveScriptByGUIDs is not impelmented");
		}
		public virtual int RemoveScriptByNameAndFolder(string sAppID, string sUserID, string sGroup, string sScriptName, string sFolder, int nScriptType)
		{
			throw new Exception("IScriptDocHelper::RemoveScriptByNameAndFolder is not impelmented");
		}
		public virtual int RemoveScriptByFolder(string sAppID, string sUserID, string sGroup, string sFolder, int nScriptType)
		{
			throw new Exception("IScriptDocHelper::RemoveScriptByFolder is not impelmented");
		}
		public virtual int RemoveAllScript(string sAppID, string sUserID, string sGroup)
		{
			throw new Exception("IScriptDocHelper::RemoveAllScript is not impelmented");
		}
		public virtual void TruncateTable(string sAppID, string sUserID, string sGroup, ScriptType type)
		{
			throw new Exception("IScriptDocHelper::TruncateTable is not impelmented");
		}

		public virtual ScriptDoc SyncScriptQueryByGUID(string sAppID, string sUserID, string sGUID, int nScriptType)
		{
			// The Sync defaults do nothing: queries return null and delete and update report 0
			// instead of throwing.
			return null;
		}
		public virtual IEnumerable<ScriptDoc> SyncListAllScriptByType(string sAppID, string sUserID, int nScriptType)
		{
			return null;
		}

		public virtual ScriptDoc SyncListScriptByGUID(string sAppID, string sUserID, string sGUID)
		{
			return null;
		}

		public virtual int SyncScriptDeleteByGUID(string sAppID, string sUserID, string sGUID)
		{
			return 0;
		}

		public virtual int SyncScriptUpdate(string sAppID, string sUserID, ScriptDoc script)
		{
			return 0;
		}

		public virtual void AlterAddColumn(string sAppID, string sUserID, string sGroup, string sColumn, Type type)
		{
			throw new Exception("IScriptDocHelper::AlterAddColumn is not impelmented");
		}

		public virtual void AlterColumnType(string sAppID, string sUserID, string sGroup)
		{
			throw new Exception("IScriptDocHelper::AlterColumnType is not impelmented");
		}
	}
}

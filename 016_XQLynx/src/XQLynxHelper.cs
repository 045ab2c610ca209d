/*
 * Turns a space-separated argument string into an XQLynxParam, then drives the script compiler to
 * parse or compile one script, chosen by database ID, an XML file or a preset folder. Init is
 * meant to run first: it can swap in a mapped config file, sets log encryption and initializes
 * ScriptCompiler. The string overloads of Parse and Compile build the parameters through ToParam
 * and fetch a GlobalConfig for the app and user. They dispose that config after the call and
 * return the response status minus one. When translation only is requested and compiling succeeds,
 * the generated C++ source and header are written as files named T_ plus the script name.
 * XQLynxParam can also render itself back into a flag string or into query URLs for a local HTTP
 * endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;

namespace XQLynx
{
	/// <summary>
	/// Compile Helper for XQLynx
	/// </summary>
	public class XQLynxCompileHelper
	{
		/// <summary>
		/// Called first, to initialize environment, config setting
		/// </summary>
		public static bool Init(bool NeedEncrypt, string configPath = null)
		{
			// With a path, the global configuration is replaced by one read from that file rather
			// than the executable's default config; with null the current configuration is left in
			// place.
			if(configPath != null)
				BrideVo.Common.GlobalConfig.Configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);
			BrideVo.Common.GlobalConfig.SetLogEncyrpt(NeedEncrypt);
			return XSLynxCompile.ScriptCompiler.Init();
		}

		/// <summary>
		/// XQLynx use this; parse input script
		/// </summary>
		public static int Parse(XQLynxParam param, BrideVo.Common.GlobalConfig config, out IEnumerable<BrideVo.Script.CompileException> parseEx)
		{
			CalteTor.StorageSqlite sqlite = new CalteTor.StorageSqlite();
			BrideVo.Compile.CompileResponse rsp = new BrideVo.Compile.CompileResponse();
			try
			{
				if(param.InputScriptID != string.Empty)
				{
					var ws = config.CreateWorkStage(null);
					// The query matches on app, user, ID and type. Result blocks until the async
					// query finishes, and only the first match is used.
					var script = sqlite.QueryScriptsAsync(new
					{
						AppId = param.AppID,
						UserId = param.UId,
						Id = param.InputScriptID,
						Type = param.Scripttype
					}).Result.FirstOrDefault();
					if(script == null)
					{
						rsp.Status = BrideVo.Script.CompileStatus.ST_NOSCRIPT;
						// The return value is the status enum's integer minus one, the same
						// mapping used at the end of the method.
						return (int)rsp.Status - 1;
					}
					rsp = new XSLynxCompile.ScriptCompiler(ws).ParseScript(new BrideVo.Compile.CompileRequest
					{
						GrammarUsage = param.IsUseShareGrammar,
						Lang = param.Lang,
						Script = script,
						Tracker = new XSLynxCompile.FunctionTracker(config) { Storage = sqlite },
					});
					// Name and code are read from the script object after ParseScript has run, so
					// the files hold whatever it left there.
					var strScriptName = script.Name;
					var strCPP = script.CPPCode;
					var strH = script.HCode;
					if(rsp.Status == BrideVo.Script.CompileStatus.ST_SUCCESS && param.IsOnlyTranslate)
					{
						// Example: with Out empty, a current directory of C:\work and a script
						// named Foo give C:\work\T_Foo; ".cpp" and ".h" are then appended. The
						// backslash separator is written into the string.
						var strSavePath = string.IsNullOrEmpty(param.Out) ?
						Environment.CurrentDirectory + "\\T_" + strScriptName :
						param.Out + "\\T_" + strScriptName;
						// StreamWriter overwrites an existing file of the same name, and WriteLine
						// adds a trailing newline after the code.
						using(var fs = new System.IO.StreamWriter(strSavePath + ".cpp"))
						{
							fs.WriteLine(strCPP);
						}
						using(var fs = new System.IO.StreamWriter(strSavePath + ".h"))
						{
							fs.WriteLine(strH);
						}
					}
				}
			}
			finally
			{
				// Assigning in finally gives parseEx a value on every return path, including the
				// early ST_NOSCRIPT return, where it holds the default response's exceptions.
				parseEx = rsp.Exceptions;
			}
			return (int)rsp.Status - 1;
		}

		/// <summary>
		/// XQLynx use this ; compile input script
		/// </summary>
		public static int Compile(XQLynxParam param, BrideVo.Common.GlobalConfig config, out IEnumerable<BrideVo.Script.CompileException> parseEx)
		{
			// A single work stage serves every branch below and is completed in the finally block
			// whichever path runs.
			BrideVo.Compile.CompileResponse rsp = new BrideVo.Compile.CompileResponse();
			var ws = config.CreateWorkStage(null);

			try
			{
				var scompiler = new XSLynxCompile.ScriptCompiler(ws);
				// A preset ID first triggers a preset compile with an empty Folder. The ID itself
				// only appears in the log lines, and rsp is replaced by whichever input branch
				// below runs.
				if(param.PresetId != string.Empty)
				{
					rsp = scompiler.CompilePresetScriptHash(new XSLynxCompile.CompilerPresetRequest
					{
						Type = (BrideVo.Script.ScriptType)param.Scripttype,
						Folder = string.Empty,
						GrammarUsage = param.IsUseShareGrammar,
						Lang = param.Lang
					});
					if(rsp.Status == BrideVo.Script.CompileStatus.ST_SUCCESS)
					{
						// The {0} placeholder receives an anonymous object carrying the preset ID
						// and the numeric type.
						BrideVo.Common.GlobalConfig.Logger.LogInfo("{0}", new { param.PresetId, param.Scripttype });
					}
					else
					{
						BrideVo.Common.GlobalConfig.Logger.LogInfo("-- Compilation of {0} {1} fail",
							param.PresetId, ((BrideVo.Script.ScriptType)param.Scripttype).ToString());
						BrideVo.Common.GlobalConfig.Logger.LogInfo(rsp.Message);
					}
				}
				// The tracker's Storage is this same SQLite instance, and both user-script
				// branches pass it again as the request's Storage.
				CalteTor.StorageSqlite sqlite = new CalteTor.StorageSqlite();
				XSLynxCompile.FunctionTracker tracker = new XSLynxCompile.FunctionTracker(config) { Storage = sqlite };

				// The inputs are checked in the order ID, preset folder, file. ToParam accepts
				// only parameters where exactly one of them is non-empty.
				if(param.InputScriptID != string.Empty)
				{
					var script = sqlite.QueryScriptsAsync(new
					{
						AppId = param.AppID,
						UserId = param.UId,
						Id = param.InputScriptID,
						Type = param.Scripttype
					}).Result.FirstOrDefault();
					if(script == null)
					{
						// A missing script returns the fixed value 9 instead of a status minus
						// one. The finally block still completes the work stage and sets parseEx
						// from the current rsp.
						return 9;
					}
					rsp = scompiler.CompileUserScript(new BrideVo.Compile.CompileRequest { WorkStage = ws, GrammarUsage = param.IsUseShareGrammar, Lang = param.Lang, Script = script, Storage = tracker.Storage, Tracker = tracker });
					// calc is the same object as script, so Name, CPPCode and HCode reflect what
					// CompileUserScript left on it.
					var calc = script;
					var strScriptName = calc.Name;
					var strCPP = calc.CPPCode;
					var strH = calc.HCode;
					if(rsp.Status == BrideVo.Script.CompileStatus.ST_SUCCESS && param.IsOnlyTranslate)
					{
						var strSavePath = string.IsNullOrEmpty(param.Out) ?
						Environment.CurrentDirectory + "\\T_" + strScriptName :
						param.Out + "\\T_" + strScriptName;
						using(var fs = new System.IO.StreamWriter(strSavePath + ".cpp"))
						{
							fs.WriteLine(strCPP);
						}
						using(var fs = new System.IO.StreamWriter(strSavePath + ".h"))
						{
							fs.WriteLine(strH);
						}
					}
				}
				else if(param.PresetScriptFolder != string.Empty)
				{
					// This branch compiles the scripts of the given folder; its log lines carry
					// the user ID and type, and on failure also the message.
					rsp = scompiler.CompilePresetScriptHash(new XSLynxCompile.CompilerPresetRequest
					{
						Type = (BrideVo.Script.ScriptType)param.Scripttype,
						Folder = param.PresetScriptFolder,
						GrammarUsage = param.IsUseShareGrammar,
						Lang = param.Lang
					});
					if(rsp.Status == BrideVo.Script.CompileStatus.ST_SUCCESS)
						BrideVo.Common.GlobalConfig.Logger.LogInfo("{0}", new { param.UId, param.Scripttype });
					else
						BrideVo.Common.GlobalConfig.Logger.LogInfo("{0}", new { param.UId, param.Scripttype, rsp.Message });
				}
				else if(param.InputScriptFile != string.Empty)
				{
					BrideVo.Script.ScriptDoc calc = null;
					using(System.IO.StreamReader xmlScript = System.IO.File.OpenText(param.InputScriptFile))
					{
						// The whole file is read as text, and only the first script document it
						// yields is compiled; First throws if the XML produces none.
						calc = BrideVo.Xml.XmlHelper.CreateScriptDocs(xmlScript.ReadToEnd()).First();
					}

					// Type, user and app come from the command line and overwrite whatever the XML
					// held, before the script is compiled.
					calc.Scripttype = param.Scripttype;
					calc.UserID = param.UId;
					calc.AppID = param.AppID;
					rsp = scompiler.CompileUserScript(new BrideVo.Compile.CompileRequest { WorkStage = ws, GrammarUsage = param.IsUseShareGrammar, Lang = param.Lang, Script = calc, Storage = tracker.Storage, Tracker = tracker });
					var strScriptName = calc.Name;
					var strCPP = calc.CPPCode;
					var strH = calc.HCode;
					if(rsp.Status == BrideVo.Script.CompileStatus.ST_SUCCESS && param.IsOnlyTranslate)
					{
						// The path rule is the same as in the ID branch: the current directory
						// when Out is empty, otherwise Out.
						string fileName = null;
						if(string.IsNullOrEmpty(param.Out))
						{
							fileName = Environment.CurrentDirectory + "\\T_" + strScriptName;
						}
						else
						{
							fileName = param.Out + "\\T_" + strScriptName;
						}
						using(var fs = new System.IO.StreamWriter(fileName + ".cpp"))
						{
							fs.WriteLine(strCPP);
						}
						using(var fs = new System.IO.StreamWriter(fileName + ".h"))
						{
							fs.WriteLine(strH);
						}
					}
				}
			}
			finally
			{
				// This runs on every exit, including the early return of 9 and thrown exceptions.
				config.CompleteWorkStage();
				parseEx = rsp.Exceptions;
			}
			return (int)rsp.Status - 1;
		}

		/// <summary>
		/// The collected parse exceptions are discarded, and the config is disposed by the using
		/// block once Parse returns.
		/// </summary>
		public static int Parse(string strArgs)
		{
			XQLynxParam param = new XQLynxParam();
			// ToParam ignores the instance it is called on and returns a new object, so the first
			// XQLynxParam is simply replaced.
			param = param.ToParam(strArgs);
			IEnumerable<BrideVo.Script.CompileException> parseEx = null;
			using(var config = BrideVo.Common.GlobalConfig.GetConfigAsync(param.AppID, param.UId).Result)
			{
				return Parse(param, config, out parseEx);
			}
		}

		public static int Compile(string strArgs)
		{
			XQLynxParam param = new XQLynxParam();
			param = param.ToParam(strArgs);
			IEnumerable<BrideVo.Script.CompileException> parseEx = null;
			using(var config = BrideVo.Common.GlobalConfig.GetConfigAsync(param.AppID, param.UId).Result)
			{
				return Compile(param, config, out parseEx);
			}
		}
	}

	public class ParamHelper
	{
		/// <summary>
		/// The match ignores case through ToUpper, and any unknown name maps to None. ToParam does
		/// not call this; its -type value must be numeric.
		/// </summary>
		public static int ConvertToScriptType(string strScriptType)
		{
			int scriptType = (int)BrideVo.Script.ScriptType.None;
			switch(strScriptType.ToUpper())
			{
				case "INDICATOR":
					scriptType = (int)BrideVo.Script.ScriptType.Indicator;
					break;

				case "FUNCTION":
					scriptType = (int)BrideVo.Script.ScriptType.Function;
					break;

				case "SENSOR":
					scriptType = (int)BrideVo.Script.ScriptType.Sensor;
					break;

				case "FILTER":
					scriptType = (int)BrideVo.Script.ScriptType.Filter;
					break;

				case "RANK":
					scriptType = (int)BrideVo.Script.ScriptType.Rank;
					break;

				case "VALUEFUNCTION":
					scriptType = (int)BrideVo.Script.ScriptType.ValueFunction;
					break;

				default:
					scriptType = (int)BrideVo.Script.ScriptType.None;
					break;
			}
			return scriptType;
		}
	}

	public class XQLynxParam
	{
		/// <summary>
		/// ToParam lowercases each token before comparing, so these flag constants must stay
		/// lowercase to be matched.
		/// </summary>
		public const string PARAM_APPID = "-appid";
		public const string PARAM_UID = "-uid";
		public const string PARAM_VER = "-ver";
		public const string PARAM_ONLY_TRANSLATE = "-t";
		public const string PARAM_OUTPUT_FOLDER = "-out";
		public const string PARAM_INPUT_ID = "-scriptid";
		public const string PARAM_INPUT_FILE = "-inputfile";
		public const string PARAM_PRESET_FOLDER = "-inputpresetscriptfolder";
		public const string PARAM_SCRIPT_TYPE = "-type";
		public const string PARAM_USE_SHARE_GRAMMAR = "-sharegrammar";
		public const string PARAM_LANG = "-lang";
		public const string PARAM_PRESETID = "-presetid";

		#region Param Members

		private string m_strAppID = string.Empty;

		public string AppID
		{
			get
			{
				return m_strAppID;
			}
			set
			{
				m_strAppID = value;
			}
		}

		private string m_strUID = string.Empty;

		public string UId
		{
			get
			{
				return m_strUID;
			}
			set
			{
				m_strUID = value;
			}
		}

		private string m_strPresetID = string.Empty; //PresetId
		public string PresetId
		{
			get
			{
				return m_strPresetID;
			}
			set
			{
				m_strPresetID = value;
			}
		}

		private bool m_bOnlyTranslate = false;

		public bool IsOnlyTranslate
		{
			get
			{
				return m_bOnlyTranslate;
			}
			set
			{
				m_bOnlyTranslate = value;
			}
		}

		private string m_strOut = string.Empty;

		public string Out
		{
			get
			{
				return m_strOut;
			}
			set
			{
				m_strOut = value;
			}
		}

		private string m_strInputID = string.Empty;

		public string InputScriptID
		{
			get
			{
				return m_strInputID;
			}
			set
			{
				m_strInputID = value;
			}
		}

		private string m_strInputFile = string.Empty;

		public string InputScriptFile
		{
			get
			{
				return m_strInputFile;
			}
			set
			{
				m_strInputFile = value;
			}
		}

		private string m_strPresetScriptFolder = string.Empty;

		public string PresetScriptFolder
		{
			get
			{
				return m_strPresetScriptFolder;
			}
			set
			{
				m_strPresetScriptFolder = value;
			}
		}

		/// <summary>
		/// Scripttype has no setter; it changes only through SetScriptType, where int.Parse throws
		/// on non-numeric text and performs no range check.
		/// </summary>
		private int m_nScriptType = 0;

		public int Scripttype
		{
			get
			{
				return m_nScriptType;
			}
		}

		public void SetScriptType(string strScriptType)
		{
			m_nScriptType = int.Parse(strScriptType);
		}

		/// <summary>
		/// Shared grammar stays on unless -sharegrammar is given with zero or a negative number.
		/// </summary>
		private bool m_bUseShareGrammar = true;

		public bool IsUseShareGrammar
		{
			get
			{
				return m_bUseShareGrammar;
			}
		}

		public void SetIsUseShareGrammar(string strVal)
		{
			int val = 0;
			if(int.TryParse(strVal, out val))
			{
				// Any positive integer turns it on: "2" gives true, while "0" and "-1" give false.
				m_bUseShareGrammar = val > 0 ? true : false;
			}
			else
			{
				throw new Exception("ShareGrammar should be integer.");
			}
		}

		/// <summary>
		/// ToParam has no case for -lang, so parameters it builds keep this default.
		/// </summary>
		private string m_strLang = "TW";

		public string Lang
		{
			get
			{
				return m_strLang;
			}
			set
			{
				m_strLang = value;
			}
		}

		#endregion Param Members

		/// <summary>
		/// Only app, user, type, script ID and preset folder are emitted. Empty optional fields are
		/// left out, the type appears as the enum's name, and the string ends with a space.
		/// </summary>
		public override string ToString()
		{
			StringBuilder strParam = new StringBuilder();
			strParam.Append(PARAM_APPID);
			strParam.Append(" ");
			strParam.Append(this.AppID);
			strParam.Append(" ");
			strParam.Append(PARAM_UID);
			strParam.Append(" ");
			strParam.Append(this.UId);
			strParam.Append(" ");
			strParam.Append(PARAM_SCRIPT_TYPE);
			strParam.Append(" ");
			strParam.Append(((BrideVo.Script.ScriptType)this.Scripttype).ToString());
			strParam.Append(" ");

			if(!string.IsNullOrEmpty(this.InputScriptID))
			{
				strParam.Append(PARAM_INPUT_ID);
				strParam.Append(" ");
				strParam.Append(this.InputScriptID);
				strParam.Append(" ");
			}

			if(!string.IsNullOrEmpty(this.PresetScriptFolder))
			{
				strParam.Append(PARAM_PRESET_FOLDER);
				strParam.Append(" ");
				strParam.Append(this.PresetScriptFolder);
				strParam.Append(" ");
			}

			return strParam.ToString();
		}

		public string ToCompileURL()
		{
			StringBuilder strParam = new StringBuilder();
			strParam.Append("http://localhost:8080/Compile.xs?");
			strParam.Append(PARAM_APPID.TrimStart('-'));
			strParam.Append("=");
			strParam.Append(this.AppID);
			// Each pair is followed by ^& rather than a bare ampersand, so the returned string
			// keeps a caret before every inner ampersand.
			strParam.Append("^&");
			strParam.Append(PARAM_UID.TrimStart('-'));
			strParam.Append("=");
			strParam.Append(this.UId);
			strParam.Append("^&");
			strParam.Append("type");
			strParam.Append("=");
			// Unlike ToString, the type is written here as its integer value.
			strParam.Append(Scripttype);
			strParam.Append("^&");

			if(!string.IsNullOrEmpty(this.InputScriptID))
			{
				strParam.Append("scriptID");
				strParam.Append("=");
				strParam.Append(this.InputScriptID);
				strParam.Append("^&");
			}

			if(!string.IsNullOrEmpty(this.PresetScriptFolder))
			{
				strParam.Append(PARAM_PRESET_FOLDER.TrimStart('-'));
				strParam.Append("=");
				strParam.Append(this.PresetScriptFolder);
				strParam.Append("^&");
			}

			// Trimming & and then ^ removes the final separator. Example: appid=A^&uid=U^&type=1^&
			// becomes appid=A^&uid=U^&type=1.
			return strParam.ToString().TrimEnd('&').TrimEnd('^');
		}

		/// <summary>
		/// This builds the same query as ToCompileURL against a different endpoint and leaves out
		/// the preset folder.
		/// </summary>
		public string ToScanURL()
		{
			StringBuilder strParam = new StringBuilder();
			strParam.Append("http://localhost:8080/GetDependency.xs?");
			strParam.Append(PARAM_APPID.TrimStart('-'));
			strParam.Append("=");
			strParam.Append(this.AppID);
			strParam.Append("^&");
			strParam.Append(PARAM_UID.TrimStart('-'));
			strParam.Append("=");
			strParam.Append(this.UId);
			strParam.Append("^&");
			strParam.Append("type");
			strParam.Append("=");
			strParam.Append(Scripttype);
			strParam.Append("^&");

			if(!string.IsNullOrEmpty(this.InputScriptID))
			{
				strParam.Append("scriptID");
				strParam.Append("=");
				strParam.Append(this.InputScriptID);
				strParam.Append("^&");
			}

			return strParam.ToString().TrimEnd('&').TrimEnd('^');
		}

		public XQLynxParam ToParam(string strCommand)
		{
			if(string.IsNullOrEmpty(strCommand))
			{
				return null;
			}

			// The string is split on single spaces, so a value cannot contain a space. Repeated
			// spaces produce empty tokens that match no case and are skipped.
			string[] args = strCommand.Split(' ');
			XQLynxParam p = new XQLynxParam();
			for(int idx = 0; idx < args.Length; idx++)
			{
				// Only flags are lowercased; values are kept as given. Each ++idx consumes the
				// following token as the value, so a value-taking flag in last position throws
				// IndexOutOfRangeException.
				switch(args[idx].ToLower())
				{
					case XQLynxParam.PARAM_APPID:
						p.AppID = args[++idx];
						break;

					case XQLynxParam.PARAM_UID:
						p.UId = args[++idx];
						break;

					case XQLynxParam.PARAM_USE_SHARE_GRAMMAR:
						p.SetIsUseShareGrammar(args[++idx]);
						break;

					case XQLynxParam.PARAM_ONLY_TRANSLATE:
						p.IsOnlyTranslate = true;
						break;

					case XQLynxParam.PARAM_OUTPUT_FOLDER:
						p.Out = args[++idx];
						// The output folder is created during parsing, before any compile runs,
						// and is then checked for existence.
						System.IO.Directory.CreateDirectory(p.Out);
						if(!System.IO.Directory.Exists(p.Out))
						{
							throw new Exception(string.Format("XQLynxParam: Invalid output path: {0}", p.Out));
						}
						break;

					case XQLynxParam.PARAM_INPUT_ID:
						p.InputScriptID = args[++idx];
						break;

					case XQLynxParam.PARAM_INPUT_FILE:
						p.InputScriptFile = args[++idx];
						break;

					case XQLynxParam.PARAM_PRESET_FOLDER:
						p.PresetScriptFolder = args[++idx];
						// Unlike the output folder, the preset folder is not created; if it is
						// absent, parsing fails.
						if(!System.IO.Directory.Exists(p.PresetScriptFolder))
						{
							throw new Exception(string.Format("XQLynxParam: Preset script folder not exists: {0}", p.PresetScriptFolder));
						}
						break;

					case XQLynxParam.PARAM_SCRIPT_TYPE:
						p.SetScriptType(args[++idx]);
						break;

					case XQLynxParam.PARAM_PRESETID:
						p.PresetId = args[++idx];
						break;
				}
			}

			// The app and user IDs are both required; the checks compare against string.Empty, the
			// initial value of these fields.
			if(p.AppID == string.Empty)
			{
				throw new Exception("Not specify appid.");
			}

			if(p.UId == string.Empty)
			{
				throw new Exception("Not specify uid.");
			}

			// With no input at all, the message is printed to the console before the exception is
			// thrown.
			if(p.InputScriptID == string.Empty && p.PresetScriptFolder == string.Empty && p.InputScriptFile == string.Empty)
			{
				var error = "Not specify input path.";
				Console.WriteLine(error);
				throw new Exception(error);
			}

			// Exactly one of ID, preset folder and file may be set; for example, passing both
			// -scriptid and -inputfile fails here.
			if(!((p.InputScriptID != string.Empty && p.PresetScriptFolder == string.Empty && p.InputScriptFile == string.Empty) ||
				(p.InputScriptID == string.Empty && p.PresetScriptFolder != string.Empty && p.InputScriptFile == string.Empty) ||
				(p.InputScriptID == string.Empty && p.PresetScriptFolder == string.Empty && p.InputScriptFile != string.Empty)))
			{
				throw new Exception("Wrong input setting.");
			}

			// The type must equal a defined ScriptType other than None; with no -type flag
			// the default 0 passes only if 0 is such a member.
			bool bExistScriptType = false;
			foreach(BrideVo.Script.ScriptType t in Enum.GetValues(typeof(BrideVo.Script.ScriptType)))
			{
				if(t == BrideVo.Script.ScriptType.None)
				{
					continue;
				}
				if(p.Scripttype == (int)t)
				{
					bExistScriptType = true;
					break;
				}
			}
			if(bExistScriptType == false)
			{
				throw new Exception("Not specify ScriptType.");
			}
			return p;
		}
	}
}

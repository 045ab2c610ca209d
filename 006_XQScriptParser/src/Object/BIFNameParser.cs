/*
 * Loads the built-in function table from the embedded BIF.xml resource into one case-insensitive
 * map, once, when the shared Global instance is built. Each BIF element becomes a FuncPrototype
 * holding return type, argument counts, context flag, complexity score and supported script types.
 * Its arg children become FuncArg entries with allowed types, an optional variable name and
 * relations to other arguments. Every query after loading is a lookup by function name. Parse and
 * IsDefined return null or false for an unknown name, while most other getters throw.
 */
using BrideVo.Common;
using BrideVo.Script;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using System.Xml;

namespace XQScriptParser.Object
{
	internal class BIFNameParser
	{
		/// <summary>
		/// Uses CurrentCultureIgnoreCase, so "Abs" and "ABS" resolve to the same prototype.
		/// </summary>
		private Dictionary<string, FuncPrototype> m_map;

		/// <summary>
		/// Built when the class is first used; a resource or parse failure surfaces from that
		/// initialization, not from a later lookup.
		/// </summary>
		public static BIFNameParser Global = new BIFNameParser();

		public BIFNameParser()
		{
			m_map = new Dictionary<string, FuncPrototype>(StringComparer.CurrentCultureIgnoreCase);

			try
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				string xmlString;
				string ConfigFileName = "XQScriptParser.Config.BIF.xml";
				// The resource name must match the embedded path exactly; a missing resource gives
				// a null stream, and the resulting exception is wrapped below.
				using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(ConfigFileName), Encoding.Default))
				{
					xmlString = reader.ReadToEnd();
				}
				XmlDocument xmlBif = new XmlDocument();
				xmlBif.LoadXml(xmlString);
				XmlElement root = xmlBif.SelectSingleNode("/BIFSec") as XmlElement;
				XmlNodeList bifs = root.SelectNodes("BIF");
				foreach (XmlElement bif in bifs)
				{
					string strName = bif.GetAttribute("name");
					FuncPrototype funcProto = new FuncPrototype();
					funcProto.retType = SetELType(bif.GetAttribute("rettype"));
					// argcount, argcountbiggerthan and needCtx are required: a missing attribute
					// reads as "", so int.Parse or bool.Parse throws and the whole load fails.
					funcProto.nArgCount = int.Parse(bif.GetAttribute("argcount"));
					funcProto.nArgCountBiggerThan = int.Parse(bif.GetAttribute("argcountbiggerthan"));
					funcProto.bNeedCtx = bool.Parse(bif.GetAttribute("needCtx"));
					int nScore;
					// ScriptComplexity is optional; if it is absent or not an integer, Score keeps
					// its default of 0.
					if (int.TryParse(bif.GetAttribute("ScriptComplexity"), out nScore))
					{
						funcProto.Score = nScore;
					}
					{
						string strSupportedType = bif.GetAttribute("ScriptType");
						string[] splits = null;
						// An empty ScriptType leaves listSupportScriptType null, which
						// IsSupportScriptType treats as every script type.
						if (strSupportedType != "")
						{
							splits = strSupportedType.Split(';');
						}
						if (splits != null && splits.Length > 0)
						{
							// Skip(1) drops the first declared ScriptType value even when it is
							// listed. Intersect keeps enum order and removes duplicates.
							// Enum.Parse is case-sensitive and throws on an unknown name.
							var enums = Enum.GetValues(typeof(ScriptType)).Cast<ScriptType>().Skip(1);
							var array = splits.Select(s => Enum.Parse(typeof(ScriptType), s)).Cast<ScriptType>();
							funcProto.listSupportScriptType = enums.Intersect(array);
						}
					}
					XmlNodeList listArg = bif.SelectNodes("arg");
					List<FuncArg> funcArgs = new List<FuncArg>();
					foreach (XmlElement arg in listArg)
					{
						FuncArg funcArg = new FuncArg();
						string[] split = null;
						string src = arg.GetAttribute("type");
						// A type of "0" leaves the allowed list null. A missing type attribute
						// reads as "", which splits to one empty item and becomes a single None
						// entry.
						if (src != "0")
						{
							split = src.Split(';');
						}
						if (split != null && split.Length > 0)
						{
							funcArg.listSupportArgType = new List<ArgType>();
							foreach (string s in split)
							{
								funcArg.listSupportArgType.Add(SetArgType(s));
							}
						}
						funcArgs.Add(funcArg);

						// An argument's position in funcArgs is the index that relation keys and
						// FindArgIndexByName refer to.
						FuncArgRelation.Parse(arg, funcArg);
						funcArg.VarName = arg.GetAttribute("varname");
					}
					funcProto.funcArg = funcArgs;
					// When a name is duplicated, the first definition wins and later ones are
					// ignored without error.
					if (!m_map.ContainsKey(strName))
					{
						m_map.Add(strName, funcProto);
					}
					
				}
			}
			catch (Exception ex)
			{
				// Every load failure, including bad attributes or relation parsing, is rethrown
				// with the original exception as its inner exception.
				throw new Exception(@"Parse BIF.xml with exception", ex);
			}
		}
		/// <summary>
		/// Maps the numeric type codes used in BIF.xml to ArgType; any other code, including "",
		/// becomes None.
		/// </summary>
		private ArgType SetArgType(string rettype)
		{
			switch (rettype.ToLower())
			{
				case "1":
					return ArgType.Numeric;
				case "2":
					return ArgType.TrueFalse;
				case "3":
					return ArgType.String;
				case "13":
					return ArgType.NumericArray;
				case "14":
					return ArgType.TrueFalseArray;
				case "15":
					return ArgType.StringArray;
				case "25":
					return ArgType.File;
				default:
					return ArgType.None;
			}
		}
		private ELType SetELType(string rettype)
		{
			switch (rettype.ToLower())
			{
				case "1":
					return ELType.Numeric;
				case "2":
					return ELType.TrueFalse;
				case "3":
					return ELType.String;
				case "25":
					return ELType.File;
				default:
					return ELType.None;
			}
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing, so IsDefined can build on it.
		/// </summary>
		public FuncPrototype Parse(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				return fp;
			}
			return null;
		}
		/// <summary>
		/// Returns the key exactly as spelled in BIF.xml, so it can normalize a token's case; it
		/// returns null when nothing matches.
		/// </summary>
		public string ParseToString(string strToken)
		{
			foreach (var item in m_map)
			{
				if (string.Compare(item.Key, strToken, true) == 0)
				{
					return item.Key;
				}
			}
			return null;
		}
		public bool IsDefined(string strFuncName)
		{
			return Parse(strFuncName) == null ? false : true ;
		}

		public bool IsSupportScriptType(string name,ScriptType type)
		{
			FuncPrototype funcProto = null;

			if (m_map.TryGetValue(name, out funcProto))
			{
				var listSupportedType = funcProto.listSupportScriptType;
				// A null list means no ScriptType was configured, so every type is accepted.
				if (listSupportedType == null)
				{
					return true;
				}
				return listSupportedType.Contains(type);
			}

			// An unknown function name throws here rather than returning false.
			throw new ArgumentNullException(string.Format("{0} {1}", name, type));
		}

		public int GetArgCount(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				// The count is stored as a double and cast back to int.
				return (int)fp.nArgCount;
			}
			throw new Exception("Function prototype is null");
		}
		public int GetArgCountBiggerThan(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				return (int)fp.nArgCountBiggerThan;
			}
			throw new Exception("Function prototype is null");
		}
		public ELType GetRetType(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				return fp.retType;
			}
			throw new Exception("Function prototype is null");
		}
		public bool GetIsNeedCtx(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				return fp.bNeedCtx;
			}
			throw new Exception("Function prototype is null");
		}
		public string GetSupportArgType(string strFuncName, int nIndex)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				// An nIndex past the declared arguments throws from the list indexer. The names
				// are joined with a trailing space, for example "Numeric String ".
				FuncArg arg = fp.funcArg[nIndex];
                if (arg.listSupportArgType != null)
                {
                    var sb = string.Empty;

                    foreach (var argType in arg.listSupportArgType)
                    {
                        sb += argType.ToString() + " ";
                    }

                    return sb;
                }
                else
                {
                    return null;
                }
			}
			throw new Exception("Function prototype is null");
		}
		public int GetScore(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				return fp.Score;
			}
			throw new Exception("Function prototype ScriptComplexity is null");
		}
		public bool IsSupportNamedParameter(string strFuncName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				if (fp.funcArg!=null)
				{
					for (int i = 0; i < fp.funcArg.Count; i++)
					{
						// A missing varname attribute reads as "", so this is true as soon as any
						// one argument has a name.
						if (fp.funcArg[i].VarName != "")
						{
							return true;
						}
					}
				}
			}
			else
			{
				throw new Exception("Function prototype is null");
			}
			return false;
		}
		public int FindArgIndexByName(string strFuncName,string strVarName)
		{
			FuncPrototype fp;
			if(m_map.TryGetValue(strFuncName, out fp))
			{
				if (fp.funcArg!=null)
				{
					for (int i = 0; i < fp.funcArg.Count; i++)
					{
						// Uses exact, case-sensitive comparison and returns the first matching
						// position, or -1 when no argument has that name.
						if (fp.funcArg[i].VarName == strVarName)
						{
							return i;
						}
					}
				}
			}
			else
			{
				throw new Exception("Function prototype is null");
			}
			return -1;
		}
		/// <summary>
		/// An index beyond the declared arguments returns false rather than throwing; args must
		/// hold at least nIndex + 1 nodes.
		/// </summary>
		/// <summary>The argument counts as an array when it names an array variable without indices.</summary>
		public bool IsArgTypeCorrect(string strFuncName, int nIndex, Node.SENodeList args)
		{
			// The node at nIndex is read only when it exists. It counts as an array only if it
			// names an array variable with no index list, so x with no indices counts and x[1]
			// does not.
			var varRef = nIndex < args.Count ? args[nIndex] as Node.SEVarRefNode : null;
			return IsArgTypeCorrect(strFuncName, nIndex, args, varRef != null && varRef.GetVar != null && varRef.GetVar.IsArray && varRef.GetListIndices == null);
		}

		public bool IsArgTypeCorrect(string strFuncName,int nIndex,Node.SENodeList args,bool IsArray)
		{
			FuncPrototype fp;
			bool bRet = false;

			if(m_map.TryGetValue(strFuncName, out fp))
			{

				// An index beyond the declared arguments, or an argument whose type list is null,
				// leaves bRet false.
				if (fp.funcArg != null && fp.funcArg.Count > nIndex)
				{
					var arg = fp.funcArg[nIndex];

					if (arg.listSupportArgType != null)
					{
						foreach (var argType in arg.listSupportArgType)
						{
							// The node's ELType and each allowed ArgType are compared as integers,
							// and the first match wins.
							if (Compare_ELType_ArgType((int)args[nIndex].Type, IsArray, (int)argType))
							{
								bRet = true;
								break;
							}
						}
					}
				}
			}
			else
			{
                throw new Exception("Function prototype is null");
			}

			return bRet;
		}
		public KeyValuePair<ELType, string>? IsArgTypeRelationshipCorrect(string strFuncName, int nIndex, Node.SENodeList args)
		{
			FuncPrototype fp;
			KeyValuePair<ELType, string>? ret = null;

			if (m_map.TryGetValue(strFuncName, out fp))
			{
				// Each Table key is the index of another argument in args, which must reach that
				// index. A later failing relation overwrites an earlier one, so the last failure
				// is returned; null means every relation holds.
				foreach (var relation in fp.funcArg[nIndex].Relations.Table)
				{
					switch (relation.Value)
					{
						case ArgRelation.equ:
							{
								if (args[relation.Key].Type != args[nIndex].Type)
								{
									// For equ, the result carries the other argument's type and
									// code E1037.
									ret = new KeyValuePair<ELType, string>(args[relation.Key].Type, "E1037");
								}
								break;
							}
						case ArgRelation.neq:
							{
								if (args[relation.Key].Type == args[nIndex].Type)
								{
									// For neq, the result carries this argument's own type and
									// code E1052.
									ret = new KeyValuePair<ELType, string>(args[nIndex].Type, "E1052");
								}
								break;
							}
						default:
							break;
					}
				}
			}
			else
			{
				throw new Exception("Function prototype is null");
			}

			return ret;
		}
		/// <summary>
		/// 比较表达式返回ELType和参数值的类型，是否对应
		/// </summary>
		/// <param name="elType">表达式类型</param>
		/// <param name="isArray">是否数组</param>
		/// <param name="argType">参数类型</param>
		/// <returns></returns>
		private bool Compare_ELType_ArgType(int elType,bool isArray,int argType)
		{
			// A scalar matches equal values; an array matches when argType is elType plus 3. For
			// example, elType 1 matches argType 1 when isArray is false, and argType 4 when it is
			// true.
			if(((elType)==argType && !isArray) || (elType+3==argType && isArray))
			{
				return true;
			}
			return false;
		}

	}
	internal class FuncPrototype
	{
		public IEnumerable<ScriptType> listSupportScriptType { get; set; }
		public ELType retType;
		public double nArgCount;
		public double nArgCountBiggerThan;
		public bool bNeedCtx;
		public List<FuncArg> funcArg;
		public int Score;
	}
	internal class FuncArg
	{
		internal List<ArgType> listSupportArgType;
		internal string VarName;
		/// <summary>
		/// Allocated with every FuncArg, so FuncArgRelation.Parse can add to it directly.
		/// </summary>
		internal FuncArgRelation Relations = new FuncArgRelation();
	}
	internal class FuncArgRelation
	{
		/// <summary>
		/// Uses each ArgRelation member name as an attribute name and parses its value as a short
		/// argument index. Two relations that name the same index make Dictionary.Add throw, which
		/// aborts the load.
		/// </summary>
		internal static void Parse(XmlElement elem, FuncArg arg)
		{
			foreach (var item in Enum.GetValues(typeof(ArgRelation)))
			{
				if (elem.HasAttribute(item.ToString()))
				{
					arg.Relations.Table.Add(Convert.ToInt16(elem.GetAttribute(item.ToString())), (ArgRelation)item);
				}
			}
		}

		/// <summary>
		/// 此table可以快速找到旁边的关系参数
		/// </summary>
		internal Dictionary<short, ArgRelation> Table = new Dictionary<short, ArgRelation>();
	}
}

/*
 * Builds C++ source for a script factory from an embedded XML template. The constructor creates
 * three builders and seeds the release code. AppendAPI is then called once per script to add an
 * include line and a creation branch. ComposeValsaTroAPICPP fills the template's five placeholders
 * in this order: includes, script type name, creation branches, release code and script version.
 * The configured user level decides which include and branch shape is emitted.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using XQScriptParser;
using BrideVo.Script;
using BrideVo.Script.Property.Extra;
using BrideVo.Common;
using BrideVo.Xml;

namespace XQScriptTranslator
{
	/// <summary>
	/// 產生ValsaTroAPI的原始碼
	/// </summary>
	class ComposeValsaTroAPI
	{
		/// <summary>
		/// These builders fill the placeholders of the embedded ValsaTroAPI template: includes,
		/// create branches and release code.
		/// </summary>
		private StringBuilder m_strInclude;			// #include在ValsaTroAPI.cpp的字串
		private StringBuilder m_strCreate;			// 產生腳本的字串
		private StringBuilder m_strRelease;			// 釋放腳本的字串
		private ScriptType m_ScriptType;			// 腳本類型

		/// <summary>
		/// Supplies the URI used in include names and, through Owner, the GlobalConfig whose user
		/// level picks the code shape.
		/// </summary>
		private WorkItem WorkItem { get; set; }
		private GlobalConfig Config { get { return WorkItem.Owner; } }

		/// <summary>
		/// 建構子，初始化所有字串
		/// </summary>
		/// <param name="strScriptType">腳本類型</param>
		/// <param name="workitem">工作項目</param>
		public ComposeValsaTroAPI(ScriptType strScriptType,WorkItem workitem)
		{
			m_strInclude = new StringBuilder();
			m_strCreate = new StringBuilder();
			m_strRelease = new StringBuilder();
			m_ScriptType = strScriptType;
			WorkItem = workitem;
			m_strRelease.Append(String.Format("pScriptObj->Release();"));
		} // end ComposeValsaTroAPI

		/// <summary>
		/// 累加API符號
		/// </summary>
		/// <param name="script">腳本</param>
		public void AppendAPI(ScriptDoc script)
		{
			string strProtoType = script.ClassName;

			// At USER level each script gets its own include and a branch that compares the
			// requested name case-insensitively; for class Foo and URI abc this gives #include
			// "Foo_abc.h" and if (_strcmpi("Foo", szScriptName) == 0) return new Foo(ctx);.
			if (Config.UserLevel == GlobalConfig.USERLEVEL.USER)
			{
				m_strInclude.Append(String.Format("#include \"{0}_{1}.h\"{2}", script.ClassName, WorkItem.UniformResourceIdentifier, GlobalConfig.Newline));

				// Value functions also match "C" plus the script name and, when a PrototypeID
				// child exists, "C" plus the first one's val.
				if((int)ScriptType.ValueFunction == script.Scripttype)
				{
					var pid = ((XmlHelper.XmlSerializable)script.Extra).GetChilds<PrototypeID>();

					if(pid.Count>0)
						m_strCreate.Append(String.Format("if (_strcmpi(\"{0}\" , szScriptName) == 0 || _strcmpi(\"C{1}\" , szScriptName) == 0 || _strcmpi(\"C{2}\" , szScriptName) == 0)\n\t\t\treturn new {0}(ctx);\n\t\t", strProtoType, script.Name,pid[0].val));
					else
						m_strCreate.Append(String.Format("if (_strcmpi(\"{0}\" , szScriptName) == 0 || _strcmpi(\"C{1}\" , szScriptName) == 0)\n\t\t\treturn new {0}(ctx);\n\t\t", strProtoType, script.Name));
				}
				else
				{
					m_strCreate.Append(String.Format("if (_strcmpi(\"{0}\" , szScriptName) == 0)\n\t\t\treturn new {0}(ctx);\n\t\t", strProtoType));
				}
			}
			else
			{
				// Other levels include "<URI>.h", matching ComposeCPP's non-preset include, and
				// return the class without comparing names.
				m_strInclude.Append(String.Format("#include \"{0}.h\"{1}", WorkItem.UniformResourceIdentifier, GlobalConfig.Newline));
				m_strCreate.Append(String.Format("return new {0}(ctx);\n", strProtoType));
			}
		} // end AppendAPI

		/// <summary>
		/// 產生ValsaTroAPI的原始碼
		/// </summary>
		/// <returns>回傳內容</returns>
		public string ComposeValsaTroAPICPP()
		{
			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			string sConfig, sResourceName = "XQScriptTranslator.Config.ValsaTroAPI.cpp.xml";

			using(StreamReader sr = new StreamReader(currentAssembly.GetManifestResourceStream(sResourceName)))
				sConfig = sr.ReadToEnd();

			XmlDocument xdConfig = new XmlDocument();
			xdConfig.LoadXml(sConfig);

			XmlNode nodeRoot = xdConfig.SelectSingleNode("Configuration/Code");
			// A template without Configuration/Code yields an empty string instead of an
			// exception.
			if (nodeRoot == null)	return "";

			XmlNode BodyNode = xdConfig.SelectSingleNode("Configuration/Code/Body");
			
			// Braces in the template that are not placeholders must be doubled, or String.Format
			// throws FormatException.
			return String.Format
				(
					BodyNode.InnerText,
					m_strInclude.ToString(),
					m_ScriptType.ToString(),
					m_strCreate.ToString(),
					m_strRelease.ToString(),
					GlobalConfig.ScriptVersion
				);
		} // end ComposeValsaTroAPICPP
	} // end ComposeValsaTroAPI
} // end XQScriptTranslator

/*
 * Reads the embedded Keyword.xml and SystemFunc.xml into six name lists: control flow,
 * declarations, fields, declaration types, BIF names and system functions. A single shared Global
 * instance loads them when the class is first used. IsDefined reports whether a name appears in
 * any of the lists, ignoring case. The lists are returned by reference, so callers share and can
 * change the same data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;

namespace XQScriptParser.Object
{
	public class KeywordParser
	{
		public KeywordParser()
		{
			try
			{
				{
					XmlDocument xmlKeyWord = new XmlDocument();
					string mystrXmlKeyWord;
					Assembly assembly = Assembly.GetExecutingAssembly();
					// The resource name must match the embedded path exactly; a missing resource
					// makes the reader throw, and the constructor fails.
					string ConfigFileName = "XQScriptParser.Config.Keyword.xml";
					using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(ConfigFileName), Encoding.Default))
					{
						mystrXmlKeyWord = reader.ReadToEnd();
					}
					xmlKeyWord.LoadXml(mystrXmlKeyWord);
					// The ControlFlow, Declaration and DeclarationType queries match only under a
					// KeyWord root; Field and BIF entries are read under whichever root is used.
					foreach (XmlElement xmlElem in xmlKeyWord.SelectNodes("/KeyWord/ControlFlow"))
					{
						ELControlFlow.Add(xmlElem.GetAttribute("name"));
					}
					foreach (XmlElement xmlElem in xmlKeyWord.SelectNodes("/KeyWord/Declaration"))
					{
						ELDeclaration.Add(xmlElem.GetAttribute("name"));
					}
					foreach (XmlElement xmlElem in xmlKeyWord.SelectNodes("/*/Field"))
					{
						ELField.Add(xmlElem.GetAttribute("name"));
					}
					foreach (XmlElement xmlElem in xmlKeyWord.SelectNodes("/KeyWord/DeclarationType"))
					{
						ELDeclarationType.Add(xmlElem.GetAttribute("name"));
					}
					foreach (XmlElement xmlElem in xmlKeyWord.SelectNodes("/*/BIF"))
					{
						ELBif.Add(xmlElem.GetAttribute("name"));
					}
				}
				{
					XmlDocument xmlKeyWord2 = new XmlDocument();
					string mystrXmlKeyWord;
					Assembly assembly = Assembly.GetExecutingAssembly();
					// The second resource is read independently; an error in either file aborts
					// construction, so no partial instance is published.
					string ConfigFileName = "XQScriptParser.Config.SystemFunc.xml";
					using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(ConfigFileName), Encoding.Default))
					{
						mystrXmlKeyWord = reader.ReadToEnd();
					}
					xmlKeyWord2.LoadXml(mystrXmlKeyWord);
					foreach (XmlElement xmlElem in xmlKeyWord2.SelectNodes("/SysFuncSec/SysFunc"))
					{
						// Only SysFunc elements under a SysFuncSec root are read; any other root
						// yields an empty list.
						m_listSysFunc.Add(xmlElem.GetAttribute("name"));
					}
				}
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		/// <summary>
		/// Field initializers run before the constructor body regardless of where they appear, so
		/// these lists already exist when the loops above add to them.
		/// </summary>
		private List<string> m_listControlFlow = new List<string>();
		private List<string> m_listSysFunc = new List<string>();
		private List<string> m_listDeclaration = new List<string>();
		private List<string> m_listField = new List<string>();
		private List<string> m_listType = new List<string>();
		private List<string> m_listBIF = new List<string>();

        /// <summary>
        /// Returns the live list, not a copy, so additions made by a caller affect IsDefined for
        /// everyone using Global.
        /// </summary>
        public List<string> ELControlFlow
		{
			get
			{
				return m_listControlFlow;
			}
		}
        public List<string> ELField
		{
			get
			{
				return m_listField;
			}
		}
        public List<string> ELDeclaration
		{
			get
			{
				return m_listDeclaration;
			}
		}
		public List<string> ELDeclarationType
		{
			get
			{
				return m_listType;
			}
		}
		public List<string> ELBif
		{
			get
			{
				return m_listBIF;
			}
		}
		public List<string> ELSysFunc
		{
			get
			{
				return m_listSysFunc;
			}
		}
		/// <summary>
		/// 由xml文件初始化此单例时，创建对象为KeyWord，解析KeyWord
		/// </summary>
		public static KeywordParser Global = new KeywordParser();
		/// <summary>
		/// Checks the lists in order and stops at the first hit. Each comparison lower-cases both
		/// sides, so "IF" matches "if"; a null name throws.
		/// </summary>
		public bool IsDefined(string strFuncName)
		{
			if(null!=m_listControlFlow.Find(str => str.ToLower().Equals(strFuncName.ToLower())))
			{
				return true;
			}
			if(null!=m_listDeclaration.Find(str => str.ToLower().Equals(strFuncName.ToLower())))
			{
				return true;
			}
			if(null!=m_listField.Find(str => str.ToLower().Equals(strFuncName.ToLower())))
			{
				return true;
			}
			
			if(null!=m_listType.Find(str => str.ToLower().Equals(strFuncName.ToLower())))
			{
				return true;
			}
			if(null!=m_listBIF.Find(str => str.ToLower().Equals(strFuncName.ToLower())))
			{
				return true;
			}
			if(null!=m_listSysFunc.Find(str => str.ToLower().Equals(strFuncName.ToLower())))
			{
				return true;
			}
			return false;
		}
	}
}

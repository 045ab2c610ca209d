/*
 * Loads two lists from the embedded NotSupport.xml: whole words that are not supported, and
 * prefixes that are reserved. IsDefined matches a whole word ignoring case. IsBeginWithReserve
 * reports whether a name starts with any reserved prefix and returns that prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;

namespace XQScriptParser.Object
{
	public class NotSupportWordParser
	{
		public NotSupportWordParser()
		{
			try
			{
				{
					XmlDocument xmlKeyWord = new XmlDocument();
					string mystrXmlKeyWord;
					Assembly assembly = Assembly.GetExecutingAssembly();
					string ConfigFileName = "XQScriptParser.Config.NotSupport.xml";
					using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(ConfigFileName), Encoding.Default))
					{
						mystrXmlKeyWord = reader.ReadToEnd();
					}
					xmlKeyWord.LoadXml(mystrXmlKeyWord);
					foreach (XmlElement xmlElem in xmlKeyWord.SelectNodes("/NotSupportWordSec/NotSupportWord"))
					{
						m_listNotSupportWord.Add(xmlElem.GetAttribute("name"));
					}
					foreach(XmlElement xmlElem in xmlKeyWord.SelectNodes("/NotSupportWordSec/NotSupportWordBegin"))
					{
						m_listNotSupportWordBegin.Add(xmlElem.GetAttribute("name"));
					}
				}
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		private List<string> m_listNotSupportWord = new List<string>();
		private List<string> m_listNotSupportWordBegin = new List<string>();

		/// <summary>
		/// 由xml文件初始化此单例时，创建对象为NotSupportWord，解析不支持的单词名称
		/// </summary>
		public static NotSupportWordParser Global = new NotSupportWordParser();
		public bool IsDefined(string strName)
		{
			if(null!=m_listNotSupportWord.Find(str => str.ToLower().Equals(strName.ToLower())))
			{
				return true;
			}
			return false;
		}
		public bool IsBeginWithReserve(string strName,ref string refStrStart)
		{
			string strStart = string.Empty;
			// Find calls the lambda in list order and stops at the first match, so strStart holds
			// the matching prefix when a match occurs. For example, with the prefix "sys", the
			// name "SysTotal" returns true and sets refStrStart to "sys". When nothing matches,
			// refStrStart is left unchanged.
			if(null!=m_listNotSupportWordBegin.Find(str=> {
				strStart = str;
				return strName.ToLower().StartsWith(str.ToLower());
			}))
			{
				refStrStart = strStart;
				return true;
			}
			return false;
		}
	}
}

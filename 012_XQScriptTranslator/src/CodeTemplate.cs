/*
 * Loads two code templates, one for C++ source and one for its header, from XML resources embedded
 * in the running assembly, keeping the inner text of Configuration/Code/Body from each. Init must
 * run before CodeCPP or CodeH are read, or both give empty strings. Any failure while reading or
 * parsing is rethrown as a plain Exception that carries only the original message.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;

namespace XQScriptTranslator
{
	/// <summary>
	/// 程式碼樣版
	/// </summary>
	public class CodeTemplate
	{
		private string m_sTemplateCPP;
		private string m_sTemplateH;

		public CodeTemplate()
		{
			m_sTemplateCPP = String.Empty;
			m_sTemplateH = String.Empty;
		}

		public void Init()
		{
			try 
			{
				Assembly Asb = Assembly.GetExecutingAssembly();
				string sConfig, sResourceName = "XQScriptTranslator.Config.CodeTemplate.cpp.xml";
				using( StreamReader sr = new StreamReader(Asb.GetManifestResourceStream(sResourceName)) ) 
				{
					sConfig = sr.ReadToEnd();
				}

				XmlDocument xdConfig = new XmlDocument();
				xdConfig.LoadXml(sConfig);

				XmlNode nodeRoot = xdConfig.SelectSingleNode("Configuration/Code");
				// Without a Configuration/Code node, Init stops early and both templates stay
				// empty.
				if (nodeRoot == null) return;

				XmlNode BodyNode = xdConfig.SelectSingleNode("Configuration/Code/Body");
				m_sTemplateCPP = BodyNode.InnerText;

				sResourceName = "XQScriptTranslator.Config.CodeTemplate.h.xml";
				using( StreamReader sr = new StreamReader(Asb.GetManifestResourceStream(sResourceName)) ) 
				{
					sConfig = sr.ReadToEnd();
				}

				xdConfig = new XmlDocument();
				xdConfig.LoadXml(sConfig);

				nodeRoot = xdConfig.SelectSingleNode("Configuration/Code");
				// Returning here leaves the CPP template filled but the header template empty.
				if (nodeRoot == null) return;

				BodyNode = xdConfig.SelectSingleNode("Configuration/Code/Body");
				m_sTemplateH = BodyNode.InnerText;

			}
			catch(Exception e)
			{
				throw new Exception(String.Format("Init CodeTemplate xml error:{0}",e.Message));
			}
		} // end Init

		/// <summary>
		///  CPP 的樣版資料
		/// </summary>
		public string CodeCPP
		{
			get{	return m_sTemplateCPP; }
		} // end CodeCPP

		/// <summary>
		///  H 的樣版資料
		/// </summary>
		public string CodeH
		{
			get{ return m_sTemplateH; }
		} // end CodeH
	} // end CodeTemplate
}

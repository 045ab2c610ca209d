/*
 * Holds one alert and converts it to and from a flat <Alert> XML string. ToString writes every
 * field XML-encoded, and Parse reads the same element names back.
 */
using System;
using DJLibrary.Utility;
using System.Xml;

namespace BrideVo.Log
{
	public class AlertEntry
	{
		public DateTime CreateTime  = DateTime.Now;
		public string   MachineName = Environment.MachineName;
		public string   AppName     = "";
		public string   Message     = "";
		public string   AuxData     = "";

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("<Alert>");
			// The time is written to whole seconds, so a round trip through Parse drops the
			// sub-second part.
			builder.AppendFormat("<CreateTime>{0:yyyyMMdd-HHmmss}</CreateTime>", CreateTime);
			builder.AppendFormat("<MachineName>{0}</MachineName>", XmlUtil.XmlEncode(MachineName));
			builder.AppendFormat("<AppName>{0}</AppName>", XmlUtil.XmlEncode(AppName));
			builder.AppendFormat("<Message>{0}</Message>", XmlUtil.XmlEncode(Message));
			builder.AppendFormat("<Aux>{0}</Aux>", XmlUtil.XmlEncode(AuxData));
			builder.Append("</Alert>");
			return builder.ToString();
		}

		/// <summary>
		/// Returns null when the root element is not Alert or when anything throws, including on
		/// malformed XML.
		/// </summary>
		public static AlertEntry Parse(string str)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(str);

				XmlElement root = doc.DocumentElement;
				if (root.Name != "Alert")
					return null;

				AlertEntry alert = new AlertEntry();
				string strTime = XmlUtil.GetNodeValue_String(root, "CreateTime");
				// An empty CreateTime keeps the creation time of the new entry, not the time of
				// the alert.
				if (strTime != "")
				{
					alert.CreateTime = DateTime.ParseExact(strTime, "yyyyMMdd-HHmmss", null);
				}
				alert.MachineName = XmlUtil.GetNodeValue_String(root, "MachineName");
				alert.AppName     = XmlUtil.GetNodeValue_String(root, "AppName");
				alert.Message     = XmlUtil.GetNodeValue_String(root, "Message");
				alert.AuxData     = XmlUtil.GetNodeValue_String(root, "Aux");
				return alert;
			}
			catch
			{
				return null;
			}
		}
	}
}

/*
 * Holds an alert record and converts it to and from a small XML string with root <Alert>. ToString
 * escapes each text field, and Parse reads them back, returning null instead of throwing on any
 * problem.
 */
using System;
using System.Text;
using System.Xml;

namespace DAQEngineComm.Util
{
    public class AlertEntry
    {
        /// <summary>
        /// ToString keeps only whole seconds, so a round trip drops the sub-second part.
        /// </summary>
        public DateTime CreateTime = DateTime.Now;
        public string MachineName = System.Environment.MachineName;
        public string AppName = "";
        public string Message = "";
        public string AuxData = "";
        public override string ToString()
        {
            StringBuilder sbMsg = new StringBuilder();
            sbMsg.Append("<Alert>");
            sbMsg.AppendFormat("<CreateTime>{0:yyyyMMdd-HHmmss}</CreateTime>", CreateTime);
            // Values are escaped so characters like < or & cannot break the markup.
            sbMsg.AppendFormat("<MachineName>{0}</MachineName>", XmlUtil.XmlEncode(MachineName));
            sbMsg.AppendFormat("<AppName>{0}</AppName>", XmlUtil.XmlEncode(AppName));
            sbMsg.AppendFormat("<Message>{0}</Message>", XmlUtil.XmlEncode(Message));
            sbMsg.AppendFormat("<Aux>{0}</Aux>", XmlUtil.XmlEncode(AuxData));
            sbMsg.Append("</Alert>");
            return sbMsg.ToString();
        }
        public static AlertEntry Parse(string str)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // No external DTDs or entities are fetched while loading.
                doc.XmlResolver = null;
                doc.LoadXml(str);
                XmlElement root = doc.DocumentElement;
                if (root.Name != "Alert")
                {
                    return null;
                }

                AlertEntry alert = new AlertEntry();
                // A missing CreateTime element leaves the construction-time default in place.
                string s = XmlUtil.GetNodeValue_String(root, "CreateTime");
                if (s != "")
                {
                    // A timestamp in another format throws here and ends in the null return.
                    alert.CreateTime = DateTime.ParseExact(s, "yyyyMMdd-HHmmss", null);
                }
                alert.MachineName = XmlUtil.GetNodeValue_String(root, "MachineName");
                alert.AppName = XmlUtil.GetNodeValue_String(root, "AppName");
                alert.Message = XmlUtil.GetNodeValue_String(root, "Message");
                alert.AuxData = XmlUtil.GetNodeValue_String(root, "Aux");

                return alert;
            }
            catch
            {
                return null;
            }
        }
    }
}

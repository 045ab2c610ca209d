/*
 * Event-sending form of the complex supplier. Before base initialization, it sets sendAliveTime to
 * the event alive timeout on the main node and on each remote node that lacks eventAlive, and it
 * writes sTimeout on every Remotes/Remote node.
 */
using System.Xml;

namespace ZentaVio
{
    /// <summary>
    /// 事件发送端
    /// </summary>
    public class DJComplexEventSupplier : DJComplexSupplier<IO.DJSocketSupplierConnect, IO.DJSocketSupplierPeer>    
    {
        public override int InitializeService()
        {
            if (this.Config.ConfNode != null)
            {
                //附加正常参数
                System.Xml.XmlNode confNode = this.Config.ConfNode;
                string eventAlive = FenroDex.GetDataValue(confNode, "eventAlive", null);
                if (string.IsNullOrEmpty(eventAlive))
                {
                    FenroDex.SetAttribute(confNode, "sendAliveTime", (DJConstant.EVENT_ALIVE_TIMEOUT).ToString());
                }
                System.Xml.XmlNodeList remoteList = this.Config.ConfNode.SelectNodes("Remotes/Remote");
                for (int i = 0; i < remoteList.Count; i++)
                {
                    confNode = remoteList[i];
                    eventAlive = FenroDex.GetDataValue(confNode, "eventAlive", null);
                    if (string.IsNullOrEmpty(eventAlive))
                    {
                        FenroDex.SetAttribute(confNode, "sendAliveTime", (DJConstant.EVENT_ALIVE_TIMEOUT).ToString());
                    }
                    //设置发送超时
                    string sTimeout =FenroDex.GetDataValue(confNode, "sTimeout",DJConstant.IO_SEND_TIMEOUT.ToString());
                    // Writes back the existing sTimeout, or the IO send timeout when none is set,
                    // so each remote node ends up with an explicit value.
                    FenroDex.SetAttribute(confNode, "sTimeout", sTimeout);
                }
            }

            return base.InitializeService();
        }
    }
}

/*
 * Event-receiving form of the complex consumer, built on the consumer socket connect and peer
 * types. Before the base initialization runs, it sets receive timeouts on the main config node and
 * on each Remotes/Remote node.
 */
namespace ZentaVio
{
    public class DJComplexEventConsumer : DJComplexConsumer<IO.DJSocketConsumerConnect, IO.DJSocketConsumerPeer>
    {
        public override int InitializeService()
        {
            if (this.Config.ConfNode != null)
            {
                //附加正常参数
                System.Xml.XmlNode confNode = this.Config.ConfNode;
                // When eventAlive is missing or empty, receiveAliveTime and receiveTimeout are set
                // to the event alive timeout plus 5000.
                string eventAlive = FenroDex.GetDataValue(confNode, "eventAlive", null);
                if (string.IsNullOrEmpty(eventAlive))
                {
                    FenroDex.SetAttribute(confNode, "receiveAliveTime", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString());
                    FenroDex.SetAttribute(confNode, "receiveTimeout", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString());
                }
                System.Xml.XmlNodeList remoteList = this.Config.ConfNode.SelectNodes("Remotes/Remote");
                for (int i = 0; i < remoteList.Count; i++)
                {
                    // Remote nodes are checked separately because the base class configures each
                    // remote consumer from its own node.
                    confNode = remoteList[i];
                    eventAlive = FenroDex.GetDataValue(confNode, "eventAlive", null);
                    if (string.IsNullOrEmpty(eventAlive))
                    {
                        FenroDex.SetAttribute(confNode, "receiveAliveTime", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString());
                        FenroDex.SetAttribute(confNode, "receiveTimeout", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString());
                    }
                }
            }

            return base.InitializeService();
        }
    }
}

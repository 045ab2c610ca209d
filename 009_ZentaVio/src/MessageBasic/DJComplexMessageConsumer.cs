/*
 * Consumer service that, when the configuration has no sendAliveTime, writes ALIVE_TIME (1000)
 * into that attribute and then runs the base initialization.
 */
using System.Xml;

using ZentaVio;
using ZentaVio.IO;

namespace ZentaVio.MessageBasic
{
    public class DJComplexMessageConsumer : DJComplexConsumer<DJMessageConsumerConnect, DJMessageConsumerPeer>
    {
        public static int ALIVE_TIME = 1000;  //连接探测间隔时间

		public override int InitializeService()
		{
			XmlNode conf = Config.ConfNode;
			string aliveTime = FenroDex.GetDataValue(conf, "sendAliveTime", null, 0);
            if (string.IsNullOrEmpty(aliveTime))
            {
               FenroDex.SetAttribute(conf, "sendAliveTime", ALIVE_TIME.ToString());
            }
			return base.InitializeService();
		}
	}
}

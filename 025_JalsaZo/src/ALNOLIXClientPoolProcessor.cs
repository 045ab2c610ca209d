/*
 * Gives the web service pool its per-thread content handler: each call returns a new
 * ALNOLIXClientContentProcessor, whatever the thread node holds.
 */
using System.Xml;
using ZentaVio.WebService;

namespace JalsaZo
{
    /// <summary>
    /// 池处理器
    /// 一个线程对应一个内容处理器
    /// </summary>
    public class ALNOLIXClientPoolProcessor : DJWebServicePoolProcessor
    {
        /// <summary>
        /// 根据线程节点创建内容处理器
        /// </summary>
        public override DJWebServiceContentProcessor CreateContentProcessor(XmlNode node)
        {
            return new ALNOLIXClientContentProcessor();
        }
    }
}

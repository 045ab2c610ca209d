/*
 * Handles web service content messages. A JOBREQUEST event has its task content passed to
 * ProcessJOBREQUEST, and every other event name goes to the base processor, whose result is
 * returned.
 */
using ZentaVio;
using ZentaVio.WebService;

namespace JalsaZo
{
    public class ALNOLIXClientContentProcessor : DJWebServiceContentProcessor
    {
        public ALNOLIXClientContentProcessor()
        {
        }

        public override int SendMessage(DJEventContent content)
        {
            int ret = EventResult.Success;
            string eventName = content.Head.EventName;
            // A JOBREQUEST returns EventResult.Success whatever its handler does.
            if (eventName == EventName.JOBREQUEST)
            {
                DJTaskContent taskContent = content.Obj as DJTaskContent;
                DJWebServiceContext context = taskContent.Obj as DJWebServiceContext;
                // 收到请求通知
                ProcessJOBREQUEST(content.Obj as DJTaskContent);
            }
            else
            {
                ret = base.SendMessage(content);
            }
            return ret;
        }
    }
}

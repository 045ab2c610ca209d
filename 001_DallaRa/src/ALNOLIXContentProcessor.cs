namespace DallaRa
{
    using ZentaVio;
    using ZentaVio.WebService;

    /// <summary>
    /// Turns JOBREQUEST events into a direct job call and passes every other event to the base
    /// processor.
    /// </summary>
    public class ALNOLIXContentProcessor : DJWebServiceContentProcessor
    {
        public override int SendMessage(DJEventContent content)
        {
            int result = 1;
            // JOBREQUEST always reports 1.
            if (content.Head.EventName == "JOBREQUEST")
            {
                var obj = (content.Obj as DJTaskContent).Obj;
                this.ProcessJOBREQUEST(content.Obj as DJTaskContent);
            }
            else
            {
                result = base.SendMessage(content);
            }

            return result;
        }
    }
}

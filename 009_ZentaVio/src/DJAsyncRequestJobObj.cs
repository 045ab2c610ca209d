/*
 * Carries the callback that a JOB event runs on the job processor.
 */
namespace ZentaVio
{
    public class DJAsyncRequestJobObj
    {
        public DJAsyncRequestJobObjCallback CallBack { get; set; }
    }
}

/*
 * Holds a portal task (token, payload, success callback and error callback) and queues it into the
 * generic task pool. The pool's single mode-based callback is adapted into the separate TaskOK and
 * TaskError callbacks.
 */
namespace ZentaVio.Portal
{
    /// <summary>
    /// DJPortalContentPool為一任務池實作，使用來傳送PortalTaskContent。
    /// </summary>
    public class DJPortalTaskContent
    {
        public string Token { get; set; }

        public object Obj { get; set; }

        public DJPortalTaskContentOKCallBack TaskOK { get; set; }

        public DJPortalTaskContentErrorCallBack TaskError { get; set; }
    }

    /// <summary>
    /// PortaolContent任務池處理器。
    /// </summary>
    public class DJPortalContentPoolProcessor : ZentaVio.DJTaskPoolProcessor<DJTaskContentProcessor>
    {
        #region Public Method

        /// <summary>
        /// 新增一個需求。
        /// <para>需求格式 DJPortalTaskContent</para>
        /// </summary>
        public void AddVSTaskContent(DJPortalTaskContent vsTaskContent)
        {
            // The content object is captured by the delegate and is not itself given to the pool;
            // Token and Obj are not read here. Mode 1 calls TaskOK, and every other mode calls
            // TaskError with that mode, so both callbacks need to be set before queueing.
            base.AddTaskContent(new DJTaskContentCallBack(
              delegate(int mode, DJTaskContent taskContent)
              {
                  switch (mode)
                  {
                      case 1:
                          vsTaskContent.TaskOK(taskContent);
                          break;
                      default:
                          vsTaskContent.TaskError(taskContent, mode);
                          break;
                  }
              }));
        }

        /// <summary>
        /// 新增一個需求到指定的工作。
        /// <para>需求格式 DJPortalTaskContent</para>
        /// </summary>
        public void AddVSJobContent(DJPortalTaskContent vsTaskContent, int index)
        {
            // Uses the same mode routing as AddVSTaskContent, but queues the work to the job at
            // the given index.
            base.AddJobContent(new DJTaskContentCallBack(
                delegate(int mode, DJTaskContent taskContent)
                {
                    switch (mode)
                    {
                        case 1:
                            vsTaskContent.TaskOK(taskContent);
                            break;
                        default:
                            vsTaskContent.TaskError(taskContent, mode);
                            break;
                    }
                }), index);
        }

        #endregion
    }
}

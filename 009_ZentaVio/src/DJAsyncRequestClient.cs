 /*
  * Base service client for asynchronous requests. It takes its id from the "id" value of its
  * configuration node, stamps the initialisation time, and reports both as one XML element in
  * GetCommInfo. The lifecycle overrides in this base return DJError.FAILED, and the remaining
  * virtual hooks are empty defaults for subclasses.
  */
 using System;
 using System.Text;
 using System.Net.Sockets;
 using System.Xml;
 namespace ZentaVio {
     public class DJAsyncRequestClient : DJService {
         private DJAsyncRequestProcessor m_processor = null;
         private string m_id;
         private long m_lastInitTime;
         public string Id {
             get { return this.m_id; }
             set { this.m_id = value; }
         }
         public DJAsyncRequestProcessor Processor {
             get { return this.m_processor; }
             set { this.m_processor = value; }
         }
         /// <summary>
         /// 初始化 service
         /// </summary>
         /// <returns></returns>
         public override int InitializeService() {
             int retValue = DJError.FAILED;
             XmlNode confNode = this.Config.ConfNode;
             this.m_id = FenroDex.GetDataValue(confNode, "id", String.Empty, 0);
             // The ticks stored here feed GetCommInfo; until this runs the value is 0 and no time
             // is reported.
             this.m_lastInitTime = DateTime.Now.Ticks;
             return retValue;
         }
         /// <summary>
         /// 启动 service
         /// </summary>
         /// <returns></returns>
         public override int StartService() {
             return DJError.FAILED;
         }
         /// <summary>
         /// 暂挂
         /// </summary>
         /// <param name="value"></param>
         /// <returns></returns>
         public override int SuspendService(int value) {
             return DJError.FAILED;
         }
         public override int FinishService() {
             return DJError.FAILED;
         }
         public override int GetCommInfo(StringBuilder mesg, int type) {
             int ret = DJError.FAILED;
             long lastInitTime = this.m_lastInitTime;
             string lastInitTimeStr = String.Empty;
             // Zero ticks means the service was never initialised, so lastInitTime is written as
             // an empty string.
             if(lastInitTime > 0) {
                DateTime lastInitDate = new DateTime(lastInitTime);
                lastInitTimeStr = DJDateInfo.GetDateTimeInfo(lastInitDate, 0X0A,
                                 DJError.SUCCESS);
            }

            mesg.AppendFormat("<DJAsyncRequestClient ");
            mesg.AppendFormat(" id='{0}'", this.m_id);
            mesg.AppendFormat(" lastInitTime='{0}'", lastInitTimeStr);
            // This runs before the closing ">" is appended, so anything a subclass writes becomes
            // extra attributes of the start tag.
            this.GetCommInfoOther(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</DJAsyncRequestClient>");
            // Returns DJError.FAILED even after the element has been written.
            return ret;
         }
         public virtual int GetCommInfoOther(StringBuilder mesg, int type)
         {
             return DJError.SUCCESS;
         }
         public virtual int ResetService()
         {
             return DJError.SUCCESS;
         }
         /// <summary>
         /// 检查资料
         /// </summary>
         /// <param name="request"></param>
         /// <returns></returns>
         public virtual string CheckSeq(DJAsyncRequest request)
         {
             // The base check finds nothing and returns an empty string.
             return String.Empty;
         }
         public virtual void Clean()
         {
         }
     }
 }

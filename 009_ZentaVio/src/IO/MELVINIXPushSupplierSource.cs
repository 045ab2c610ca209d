/*
 * Pumps synchronous receives on a MELVINIXChannel as a task. While Status is non-zero and Client
 * is set, it calls ReceiveMessage again and again when the channel's ReceiveMessageSync flag is 1,
 * and otherwise checks again every second. A failed receive or an exception sends a "RECEIVEERROR"
 * event to Supplier, logs it and ends the loop. Supplier must be set before the task runs, because
 * both error paths use it.
 */
using System;

namespace ZentaVio.IO
{
    public class MELVINIXPushSupplierSource:DJSourceBasicTask
    {
        #region 属性接口

        public DJEventProcessor Supplier { get; set; }

        public MELVINIXChannel Client { get; set; }

        #endregion

        #region 接口实现

        #region 服务接口

        public override int InitializeTask()
        {
            return base.InitializeTask();
        }

        public override int FinishTask()
        {
            return base.FinishTask();
        }

        public override int GetMonitorInfo(System.Text.StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<MELVINIXPushSupplierSource ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            mesg.AppendFormat("</MELVINIXPushSupplierSource>");
            return 1;
        }

        #endregion

        #region IDJTask成员

        public override int ServiceTask()
        {
            int ret = 1;
            
            try
            {
                // The loop ends when Status becomes 0, when Client is cleared, or on the first
                // failed receive.
                while (Status != 0 && Client != null)
                {
                    if (Client.ReceiveMessageSync == 1)
                    {
                        int retMesg = Client.ReceiveMessage();
                        // 接收失败的话
                        if (retMesg <= 0)
                        {
                            // The task is suspended before the error event and the log. After a
                            // 500 ms pause the loop exits.
                            SuspendTask(1);

                            DJEventContent content = new DJEventContent();
                            content.Head.EventName = "RECEIVEERROR";
                            Supplier.SendMessage(content);

                            System.Text.StringBuilder logs = new System.Text.StringBuilder();
                            logs.Remove(0, logs.Length);
                            logs.AppendFormat("MELVINIXPushSupplierSource::ServiceTask Error ({0})", retMesg.ToString());
                            Client.GenerateLogMessage(logs);
                            FenroDex.Log(logs.ToString());

                            System.Threading.Thread.Sleep(500);
                            break;
                        }
                    }
                    else
                    {
                        // Outside sync mode it only polls, rechecking Status and the flag once per
                        // second.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions lead to the same event and log as a failed receive. Client is
                // dereferenced for the log.
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "RECEIVEERROR";
                Supplier.SendMessage(content);

                System.Text.StringBuilder logs = new System.Text.StringBuilder();
                logs.Remove(0, logs.Length);
                logs.AppendFormat("MELVINIXPushSupplierSource::ServiceTask Error");
                Client.GenerateLogMessage(logs);
                FenroDex.LogException(logs.ToString(), e);
            }

            // Returns 1 on every path, including errors.
            return ret;
        }

        #endregion
        #endregion
    }
}

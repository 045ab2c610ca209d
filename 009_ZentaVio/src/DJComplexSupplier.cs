/*
 * Combines several socket endpoints into one service driven by a single XML config node.
 * InitializeService reads that node and builds only the parts it asks for: an outbound push
 * supplier when remotePort is set, one more push supplier per Remotes/Remote child, a listening
 * pull supplier when localPort is set or duplicate is positive, an HTTP chunked pull supplier when
 * httpChunked is set, and, for duplicate, a proxy processor plus a consumer that share the pull
 * supplier's connection container. Start, Suspend, Finish and GetCommInfo then walk whichever
 * parts exist, and SendMessage fans one event out to them. Token and Processor are copied into the
 * parts during InitializeService, so they must be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ZentaVio.IO;

namespace ZentaVio
{
    //根据函数对象的类型，个性化任务的构成
    public class DJComplexSupplier<T,U> : DJService where T:DJSocketConnect,new() where U:DJSocketAsyncPeer,new()
    {
        /// <summary>
        /// Holds one push supplier per Remotes/Remote child node, each configured from its own
        /// child node rather than from the main node; stays empty when there are no such nodes.
        /// </summary>
        private List<DJSocketPushSupplier<T>> m_pushSupplierList = new List<DJSocketPushSupplier<T>>();
        private DJEventProcessor m_processor = null;
        /// <summary>
        /// Each single-part field below stays null when its setting is absent, which is why every
        /// lifecycle method checks it before use.
        /// </summary>
        private DJSocketPushSupplier<T> m_pushSupplier = null;
        private DJSocketPullSupplier<U> m_pullSupplier = null;
        private DJHttpChunkedPullSupplier m_pullHttpSupplier = null;
        /// <summary>
        /// Handed to each part during InitializeService; assigning Token afterwards does not reach
        /// parts that already exist.
        /// </summary>
        private object m_token = null;

        /// <summary>
        /// These two are created only when the duplicate setting is greater than zero.
        /// </summary>
        private DJDuplicateSocketProcessor<U> m_duplicateProcessor = null;
        private DJSocketPullConsumer<DJDuplicateSocketProxyConnect> m_duplicateConsumer = null;

        //+
        public object Token
        {
            get { return m_token; }
            set { m_token = value; }
        }
        //-
        public DJEventProcessor Processor
        {
            get { return m_processor; }
            set { m_processor = value; }
        }
        //+
        public DJSocketPushSupplier<T> PushSupplier
        {
            get { return m_pushSupplier; }
        }
        //+
        public DJSocketPullSupplier<U> PullSupplier
        {
            get { return m_pullSupplier; }
        }
        //+
        public DJHttpChunkedPullSupplier PullHttpSupplier
        {
            get { return m_pullHttpSupplier; }
        }
        //+
        public override int InitializeService()
        {
            XmlNode confNode = Config.ConfNode;

            // Convert.ToInt32 throws FormatException for a non-numeric value. The number acts both
            // as an on/off switch and as the remotePort of the proxy source built further down.
            int duplicate = Convert.ToInt32(FenroDex.GetDataValue(confNode, "duplicate", "0"));
            if (duplicate > 0)
            {
                // This writes into the same config node that the pull supplier and duplicate
                // processor are configured from, so they see blank local address values; the
                // change stays on Config.ConfNode if the service is initialized again.
                FenroDex.SetAttribute(confNode, "localIP", string.Empty);
                FenroDex.SetAttribute(confNode, "localPort", string.Empty);
            }
            string remotePort = FenroDex.GetDataValue(confNode, "remotePort", string.Empty);
            if(!string.IsNullOrEmpty(remotePort))
            {
                m_pushSupplier = new DJSocketPushSupplier<T>();
                m_pushSupplier.Config.SetConfig(confNode);
                m_pushSupplier.Token = m_token;
                m_pushSupplier.Processor = m_processor;
                m_pushSupplier.InitializeService();
            }
            string localPort = FenroDex.GetDataValue(confNode, "localPort", string.Empty);
            // With duplicate > 0 the pull supplier is created even though localPort was just
            // blanked, so the duplicate block below can rely on it.
            if (!string.IsNullOrEmpty(localPort)||duplicate>0)
            {
                m_pullSupplier = new DJSocketPullSupplier<U>();
                m_pullSupplier.Config.SetConfig(confNode);
                m_pullSupplier.Token = m_token;
                m_pullSupplier.Processor = m_processor;
                m_pullSupplier.InitializeService();
            }

            string httpChunked = FenroDex.GetDataValue(confNode, "httpChunked", string.Empty);
            if (!string.IsNullOrEmpty(httpChunked))
            {
                m_pullHttpSupplier = new DJHttpChunkedPullSupplier();
                m_pullHttpSupplier.Config.SetConfig(confNode);
                m_pullHttpSupplier.Token = m_token;
                m_pullHttpSupplier.Processor = m_processor;
                m_pullHttpSupplier.InitializeService();
            }

            //为了兼容原来的配置>>
            XmlNodeList remoteNodeList = confNode.SelectNodes("Remotes/Remote");
            // Each legacy Remote node gets its own supplier with the same Token and Processor as
            // the main parts.
            for (int i = 0; i < remoteNodeList.Count; i++)
            {
                DJSocketPushSupplier<T> remoteSupplier = new DJSocketPushSupplier<T>();
                remoteSupplier.Config.SetConfig(remoteNodeList[i]);
                remoteSupplier.Token = m_token;
                remoteSupplier.Processor = m_processor;
                remoteSupplier.InitializeService();
                m_pushSupplierList.Add(remoteSupplier);
            }
            //<<

            if (duplicate > 0)
            {
                //处理代理
                StringBuilder conStr = new StringBuilder();
                // Example: with duplicate = 9000 and EVENT_ALIVE_TIMEOUT = 3000, this builds a
                // Source element with an empty remoteIP, remotePort 9000, and receiveAliveTime and
                // receiveTimeout both 3000 + 5000 = 8000.
                conStr.AppendFormat("<Source ");
                conStr.AppendFormat(" remoteIP='{0}' ", string.Empty);
                conStr.AppendFormat(" remotePort='{0}' ", duplicate);
                conStr.AppendFormat(" receiveAliveTime='{0}' ", DJConstant.EVENT_ALIVE_TIMEOUT + 5000);
                conStr.AppendFormat(" receiveTimeout='{0}' ", DJConstant.EVENT_ALIVE_TIMEOUT + 5000);
                conStr.AppendFormat("/>");
                DJXmlConfig pullConfig = new DJXmlConfig();
                pullConfig.SetConfigStr(conStr.ToString());
                // The //Source query returns the element just parsed from the string above.
                XmlNode duplicateNode = pullConfig.ConfNode.SelectSingleNode("//Source");

                m_duplicateProcessor = new DJDuplicateSocketProcessor<U>();
                m_duplicateProcessor.Config.SetConfig(confNode);
                // Sharing the pull supplier's container needs m_pullSupplier to be non-null. That
                // holds only because duplicate > 0 forced its creation above; changing that
                // condition or moving this block earlier would throw NullReferenceException.
                m_duplicateProcessor.Container = m_pullSupplier.ListenerServer.Container;
                // The processor is a task, so it is set up with InitializeTask rather than
                // InitializeService.
                m_duplicateProcessor.InitializeTask();


                m_duplicateConsumer = new DJSocketPullConsumer<DJDuplicateSocketProxyConnect>();
                m_duplicateConsumer.Config.SetConfig(duplicateNode);
                // Connections accepted by this consumer are handled by the duplicate processor,
                // which works on the pull supplier's container.
                m_duplicateConsumer.Processor = m_duplicateProcessor;
                m_duplicateConsumer.InitializeService();
            }


            // Returns 1 whatever parts were or were not created.
            return 1;
        }
        //+
        public override int StartService()
        {
            // The duplicate processor and consumer start before any supplier, and the push
            // suppliers start before the pull ones.
            if (m_duplicateProcessor != null)
            {
                m_duplicateProcessor.StartTask(1);
            }
            if (m_duplicateConsumer != null)
            {
                m_duplicateConsumer.StartService();
            }
            if (m_pushSupplier != null)
            {
                m_pushSupplier.StartService();
            }
            foreach (DJSocketPushSupplier<T> remoteSupplier in m_pushSupplierList)
            {
                remoteSupplier.StartService();
            }
            if (m_pullSupplier != null)
            {
                m_pullSupplier.StartService();
            }
            if (m_pullHttpSupplier != null)
            {
                m_pullHttpSupplier.StartService();
            }

            return 1;
        }
        //+
        public override int SuspendService(int value)
        {
            // Suspend and Finish handle the suppliers first and the duplicate parts last, the
            // reverse of StartService for those two.
            if (m_pushSupplier != null)
            {
                m_pushSupplier.SuspendService(value);
            }
            foreach (DJSocketPushSupplier<T> remoteSupplier in m_pushSupplierList)
            {
                remoteSupplier.SuspendService(value);
            }
            if (m_pullSupplier != null)
            {
                m_pullSupplier.SuspendService(value);
            }
            if (m_pullHttpSupplier != null)
            {
                m_pullHttpSupplier.SuspendService(value);
            }

            if (m_duplicateProcessor != null)
            {
                m_duplicateProcessor.SuspendTask(value);
            }
            if (m_duplicateConsumer != null)
            {
                m_duplicateConsumer.SuspendService(value);
            }

            return 1;
        }
        //+
        public override int FinishService()
        {
            if (m_pushSupplier != null)
            {
                m_pushSupplier.FinishService();
            }
            foreach (DJSocketPushSupplier<T> remoteSupplier in m_pushSupplierList)
            {
                remoteSupplier.FinishService();
            }
            if (m_pullSupplier != null)
            {
                m_pullSupplier.FinishService();
            }
            if (m_pullHttpSupplier != null)
            {
                m_pullHttpSupplier.FinishService();
            }

            if (m_duplicateProcessor != null)
            {
                m_duplicateProcessor.FinishTask();
            }
            if (m_duplicateConsumer != null)
            {
                m_duplicateConsumer.FinishService();
            }

            return 1;
        }
        //+
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // The output is wrapped in a DJComplexSupplier element, and each existing part appends
            // its own section inside it.
            mesg.AppendFormat("<DJComplexSupplier>");
            if(m_pushSupplier!=null)
            {
                m_pushSupplier.GetCommInfo(mesg, type);
            }
            // The Remotes wrapper is written only when at least one legacy remote supplier exists.
            if (m_pushSupplierList.Count > 0)
            {
                mesg.AppendFormat("<Remotes>");
                foreach (DJSocketPushSupplier<T> remoteSupplier in m_pushSupplierList)
                {
                    remoteSupplier.GetCommInfo(mesg, type);
                }
                mesg.AppendFormat("</Remotes>");
            }
            if (m_pullSupplier != null)
            {
                m_pullSupplier.GetCommInfo(mesg, type);
            }
            if (m_pullHttpSupplier != null)
            {
                m_pullHttpSupplier.GetCommInfo(mesg, type);
            }

            if (m_duplicateProcessor != null)
            {
                // The duplicate processor is a task, so it reports through GetMonitorInfo.
                m_duplicateProcessor.GetMonitorInfo(mesg, type);
            }
            if (m_duplicateConsumer != null)
            {
                m_duplicateConsumer.GetCommInfo(mesg, type);
            }

            mesg.AppendFormat("</DJComplexSupplier>");
            return 1;
        }
        // push/pull>>
        public virtual void SendMessage(DJEventContent content)
        {
            // The same content object goes to the main push supplier and to every legacy remote
            // supplier.
            if (m_pushSupplier != null)
            {
                m_pushSupplier.SendMessage(content);
            }
            foreach (DJSocketPushSupplier<T> remoteSupplier in m_pushSupplierList)
            {
                remoteSupplier.SendMessage(content);
            }
            if (m_pullSupplier != null)
            {
                // content.Head is read only when a pull supplier exists. A non-empty Key sends the
                // event through the listener's watch list for that key; an empty or null Key uses
                // the plain SendMessage instead.
                string key = content.Head.Key;
                //for sources
                if (!string.IsNullOrEmpty(key))
                {
                    m_pullSupplier.ListenerServer.SendMessageByWatchList(key, content);
                }
                else
                {
                    m_pullSupplier.SendMessage(content);
                }
            }
            if (m_pullHttpSupplier != null)
            {
                // The HTTP chunked supplier follows the same key rule as the socket pull supplier
                // above.
                string key = content.Head.Key;
                //for sources
                if (!string.IsNullOrEmpty(key))
                {
                    m_pullHttpSupplier.ListenerServer.SendMessageByWatchList(key, content);
                }
                else
                {
                    m_pullHttpSupplier.SendMessage(content);
                }
            }
        }
        // push/pull<<
    }
}

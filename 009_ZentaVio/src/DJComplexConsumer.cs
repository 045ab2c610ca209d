/*
 * Combines several receiving channels into one service, all sharing one token and one event
 * processor. These are a push consumer created on every initialization, an optional socket pull
 * consumer, an optional HTTP chunked pull consumer, one pull consumer per Remotes/Remote config
 * node and, when duplicate is positive, a duplicate processor fed by its own pull consumer.
 * InitializeService builds and initializes them from the config node. The start, suspend, finish
 * and info calls pass on to whichever channels exist and skip null ones. Token and Processor must
 * be set before InitializeService, because each channel copies them when it is created.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZentaVio.IO;
using System.Xml;

namespace ZentaVio
{
    /// <summary>
    /// T is the connection type for the pull consumers, and U is the peer type for the push
    /// consumer and the duplicate processor.
    /// </summary>
    public class DJComplexConsumer<T, U> : DJService
        where T : DJSocketConnect, new()
        where U : DJSocketAsyncPeer, new()
    {
        /// <summary>
        /// Shared event processor that each channel receives during initialization.
        /// </summary>
        DJEventProcessor m_processor;

        DJSocketPushConsumer<U> m_pushConsumer;
        DJSocketPullConsumer<T> m_pullConsumer;
        DJHttpChunkedPullConsumer m_pullHttpConsumer;
        /// <summary>
        /// Opaque value handed to each channel; the duplicate consumer is not given it.
        /// </summary>
        object m_token;

        public object Token
        {
            set { m_token = value; }
            get { return m_token; }
        }

        public DJEventProcessor Processor
        {
            set { m_processor = value; }
            get { return m_processor; }
        }

        public DJSocketPushConsumer<U> PushConsumer
        {
            get { return this.m_pushConsumer; }
        }

        public DJSocketPullConsumer<T> PullConsumer
        {
            get { return this.m_pullConsumer; }
        }

        public DJHttpChunkedPullConsumer PullHttpConsumer
        {
            get { return this.m_pullHttpConsumer; }
        }

        public override int InitializeService()
        {
            XmlNode confNode;
            confNode = Config.ConfNode;

            // duplicate is parsed as an integer and used below as the remote port of the duplicate
            // source; a non-numeric value throws. When it is positive, localIP and localPort are
            // blanked on the shared node before any channel reads it.
            int duplicate = Convert.ToInt32(FenroDex.GetDataValue(confNode, "duplicate", "0"));
            if (duplicate > 0)
            {
                FenroDex.SetAttribute(confNode, "localIP", string.Empty);
                FenroDex.SetAttribute(confNode, "localPort", string.Empty);
            }

            //基本配置
            this.m_pushConsumer = new DJSocketPushConsumer<U>();
            // The push consumer reads the same config node, so the blanking above applies to it.
            this.m_pushConsumer.Config.SetConfig(confNode);
            this.m_pushConsumer.Token = this.m_token;
            this.m_pushConsumer.Processor = this.m_processor;
            this.m_pushConsumer.InitializeService();

            // A socket pull consumer is created only when remotePort is present and non-empty.
            string remotePort = FenroDex.GetDataValue(confNode, "remotePort", string.Empty);
            if (!string.IsNullOrEmpty(remotePort))
            {
                this.m_pullConsumer = new DJSocketPullConsumer<T>();
                this.m_pullConsumer.Config.SetConfig(confNode);
                this.m_pullConsumer.Token = this.m_token;
                this.m_pullConsumer.Processor = this.m_processor;
                this.m_pullConsumer.InitializeService();
            }

            // Any non-empty httpChunked value enables the HTTP chunked consumer.
            string httpChunked = FenroDex.GetDataValue(confNode, "httpChunked", string.Empty);
            if (!string.IsNullOrEmpty(httpChunked))
            {
                this.m_pullHttpConsumer = new DJHttpChunkedPullConsumer();
                this.m_pullHttpConsumer.Config.SetConfig(confNode);
                this.m_pullHttpConsumer.Token = this.m_token;
                this.m_pullHttpConsumer.Processor = this.m_processor;
                this.m_pullHttpConsumer.InitializeService();
            }


            XmlNodeList remoteList;
            // Each Remote child gets its own pull consumer, configured from that child node rather
            // than from the parent.
            remoteList = confNode.SelectNodes("Remotes/Remote");
            for (int i = 0; i < remoteList.Count; i++)
            {
                DJSocketPullConsumer<T> multiPullConsumer = new DJSocketPullConsumer<T>();
                multiPullConsumer.Config.SetConfig(remoteList[i]);
                multiPullConsumer.Token = this.m_token;
                multiPullConsumer.Processor = this.m_processor;
                multiPullConsumer.InitializeService();
                this.m_pullConsumerList.Add(multiPullConsumer);
            }

            //监听数据备份
            if (duplicate > 0)
            {
                #region Config
                {
                    // Builds a Source config whose remote port is the duplicate value and whose
                    // alive and receive timeouts are the event alive timeout plus 5000.
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("<Source ");
                    mesg.AppendFormat(" remoteIP='{0}' ", string.Empty);
                    mesg.AppendFormat(" remotePort='{0}' ", duplicate.ToString());
                    mesg.AppendFormat(" receiveAliveTime='{0}' ", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString());
                    mesg.AppendFormat(" receiveTimeout='{0}' ", (DJConstant.EVENT_ALIVE_TIMEOUT + 5000).ToString());
                    mesg.AppendFormat("/>");
                    DJXmlConfig config = new DJXmlConfig();
                    config.SetConfigStr(mesg.ToString());
                    XmlNode sourceNode = config.ConfNode.SelectSingleNode("//Source");

                    this.m_duplicateProcessor = new DJDuplicateSocketProcessor<U>();
                    this.m_duplicateProcessor.Config.SetConfig(confNode);
                    // The duplicate processor uses the push consumer's listener container, so the
                    // push consumer must be initialized before this line.
                    this.m_duplicateProcessor.Container = this.m_pushConsumer.ListenerServer.Container;
                    this.m_duplicateProcessor.InitializeTask();

                    // This pull consumer reads the generated Source node and feeds the duplicate
                    // processor.
                    this.m_duplicateConsumer = new DJSocketPullConsumer<DJDuplicateSocketProxyConnect>();
                    this.m_duplicateConsumer.Config.SetConfig(sourceNode);
                    this.m_duplicateConsumer.Processor = this.m_duplicateProcessor;
                    this.m_duplicateConsumer.InitializeService();
                }
                #endregion
            }

            return DJConstant.RET_OK;
        }

        public override int StartService()
        {
            // The duplicate processor and its consumer start first, then the push, pull, remote
            // and HTTP consumers.
            if (this.m_duplicateProcessor != null)
            {
                this.m_duplicateProcessor.StartTask(1);
            }

            if (this.m_duplicateConsumer != null)
            {
                this.m_duplicateConsumer.StartService();
            }

            if (this.m_pushConsumer != null)
            {
                this.m_pushConsumer.StartService();
            }

            if (this.m_pullConsumer != null)
            {
                this.m_pullConsumer.StartService();
            }

            foreach(DJSocketPullConsumer<T> item in this.m_pullConsumerList)
            {
                item.StartService();
            }

            if (this.m_pullHttpConsumer != null)
            {
                this.m_pullHttpConsumer.StartService();
            }

            return DJConstant.RET_OK;
        }

        public override int SuspendService(int value)
        {
            // Passes the same value to every channel; the duplicate processor and consumer are
            // suspended last.
            if (this.m_pushConsumer != null)
            {
                this.m_pushConsumer.SuspendService(value);
            }

            if (this.m_pullConsumer != null)
            {
                this.m_pullConsumer.SuspendService(value);
            }

            foreach (DJSocketPullConsumer<T> item in this.m_pullConsumerList)
            {
                item.SuspendService(value);
            }

            if (this.m_pullHttpConsumer != null)
            {
                this.m_pullHttpConsumer.SuspendService(value);
            }

            if (this.m_duplicateProcessor != null)
            {
                this.m_duplicateProcessor.SuspendTask(value);
            }

            if (this.m_duplicateConsumer != null)
            {
                this.m_duplicateConsumer.SuspendService(value);
            }

            return DJConstant.RET_OK;
        }

        public override int FinishService()
        {
            // Finishes channels in the same order as SuspendService, with the duplicate parts
            // last.
            if (this.m_pushConsumer != null)
            {
                this.m_pushConsumer.FinishService();
            }

            if (this.m_pullConsumer != null)
            {
                this.m_pullConsumer.FinishService();
            }

            foreach (DJSocketPullConsumer<T> item in this.m_pullConsumerList)
            {
                item.FinishService();
            }

            if (this.m_pullHttpConsumer != null)
            {
                this.m_pullHttpConsumer.FinishService();
            }

            if (this.m_duplicateProcessor != null)
            {
                this.m_duplicateProcessor.FinishTask();
            }

            if (this.m_duplicateConsumer != null)
            {
                this.m_duplicateConsumer.FinishService();
            }


            return DJConstant.RET_OK;
        }

        /// <summary>
        /// 获取通信信息
        /// </summary>
        /// <param name="type">0-输出，1-清除</param>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // Wraps each present channel's info in a DJComplexConsumer element; the Remotes
            // element is written only when at least one remote consumer exists.
            mesg.AppendFormat("<DJComplexConsumer>");
            if (this.m_pushConsumer != null)
            {
                this.m_pushConsumer.GetCommInfo(mesg, type);
            }

            if (this.m_pullConsumer != null)
            {
                this.m_pullConsumer.GetCommInfo(mesg, type);
            }

            if (this.m_pullConsumerList.Count > 0)
            {
                mesg.AppendFormat("<Remotes>");
                foreach (DJSocketPullConsumer<T> item in this.m_pullConsumerList)
                {
                    item.GetCommInfo(mesg, type);
                }
                mesg.AppendFormat("</Remotes>");
            }

            if (this.m_pullHttpConsumer != null)
            {
                this.m_pullHttpConsumer.GetCommInfo(mesg, type);
            }

            if (this.m_duplicateProcessor != null)
            {
                // The duplicate processor contributes monitor info rather than comm info.
                this.m_duplicateProcessor.GetMonitorInfo(mesg, type);
            }

            if (this.m_duplicateConsumer != null)
            {
                this.m_duplicateConsumer.GetCommInfo(mesg, type);
            }

            mesg.AppendFormat("</DJComplexConsumer>");

            return DJConstant.RET_OK;
        }

        /// <summary>
        /// Both are created only when duplicate is positive; otherwise they stay null and every
        /// lifecycle method skips them.
        /// </summary>
        DJDuplicateSocketProcessor<U> m_duplicateProcessor;
        DJSocketPullConsumer<DJDuplicateSocketProxyConnect> m_duplicateConsumer;

        //多接收端
        List<DJSocketPullConsumer<T>> m_pullConsumerList = new List<DJSocketPullConsumer<T>>();
    }
}

/*
 * Serves this object as a single-instance WCF service over named pipes, at the address that Init
 * reads from the config node's "url" value. Init must run before Start and Finish because it
 * creates m_host. It registers nine endpoints with the same contract, each at a relative address
 * named after an operation. The message operations are virtual and do nothing by default: the
 * setters are empty and the getters return an empty string, for a subclass to override.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;

namespace ZentaVio {
    [System.Obsolete("待淘汰，.net6不支援WCF")]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DJWCFServicePipe : IDJWCFServicePipeInterface {
        /// <summary>
        /// Read from the configuration in Init and reported by GetCommInfo.
        /// </summary>
        private string m_url = string.Empty;
        private ServiceHost m_host;
        /// <summary>
        /// Created with the object; Config.ConfNode must already hold the node with "url" when Init
        /// runs.
        /// </summary>
        private DJXmlConfig m_config = new DJXmlConfig();

        public ServiceHost Host {
            get {
                return m_host;
            }
        }

        public DJXmlConfig Config {
            get {
                return m_config;
            }
        }

        public virtual int Init(string param) {
            // Returns 1 on success and 0 if anything throws, for example a missing or invalid url;
            // the exception is logged.
            int ret = 0;
            try {
                XmlNode node = Config.ConfNode;
                m_url = FenroDex.GetDataValue(node, "url");
                m_host = new ServiceHost(this, new Uri(m_url));
                // Each endpoint gets its own NetNamedPipeBinding, and its relative address is
                // appended to the base URL.
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "Init");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "Start");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "SetMessage1");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "SetMessage2");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "SetMessage3");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "GetMessage1");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "GetMessage2");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "GetMessage3");
                m_host.AddServiceEndpoint(typeof(IDJWCFServicePipeInterface), new NetNamedPipeBinding(), "Finish");
                ret = 1;
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::Init Error ({0})", m_url);
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }

            return ret;
        }

        /// <summary>
        /// 啟動WCF服務
        /// </summary>
        /// <returns></returns>
        public virtual int Start(string param) {
            int ret = 0;

            try {
                m_host.Open();
                ret = 1;
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServicePipe::StartWCFServiceHost Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }
            return ret;
        }

        /// <summary>
        /// 關閉WCF服務
        /// </summary>
        /// <returns></returns>
        public virtual int Finish(string param) {
            int ret = 0;

            try {
                // Abort is called before Close; an exception from either is logged and 0 is
                // returned.
                m_host.Abort();
                m_host.Close();
                ret = 1;
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServicePipe::FinishWCFService Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }
            return ret;
        }

        /// <summary>
        /// 取得通訊資訊
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual int GetCommInfo(StringBuilder mesg, int type) {
            // type is not used; the fragment is appended as is.
            mesg.AppendFormat("<DJWCFServicepipe url='{0}' />", m_url);
            return 1;
        }

        /// <summary>
        /// The three setters do nothing unless a subclass overrides them.
        /// </summary>
        public virtual void SetMessage1(byte[] buffer) {
        }

        public virtual void SetMessage2(string eventName, byte[] buffer) {
        }

        public virtual void SetMessage3(Dictionary<string, string> itemMap) {
        }

        /// <summary>
        /// The three getters return an empty string unless a subclass overrides them.
        /// </summary>
        public virtual string GetMessage1(byte[] buffer) {
            return string.Empty;
        }

        public virtual string GetMessage2(string eventName, byte[] buffer) {
            return string.Empty;
        }

        public virtual string GetMessage3(Dictionary<string, string> itemMap) {
            return string.Empty;
        }
    }
}
